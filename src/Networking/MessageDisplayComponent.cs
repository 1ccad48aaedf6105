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
    /// everything else. Each message fades in, stays a few seconds and fades out. The component
    /// registers itself in Game.Services as IMessageDisplay.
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

        static readonly TimeSpan fadeInTime = TimeSpan.FromSeconds(0.25);
        static readonly TimeSpan showTime = TimeSpan.FromSeconds(4);
        static readonly TimeSpan fadeOutTime = TimeSpan.FromSeconds(0.5);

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
        /// Ages the messages, slides the remaining ones up and drops those that have faded out.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            lock (syncObject)
            {
                float targetPosition = 0;
                int index = 0;

                while (index < messages.Count)
                {
                    NotificationMessage message = messages[index];

                    // Each message glides towards its slot in the list.
                    float step = Math.Min((float)gameTime.ElapsedGameTime.TotalSeconds * 4, 1);
                    message.Position += (targetPosition - message.Position) * step;
                    message.Age += gameTime.ElapsedGameTime;

                    if (message.Age < showTime + fadeOutTime)
                    {
                        index++;

                        // A fading message gives up its slot to the ones below it.
                        if (message.Age < showTime)
                            targetPosition++;
                    }
                    else
                    {
                        messages.RemoveAt(index);
                    }
                }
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

                foreach (NotificationMessage message in messages)
                {
                    float alpha = 1;

                    if (message.Age < fadeInTime)
                    {
                        alpha = (float)(message.Age.TotalSeconds / fadeInTime.TotalSeconds);
                    }
                    else if (message.Age > showTime)
                    {
                        TimeSpan fadeOut = showTime + fadeOutTime - message.Age;
                        alpha = (float)(fadeOut.TotalSeconds / fadeOutTime.TotalSeconds);
                    }

                    position.Y = 72 + message.Position * font.LineSpacing * scale;

                    // Right-aligned: the origin is the text's right edge.
                    Vector2 origin = new Vector2(font.MeasureString(message.Text).X, 0);

                    spriteBatch.DrawString(font, message.Text, position + Vector2.One, Color.Black * alpha,
                                           0, origin, scale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(font, message.Text, position, Color.White * alpha,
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
                // A new message starts below the others and slides up into place.
                messages.Add(new NotificationMessage(formattedMessage, messages.Count));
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
            public float Position;
            public TimeSpan Age;

            public NotificationMessage(string text, float position)
            {
                Text = text;
                Position = position;
                Age = TimeSpan.Zero;
            }
        }

        #endregion
    }
}
