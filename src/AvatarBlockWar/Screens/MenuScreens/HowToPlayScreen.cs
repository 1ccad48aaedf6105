#region File Description
//-----------------------------------------------------------------------------
// HowToPlayScreen.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;
#endregion

namespace AvatarBlockWar.Screens.MenuScreens
{
    /// <summary>
    /// Information screen that explains how to play the game over several
    /// pages. The user can change page, or cancel to exit the screen.
    /// </summary>
    public class HowToPlayScreen : InformationScreen
    {
        private int numberOfPages = 3;
        /// <summary>
        /// Zero-based index of the page being shown. It only changes through the modulo step in
        /// HandleMenuChangePage, so it stays between 0 and numberOfPages - 1.
        /// </summary>
        private int currentPage = 0;

        /// <summary>
        /// Body text for each page, built once in the constructor. Draw shows messageOne for page
        /// 0, messageTwo for page 1 and messageThree for page 2.
        /// </summary>
        private string messageOne;
        private string messageTwo;
        private string messageThree;

        private Texture2D xKeyTexture;
        private Texture2D xButtonTexture;

        #region Initialization

        /// <summary>
        /// Consructor.
        /// </summary>
        public HowToPlayScreen()
        {
            // title is the base-class field. InformationScreen.Draw draws it at scale 2 in the
            // black banner at the top, before this class draws its page.
            title = "HOW TO PLAY THIS GAME";

            // The line breaks are written into the text with Environment.NewLine, so each page is
            // drawn as a fixed block of lines. The font does no wrapping, so the length of each
            // line has to be chosen by hand to fit the screen.
            messageOne = "BUILD MAP" + Environment.NewLine +
                        "Create your own world in this free build mode of the game. You" + Environment.NewLine +
                        "can create new maps, edit maps that has been saved and delete " + Environment.NewLine +
                        "maps. You save a map by pausing the game (Start button) and" + Environment.NewLine +
                        "select the save map option. In the pause menu, you also have" + Environment.NewLine +
                        "the option to toggle to a free flying camera." + Environment.NewLine + Environment.NewLine +
                        "Maps that you have created can be used in a single player game" + Environment.NewLine +
                        "in a System Link game and in a XBOX Live game.";

            messageTwo = "SINGLE PLAYER GAME" + Environment.NewLine +
                        "Play as a native on one of your own maps with computer players," + Environment.NewLine +
                        "a nametag is visible for native players and settlers do not have" + Environment.NewLine +
                        "a nametag over their heads. You can build a fort to defend your" + Environment.NewLine +
                        "people from the attacking settlers that are trying to take over" + Environment.NewLine +
                        "your land. Natives and settlers have a certain number of lives" + Environment.NewLine +
                        "that you set in the game settings." + Environment.NewLine + Environment.NewLine +
                        "A single player game ends when natives or settlers has runned out" + Environment.NewLine +
                        "of all there lives.";

            messageThree = "SYSTEM LINK AND XBOX LIVE" + Environment.NewLine +
                        "Play in a network game with up to 12 players over system link or" + Environment.NewLine +
                        "xbox live. Each network gamer will be a native or a settler, " + Environment.NewLine +
                        "natives and settlers fights against each other to get all the land" + Environment.NewLine +
                        "for them self. You can build and shoot to help your group to take" + Environment.NewLine +
                        "control over the world." + Environment.NewLine + Environment.NewLine +
                        "Natives and settlers have a certain number of lives that you set in" + Environment.NewLine +
                        "the game settings. A network game ends when natives or settlers has" + Environment.NewLine +
                        "runned out of all there lives.";
        }

        /// <summary>
        /// Load graphics content for the information screen.
        /// </summary>
        public override void LoadSpecificContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            xKeyTexture = content.Load<Texture2D>("MenuTextures/xKey");
            // This is the texture drawn next to the "Change page" hint in the footer.
            xButtonTexture = content.Load<Texture2D>("MenuTextures/xboxControllerButtonX");
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// This override replaces the base class input handling completely, so the cancel check has
        /// to be repeated here. When ControllingPlayer has no value, all input is ignored.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Look for button presses.
            PlayerIndex playerIndex;

            if (ControllingPlayer.HasValue)
            {
                // The cast unwraps the nullable ControllingPlayer. The HasValue check above makes
                // the cast valid.
                PlayerIndex playerIndexTemp = (PlayerIndex)ControllingPlayer;

                // The two checks are separate ifs, not if/else. If both buttons are pressed in the
                // same frame, the page advances and the screen also starts to exit.
                if (input.IsMenuJoinGame(playerIndexTemp, out playerIndex))
                {
                    HandleMenuChangePage();
                }
                if (input.IsMenuCancel(playerIndexTemp, out playerIndex))
                {
                    HandleMenuCancel();
                }
            }
        }


