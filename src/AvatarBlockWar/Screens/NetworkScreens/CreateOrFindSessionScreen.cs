using System;
using System.Collections.Generic;
using ScreenManagement;
using Microsoft.Xna.Framework.Net;
using AvatarBlockWar.Screens.LobbyScreens;
using Microsoft.Xna.Framework.GamerServices;

namespace AvatarBlockWar.Screens.NetworkScreens
{
    /// <summary>
    /// Menu for one network session type that offers to host a new session or search for existing
    /// ones. Only PlayerMatch and SystemLink are accepted.
    /// </summary>
    internal class CreateOrFindSessionScreen : MenuScreen
    {
        private NetworkSessionType sessionType;

        public CreateOrFindSessionScreen(NetworkSessionType sessionType)
            : base(GetMenuTitle(sessionType))
        {
            this.sessionType = sessionType;
            MenuEntry createSessionMenuEntry = new MenuEntry(Resources.CreateSession);
            MenuEntry findSessionsMenuEntry = new MenuEntry(Resources.FindSessions);
            MenuEntry backMenuEntry = new MenuEntry(Resources.Back);

            createSessionMenuEntry.Selected += CreateSessionMenuEntrySelected;
            findSessionsMenuEntry.Selected += FindSessionsMenuEntrySelected;
            backMenuEntry.Selected += OnCancel;
            menuEntries.Add(createSessionMenuEntry);
            menuEntries.Add(findSessionsMenuEntry);
            menuEntries.Add(backMenuEntry);
        }

        /// <summary>
        /// This runs inside the base constructor call, so any other session type throws
        /// NotSupportedException before the screen exists.
        /// </summary>
        private static string GetMenuTitle(NetworkSessionType sessionType)
        {
            switch (sessionType)
            {
                case NetworkSessionType.PlayerMatch:
                    return "XBOX LIVE (12 PLAYERS)";
                case NetworkSessionType.SystemLink:
                    return "SYSTEM LINK (12 PLAYERS)";
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Event handler for when the Create menu entry is selected.
        /// </summary>
        private void CreateSessionMenuEntrySelected(object sender, ScreenManagement.PlayerIndexEventArgs e)
        {
            // ControllingPlayer.Value throws if no player controls this screen. That failure, and
            // any failure to start the create, goes to the error screen instead of leaving the
            // menu handler. The session allows 12 gamers to match the title, with no private
            // slots.
            try
            {
                // Choose the gamers that will be in this session.
                IEnumerable<SignedInGamer> localGamers = Networking.NetworkSessionComponent.ChooseGamers(
                    sessionType, ControllingPlayer.Value);

                // Begin an async operation to create the session.
                IAsyncResult asyncResult = NetworkSession.BeginCreate(
                    sessionType,
                    localGamers,
                    12, 0,
                    null, null, null);

                // Show a busy screen while the create operation completes in the background.
                NetworkBusyScreen busyScreen = new NetworkBusyScreen(asyncResult);

                // The handler is attached before the busy screen is added to the manager, so it is
                // already in place whenever completion is reported.
                busyScreen.OperationCompleted += CreateSessionOperationCompleted;
                ScreenManager.AddScreen(busyScreen, ControllingPlayer);
            }
            catch (Exception ex)
            {
                NetworkErrorScreen errorScreen = new NetworkErrorScreen(ex);
                ScreenManager.AddScreen(errorScreen, ControllingPlayer);
            }
        }

        /// <summary>
        /// Event handler for when a Create Session operation completes.
        /// </summary>
        private void CreateSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                // End the async Create Session operation.
                NetworkSession networkSession = NetworkSession.EndCreate(e.AsyncResult);

                // The NetworkSessionComponent pairs up with the network session to handle
                // common maintenance tasks like processing the incoming packets.
                Networking.NetworkSessionComponent.Create(ScreenManager, networkSession);
                // The session component is created first, so packet processing is already running
                // when the lobby opens.
                ScreenManager.AddScreen(new NetworkGameLobbyScreen(networkSession), null);
            }
            catch (Exception ex)
            {
                NetworkErrorScreen errorScreen = new NetworkErrorScreen(ex);
                ScreenManager.AddScreen(errorScreen, ControllingPlayer);
            }
        }

        /// <summary>
        /// Event handler for when the Find menu entry is selected.
        /// </summary>
        private void FindSessionsMenuEntrySelected(object sender, ScreenManagement.PlayerIndexEventArgs e)
        {
            try
            {
                // Choose the gamers that will be browsing for sessions.
                IEnumerable<SignedInGamer> localGamers = Networking.NetworkSessionComponent.ChooseGamers(
                    sessionType, ControllingPlayer.Value);

                // Begin an async operation to find any available sessions.
                IAsyncResult asyncResult = NetworkSession.BeginFind(
                    sessionType, localGamers, null, null, null);

                // Show a busy screen while the find operation completes in the background.
                NetworkBusyScreen busyScreen = new NetworkBusyScreen(asyncResult);

                busyScreen.OperationCompleted += FindSessionsOperationCompleted;
                ScreenManager.AddScreen(busyScreen, ControllingPlayer);
            }
            catch (Exception ex)
            {
                NetworkErrorScreen errorScreen = new NetworkErrorScreen(ex);
                ScreenManager.AddScreen(errorScreen, ControllingPlayer);
            }
        }

        /// <summary>
        /// Event handler for when a Find Sessions operation completes.
        /// </summary>
        private void FindSessionsOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            // Every path assigns exactly one screen, so exactly one screen is added after the try:
            // the join list, the no-sessions message or the error.
            GameScreen nextScreen;

            try
            {
                // End the async Find Sessions operation.
                AvailableNetworkSessionCollection availableSessions = NetworkSession.EndFind(e.AsyncResult);

                // Check the number of sessions found
                if (availableSessions.Count == 0)
                {
                    // No screen takes an empty result, so it is disposed here. A non-empty
                    // collection is handed to JoinSessionScreen instead.
                    availableSessions.Dispose();
                    nextScreen = new MessageBoxScreen(Resources.NoSessionsFound, false);
                }
                else
                {
                    nextScreen = new JoinSessionScreen(availableSessions);
                }
            }
            catch (Exception ex)
            {
                nextScreen = new NetworkErrorScreen(ex);
            }

            ScreenManager.AddScreen(nextScreen, ControllingPlayer);
        }
    }
}
