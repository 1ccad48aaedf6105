#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using ScreenManagement;
using AvatarBlockWar.DataStorage;
using AvatarBlockWar.MapObjects;
#endregion

namespace AvatarBlockWar.Screens.LobbyScreens
{
    /// <summary>
    /// The lobby of a System Link or Xbox LIVE session. The host chooses the settings and starts
    /// the game; the clients see the host's settings. NetworkGameLogic never loads a map, so when
    /// the host starts, it builds the map and sends it to every gamer before StartGame; the
    /// clients rebuild it here. Packets and state changes arrive in order, so each client has the
    /// map before it sees the session playing.
    /// </summary>
    public class NetworkGameLobbyScreen : LocalGameLobbyScreen
    {
        #region Fields

        const string NetworkLobbyTitle = "NETWORK LOBBY";
        const string WaitingText = "Waiting for the host to start the game";

        /// <summary>
        /// Packet types of the lobby, apart from those of NetworkGameLogic (ServerNetworkDataTypes).
        /// Settings: int lives, string map name. Map: int lives, bool isNative, then the cubes.
        /// </summary>
        const byte SettingsPacket = 200;
        const byte MapPacket = 201;

        /// <summary>
        /// The size of every map of the game (as LocalGameLogic and BuildMapLogic make them and
        /// MapDataStorage.LoadByteArrayFromFile reads them).
        /// </summary>
        const byte MapWidthX = 192;
        const byte MapDepthZ = 192;
        const byte MapHeightY = 32;
        const byte CubeSize = 40;

        PacketWriter packetWriter = new PacketWriter();
        PacketReader packetReader = new PacketReader();

        /// <summary>
        /// Host: what it last sent and when, so the settings are sent again when they or the
        /// gamers change, and every second for clients whose game was still ending.
        /// </summary>
        int sentLives;
        string sentMapName;
        int sentGamerCount;
        TimeSpan timeSinceSent;

        /// <summary>
        /// Client: the host's settings, null until they arrive.
        /// </summary>
        string hostSettings;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public NetworkGameLobbyScreen(NetworkSession networkSession)
            : base(networkSession, NetworkLobbyTitle, 2)
        {
        }

        #endregion

        #region Map

        /// <summary>
        /// Host: builds the chosen map, makes it the current one, sends it to every gamer and
        /// starts the game.
        /// </summary>
        protected override void StartGame()
        {
            ContentManager content = ScreenManager.Game.Content;
            byte[] cubes;

            if (Program.useCustomMap &&
                MapDataStorage.CheckIfMapExist(Program.commonStorageDevice, Program.selectedMapName))
            {
                cubes = MapDataStorage.LoadByteArrayFromFile(Program.commonStorageDevice, Program.selectedMapName);
                Program.currentBlockMap3D = BuildMap(cubes, content);
            }
            else
            {
                Program.currentBlockMap3D = new BlockMap3D(MapWidthX, MapDepthZ, MapHeightY, CubeSize,
                                                           Program.terrainType, content);
                cubes = GetCubes(Program.currentBlockMap3D);
            }

            // Program.isNative decides the teams and flips each game; the host's value is sent so
            // that gamers who joined later make the same teams.
            packetWriter.Write(MapPacket);
            packetWriter.Write(Program.numberOfLives);
            packetWriter.Write(Program.isNative);
            packetWriter.Write(cubes);
            ((LocalNetworkGamer)networkSession.Host).SendData(packetWriter, SendDataOptions.InOrder);

            base.StartGame();
        }

        /// <summary>
        /// The cubes of a map, in the order of the map files: y outermost, x innermost.
        /// </summary>
        static byte[] GetCubes(BlockMap3D blockMap3D)
        {
            byte[] cubes = new byte[MapWidthX * MapDepthZ * MapHeightY];
            int i = 0;

            for (int y = 0; y < MapHeightY; y++)
                for (int z = 0; z < MapDepthZ; z++)
                    for (int x = 0; x < MapWidthX; x++)
                        cubes[i++] = blockMap3D.GetCubeValue(x, y, z);

            return cubes;
        }