        /// <summary>
        /// Event handler for when the change page button is selected.
        /// </summary>
        void HandleMenuChangePage()
        {
            // Wraps around to the first page after the last one. With 3 pages the order is 0, 1,
            // 2, 0, since (2 + 1) % 3 = 0.
            currentPage = (currentPage + 1) % numberOfPages;
        }
        /// <summary>
        /// Event handler for when the Back button is selected.
        /// </summary>
        void HandleMenuCancel()
        {
            // The base class's HandleMenuCancel has default (private) access, so this class needs
            // its own copy to call ExitScreen.
            ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            // Loaded by InformationScreen.LoadContent right after it loads the B-button and Escape
            // textures. It uses the game's shared ContentManager instead of creating a separate
            // one.
            base.Draw(gameTime);

            SpriteBatch sb = ScreenManager.spriteBatch;
            SpriteFont sf = ScreenManager.font;

            sb.Begin();
            // Each page is drawn twice. First a dark gray copy at (134, 173) as a shadow, then a
            // white copy one pixel left and up at (133, 172), which is xOffset + 5 and yOffset +
            // 100, both at scale 1.25.
            if (currentPage == 0)
            {
                // Draw the shadow
                sb.DrawString(sf,
                              messageOne,
                              new Vector2(xOffset + 6, yOffset + 84 + 17),
                              Color.DarkGray * TransitionAlpha,
                              0f,
                              Vector2.Zero,
                              1.25f,
                              SpriteEffects.None,
                              0);
                // Draw the actual string
                sb.DrawString(sf,
                              messageOne,
                              new Vector2(xOffset + 5, yOffset + 84 + 16),
                              Color.White * TransitionAlpha,
                              0f,
                              Vector2.Zero,
                              1.25f,
                              SpriteEffects.None,
                              0);
            }
            // Same shadow-then-text pair as page 0, using messageTwo.
            if (currentPage == 1)
            {
                // Draw the shadow
                sb.DrawString(sf,
                              messageTwo,
                              new Vector2(xOffset + 6, yOffset + 84 + 17),
                              Color.DarkGray * TransitionAlpha,
                              0f,
                              Vector2.Zero,
                              1.25f,
                              SpriteEffects.None,
                              0);
                // Draw the actual string
                sb.DrawString(sf,
                              messageTwo,
                              new Vector2(xOffset + 5, yOffset + 84 + 16),
                              Color.White * TransitionAlpha,
                              0f,
                              Vector2.Zero,
                              1.25f,
                              SpriteEffects.None,
                              0);
            }

            // Same pair again for the last page, using messageThree. No other page index draws any
            // body text.
            if (currentPage == 2)
            {
                // Draw the shadow
                sb.DrawString(sf,
                              messageThree,
                              new Vector2(xOffset + 6, yOffset + 84 + 17),
                              Color.DarkGray * TransitionAlpha,
                              0f,
                              Vector2.Zero,
                              1.25f,
                              SpriteEffects.None,
                              0);
                // Draw the actual string
                sb.DrawString(sf,
                              messageThree,
                              new Vector2(xOffset + 5, yOffset + 84 + 16),
                              Color.White * TransitionAlpha,
                              0f,
                              Vector2.Zero,
                              1.25f,
                              SpriteEffects.None,
                              0);
            }

            float bottomTextScale = 1;
            string exitText = "Exit from this screen";
            string changeViewText = "Change page";
            // Shows a one-based page number with the total in brackets. For example, currentPage 1
            // gives "2(3)".
            string pageText = (currentPage + 1) + "(" + numberOfPages + ")";
            // Places the change-page hint to the right of the base class's exit hint. The offset
            // is 200, plus the measured width of "Exit from this screen" at scale 1, plus a
            // 5-pixel gap. The text is only measured here, because the base class has already
            // drawn it.
            float exitOffset = 200 + (sf.MeasureString(exitText).X * bottomTextScale) + 5;
            // Width of the counter text, used to right-align it in the calls below.
            float pageOffset = (sf.MeasureString(pageText).X * bottomTextScale);

            // A 32x32 icon at y 606, inside the black footer bar the base class draws from y 600
            // down.
            sb.Draw(xButtonTexture,
                new Rectangle((int)exitOffset, 606, 32, 32),
                Color.White * TransitionAlpha);
            // The label starts 41 pixels after the icon's left edge, which leaves 9 pixels of
            // space past the 32-pixel icon. This dark gray copy sits one pixel right and down as
            // the shadow.
            sb.DrawString(sf,
                          changeViewText,
                          new Vector2(exitOffset + 41, 608),
                          Color.DarkGray * TransitionAlpha,
                          0f,
                          Vector2.Zero,
                          bottomTextScale,
                          SpriteEffects.None,
                          0);
            // The white copy is drawn last so it sits above its shadow.
            sb.DrawString(sf,
                          changeViewText,
                          new Vector2(exitOffset + 40, 607),
                          Color.White * TransitionAlpha,
                          0f,
                          Vector2.Zero,
                          bottomTextScale,
                          SpriteEffects.None,
                          0);
            // Right-aligned so the counter ends at x 1152 (1280 - xOffset), mirroring the left margin.
            sb.DrawString(sf,
                          pageText,
                          new Vector2((1280 - xOffset) - pageOffset + 1, 608),
                          Color.DarkGray * TransitionAlpha,
                          0f,
                          Vector2.Zero,
                          bottomTextScale,
                          SpriteEffects.None,
                          0);
            // White copy of the counter. Its right edge lands exactly at 1152, and the shadow
            // drawn just before it ends one pixel further right.
            sb.DrawString(sf,
                          pageText,
                          new Vector2((1280 - xOffset) - pageOffset, 607),
                          Color.White * TransitionAlpha,
                          0f,
                          Vector2.Zero,
                          bottomTextScale,
                          SpriteEffects.None,
                          0);
            // Closes the second batch opened after base.Draw. Every Begin must be matched by an
            // End before the next batch starts.
            sb.End();
        }
        #endregion

        /// <summary>
        /// Left empty because this class draws its pages in Draw, after base.Draw has run. The base
        /// class calls this hook inside its own batch before drawing the banner, so anything drawn
        /// here would end up underneath it.
        /// </summary>
        public override void DrawSpecificInformation(SpriteBatch spriteBatch, SpriteFont font)
        {
        }
    }
}
