using Microsoft.Xna.Framework;

namespace Networking
{
    /// <summary>
    /// Interface that represents drawable screens that can display text messages.
    /// </summary>
    internal interface IMessageDisplay : IDrawable, IUpdateable
    {
        // Displays a text message over the screen.
        void ShowMessage(string message, params object[] parameters);
    }
}
