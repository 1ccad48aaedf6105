#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using ScreenManagement;
using AvatarBlockWar.DataStorage;
using AvatarBlockWar.Networking;
using AvatarBlockWar.Screens.GameScreens;
using AvatarBlockWar.Screens.MenuScreens;
#endregion

namespace AvatarBlockWar.Screens.LobbyScreens
{
    /// <summary>
    /// The lobby of a single player game (a Local session). It shows the game settings (lives and
    /// map) and the gamers; other local players join with X, and the game starts for everybody
    /// when a gamer chooses Start. It is added with no controlling player, so every local gamer
    /// gives input. The network lobby derives from it.
    /// </summary>
    public class LocalGameLobbyScreen : MenuScreen
    {
        #region Fields

        const string LocalLobbyTitle = "SINGLE PLAYER GAME";
        protected const string LivesText = "Lives: ";
        protected const string MapText = "Map: ";
        const string StartGameText = "Start the game";
        const string GamersText = "GAMERS";
        const string HostText = " (host)";
        const string JoinText = "Join";

        /// <summary>
        /// The numbers of lives a team can start with.
        /// </summary>
        static readonly int[] livesChoices = { 1, 3, 5, 10, 20, 50 };

        protected NetworkSession networkSession;

        /// <summary>
        /// The GameplayScreen mode this lobby starts: 1 local, 2 network.
        /// </summary>
        byte gameMode;

        /// <summary>
        /// The maps to choose from: the terrain types, then the saved maps.
        /// </summary>
        List<string> mapChoices;
        int currentMapChoice;

        MenuEntry livesMenuEntry;
        MenuEntry mapMenuEntry;

        Texture2D xButtonTexture;
        Texture2D xKeyTexture;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public LocalGameLobbyScreen(NetworkSession networkSession)
            : this(networkSession, LocalLobbyTitle, 1)
        {
        }

        /// <summary>
        /// Builds the menu: only the host changes the settings and starts the game; everybody
        /// can leave.
        /// </summary>
        protected LocalGameLobbyScreen(NetworkSession networkSession, string title, byte gameMode)
            : base(title)
        {
            this.networkSession = networkSession;
            this.gameMode = gameMode;

            if (networkSession.IsHost)
            {
                LoadMapChoices();

                livesMenuEntry = new MenuEntry("");
                mapMenuEntry = new MenuEntry("");
                MenuEntry startMenuEntry = new MenuEntry(StartGameText);

                livesMenuEntry.Selected += LivesMenuEntrySelected;
                mapMenuEntry.Selected += MapMenuEntrySelected;
                startMenuEntry.Selected += StartMenuEntrySelected;

                menuEntries.Add(livesMenuEntry);
                menuEntries.Add(mapMenuEntry);
                menuEntries.Add(startMenuEntry);

                ApplyMapChoice();
                SetMenuEntryText();
            }

            MenuEntry leaveMenuEntry = new MenuEntry(networkSession.IsHost ? Resources.EndSession
                                                                           : Resources.LeaveSession);
            leaveMenuEntry.Selected += OnCancel;
            menuEntries.Add(leaveMenuEntry);
        }

        /// <summary>
        /// Loads the join button textures.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            xButtonTexture = ScreenManager.Game.Content.Load<Texture2D>("MenuTextures/xboxControllerButtonX");
            xKeyTexture = ScreenManager.Game.Content.Load<Texture2D>("MenuTextures/xKey");
        }

        /// <summary>
        /// Lists the terrain types and the saved maps, and selects the map of the last game.
        /// </summary>
        void LoadMapChoices()
        {
            mapChoices = new List<string>(NewMapScreen.terrainTypes);

            // Null when there is no storage device; the names carry the ".map" extension.
            string[] mapNames = MapDataStorage.GetMapNames(Program.commonStorageDevice);
            if (mapNames != null)
            {
                foreach (string mapName in mapNames)
                    mapChoices.Add(System.IO.Path.GetFileNameWithoutExtension(mapName));
            }

            currentMapChoice = Program.terrainType;

            if (Program.useCustomMap)
            {
                int savedMap = mapChoices.IndexOf(Program.selectedMapName, NewMapScreen.terrainTypes.Length);
                if (savedMap >= 0)
                    currentMapChoice = savedMap;
            }
        }

