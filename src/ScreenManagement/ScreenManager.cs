#region File Description
//-----------------------------------------------------------------------------
// ScreenManager.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace ScreenManagement
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen instances. It
    /// keeps a stack of screens, calls their Update and Draw methods at the appropriate times,
    /// and routes input to the top-most active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        InputState input = new InputState();

        /// <summary>
        /// Shared by all screens; each caller does its own Begin and End.
        /// </summary>
        public SpriteBatch spriteBatch;

        /// <summary>
        /// The menu font, used by the menus and the messages.
        /// </summary>
        public SpriteFont font;

        /// <summary>
        /// A 1x1 white texture, stretched and tinted to draw bars and fades.
        /// </summary>
        public Texture2D blankTexture;

        /// <summary>
        /// Screens added before the graphics device exists get their LoadContent once this is set.
        /// </summary>
        bool isContentLoaded;

        /// <summary>
        /// The thread the game runs on, and the calls that other threads (storage callbacks) left
        /// for it.
        /// </summary>
        int gameThreadId;
        List<Action> queuedCalls = new List<Action>();

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new screen manager component. The game constructs it on the game thread.
        /// </summary>
        public ScreenManager(Game game)
            : base(game)
        {
            gameThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Loads the shared content, then the content of the screens added so far.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Game.Content.Load<SpriteFont>("Fonts/menufont");

            blankTexture = new Texture2D(GraphicsDevice, 1, 1);
            blankTexture.SetData(new Color[] { Color.White });

            isContentLoaded = true;

            foreach (GameScreen screen in screens)
                screen.LoadContent();
        }

        /// <summary>
        /// Unloads the content of every screen.
        /// </summary>
        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
                screen.UnloadContent();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Runs the calls queued by other threads, then updates every screen from the top down.
        /// Only the top-most screen that is on or coming on gets the input.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            List<Action> calls;
            lock (queuedCalls)
            {
                calls = new List<Action>(queuedCalls);
                queuedCalls.Clear();
            }
            foreach (Action call in calls)
                call();

            input.Update();

            // Copy the list, so screens can be added or removed while the others update.
            screensToUpdate.Clear();
            screensToUpdate.AddRange(screens);

            // While the Guide is visible no screen has the focus.
            bool otherScreenHasFocus = Guide.IsVisible;
            bool coveredByOtherScreen = false;

            while (screensToUpdate.Count > 0)
            {
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // The first active screen gets the input; the ones below it don't.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);
                        otherScreenHasFocus = true;
                    }

                    // A screen that is not a popup covers the screens below it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }
        }

        /// <summary>
        /// Draws the screens from the bottom up, skipping the hidden ones.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in screens.ToArray())
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new screen on top. Called from another thread, the screen is added on the game
        /// thread at the next update.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            // Set at once, so an ExitScreen from the same thread queues behind this call.
            screen.ScreenManager = this;

            if (QueuedFromOtherThread(() => AddScreen(screen, controllingPlayer)))
                return;

            screen.ControllingPlayer = controllingPlayer;
            screen.IsExiting = false;

            if (isContentLoaded)
                screen.LoadContent();

            screens.Add(screen);
        }

        /// <summary>
        /// Removes a screen at once, without a transition. GameScreen.ExitScreen lets it
        /// transition off first.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            if (QueuedFromOtherThread(() => RemoveScreen(screen)))
                return;

            if (isContentLoaded)
                screen.UnloadContent();

            screens.Remove(screen);
            screensToUpdate.Remove(screen);
        }

        /// <summary>
        /// A copy of the screen stack, bottom first.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Draws a translucent black full-screen quad, in its own Begin and End, to fade the
        /// screens below or dim a paused game.
        /// </summary>
        public void FadeBackBufferToBlack(float alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();
            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             Color.Black * alpha);
            spriteBatch.End();
        }

        /// <summary>
        /// Called from a thread other than the game thread, queues the call for the next update
        /// and returns true; on the game thread returns false, and the caller goes on.
        /// </summary>
        internal bool QueuedFromOtherThread(Action call)
        {
            if (Thread.CurrentThread.ManagedThreadId == gameThreadId)
                return false;

            lock (queuedCalls)
                queuedCalls.Add(call);

            return true;
        }

        #endregion
    }
}
