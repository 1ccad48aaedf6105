#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using ScreenManagement;
using AvatarBlockWar.Networking;
using AvatarBlockWar.Screens.LobbyScreens;
using AvatarBlockWar.Screens.NetworkScreens;
#endregion

namespace AvatarBlockWar.Screens.MenuScreens
{
    /// <summary>
    /// The main menu. Each entry opens its screen for the player who chose it.
    /// </summary>
    public class MainMenuScreen : MenuScreen
    {
        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen()
            : base("MAIN MENU")
        {
            MenuEntry singlePlayerMenuEntry = new MenuEntry("Single player game");
            MenuEntry systemLinkMenuEntry = new MenuEntry("System Link");
            MenuEntry xboxLiveMenuEntry = new MenuEntry("Xbox LIVE");
            MenuEntry newMapMenuEntry = new MenuEntry("New map");
            MenuEntry editMapMenuEntry = new MenuEntry("Edit map");
            MenuEntry deleteMapMenuEntry = new MenuEntry("Delete map");
            MenuEntry controllerSettingsMenuEntry = new MenuEntry("Controller settings");
            MenuEntry howToPlayMenuEntry = new MenuEntry("How to play");
            MenuEntry aboutUsMenuEntry = new MenuEntry("About us");
            MenuEntry exitMenuEntry = new MenuEntry("Exit");

            // Hook up menu event handlers.
            singlePlayerMenuEntry.Selected += SinglePlayerMenuEntrySelected;
            systemLinkMenuEntry.Selected += SystemLinkMenuEntrySelected;
            xboxLiveMenuEntry.Selected += XboxLiveMenuEntrySelected;
            newMapMenuEntry.Selected += NewMapMenuEntrySelected;
            editMapMenuEntry.Selected += EditMapMenuEntrySelected;
            deleteMapMenuEntry.Selected += DeleteMapMenuEntrySelected;
            controllerSettingsMenuEntry.Selected += ControllerSettingsMenuEntrySelected;
            howToPlayMenuEntry.Selected += HowToPlayMenuEntrySelected;
            aboutUsMenuEntry.Selected += AboutUsMenuEntrySelected;
            exitMenuEntry.Selected += ExitMenuEntrySelected;

            // Add entries to the menu.
            menuEntries.Add(singlePlayerMenuEntry);
            menuEntries.Add(systemLinkMenuEntry);
            menuEntries.Add(xboxLiveMenuEntry);
            menuEntries.Add(newMapMenuEntry);
            menuEntries.Add(editMapMenuEntry);
            menuEntries.Add(deleteMapMenuEntry);
            menuEntries.Add(controllerSettingsMenuEntry);
            menuEntries.Add(howToPlayMenuEntry);
            menuEntries.Add(aboutUsMenuEntry);
            menuEntries.Add(exitMenuEntry);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Event handler for when the System Link entry is selected.
        /// </summary>
        void SystemLinkMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreateOrFindSessionScreen(NetworkSessionType.SystemLink), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Xbox LIVE entry is selected.
        /// </summary>
        void XboxLiveMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreateOrFindSessionScreen(NetworkSessionType.PlayerMatch), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the New map entry is selected.
        /// </summary>
        void NewMapMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new NewMapScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Edit map entry is selected.
        /// </summary>
        void EditMapMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new EditMapScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Delete map entry is selected.
        /// </summary>
        void DeleteMapMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new DeleteMapScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Controller settings entry is selected.
        /// </summary>
        void ControllerSettingsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new ControllerSettingsScreen(e.PlayerIndex), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the How to play entry is selected.
        /// </summary>
        void HowToPlayMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new HowToPlayScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the About us entry is selected.
        /// </summary>
        void AboutUsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new AboutUsScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Exit entry is selected: quits the game.
        /// </summary>
        void ExitMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }

        /// <summary>
        /// Creates a Local session for a game against the computer players, with a busy screen
        /// while it is created.
        /// </summary>
        void SinglePlayerMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            try
            {
                IEnumerable<SignedInGamer> localGamers =
                    NetworkSessionComponent.ChooseGamers(NetworkSessionType.Local, e.PlayerIndex);

                IAsyncResult asyncResult = NetworkSession.BeginCreate(
                    NetworkSessionType.Local, localGamers, 4, 0, null, null, null);

                NetworkBusyScreen busyScreen = new NetworkBusyScreen(asyncResult);

                busyScreen.OperationCompleted += CreateSessionOperationCompleted;
                ScreenManager.AddScreen(busyScreen, e.PlayerIndex);
            }
            catch (Exception ex)
            {
                ScreenManager.AddScreen(new NetworkErrorScreen(ex), e.PlayerIndex);
            }
        }

        /// <summary>
        /// Ends the create, starts the session component and opens the local lobby.
        /// </summary>
        void CreateSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                NetworkSession networkSession = NetworkSession.EndCreate(e.AsyncResult);

                NetworkSessionComponent.Create(ScreenManager, networkSession);

                ScreenManager.AddScreen(new LocalGameLobbyScreen(networkSession), null);
            }
            catch (Exception ex)
            {
                ScreenManager.AddScreen(new NetworkErrorScreen(ex), ControllingPlayer);
            }
        }

        /// <summary>
        /// Cancel does nothing here, so the player is never left on the bare background. Exit
        /// leaves the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
        }

        #endregion

        #region Update

        /// <summary>
        /// Resumes the menu music that a game paused.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive && Program.menuMusic != null && Program.menuMusic.IsPaused)
                Program.menuMusic.Resume();
        }

        #endregion
    }
}
