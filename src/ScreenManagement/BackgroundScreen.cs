/*
 * Draws a menu background image stretched across the whole viewport, darkening toward black as the
 * screen transitions. It owns a private ContentManager, so UnloadContent frees only what this
 * screen loaded. Update always reports the screen as uncovered, so it stays active beneath the
 * screens stacked above it.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace ScreenManagement
{
    public class BackgroundScreen : GameScreen
    {
        #region Fields

        ContentManager content;
        Texture2D backgroundTexture;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Loads graphics content for this screen. This uses its own ContentManager,
        /// created on first load, which reads from the "Content" folder.
        /// </summary>
        public override void LoadContent()
        {
            // The manager is created only on the first load; later loads reuse it and get the
            // cached texture.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services,"Content");

            backgroundTexture = content.Load<Texture2D>("MenuTextures/menuBackground");
        }


        /// <summary>
        /// Unloads graphics content for this screen.
        /// </summary>
        public override void UnloadContent()
        {
            // Unloading disposes every asset this private manager loaded, which leaves the shared
            // game content untouched.
            content.Unload();
        }


        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Passing false for coveredByOtherScreen stops the base class from transitioning this
            // screen off when a menu is drawn over it.
            base.Update(gameTime, otherScreenHasFocus, false);
        }
       
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.spriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // Sizing to the current viewport stretches the image to any resolution.
            Rectangle fullscreen = new Rectangle(0,0,viewport.Width,viewport.Height);
            
            spriteBatch.Begin();

            // Setting all three channels to TransitionAlpha, with full opacity, fades the image
            // through black instead of making it translucent.
            spriteBatch.Draw(backgroundTexture, fullscreen,
                             new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));

            spriteBatch.End();
        }


        #endregion
    }
}
