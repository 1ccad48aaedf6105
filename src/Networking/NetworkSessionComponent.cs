#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using ScreenManagement;
using AvatarBlockWar.Screens.MenuScreens;
using IMessageDisplay = global::Networking.IMessageDisplay;
#endregion

namespace AvatarBlockWar.Networking
{
    /// <summary>
    /// Pairs up with a network session: it updates the session every frame, shows a message when
    /// a gamer joins or leaves, and returns to the main menu when the session ends or the player
    /// leaves it. There is at most one at a time, found through Game.Components.
    /// </summary>
    public class NetworkSessionComponent : GameComponent
    {
        #region Constants

        const string MessageGamerJoined = "{0} joined";
        const string MessageGamerLeft = "{0} left";
        const string MessageHostEndedSession = "The host ended the session";
        const string MessageRemovedByHost = "The host removed you from the session";
        const string MessageLostConnection = "Lost connection to the session";
        const string ConfirmEndSession = "Are you sure you want to end this session?";
        const string ConfirmLeaveSession = "Are you sure you want to leave this session?";

        #endregion

        #region Fields

        ScreenManager screenManager;
        NetworkSession networkSession;
        IMessageDisplay messageDisplay;

        /// <summary>
        /// The screens that were up when the session was left. The session is disposed only once
        /// they are all gone, because the game logic reads the session's gamers until it is
        /// unloaded.
        /// </summary>
        GameScreen[] screensToRemove;

        #endregion

        #region Initialization

        /// <summary>
        /// The constructor is private: sessions get their component through Create.
        /// </summary>
        NetworkSessionComponent(ScreenManager screenManager, NetworkSession networkSession)
            : base(screenManager.Game)
        {
            this.screenManager = screenManager;
            this.networkSession = networkSession;

            networkSession.GamerJoined += GamerJoined;
            networkSession.GamerLeft += GamerLeft;
            networkSession.SessionEnded += SessionEnded;
        }

        /// <summary>
        /// Creates the component for a new session and adds it to the game.
        /// </summary>
        public static void Create(ScreenManager screenManager, NetworkSession networkSession)
        {
            Game game = screenManager.Game;

            game.Components.Add(new NetworkSessionComponent(screenManager, networkSession));
        }

        /// <summary>
        /// Finds the message display, which is optional.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            messageDisplay = (IMessageDisplay)Game.Services.GetService(typeof(IMessageDisplay));
        }

        #endregion

        #region Update

        /// <summary>
        /// Updates the session. Its events (joins, leaves, the session ending) are raised from
        /// here and from the network game logic, which updates the session too.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (screensToRemove != null)
            {
                // The session has been left: dispose it once the old screens have unloaded.
                GameScreen[] screens = screenManager.GetScreens();

                if (!screensToRemove.Any(screen => screens.Contains(screen)))
                    DisposeSession();

                return;
            }

            try
            {
                networkSession.Update();
            }
            catch (Exception)
            {
                ShowMessage(MessageLostConnection);
                EndSession(null);
            }
        }

        #endregion

        #region Session Events

        /// <summary>
        /// Event handler for a gamer joining the session.
        /// </summary>
        void GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            ShowMessage(MessageGamerJoined, e.Gamer.Gamertag);
        }

        /// <summary>
        /// Event handler for a gamer leaving the session.
        /// </summary>
        void GamerLeft(object sender, GamerLeftEventArgs e)
        {
            ShowMessage(MessageGamerLeft, e.Gamer.Gamertag);
        }

        /// <summary>
        /// Event handler for the session ending: says why and goes back to the main menu.
        /// </summary>
        void SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            switch (e.EndReason)
            {
                case NetworkSessionEndReason.ClientSignedOut:
                    break;
                case NetworkSessionEndReason.HostEndedSession:
                    ShowMessage(MessageHostEndedSession);
                    break;
                case NetworkSessionEndReason.RemovedByHost:
                    ShowMessage(MessageRemovedByHost);
                    break;
                default:
                    ShowMessage(MessageLostConnection);
                    break;
            }

            EndSession(null);
        }

        /// <summary>
        /// Shows a message if there is a message display.
        /// </summary>
        void ShowMessage(string message, params object[] parameters)
        {
            if (messageDisplay != null)
                messageDisplay.ShowMessage(message, parameters);
        }

        #endregion

        #region Leaving the Session

        /// <summary>
        /// Chooses the gamers that create or search for a session: the signed-in gamer of the
        /// player who chose it. In a local session the others join in the lobby.
        /// </summary>
        public static IEnumerable<SignedInGamer> ChooseGamers(NetworkSessionType sessionType, PlayerIndex playerIndex)
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>(1);
            SignedInGamer gamer = Gamer.SignedInGamers[playerIndex];

            if (gamer != null)
                gamers.Add(gamer);

            return gamers;
        }

        /// <summary>
        /// Asks the player to confirm leaving the current session; the host's leaving ends it for
        /// everybody.
        /// </summary>
        public static void LeaveSession(ScreenManager screenManager, PlayerIndex playerIndex)
        {
            NetworkSessionComponent self = FindSessionComponent(screenManager.Game);

            if (self == null)
                return;

            string message = self.networkSession.IsHost ? ConfirmEndSession : ConfirmLeaveSession;
            MessageBoxScreen confirmMessageBox = new MessageBoxScreen(message);

            // EndSession does nothing if the session has ended while the box was up.
            confirmMessageBox.Accepted += (sender, e) => self.EndSession(e.PlayerIndex);

            screenManager.AddScreen(confirmMessageBox, playerIndex);
        }

        /// <summary>
        /// There are no invites on the desktop: accepting one just leaves any current session.
        /// </summary>
        public static void InviteAccepted(ScreenManager screenManager, InviteAcceptedEventArgs e)
        {
            NetworkSessionComponent self = FindSessionComponent(screenManager.Game);

            if (self != null)
                self.EndSession(null);
        }

        /// <summary>
        /// Goes back to the background and the main menu. The session stops being updated now
        /// and is disposed (which ends it for the others if this machine hosts) once the screens
        /// that still use it have unloaded.
        /// </summary>
        void EndSession(PlayerIndex? playerIndex)
        {
            if (screensToRemove != null)
                return;

            // The main menu needs a controlling player; without one, the first local gamer's.
            if (!playerIndex.HasValue)
            {
                try
                {
                    foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                    {
                        playerIndex = gamer.SignedInGamer.PlayerIndex;
                        break;
                    }
                }
                catch (Exception)
                {
                }
            }

            screensToRemove = screenManager.GetScreens();

            LoadingScreen.Load(screenManager, false, playerIndex ?? PlayerIndex.One,
                               new BackgroundScreen(), new MainMenuScreen());
        }

        /// <summary>
        /// Disposes the session and removes this component from the game.
        /// </summary>
        void DisposeSession()
        {
            networkSession.GamerJoined -= GamerJoined;
            networkSession.GamerLeft -= GamerLeft;
            networkSession.SessionEnded -= SessionEnded;

            if (!networkSession.IsDisposed)
                networkSession.Dispose();

            Game.Components.Remove(this);
        }

        /// <summary>
        /// The component of the current session, or null. A session that has been left but not
        /// yet disposed no longer counts.
        /// </summary>
        static NetworkSessionComponent FindSessionComponent(Game game)
        {
            return game.Components.OfType<NetworkSessionComponent>()
                       .FirstOrDefault(component => component.screensToRemove == null);
        }

        #endregion
    }
}
