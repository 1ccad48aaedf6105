#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IMessageDisplay = global::Networking.IMessageDisplay;
#endregion

namespace AvatarBlockWar.Networking
{
    /// <summary>
    /// Shows short notification messages (a gamer joined or left, the session ended) over
    /// everything else. Each message stays a few seconds. The component registers itself in
    /// Game.Services as IMessageDisplay.
    /// </summary>
    class MessageDisplayComponent : DrawableGameComponent, IMessageDisplay
    {
        #region Fields

        SpriteBatch spriteBatch;
        SpriteFont font;

        /// <summary>
        /// The messages on screen, oldest first. ShowMessage may be called from any thread, so
        /// every access takes the lock.
        /// </summary>
        List<NotificationMessage> messages = new List<NotificationMessage>();
        readonly object syncObject = new object();

        static readonly TimeSpan showTime = TimeSpan.FromSeconds(4);

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public MessageDisplayComponent(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(IMessageDisplay), this);
        }

        /// <summary>
        /// Loads the font the messages are drawn with.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Game.Content.Load<SpriteFont>("Fonts/menufont");
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Ages the messages and drops those that have been shown long enough.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            lock (syncObject)
            {
                foreach (NotificationMessage message in messages)
                    message.Age += gameTime.ElapsedGameTime;

                messages.RemoveAll(message => message.Age >= showTime);
            }
        }

        /// <summary>
        /// Draws the messages at the top right of the screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            lock (syncObject)
            {
                if (messages.Count == 0)
                    return;

                const float scale = 0.8f;
                Vector2 position = new Vector2(GraphicsDevice.Viewport.Width - 128, 0);

                spriteBatch.Begin();

                for (int i = 0; i < messages.Count; i++)
                {
                    NotificationMessage message = messages[i];

                    position.Y = 72 + i * font.LineSpacing * scale;

                    // Right-aligned: the origin is the text's right edge.
                    Vector2 origin = new Vector2(font.MeasureString(message.Text).X, 0);

                    spriteBatch.DrawString(font, message.Text, position + Vector2.One, Color.Black,
                                           0, origin, scale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(font, message.Text, position, Color.White,
                                           0, origin, scale, SpriteEffects.None, 0);
                }

                spriteBatch.End();
            }
        }

        #endregion

        #region IMessageDisplay

        /// <summary>
        /// Queues a message; the text is string.Format(message, parameters).
        /// </summary>
        public void ShowMessage(string message, params object[] parameters)
        {
            string formattedMessage = string.Format(message, parameters);

            lock (syncObject)
            {
                messages.Add(new NotificationMessage(formattedMessage));
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// One message on screen.
        /// </summary>
        class NotificationMessage
        {
            public string Text;
            public TimeSpan Age;

            public NotificationMessage(string text)
            {
                Text = text;
                Age = TimeSpan.Zero;
            }
        }

        #endregion
    }
}
