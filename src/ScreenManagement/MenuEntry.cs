#region File Description
//-----------------------------------------------------------------------------
// MenuEntry.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace ScreenManagement
{
    /// <summary>
    /// A single entry in a MenuScreen: a line of text that raises Selected when chosen. The
    /// selected entry is drawn in yellow and pulses.
    /// </summary>
    public class MenuEntry
    {
        #region Fields

        /// <summary>
        /// Fades in when the entry is selected and out when it is not, from 0 to 1.
        /// </summary>
        float selectionFade;

        #endregion

        #region Properties

        /// <summary>
        /// The text of this entry.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The top-left corner of the text, set by the menu every frame.
        /// </summary>
        public Vector2 Position { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the entry is chosen.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;

        /// <summary>
        /// Raises the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            Text = text;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Fades the selection in or out, over about a quarter of a second.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }

        /// <summary>
        /// Draws the entry with a shadow, inside the batch the menu has already begun.
        /// </summary>
        public virtual void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            SpriteBatch spriteBatch = screen.ScreenManager.spriteBatch;
            SpriteFont font = screen.ScreenManager.font;

            Color color = isSelected ? Color.Yellow : Color.White;

            // The selected entry pulses in size.
            double time = gameTime.TotalGameTime.TotalSeconds;
            float pulsate = (float)Math.Sin(time * 6) + 1;
            float scale = 1 + pulsate * 0.05f * selectionFade;

            spriteBatch.DrawString(font, Text, Position + Vector2.One,
                                   Color.DarkGray * screen.TransitionAlpha,
                                   0, Vector2.Zero, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, Text, Position,
                                   color * screen.TransitionAlpha,
                                   0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// The height of this entry's row.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            return screen.ScreenManager.font.LineSpacing;
        }

        #endregion
    }
}
