using System;
using Microsoft.Xna.Framework;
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
        /// True when ExitScreen came before the screen was fully on.
        /// </summary>
        bool exitPending;

        /// <summary>
        /// Constructor.
        /// </summary>
        public MapBusyScreen(string message)
            : base(message, false)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// A save often ends before the screen has even come on. The exit then waits until the
        /// screen is fully on, so the player sees it.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (IsExiting && ScreenState == ScreenState.TransitionOn)
            {
                exitPending = true;
                IsExiting = false;
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (exitPending && ScreenState == ScreenState.Active)
            {
                exitPending = false;
                IsExiting = true;
            }
        }

        /// <summary>
        /// The player waits until the save is done.
        /// </summary>
        public override void HandleInput(InputState input)
        {
        }
    }
}
