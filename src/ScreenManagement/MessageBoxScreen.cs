#region File Description
//-----------------------------------------------------------------------------
// MessageBoxScreen.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarBlockWar;
#endregion

namespace ScreenManagement
{
    /// <summary>
    /// A popup message box that shows a message over the dimmed screens below it. Select
    /// accepts and cancel cancels; either way the box closes.
    /// </summary>
    public class MessageBoxScreen : GameScreen
    {
        #region Fields

        string message;

        #endregion

        #region Events

        public event EventHandler<PlayerIndexEventArgs> Accepted;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor for a confirmation, which shows how to answer under the message.
        /// </summary>
        public MessageBoxScreen(string message)
            : this(message, true)
        { }

        /// <summary>
        /// Constructor that lets the caller leave out the usage text.
        /// </summary>
        public MessageBoxScreen(string message, bool includeUsageText)
        {
            if (includeUsageText)
                this.message = message + Resources.MessageBoxUsage;
            else
                this.message = message;

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Accepts or cancels the message box, for the controlling player or, if it is null,
        /// any player.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                ExitScreen();
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Dims the screens below, then draws the message centred in a bordered black box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.spriteBatch;
            SpriteFont font = ScreenManager.font;

            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (viewportSize - textSize) / 2;

            const int hPad = 32;
            const int vPad = 16;

            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - hPad,
                                                          (int)textPosition.Y - vPad,
                                                          (int)textSize.X + hPad * 2,
                                                          (int)textSize.Y + vPad * 2);
            Rectangle borderRectangle = backgroundRectangle;
            borderRectangle.Inflate(2, 2);

            spriteBatch.Begin();

            spriteBatch.Draw(ScreenManager.blankTexture, borderRectangle, Color.White * TransitionAlpha);
            spriteBatch.Draw(ScreenManager.blankTexture, backgroundRectangle, Color.Black * TransitionAlpha);
            spriteBatch.DrawString(font, message, textPosition, Color.White * TransitionAlpha);

            spriteBatch.End();
        }

        #endregion
    }
}
