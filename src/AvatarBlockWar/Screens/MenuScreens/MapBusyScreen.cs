using System;
using ScreenManagement;

namespace AvatarBlockWar.Screens.MenuScreens
{
    /// <summary>
    /// A popup that shows a message while a map is saved. It takes no input; the saving code
    /// closes it with ExitScreen, which may come from the storage thread.
    /// </summary>
    public class MapBusyScreen : MessageBoxScreen
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public MapBusyScreen(string message)
            : base(message, false)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// The player waits until the save is done.
        /// </summary>
        public override void HandleInput(InputState input)
        {
        }
    }
}
