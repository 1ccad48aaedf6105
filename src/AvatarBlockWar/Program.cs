using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using AvatarBlockWar.MapObjects;

namespace AvatarBlockWar
{
    /// <summary>
    /// The start of the game, and the settings and shared objects that the screens and the game
    /// logic read.
    /// </summary>
    public static class Program
    {
        #region Fields

        /// <summary>
        /// The XACT engine, banks and cue of the menu music.
        /// </summary>
        public static AudioEngine audioEngine;
        public static WaveBank waveBank;
        public static SoundBank soundBank;
        public static Cue menuMusic;

        /// <summary>
        /// The device the maps are stored on, chosen at start-up.
        /// </summary>
        public static StorageDevice commonStorageDevice;

        /// <summary>
        /// The map being built or played.
        /// </summary>
        public static BlockMap3D currentBlockMap3D;

        /// <summary>
        /// The name of the map being built, or of the saved map a game is played on.
        /// </summary>
        public static string selectedMapName = "";
        public static int selectedMap;

        /// <summary>
        /// The terrain of a new map: 0 to 3, an index into NewMapScreen.terrainTypes.
        /// </summary>
        public static byte terrainType;

        /// <summary>
        /// True when a game is played on the saved map selectedMapName instead of a new one.
        /// </summary>
        public static bool useCustomMap;

        /// <summary>
        /// The lives each team starts a game with.
        /// </summary>
        public static int numberOfLives = 10;

        /// <summary>
        /// The team of the first gamer in a network game; flips each game.
        /// </summary>
        public static bool isNative;

        /// <summary>
        /// True while the player flies instead of walking.
        /// </summary>
        public static bool freeFlightCamera;

        public static bool vibrationOff;

        /// <summary>
        /// Inverted look axes, one entry per player index.
        /// </summary>
        public static bool[] invertedAxisX = new bool[4];
        public static bool[] invertedAxisY = new bool[4];

        #endregion


        #region Main

        /// <summary>
        /// The main entry point for the game.
        /// </summary>
        static void Main(string[] args)
        {
            using (GameEngine game = new GameEngine())
            {
                game.Run();
            }
        }

        #endregion
    }
}
