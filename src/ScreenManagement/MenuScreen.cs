#region File Description
//-----------------------------------------------------------------------------
// MenuScreen.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace ScreenManagement
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to exit the screen.
    /// </summary>
    public abstract class MenuScreen : GameScreen
    {
        #region Fields

        private const short X_OFFSET = 128;
        private const short Y_OFFSET = 72;

        string menuTitle;

        /// <summary>
        /// A per-screen ContentManager, so UnloadContent releases only what this screen loaded. It
        /// is created once and reused if LoadContent runs again.
        /// </summary>
        ContentManager content;

        Texture2D aButtonTexture;
        Texture2D bButtonTexture;
        Texture2D enterButtonTexture;
        Texture2D escapeButtonTexture;

        public List<MenuEntry> menuEntries = new List<MenuEntry>();
        int selectedEntry = 0;
        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Load graphics content for the menu screen.
        /// </summary>
        public override void LoadContent()
        {
            if(content == null)
                content = new ContentManager (ScreenManager.Game.Services, "Content");

            aButtonTexture = content.Load<Texture2D>("MenuTextures/xboxControllerButtonA");
            bButtonTexture = content.Load<Texture2D>("MenuTextures/xboxControllerButtonB");
            enterButtonTexture = content.Load<Texture2D>("MenuTextures/enterKey");
            escapeButtonTexture = content.Load <Texture2D>("MenuTextures/escapeKey");
        }

        public override void UnloadContent()
        {
            // Releases every asset loaded through this screen's manager, including the four button
            // textures.
            content.Unload();
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer))
            {
                // Moving up from the first entry wraps to the last one.
                selectedEntry--;
                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }
            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                // Moving down from the last entry wraps to the first. Up and down are both checked
                // each frame, so pressing both leaves the selection where it was.
                selectedEntry++;
                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }
            // Accept or cancel the menu?
            PlayerIndex playerIndex;

            // Select wins over cancel when both are pressed in the same frame.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Passes on the player index reported by the input check, not ControllingPlayer
                // itself.
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntry(playerIndex);
        }

        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen ();
        }
        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            // Matches the event handler signature so OnCancel can be attached directly to a
            // MenuEntry event.
            OnCancel(e.PlayerIndex);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the locations of the menu entries. By default, the menu is drawn
        /// down moving down the screen. That way the first entry will be at the top,
        /// with the rest appearing under it on the lower part of the menu. If you would 
        /// like to draw the menu in a different way, override this method.
        /// </summary>
        protected virtual void UpdateMenuEntryLocations()
        {

            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // The first entry starts at y 175 (72 + 103), below the 150-pixel title bar.
            Vector2 position = new Vector2(X_OFFSET, Y_OFFSET + 103);

            // Update each menu entry's location in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                // Slide each entry horizontally during transitions, all by the same offset.
                position.X = X_OFFSET;
                if (ScreenState == ScreenState.TransitionOn)
                    position.X -= transitionOffset * 256;
                else
                    position.X += transitionOffset * 512;

                menuEntry.Position = position;

                // Move down for the next entry,
                position.Y += menuEntry.GetHeight(this);
            }
        }

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Update the menu.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                // An entry counts as selected only while the screen is active. No entry is
                // highlighted while another screen has focus.
                bool isSelected = IsActive && (i == selectedEntry);
                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // make sure our entries are in the right place before we draw them
            UpdateMenuEntryLocations();

            SpriteBatch sb = ScreenManager.spriteBatch;
            SpriteFont sf = ScreenManager.font;

            Texture2D texture = ScreenManager.blankTexture;

            sb.Begin();
            int i = 0;
            // Draw each menu entry in turn.
            for (; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);
                // Entries are drawn before the black bars in the same batch, so any entry reaching
                // y 600 or below is hidden behind the bottom bar.
                menuEntry.Draw(this, isSelected, gameTime);
            }
            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // Create the location and rotation for the menu title's graphics text
            Vector2 titleLocation = new Vector2(X_OFFSET, Y_OFFSET + 10);
            Vector2 rotationOrigin = Vector2.Zero;
            Color textColor = Color.White * TransitionAlpha;
            float textScale = 2;

            // Slide the title text off the screen during state transitions
            titleLocation.Y -= transitionOffset * 100;

            // Draw the menu title
            sb.Draw(texture,
                    new Rectangle(0, 0, 1280, 150),
                    Color.Black);            

            // Draw the shadow first
            sb.DrawString(sf,
                          menuTitle,
                          new Vector2(titleLocation.X + 1, titleLocation.Y + 1),
                          Color.White * TransitionAlpha,
                          0f,
                          rotationOrigin,
                          textScale,
                          SpriteEffects.None,
                          0);
            // Draw the actual string
            sb.DrawString(sf,
                          menuTitle,
                          titleLocation,
                          textColor,
                          0f,
                          rotationOrigin,
                          textScale,
                          SpriteEffects.None,
                          0);

            sb.Draw(texture,
                    new Rectangle(0, 600, 1280, 120),
                    Color.Black);

            float bottomTextScale = 1;
            string selectEntyText = "Select";
            string exitText = "Back";
            // Places the Back hint after the Select hint: 200 plus the measured width of "Select"
            // plus 5.
            float exitOffset = 200 + (sf.MeasureString(selectEntyText).X * bottomTextScale) + 5;

            sb.Draw(aButtonTexture,
                    new Rectangle(X_OFFSET, 606, 32, 32),
                    Color.White * TransitionAlpha);
            sb.DrawString(sf,
                          selectEntyText,
                          new Vector2(X_OFFSET + 41, 608),
                          Color.DarkGray * TransitionAlpha,
                          0f,
                          Vector2.Zero,
                          bottomTextScale,
                          SpriteEffects.None,
                          0);
            sb.DrawString(sf,
                          selectEntyText,
                          new Vector2(X_OFFSET + 40, 607),
                          Color.White * TransitionAlpha,
                          0f,
                          Vector2.Zero,
                          bottomTextScale,
                          SpriteEffects.None,
                          0);            

            sb.Draw (bButtonTexture,
                    new Rectangle((int)exitOffset, 606, 32, 32),
                    Color.White * TransitionAlpha);
            // Dark gray shadow one pixel right and down, drawn before the white label.
            sb.DrawString(sf,
                          exitText,
                          new Vector2(exitOffset + 41, 608),
                          Color.DarkGray * TransitionAlpha,
                          0f,
                          Vector2.Zero,
                          bottomTextScale,
                          SpriteEffects.None,
                          0);
            sb.DrawString(sf,
                          exitText,
                          new Vector2(exitOffset + 40, 607),
                          Color.White * TransitionAlpha,
                          0f,
                          Vector2.Zero,
                          bottomTextScale,
                          SpriteEffects.None,
                          0);
            sb.End();
        }
        #endregion
    }
    #region EventArgs

    /// <summary>
    /// Event arguments that carry the index of the player who triggered an event.
    /// </summary>
    public class PlayerIndexEventArgs : EventArgs
    {
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        /// <summary>
        /// Gets the index of the player who triggered this event.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
        PlayerIndex playerIndex;
    }

    #endregion
}
