/*
 * Shows a fixed title and a multi-line contact message on an information screen. The message is
 * drawn twice, one pixel apart, to give a drop shadow, and both copies fade with the screen
 * transition.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarBlockWar.Screens.MenuScreens
{
    /// <summary>
    /// InformationScreen provides the layout, and this class only supplies the title, the message
    /// and the text drawing.
    /// </summary>
    public class AboutUsScreen : InformationScreen
    {
        #region Initialization


        /// <summary>
        /// Constructer.
        /// </summary>
        public AboutUsScreen()
            : base()
        {
            title = "ABOUT US";
            // The lines are joined with Environment.NewLine. A doubled newline leaves a blank line
            // between the two paragraphs.
            message = "Bright Pixel Works AB is a accounting and programming" + System.Environment.NewLine +
                "company that only consist of one person. I am an accountant" + System.Environment.NewLine +
                "that started to learn programming in the beginning of 2011," + System.Environment.NewLine +
                "I have worked a little bit with html and visual basic before" + System.Environment.NewLine +
                "but that was mostly by copy and paste. I think that it is" + System.Environment.NewLine +
                "fun to make games and want to continue with that, together" + System.Environment.NewLine +
                "with one or two employees." + System.Environment.NewLine + System.Environment.NewLine +
                "Thank you for taking interest in this game and you can contact" + System.Environment.NewLine +
                "me at info@brightpixelworks.example if you have any thoughts about this" + System.Environment.NewLine +
                "game.";
        }


        /// <summary>
        /// Loads the content for this screen.
        /// </summary>
        public override void LoadSpecificContent()
        {
        }


        #endregion

        /// <summary>
        /// Draws this screens specific data.
        /// </summary>
        public override void DrawSpecificInformation(SpriteBatch spriteBatch, SpriteFont font)
        {
            // Draw the message text.
            spriteBatch.DrawString(font, message, new Vector2(134, 173),
                Color.DarkGray * TransitionAlpha, 0, Vector2.Zero, 1.25f, SpriteEffects.None, 0);
            // The dark gray copy is drawn first at (134,173), and this white copy one pixel up and
            // left sits on top of it, so the gray shows as a shadow. Both colours are multiplied
            // by TransitionAlpha and drawn at scale 1.25.
            spriteBatch.DrawString(font, message, new Vector2(133, 172),
                Color.White * TransitionAlpha, 0, Vector2.Zero, 1.25f, SpriteEffects.None, 0);

        }

    }
}
