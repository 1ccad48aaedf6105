#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;
using AvatarBlockWar.DataStorage;
#endregion

namespace AvatarBlockWar.Screens.MenuScreens
{
    /// <summary>
    /// The first screen: the game's title over the menu background. The player who presses
    /// select becomes the controlling player of the main menu.
    /// </summary>
    public class SplashScreen : GameScreen
    {
        #region Fields

        Texture2D backgroundTexture;
        Texture2D aButtonTexture;
        Texture2D enterButtonTexture;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public SplashScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Loads the textures, and chooses the storage device the maps are kept on.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            backgroundTexture = content.Load<Texture2D>("MenuTextures/menuBackground");
            aButtonTexture = content.Load<Texture2D>("MenuTextures/xboxControllerButtonA");
            enterButtonTexture = content.Load<Texture2D>("MenuTextures/enterKey");

            MapDataStorage.SelectCommonStorageDevice();
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Any player's select opens the main menu for that player.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(null, out playerIndex))
            {
                LoadingScreen.Load(ScreenManager, false, playerIndex,
                                   new BackgroundScreen(), new MainMenuScreen());
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the background, the title and the start hint.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = ScreenManager.spriteBatch;
            SpriteFont sf = ScreenManager.font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            string title = "AVATAR BLOCK WAR";
            string startText = "Press Enter or A to start";

            Vector2 titleSize = sf.MeasureString(title) * 3;
            Vector2 titlePosition = new Vector2((viewport.Width - titleSize.X) / 2, 200);
            Vector2 startSize = sf.MeasureString(startText);
            Vector2 startPosition = new Vector2((viewport.Width - startSize.X) / 2, 500);

            sb.Begin();

            sb.Draw(backgroundTexture, new Rectangle(0, 0, viewport.Width, viewport.Height),
                    new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));

            sb.DrawString(sf, title, titlePosition + new Vector2(3, 3), Color.Black * TransitionAlpha,
                          0, Vector2.Zero, 3, SpriteEffects.None, 0);
            sb.DrawString(sf, title, titlePosition, Color.White * TransitionAlpha,
                          0, Vector2.Zero, 3, SpriteEffects.None, 0);

            // The button icons stand left of the hint.
            sb.Draw(enterButtonTexture,
                    new Rectangle((int)startPosition.X - 80, (int)startPosition.Y, 32, 32),
                    Color.White * TransitionAlpha);
            sb.Draw(aButtonTexture,
                    new Rectangle((int)startPosition.X - 40, (int)startPosition.Y, 32, 32),
                    Color.White * TransitionAlpha);
            sb.DrawString(sf, startText, startPosition + Vector2.One, Color.DarkGray * TransitionAlpha);
            sb.DrawString(sf, startText, startPosition, Color.White * TransitionAlpha);

            sb.End();
        }

        #endregion
    }
}
