#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using ScreenManagement;
using AvatarBlockWar.Screens.LobbyScreens;
#endregion

namespace AvatarBlockWar.Screens.NetworkScreens
{
    /// <summary>
    /// Lists the sessions that a search found, one entry per session, and joins the one chosen.
    /// The screen owns the collection of sessions and disposes it when it is removed.
    /// </summary>
    class JoinSessionScreen : MenuScreen
    {
        #region Fields

        const string JoinSessionTitle = "JOIN SESSION";

        AvailableNetworkSessionCollection availableSessions;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public JoinSessionScreen(AvailableNetworkSessionCollection availableSessions)
            : base(JoinSessionTitle)
        {
            this.availableSessions = availableSessions;

            foreach (AvailableNetworkSession availableSession in availableSessions)
            {
                // The entry shows the host and how full the session is.
                int maxGamers = availableSession.CurrentGamerCount + availableSession.OpenPublicGamerSlots;
                MenuEntry menuEntry = new MenuEntry(availableSession.HostGamertag + " (" +
                                                    availableSession.CurrentGamerCount + "/" +
                                                    maxGamers + ")");

                // The lambda keeps the session this entry stands for.
                AvailableNetworkSession session = availableSession;
                menuEntry.Selected += (sender, e) => AvailableSessionMenuEntrySelected(session);
                menuEntries.Add(menuEntry);
            }

            MenuEntry backMenuEntry = new MenuEntry(Resources.Back);
            backMenuEntry.Selected += OnCancel;
            menuEntries.Add(backMenuEntry);
        }

        /// <summary>
        /// Disposes the sessions found once the screen is removed (backed out of, or replaced by
        /// the game after joining).
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();

            if (availableSessions != null)
            {
                availableSessions.Dispose();
                availableSessions = null;
            }
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Starts joining the chosen session.
        /// </summary>
        void AvailableSessionMenuEntrySelected(AvailableNetworkSession availableSession)
        {
            try
            {
                // Begin an async operation to join the session.
                IAsyncResult asyncResult = NetworkSession.BeginJoin(availableSession, null, null);

                // Show a busy screen while the join operation completes in the background.
                NetworkBusyScreen busyScreen = new NetworkBusyScreen(asyncResult);

                busyScreen.OperationCompleted += JoinSessionOperationCompleted;
                ScreenManager.AddScreen(busyScreen, ControllingPlayer);
            }
            catch (Exception ex)
            {
                NetworkErrorScreen errorScreen = new NetworkErrorScreen(ex);
                ScreenManager.AddScreen(errorScreen, ControllingPlayer);
            }
        }

        /// <summary>
        /// Event handler for when a Join Session operation completes.
        /// </summary>
        void JoinSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                // End the async Join Session operation.
                NetworkSession networkSession = NetworkSession.EndJoin(e.AsyncResult);

                // As after creating a session, the session component runs before the lobby
                // opens.
                Networking.NetworkSessionComponent.Create(ScreenManager, networkSession);
                ScreenManager.AddScreen(new NetworkGameLobbyScreen(networkSession), null);
            }
            catch (Exception ex)
            {
                NetworkErrorScreen errorScreen = new NetworkErrorScreen(ex);
                ScreenManager.AddScreen(errorScreen, ControllingPlayer);
            }
        }

        #endregion
    }
}
