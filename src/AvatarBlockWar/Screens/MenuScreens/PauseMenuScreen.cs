#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using ScreenManagement;
using AvatarBlockWar.DataStorage;
using AvatarBlockWar.GameLogic;
using AvatarBlockWar.Networking;
#endregion

namespace AvatarBlockWar.Screens.MenuScreens
{
    /// <summary>
    /// The pause menu. It is not a popup, so the game behind it dims. In build mode (no session)
    /// it saves the map, toggles the free flight camera and quits to the main menu; in a session
    /// it leaves the game (the host ends it for everyone).
    /// </summary>
    public class PauseMenuScreen : MenuScreen
    {
        #region Fields

        MenuEntry freeFlightMenuEntry;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor. The session is null in build mode; the game logic is not needed here.
        /// </summary>
        public PauseMenuScreen(NetworkSession networkSession, GamePlayLogic gameLogic)
            : base("PAUSED")
        {
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume game");
            resumeGameMenuEntry.Selected += OnCancel;
            menuEntries.Add(resumeGameMenuEntry);

            if (networkSession == null)
            {
                MenuEntry saveMapMenuEntry = new MenuEntry("Save map");
                freeFlightMenuEntry = new MenuEntry("");
                MenuEntry quitMenuEntry = new MenuEntry("Quit to main menu");

                SetMenuEntryText();

                saveMapMenuEntry.Selected += SaveMapMenuEntrySelected;
                freeFlightMenuEntry.Selected += FreeFlightMenuEntrySelected;
                quitMenuEntry.Selected += QuitMenuEntrySelected;

                menuEntries.Add(saveMapMenuEntry);
                menuEntries.Add(freeFlightMenuEntry);
                menuEntries.Add(quitMenuEntry);
            }
            else
            {
                MenuEntry leaveSessionMenuEntry = new MenuEntry(
                    networkSession.IsHost ? Resources.EndSession : Resources.LeaveSession);

                leaveSessionMenuEntry.Selected += LeaveSessionMenuEntrySelected;

                menuEntries.Add(leaveSessionMenuEntry);
            }
        }

        /// <summary>
        /// Shows whether the free flight camera is on.
        /// </summary>
        void SetMenuEntryText()
        {
            freeFlightMenuEntry.Text = "Free flight camera: " + (Program.freeFlightCamera ? "on" : "off");
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Event handler for when the Save map entry is selected. A busy screen shows while the
        /// map is written.
        /// </summary>
        void SaveMapMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MapDataStorage.BeginSaveMapToFile(ScreenManager);
        }

        /// <summary>
        /// Event handler for when the free flight entry is selected.
        /// </summary>
        void FreeFlightMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            Program.freeFlightCamera = !Program.freeFlightCamera;

            SetMenuEntryText();
        }

        /// <summary>
        /// Event handler for when the Quit entry is selected: back to the main menu, for the
        /// player who paused.
        /// </summary>
        void QuitMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, ControllingPlayer,
                               new BackgroundScreen(), new MainMenuScreen());
        }

        /// <summary>
        /// Event handler for when the Leave or End game entry is selected.
        /// </summary>
        void LeaveSessionMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            NetworkSessionComponent.LeaveSession(ScreenManager, e.PlayerIndex);
        }

        #endregion
    }
}
