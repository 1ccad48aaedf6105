#region File Description
//-----------------------------------------------------------------------------
// InformationScreen.cs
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
    /// Base class for screens that show a titled page of information. The user
    /// can cancel to exit the screen.
    /// </summary>
    public abstract class InformationScreen : GameScreen
    {
        #region Fields
        /// <summary>
        /// Left and top margins of a 1280x720 layout. Subclasses also place their body text from
        /// these values.
        /// </summary>
        public const int xOffset = 128;
        public const int yOffset = 72;

        public string title;
        public string message;

        public Texture2D bButtonTexture;
        public Texture2D escapeButtonTexture;
        #endregion

        #region Initialization


        /// <summary>
        /// Consructor.
        /// </summary>
        public InformationScreen()
        {
            // These times drive TransitionPosition and TransitionAlpha, which slide and fade the
            // title and hints in Draw.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Load graphics content for the information screen.
        /// </summary>
        public override void LoadContent()
        {
            // Load content belonging to the game.
            ContentManager content = ScreenManager.Game.Content;

            // Loaded through the game's shared ContentManager, so this screen has no content
            // manager of its own to unload.
            bButtonTexture = content.Load<Texture2D>("MenuTextures/xboxControllerButtonB");
            escapeButtonTexture = content.Load<Texture2D>("MenuTextures/escapeKey");

            // Called after the shared textures are loaded, so subclasses can add their own content
            // once ScreenManager is set.
            LoadSpecificContent();
        }

        public virtual void LoadSpecificContent()
        {
        }
        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Update the screen.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        /// <summary>
        /// Responds to user input, cancelling the screen.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Look for button presses.
            PlayerIndex playerIndex;

            // Only the controlling player can cancel. When ControllingPlayer is null, this screen
            // ignores all input.
            if (ControllingPlayer.HasValue)
            {
                PlayerIndex playerIndexTemp = (PlayerIndex)ControllingPlayer;

                if (input.IsMenuCancel(playerIndexTemp, out playerIndex))
                {
                    HandleMenuCancel();
                }
            }
        }


        /// <summary>
        /// Event handler for when the Back button is selected.
        /// </summary>
        void HandleMenuCancel()
        {
            ExitScreen();
        }

        /// <summary>
        /// Draws the information screen
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = ScreenManager.spriteBatch;
            SpriteFont sf = ScreenManager.font;
            Texture2D texture = ScreenManager.blankTexture;

            // Make the title slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            // Example: a TransitionPosition of 0.5 gives an offset of 0.25, which lifts the title
            // by 25 pixels. At 1.0 the title rises a full 100 pixels.
            sb.Begin();

            // Create the location and rotation for the screen title's graphics text
            Vector2 titleLocation = new Vector2(xOffset, yOffset + 10);
            Vector2 rotationOrigin = Vector2.Zero;
            Color textColor = Color.White * TransitionAlpha;
            float textScale = 2;

            // Slide the title text off the screen during state transitions            
            titleLocation.Y -= transitionOffset * 100;            

            // Subclass content is drawn before the black bars in the same batch. Anything it
            // places in the top 150 or bottom 120 pixels is covered by the bars.
            DrawSpecificInformation(sb, sf);


            // Draw the screen title
            sb.Draw(texture,
                    new Rectangle(0, 0, 1280, 150),
                    Color.Black);            
            // Draw the shadow
            sb.DrawString(sf,
                          title,
                          new Vector2(titleLocation.X + 1, titleLocation.Y + 1),
                          Color.White * TransitionAlpha,
                          0f,
                          rotationOrigin,
                          textScale,
                          SpriteEffects.None,
                          0);
            // Draw the actual string
            sb.DrawString(sf,
                          title,
                          titleLocation,
                          textColor,
                          0f,
                          rotationOrigin,
                          textScale,
                          SpriteEffects.None,
                          0);
            
            // Draw the bottom location with the explaing text        
            sb.Draw (texture,
                    new Rectangle(0, 600, 1280, 120),
                    Color.Black);
            // The hint bar covers y 600 to 720. The 32x32 button icon sits at x 128 and its label
            // starts 41 pixels to the right.
            float bottomTextScale = 1;            
            string exitText = "Exit from this screen";
            sb.Draw (bButtonTexture,
                     new Rectangle(xOffset, 606, 32, 32),
                     Color.White * TransitionAlpha);
            // Dark gray shadow one pixel right and down, drawn first so the white text lands on
            // top.
            sb.DrawString(sf,
                          exitText,
                          new Vector2(169, 608),
                          Color.DarkGray * TransitionAlpha,
                          0f,
                          Vector2.Zero,
                          bottomTextScale,
                          SpriteEffects.None,
                          0);
            sb.DrawString(sf,
                          exitText,
                          new Vector2(168, 607),
                          Color.White * TransitionAlpha,
                          0f,
                          Vector2.Zero,
                          bottomTextScale,
                          SpriteEffects.None,
                          0);
            sb.End();
        }
        #endregion

        public abstract void DrawSpecificInformation(SpriteBatch spriteBatch, SpriteFont font);
    }
}