        /// <summary>
        /// Builds a map from its cubes as MapDataStorage.LoadMapFromFile does from a file.
        /// </summary>
        static BlockMap3D BuildMap(byte[] cubes, ContentManager content)
        {
            BlockMap3D blockMap3D = new BlockMap3D(MapWidthX, MapDepthZ, MapHeightY, CubeSize, 0, content);
            int i = 0;

            for (int y = 0; y < MapHeightY; y++)
                for (int z = 0; z < MapDepthZ; z++)
                    for (int x = 0; x < MapWidthX; x++)
                        blockMap3D.SetCubeValue(x, y, z, cubes[i++]);

            return blockMap3D;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Host: sends the settings when they change. Everybody: reads the lobby's packets before
        /// the base class checks whether the game has started.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (!IsExiting)
            {
                if (networkSession.IsHost)
                    SendSettings(gameTime);

                ReadPackets();
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Host: sends the lives and the map name to every gamer when they, or the number of
        /// gamers, have changed, or a second has passed.
        /// </summary>
        void SendSettings(GameTime gameTime)
        {
            string mapName = GetMapName();
            int gamerCount = networkSession.AllGamers.Count;

            timeSinceSent += gameTime.ElapsedGameTime;

            if (sentLives == Program.numberOfLives && sentMapName == mapName && sentGamerCount == gamerCount &&
                timeSinceSent < TimeSpan.FromSeconds(1))
                return;

            timeSinceSent = TimeSpan.Zero;
            sentLives = Program.numberOfLives;
            sentMapName = mapName;
            sentGamerCount = gamerCount;

            packetWriter.Write(SettingsPacket);
            packetWriter.Write(sentLives);
            packetWriter.Write(sentMapName);
            ((LocalNetworkGamer)networkSession.Host).SendData(packetWriter, SendDataOptions.InOrder);
        }

        /// <summary>
        /// Reads every packet that has arrived for the local gamers. A broadcast reaches every
        /// local gamer, and the host's own, so only the first local gamer's packets from another
        /// machine are used; the others are just emptied.
        /// </summary>
        void ReadPackets()
        {
            bool firstGamer = true;

            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                while (gamer.IsDataAvailable)
                {
                    NetworkGamer sender;
                    gamer.ReceiveData(packetReader, out sender);

                    if (firstGamer && sender != null && !sender.IsLocal)
                        ReadPacket();
                }

                firstGamer = false;
            }
        }

        /// <summary>
        /// Client: reads one packet from the host.
        /// </summary>
        void ReadPacket()
        {
            byte packetType = packetReader.ReadByte();

            if (packetType == SettingsPacket)
            {
                int lives = packetReader.ReadInt32();
                string mapName = packetReader.ReadString();

                hostSettings = LivesText + lives + Environment.NewLine + MapText + mapName;
            }
            else if (packetType == MapPacket)
            {
                Program.numberOfLives = packetReader.ReadInt32();
                Program.isNative = packetReader.ReadBoolean();

                byte[] cubes = packetReader.ReadBytes(packetReader.Length - packetReader.Position);
                Program.currentBlockMap3D = BuildMap(cubes, ScreenManager.Game.Content);
            }
        }

        /// <summary>
        /// Client: draws the host's settings under the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            if (networkSession.IsHost)
                return;

            SpriteBatch spriteBatch = ScreenManager.spriteBatch;
            SpriteFont font = ScreenManager.font;
            Color color = Color.White * TransitionAlpha;
            string text = (hostSettings != null ? hostSettings + Environment.NewLine : "") + WaitingText;

            spriteBatch.Begin();
            spriteBatch.DrawString(font, text, new Vector2(128, 300), color, 0, Vector2.Zero, 0.8f,
                                   SpriteEffects.None, 0);
            spriteBatch.End();
        }

        #endregion
    }
}
