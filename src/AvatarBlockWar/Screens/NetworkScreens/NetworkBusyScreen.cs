#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;
#endregion

namespace AvatarBlockWar.Screens.NetworkScreens
{
    /// <summary>
    /// A popup shown while a network operation (create, find, join) runs in the background. It
    /// polls the operation's IAsyncResult, raises OperationCompleted once when it has completed,
    /// and exits.
    /// </summary>
    class NetworkBusyScreen : GameScreen
    {
        #region Fields

        const string BusyText = "Please wait";

        IAsyncResult asyncResult;

        #endregion

        #region Events

        public event EventHandler<OperationCompletedEventArgs> OperationCompleted;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor. The operation is only polled in Update, so a handler attached after
        /// construction still sees the completion.
        /// </summary>
        public NetworkBusyScreen(IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;

            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.1);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Checks whether the operation has completed.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (asyncResult != null && asyncResult.IsCompleted)
            {
                // Cleared first, so the event is raised once only.
                IAsyncResult completedResult = asyncResult;
                asyncResult = null;

                if (OperationCompleted != null)
                    OperationCompleted(this, new OperationCompletedEventArgs(completedResult));

                ExitScreen();
            }
        }

        /// <summary>
        /// Draws the busy text in a box in the middle of the screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.spriteBatch;
            SpriteFont font = ScreenManager.font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            Vector2 textSize = font.MeasureString(BusyText);
            Vector2 textPosition = (new Vector2(viewport.Width, viewport.Height) - textSize) / 2;

            const int hPad = 32;
            const int vPad = 16;
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - hPad,
                                                          (int)textPosition.Y - vPad,
                                                          (int)textSize.X + hPad * 2,
                                                          (int)textSize.Y + vPad * 2);

            spriteBatch.Begin();
            spriteBatch.Draw(ScreenManager.blankTexture, backgroundRectangle, Color.Black * 0.8f * TransitionAlpha);
            spriteBatch.DrawString(font, BusyText, textPosition, Color.White * TransitionAlpha);
            spriteBatch.End();
        }

        #endregion
    }

    /// <summary>
    /// Event arguments that carry the IAsyncResult of a completed network operation.
    /// </summary>
    class OperationCompletedEventArgs : EventArgs
    {
        public OperationCompletedEventArgs(IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;
        }

        /// <summary>
        /// Gets the IAsyncResult of the operation that has completed.
        /// </summary>
        public IAsyncResult AsyncResult
        {
            get { return asyncResult; }
        }
        IAsyncResult asyncResult;
    }
}