        /// <summary>
        /// Sets the Program settings the game logic reads from the chosen map.
        /// </summary>
        void ApplyMapChoice()
        {
            Program.useCustomMap = currentMapChoice >= NewMapScreen.terrainTypes.Length;

            if (Program.useCustomMap)
                Program.selectedMapName = mapChoices[currentMapChoice];
            else
                Program.terrainType = (byte)currentMapChoice;
        }

        /// <summary>
        /// Shows the current settings in the menu entries.
        /// </summary>
        void SetMenuEntryText()
        {
            livesMenuEntry.Text = LivesText + Program.numberOfLives;
            mapMenuEntry.Text = MapText + GetMapName();
        }

        /// <summary>
        /// The name of the chosen map.
        /// </summary>
        protected string GetMapName()
        {
            return mapChoices[currentMapChoice];
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Lets local players join with X, then handles the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsMenuJoinGame(null, out playerIndex))
                AddLocalGamer(playerIndex);

            base.HandleInput(input);
        }

        /// <summary>
        /// Adds the signed-in gamer of a player to the session, if not already in and there is
        /// room: at most four local gamers (one viewport each).
        /// </summary>
        void AddLocalGamer(PlayerIndex playerIndex)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[playerIndex];

            if (gamer == null || IsInSession(playerIndex) ||
                networkSession.LocalGamers.Count >= 4 ||
                networkSession.AllGamers.Count >= networkSession.MaxGamers)
                return;

            try
            {
                networkSession.AddLocalGamer(gamer);
            }
            catch (Exception)
            {
                // The session could not take the gamer; the lobby stays as it was.
            }
        }

        /// <summary>
        /// True when the player's gamer is in the session.
        /// </summary>
        bool IsInSession(PlayerIndex playerIndex)
        {
            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                if (gamer.SignedInGamer.PlayerIndex == playerIndex)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Only the gamers in the session use the menu.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            if (IsInSession(playerIndex))
                base.OnSelectEntry(entryIndex, playerIndex);
        }

        /// <summary>
        /// Leaving the lobby leaves the session (after a confirmation).
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            if (IsInSession(playerIndex))
                NetworkSessionComponent.LeaveSession(ScreenManager, playerIndex);
        }

        /// <summary>
        /// Steps through the numbers of lives.
        /// </summary>
        void LivesMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            int next = livesChoices[0];

            foreach (int lives in livesChoices)
            {
                if (lives > Program.numberOfLives)
                {
                    next = lives;
                    break;
                }
            }

            Program.numberOfLives = next;
            SetMenuEntryText();
        }

        /// <summary>
        /// Steps through the terrain types and saved maps.
        /// </summary>
        void MapMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            currentMapChoice = (currentMapChoice + 1) % mapChoices.Count;

            ApplyMapChoice();
            SetMenuEntryText();
        }

        /// <summary>
        /// Starts the game; every machine sees the session's state change in Update.
        /// </summary>
        void StartMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (networkSession.SessionState == NetworkSessionState.Lobby)
                StartGame();
        }

        /// <summary>
        /// Starts the game of the session.
        /// </summary>
        protected virtual void StartGame()
        {
            networkSession.StartGame();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Loads the game once the session is playing.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!IsExiting && networkSession.SessionState == NetworkSessionState.Playing)
            {
                // Modes 1 and 2 take their input from the session's gamers, so no controlling
                // player.
                LoadingScreen.Load(ScreenManager, true, null, new GameplayScreen(networkSession, gameMode));
            }
        }

        /// <summary>
        /// Draws the menu, the gamers in the session and the join hint.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.spriteBatch;
            SpriteFont font = ScreenManager.font;
            Color color = Color.White * TransitionAlpha;
            Vector2 position = new Vector2(700, 175);

            spriteBatch.Begin();

            spriteBatch.DrawString(font, GamersText, position, color);

            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                position.Y += font.LineSpacing;
                spriteBatch.DrawString(font, gamer.Gamertag + (gamer.IsHost ? HostText : ""),
                                       position, color, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
            }

            // The join hint goes in the bottom bar, right of the menu's own hints.
            spriteBatch.Draw(xButtonTexture, new Rectangle(700, 606, 32, 32), color);
            spriteBatch.Draw(xKeyTexture, new Rectangle(736, 606, 32, 32), color);
            spriteBatch.DrawString(font, JoinText, new Vector2(777, 608), Color.DarkGray * TransitionAlpha);
            spriteBatch.DrawString(font, JoinText, new Vector2(776, 607), color);

            spriteBatch.End();
        }

        #endregion
    }
}
