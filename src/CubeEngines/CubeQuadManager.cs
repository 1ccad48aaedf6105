// SYSTEM
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

// XNA
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

// GAME
using AvatarBlockWar;
using AvatarBlockWar.PlayerProfiles;

namespace CubeEngines
{
    /// <summary>
    /// CubeQuadManager and contains the methods which perform various tasks relating to CubeQuads
    /// </summary>
    public class CubeQuadManager : IDisposable
    {
        
        #region Constants And Variables

        // Constant region size
        public const short REGION_SIZE = 16;

        /// <summary>
        /// 16 * 16 * 16 = 4096 blocks fit in one region.
        /// </summary>
        public const int MAX_INSTANCE_COUNT = 4096; // 16 Region Sizes cubed

        /// <summary>
        /// This is the number of regions kept on each side of the player's region along X and Z.
        /// </summary>
        private const int XZ_PLUS_MINUS = 2;

        // The graphicsDevice
        public static GraphicsDevice graphicsDevice;

        // The effect to use
        private Effect cubeEffect;

        // The cube textures
        public Texture2D cubeTextureMap;
        public Texture2D cubeTextureNormalMap;

        // The available cube types
        public static CubeType[] cubeTypes;

        // An array of CubeQuads
        public CubeQuad[,,] cubeQuads = new CubeQuad[12, 2, 12];
        /// <summary>
        /// Fifty slots cover the whole draw window: (2 * XZ_PLUS_MINUS + 1) squared regions across
        /// X and Z, times the 2 Y layers of cubeQuads, is 5 * 5 * 2 = 50. If XZ_PLUS_MINUS or the Y
        /// size of cubeQuads grows, this array must grow too, or UpdateQuad will write past its
        /// end.
        /// </summary>
        public CubeQuad[] cubeQuadsToDraw = new CubeQuad[50];
        public int cubeQuadsToDrawCounter = 0;

        /// <summary>
        /// This value is written by the game thread in UpdateQuad and read by the update and create
        /// workers when they build a quad.
        /// </summary>
        private static Vector3 playerDirection = new Vector3( 0.0f, 0.0f, -1.0f );

        // For queued updating of CubeQuads
        private Thread updateWorkerThread;
        /// <summary>
        /// An AutoResetEvent wakes one waiting worker and then resets itself, so each Set releases
        /// at most one wait.
        /// </summary>
        private EventWaitHandle updateWaitHandle = new AutoResetEvent( false );
        private readonly object updateLockObject = new object();
        private Queue<CubeQuad> updateQueue = new Queue<CubeQuad>();

        // For queued creating of CubeQuads
        private Thread createWorkerThread;
        private EventWaitHandle createWaitHandle = new AutoResetEvent( false );
        private readonly object createLockObject = new object();
        private Queue<CubeQuad> createQueue = new Queue<CubeQuad>();

        // For queued deleting of CubeQuads
        private Thread deleteWorkerThread;
        private EventWaitHandle deleteWaitHandle = new AutoResetEvent( false );
        private readonly object deleteLockObject = new object();
        private Queue<CubeQuad> deleteQueue = new Queue<CubeQuad>();

        // For queing of update, create, delete
        private readonly object lockStateChangeObject = new object();
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for a new CubeQuadManager
        /// </summary>
        /// <param name="graphicsDevice"></param>
        /// <param name="content"></param>
        public CubeQuadManager( GraphicsDevice graphicsDevice, ContentManager content )
        {
            // Set the graphicsDevice
            CubeQuadManager.graphicsDevice = graphicsDevice;

            // Load the effect
            cubeEffect = content.Load<Effect>( "Effects/cubeEffect" );

            // Create an array containing the default cubetypes
            cubeTypes = new CubeType[62];
            // Index 0 has all-zero texture offsets and is named None.
            cubeTypes[0] = new CubeType( "None", new Vector2[3] { new Vector2( 0.0f, 0.0f ), new Vector2( 0.0f, 0.0f ), new Vector2( 0.0f, 0.0f ) }, false );
            // Each offset is a position in a 256-pixel texture map, and the tiles are 10 pixels
            // apart starting at 1. For example, column 11 / 256 is the second tile. Each type has
            // three offsets, and types such as grass use different tiles among the three.
            cubeTypes[1] = new CubeType( "Black soil", new Vector2[3] { new Vector2( (float)( 1.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 1.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 1.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[2] = new CubeType( "Brown gravel", new Vector2[3] { new Vector2( (float)( 11.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 11.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 11.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[3] = new CubeType( "Green grass", new Vector2[3] { new Vector2( (float)( 21.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 31.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 41.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[4] = new CubeType( "Landscape stone", new Vector2[3] { new Vector2( (float)( 51.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 51.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 51.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[5] = new CubeType( "Dark grass", new Vector2[3] { new Vector2( (float)( 61.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 71.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 41.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[6] = new CubeType( "Green moss", new Vector2[3] { new Vector2( (float)( 81.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 91.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 41.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[7] = new CubeType( "White sand", new Vector2[3] { new Vector2( (float)( 101.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 101.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 101.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[8] = new CubeType( "Crate fragile", new Vector2[3] { new Vector2( (float)( 111.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 111.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 111.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[9] = new CubeType( "Colored bricks", new Vector2[3] { new Vector2( (float)( 121.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 121.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 121.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[10] = new CubeType( "Red bricks", new Vector2[3] { new Vector2( (float)( 131.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 131.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 131.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[11] = new CubeType( "Gray plaster", new Vector2[3] { new Vector2( (float)( 141.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 141.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 141.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[12] = new CubeType( "Bathroom window", new Vector2[3] { new Vector2( (float)( 151.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 151.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 151.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            // This is the only type built with true as its last argument.
            cubeTypes[13] = new CubeType( "Window frame", new Vector2[3] { new Vector2( (float)( 161.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 161.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 161.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, true );
            cubeTypes[14] = new CubeType( "White rock", new Vector2[3] { new Vector2( (float)( 171.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 171.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 171.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[15] = new CubeType( "Brown rock", new Vector2[3] { new Vector2( (float)( 181.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 181.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 181.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[16] = new CubeType( "Roof tiles", new Vector2[3] { new Vector2( (float)( 191.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 191.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 191.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[17] = new CubeType( "Barrel", new Vector2[3] { new Vector2( (float)( 201.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 201.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 201.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[18] = new CubeType( "Crate ammo", new Vector2[3] { new Vector2( (float)( 211.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 211.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 211.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[19] = new CubeType( "Light sand", new Vector2[3] { new Vector2( (float)( 221.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 221.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 221.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[20] = new CubeType( "Sandstone", new Vector2[3] { new Vector2( (float)( 231.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 231.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 231.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[21] = new CubeType( "Dry sand", new Vector2[3] { new Vector2( (float)( 241.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 241.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 241.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            // This entry uses the same offsets as index 1.
            cubeTypes[22] = new CubeType( "Black rock", new Vector2[3] { new Vector2( (float)( 1.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 1.0 / 256.0 ), (float)( 1.0 / 256.0 ) ), new Vector2( (float)( 1.0 / 256.0 ), (float)( 1.0 / 256.0 ) ) }, false );
            cubeTypes[23] = new CubeType( "Stone rock", new Vector2[3] { new Vector2( (float)( 1.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 1.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 1.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[24] = new CubeType( "Gray rock", new Vector2[3] { new Vector2( (float)( 11.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 11.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 11.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[25] = new CubeType( "Stone wall", new Vector2[3] { new Vector2( (float)( 21.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 21.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 21.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[26] = new CubeType( "Crate empty", new Vector2[3] { new Vector2( (float)( 31.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 31.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 31.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[27] = new CubeType( "Broken rock", new Vector2[3] { new Vector2( (float)( 41.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 41.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 41.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[28] = new CubeType( "Grey tree", new Vector2[3] { new Vector2( (float)( 51.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 51.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 51.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[29] = new CubeType( "White wood", new Vector2[3] { new Vector2( (float)( 61.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 61.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 61.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[30] = new CubeType( "Crate first aid", new Vector2[3] { new Vector2( (float)( 71.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 71.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 71.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[31] = new CubeType( "Pebbles", new Vector2[3] { new Vector2( (float)( 81.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 81.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 81.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[32] = new CubeType( "Blue rock", new Vector2[3] { new Vector2( (float)( 91.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 91.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 91.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[33] = new CubeType( "Rough pavement", new Vector2[3] { new Vector2( (float)( 101.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 101.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 101.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[34] = new CubeType( "Orange stone", new Vector2[3] { new Vector2( (float)( 111.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 111.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 111.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[35] = new CubeType( "Dark stone", new Vector2[3] { new Vector2( (float)( 121.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 121.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 121.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[36] = new CubeType( "Blue wave stone", new Vector2[3] { new Vector2( (float)( 131.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 131.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 131.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[37] = new CubeType( "Orange bricks", new Vector2[3] { new Vector2( (float)( 141.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 141.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 141.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[38] = new CubeType( "White bricks", new Vector2[3] { new Vector2( (float)( 151.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 151.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 151.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[39] = new CubeType( "Dirty bricks", new Vector2[3] { new Vector2( (float)( 161.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 161.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 161.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[40] = new CubeType( "Light wood", new Vector2[3] { new Vector2( (float)( 171.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 171.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 171.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[41] = new CubeType( "Gray wood panel", new Vector2[3] { new Vector2( (float)( 181.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 181.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 181.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[42] = new CubeType( "Wood panel", new Vector2[3] { new Vector2( (float)( 191.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 191.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 191.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[43] = new CubeType( "Brown bark", new Vector2[3] { new Vector2( (float)( 201.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 201.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 201.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[44] = new CubeType( "Green leaves", new Vector2[3] { new Vector2( (float)( 211.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 211.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 211.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[45] = new CubeType( "Hedge", new Vector2[3] { new Vector2( (float)( 221.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 221.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 221.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[46] = new CubeType( "Tarmac", new Vector2[3] { new Vector2( (float)( 231.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 231.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 231.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[47] = new CubeType( "Grey metal", new Vector2[3] { new Vector2( (float)( 241.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 241.0 / 256.0 ), (float)( 11.0 / 256.0 ) ), new Vector2( (float)( 241.0 / 256.0 ), (float)( 11.0 / 256.0 ) ) }, false );
            cubeTypes[48] = new CubeType( "White marble", new Vector2[3] { new Vector2( (float)( 1.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 1.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 1.0 / 256.0 ), (float)( 21.0 / 256.0 ) ) }, false );
            cubeTypes[49] = new CubeType( "Sand marble", new Vector2[3] { new Vector2( (float)( 11.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 11.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 11.0 / 256.0 ), (float)( 21.0 / 256.0 ) ) }, false );
            cubeTypes[50] = new CubeType( "Floor marble", new Vector2[3] { new Vector2( (float)( 21.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 21.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 21.0 / 256.0 ), (float)( 21.0 / 256.0 ) ) }, false );
            cubeTypes[51] = new CubeType( "Plaster blocks", new Vector2[3] { new Vector2( (float)( 31.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 31.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 31.0 / 256.0 ), (float)( 21.0 / 256.0 ) ) }, false );
            cubeTypes[52] = new CubeType( "Rusted iron grip", new Vector2[3] { new Vector2( (float)( 41.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 41.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 41.0 / 256.0 ), (float)( 21.0 / 256.0 ) ) }, false );
            cubeTypes[53] = new CubeType( "Cathedral roof", new Vector2[3] { new Vector2( (float)( 51.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 51.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 51.0 / 256.0 ), (float)( 21.0 / 256.0 ) ) }, false );
            cubeTypes[54] = new CubeType( "Ancient stone", new Vector2[3] { new Vector2( (float)( 61.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 61.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 61.0 / 256.0 ), (float)( 21.0 / 256.0 ) ) }, false );
            cubeTypes[55] = new CubeType( "Straw roof", new Vector2[3] { new Vector2( (float)( 71.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 71.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 71.0 / 256.0 ), (float)( 21.0 / 256.0 ) ) }, false );
            cubeTypes[56] = new CubeType( "Mandarin garnet", new Vector2[3] { new Vector2( (float)( 81.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 81.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 81.0 / 256.0 ), (float)( 21.0 / 256.0 ) ) }, false );
            cubeTypes[57] = new CubeType( "Ridged glass", new Vector2[3] { new Vector2( (float)( 91.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 91.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 91.0 / 256.0 ), (float)( 21.0 / 256.0 ) ) }, false );
            cubeTypes[58] = new CubeType( "Old stone road", new Vector2[3] { new Vector2( (float)( 101.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 101.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 101.0 / 256.0 ), (float)( 21.0 / 256.0 ) ) }, false );
            cubeTypes[59] = new CubeType( "Marble blocks", new Vector2[3] { new Vector2( (float)( 111.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 111.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 111.0 / 256.0 ), (float)( 21.0 / 256.0 ) ) }, false );
            cubeTypes[60] = new CubeType( "Bubbly bricks", new Vector2[3] { new Vector2( (float)( 121.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 121.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 121.0 / 256.0 ), (float)( 21.0 / 256.0 ) ) }, false );
            cubeTypes[61] = new CubeType( "Power chamber", new Vector2[3] { new Vector2( (float)( 131.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 131.0 / 256.0 ), (float)( 21.0 / 256.0 ) ), new Vector2( (float)( 131.0 / 256.0 ), (float)( 21.0 / 256.0 ) ) }, false );

            // Load the textures
            cubeTextureMap = content.Load<Texture2D>( "CubeTextures/cubeTextureMap" );
            cubeTextureNormalMap = content.Load<Texture2D>( "CubeTextures/cubeTextureNormalMap" );

            // Set parameters on the effect
            cubeEffect.Parameters["cubeTextureMap"].SetValue( cubeTextureMap );
            cubeEffect.Parameters["cubeTextureNormalMap"].SetValue( cubeTextureNormalMap );

            // Create the quads
            CreateQuads();

            // Create the worker thread for updating quads and set it to a background thread.
            updateWorkerThread = new Thread( UpdateQuadsWorker );
            updateWorkerThread.IsBackground = true;
            updateWorkerThread.Start();

            // Create the worker thread for creating quads and set it to a background thread.
            createWorkerThread = new Thread( CreateQuadsWorker );
            createWorkerThread.IsBackground = true;
            createWorkerThread.Start();

            // Create the worker thread for deleting quads and set it to a background thread.
            deleteWorkerThread = new Thread( DeleteQuadsWorker );
            deleteWorkerThread.IsBackground = true;
            deleteWorkerThread.Start();
        }
        #endregion

        #region Queueing A Quad
        public void EnqueueUpdateTask( CubeQuad quad )
        {
            // Lock the updateLockObject
            lock (updateLockObject)
            {
                // Add a quad to the update queue
                updateQueue.Enqueue( quad );

                // Signal the worker thread to continue
                updateWaitHandle.Set();
            }
        }

        public void EnqueueCreateTask( CubeQuad quad )
        {
            // Lock the createLockObject
            lock (createLockObject)
            {
                // Add a quad to the create queue
                createQueue.Enqueue( quad );

                // Signal the worker thread to continue
                createWaitHandle.Set();
            }
        }

        public void EnqueueDeleteTask( CubeQuad quad )
        {
            // Lock the deleteLockObject
            lock (deleteLockObject)
            {
                // Add a quad to the delete queue
                deleteQueue.Enqueue( quad );

                // Signal the worker thread to continue
                deleteWaitHandle.Set();
            }
        }
        #endregion

        #region Creating and updating the quads
        /// <summary>
        /// Creates all the quads
        /// </summary>
        public void CreateQuads()
        {
            // counterX becomes the first index and counterZ the third; each starts again at 0 for
            // every row and layer, and both wrap at 12. A map up to 12 * 16 = 192 blocks wide and
            // deep fills each slot once. counterY never wraps, so a map taller than 2 * 16 = 32
            // blocks throws an IndexOutOfRangeException here.
            int counterX = 0;
            int counterY = 0;
            int counterZ = 0;

            // Go through all of the region quads
            for ( int y = 0; y < Program.currentBlockMap3D.mapHeightY; y += REGION_SIZE )
            {
                counterZ = 0;
                for ( int z = 0; z < Program.currentBlockMap3D.mapDepthZ; z += REGION_SIZE )
                {
                    counterX = 0;
                    for ( int x = 0; x < Program.currentBlockMap3D.mapWidthX; x += REGION_SIZE )
                    {
                        // Create the quad in its startingPosition
                        cubeQuads[counterX, counterY, counterZ] = new CubeQuad( x, z, y );

                        // Increment the counterX
                        counterX++;

                        // If we're out of range wrap the counters
                        if (counterX >= 12) counterX = 0;
                    }

                    // Increment the counterZ
                    counterZ++;

                    // If we're out of range wrap the counters
                    if (counterZ >= 12) counterZ = 0;
                }

                // Increment the counterY
                counterY++;
            }
        }

        /// <summary>
        /// Update and add all of the relevant CubeQuads to the drawList
        /// </summary>
        public void UpdateQuad( HumanPlayerProfile player )
        {
            // Reset the counter
            cubeQuadsToDrawCounter = 0;

            // Set the cameraPosition
            CubeQuad.cameraPosition = player.camera.cameraPosition;

            // Set the playerDirection
            playerDirection = player.playerDirection;
            
            // Work out the box to use for the selection area of the cube
            Vector3 position = player.cubeSelectionMenu.selectedBlock * Program.currentBlockMap3D.cubeSize;
            // The box starts 10 units below the selected block's world position on each axis and
            // spans 60 units. Regions it touches are rebuilt, so edits near region borders refresh
            // both neighbours.
            Vector3 minCorner = new Vector3( position.X - 10, position.Y - 10, position.Z - 10 );
            Vector3 maxCorner = new Vector3( minCorner.X + 60, minCorner.Y + 60, minCorner.Z + 60 );
            BoundingBox quadBox = new BoundingBox( minCorner, maxCorner );

            // Work out the x and z of the quad the camera is standing on just once
            int quadX = ( (int)player.playerPosition.X / Program.currentBlockMap3D.cubeSize ) / CubeQuadManager.REGION_SIZE;
            int quadZ = ( (int)player.playerPosition.Z / Program.currentBlockMap3D.cubeSize ) / CubeQuadManager.REGION_SIZE;
            int quadY = ( (int)player.playerPosition.Y / Program.currentBlockMap3D.cubeSize ) / CubeQuadManager.REGION_SIZE;

            // Work out the maximum sizes of the X and Z for the box of reigons to draw
            int minQuadX = quadX - XZ_PLUS_MINUS;
            int minQuadZ = quadZ - XZ_PLUS_MINUS;
            int maxQuadX = quadX + XZ_PLUS_MINUS;
            int maxQuadZ = quadZ + XZ_PLUS_MINUS;

            // Work out the directions of the loops
            int xStep = 1;
            int zStep = 1;
            int yStep = 1;

            // The loop direction follows the sign of the player's facing. A negative component
            // walks that axis from index 11 down to 0, so the order of queued tasks and of the
            // draw list changes with where the player looks.
            if ( player.playerDirection.Z < 0 ) zStep = -1;
            if ( player.playerDirection.X < 0 ) xStep = -1;
            // The height is a fixed world-space value and is not derived from REGION_SIZE or
            // cubeSize.
            if ( player.camera.cameraPosition.Y > 640 ) yStep = -1; // 160 * 4

            int z = 0;
            int x = 0;
            int y = 0;

            // Set the quad index states around the camera to stay created or create them
            if ( xStep < 0 ) x = 11; else x = 0;
            if ( zStep < 0 ) z = 11; else z = 0;
            // Index 1 is the upper of the two Y layers. When the camera is above the height tested
            // earlier, the layers are walked from the top down.
            if ( yStep < 0 ) y = 1; else y = 0;

            // Go through all of the region quads
            for ( int yIndex = y; (yStep > 0 ? yIndex < 2 : yIndex >= 0); yIndex += yStep )
            {
                for ( int xIndex = x; (xStep > 0 ? xIndex < 12 : xIndex >= 0); xIndex += xStep )
                {
                    for ( int zIndex = z; (zStep > 0 ? zIndex < 12 : zIndex >= 0); zIndex += zStep )
                    {
                        // The state is always read under lockStateChangeObject, because workers
                        // change it from other threads.
                        QuadState currentState;

                        // A map smaller than 12 x 2 x 12 regions leaves the slots past its edge empty
                        if ( cubeQuads[xIndex, yIndex, zIndex] == null ) continue;
                        
                        // Check it's within the area to be drawn
                        if ( xIndex >= minQuadX && xIndex <= maxQuadX && zIndex >= minQuadZ && zIndex <= maxQuadZ )
                        {   
                            // Check to see that the quad is in the process of being created or already created
                            lock ( lockStateChangeObject )
                            {
                                // Check it's not been created and create it if not
                                currentState = cubeQuads[xIndex, yIndex, zIndex].currentState;

                                // Checking and setting the state under one lock keeps a quad from
                                // being queued twice. It also lets a worker's final state write
                                // fall before or after this check, never in the middle of it.
                                if ( currentState == QuadState.NotCreated )
                                {
                                    // Queue the quad for creation
                                    EnqueueCreateTask( cubeQuads[xIndex, yIndex, zIndex] );

                                    // Wait for the quad to be created
                                    cubeQuads[xIndex, yIndex, zIndex].currentState = QuadState.AwaitingCreation;
                                }
                            }

                            // Check for collisions and update that cubeQuad
                            if ( quadBox.Intersects( cubeQuads[xIndex, yIndex, zIndex].quadBox ) )
                            {
                                // The state is read again here because a worker may have changed
                                // it since the lock above was released.
                                lock ( lockStateChangeObject )
                                {
                                    // Make sure it's not awaiting any other state changes
                                    currentState = cubeQuads[xIndex, yIndex, zIndex].currentState;
                                    // Any pending task blocks a new update, so a quad never sits
                                    // in two queues at once. A quad set to AwaitingCreation a few
                                    // lines above is skipped on this same pass, because the create
                                    // worker builds its buffers anyway.
                                    if ( currentState != QuadState.AwaitingUpdate && currentState != QuadState.AwaitingCreation && currentState != QuadState.AwaitingDeletion )
                                    {
                                        // Queue the quad for update
                                        EnqueueUpdateTask( cubeQuads[xIndex, yIndex, zIndex] );

                                        // Wait for the quad to be updated
                                        cubeQuads[xIndex, yIndex, zIndex].currentState = QuadState.AwaitingUpdate;
                                    }
                                }
                            }

                            // Add the cubeQuad to the list ready for drawing
                            cubeQuadsToDraw[cubeQuadsToDrawCounter++] = cubeQuads[xIndex, yIndex, zIndex];
                        }

                        // Otherwise delete it
                        else
                        {
                            lock ( lockStateChangeObject )
                            {
                                // Check it's been created and delete it if so
                                currentState = cubeQuads[xIndex, yIndex, zIndex].currentState;

                                // Only a fully Created quad is freed. A quad still waiting on a
                                // create or update task is left alone, and is picked up on a later
                                // frame once its worker has marked it Created.
                                if ( currentState == QuadState.Created )
                                {
                                    // Queue the quad for deletion
                                    EnqueueDeleteTask( cubeQuads[xIndex, yIndex, zIndex] );

                                    // Wait for the quad to be deleted
                                    cubeQuads[xIndex, yIndex, zIndex].currentState = QuadState.AwaitingDeletion;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Draw the the scene with solid cubes
        /// </summary>
        /// <param name="graphicsDevice"></param>
        public void DrawSolidCubes( GraphicsDevice graphicsDevice, Matrix view, Matrix projection )
        {
            // The frustum is built from view times projection, so it is in world space and can be
            // tested against each quad's box.
            BoundingFrustum frustum = new BoundingFrustum( view * projection );

            // Set the device renderstates
            graphicsDevice.BlendState = BlendState.Opaque;
            graphicsDevice.DepthStencilState = DepthStencilState.Default;
            // Both passes cull counter-clockwise triangles, so each quad's triangle winding
            // decides which faces are seen.
            graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

            // Specify the technique to be used
            cubeEffect.CurrentTechnique =
                cubeEffect.Techniques["CubeTechnique"];

            // Setup the Effect parameters
            cubeEffect.Parameters["View"].SetValue( view );
            cubeEffect.Parameters["Projection"].SetValue( projection );

            // Create counters for draw calls
            int primitiveCount = 0;
            int vertexCount = 0;

            // Draw each cubeQuad
            for ( int i = 0; i < cubeQuadsToDrawCounter; i++ )
            {
                // Swap in the buffers of the last rebuild, whether or not the cubeQuad is in view
                lock ( cubeQuadsToDraw[i].cubeLockObject )
                {
                    cubeQuadsToDraw[i].UploadBuffers();
                }

                //  Frustum Check
                if ( frustum.Contains( cubeQuadsToDraw[i].quadBox ) == ContainmentType.Disjoint ) continue;

                // Set the effect parameters
                cubeEffect.Parameters["World"].SetValue( cubeQuadsToDraw[i].world );
                // The camera position is the value UpdateQuad stored for this frame.
                cubeEffect.Parameters["CameraPosition"].SetValue( CubeQuad.cameraPosition );

                // Only one thread can access a cubeQuads buffers at any one time
                lock ( cubeQuadsToDraw[i].cubeLockObject )
                {
                    // Check the buffers exist
                    if ( cubeQuadsToDraw[i].solidCubeVertexBuffer == null || cubeQuadsToDraw[i].solidCubeVertexBuffer.IsDisposed ) continue;

                    // Set the buffers
                    graphicsDevice.SetVertexBuffer( cubeQuadsToDraw[i].solidCubeVertexBuffer );
                    graphicsDevice.Indices = cubeQuadsToDraw[i].solidCubeIndexBuffer;

                    // Set the counters and calculate primitive and vertex counts
                    primitiveCount = cubeQuadsToDraw[i].solidCubeIndexBuffer.IndexCount / 3;
                    vertexCount = cubeQuadsToDraw[i].solidCubeVertexBuffer.VertexCount;

                    // Begin the effect, and loop over all the effect passes.
                    cubeEffect.CurrentTechnique.Passes[0].Apply();

                    // Draw the cube
                    graphicsDevice.DrawIndexedPrimitives( PrimitiveType.TriangleList, 0, 0, vertexCount, 0, primitiveCount );
                }
            }
        }

        public void DrawTransparentCubes( GraphicsDevice graphicsDevice, Matrix view, Matrix projection )
        {
            BoundingFrustum frustum = new BoundingFrustum( view * projection );

            // Set the device renderstates
            graphicsDevice.BlendState = BlendState.NonPremultiplied;
            graphicsDevice.DepthStencilState = DepthStencilState.Default;
            graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

            // Specify the technique to be used
            cubeEffect.CurrentTechnique =
                cubeEffect.Techniques["CubeTechnique"];

            // Setup the Effect parameters
            cubeEffect.Parameters["View"].SetValue( view );
            cubeEffect.Parameters["Projection"].SetValue( projection );

            // Create counters for draw calls
            int primitiveCount = 0;
            int vertexCount = 0;

            // Draw each cubeQuad
            for ( int i = 0; i < cubeQuadsToDrawCounter; i++ )
            {
                //  Frustum Check
                if ( frustum.Contains( cubeQuadsToDraw[i].quadBox ) == ContainmentType.Disjoint ) continue;

                // Set the effect parameters
                cubeEffect.Parameters["World"].SetValue( cubeQuadsToDraw[i].world );
                cubeEffect.Parameters["CameraPosition"].SetValue( CubeQuad.cameraPosition );

                // Only one thread can access a cubeQuads buffers at any one time
                lock ( cubeQuadsToDraw[i].cubeLockObject )
                {
                    // Check the buffers exist
                    if ( cubeQuadsToDraw[i].transparentCubeVertexBuffer == null || cubeQuadsToDraw[i].transparentCubeVertexBuffer.IsDisposed ) continue;

                    // Set the buffers
                    graphicsDevice.SetVertexBuffer( cubeQuadsToDraw[i].transparentCubeVertexBuffer );
                    graphicsDevice.Indices = cubeQuadsToDraw[i].transparentCubeIndexBuffer;

                    // Set the counters and calculate primitive and vertex counts
                    primitiveCount = cubeQuadsToDraw[i].transparentCubeIndexBuffer.IndexCount / 3;
                    vertexCount = cubeQuadsToDraw[i].transparentCubeVertexBuffer.VertexCount;

                    // Begin the effect, and loop over all the effect passes.
                    cubeEffect.CurrentTechnique.Passes[0].Apply();

                    // Draw the cube
                    graphicsDevice.DrawIndexedPrimitives( PrimitiveType.TriangleList, 0, 0, vertexCount, 0, primitiveCount );
                }
            }
        }
        #endregion
        
        #region Worker Threads
        /// <summary>
        /// Worker thread that controls updating vertex and index buffers
        /// </summary>
        public void UpdateQuadsWorker()
        {
            // The worker exits only when it dequeues a null. Quads queued before that null are
            // still processed, so shutdown drains the queue first.
            while ( true )
            {
                // Create a quad
                CubeQuad cubeQuad = null;

                // Lock the queue object and try and find a quad with pending changes
                lock ( updateLockObject )
                {
                    // Check if there's any cubes to update on the queue
                    if ( updateQueue.Count > 0 )
                    {
                        // Dequeue a cube
                        cubeQuad = updateQueue.Dequeue();

                        // Check if it's a kill signal
                        if ( cubeQuad == null )
                        {
                            // We're done here
                            return;
                        }
                    }
                }

                // If there's a cube to be updated then do so
                if ( cubeQuad != null )
                {
                    // Update the quad
                    cubeQuad.UpdateQuad( playerDirection );

                    // Mark it as updated
                    lock ( lockStateChangeObject )
                    {
                        // Mark it as created
                        cubeQuad.currentState = QuadState.Created;
                    }
                }

                // Otherwise wait a second until we're reloaded
                else
                {
                    // The timeout bounds the wait to one second. A signal is stored by the
                    // AutoResetEvent, so a Set that arrives while the queue is being drained is
                    // not lost.
                    updateWaitHandle.WaitOne( 1000 );
                }
            }
        }

        /// <summary>
        /// Worker thread that controls creating vertex and index buffers
        /// </summary>
        public void CreateQuadsWorker()
        {
            while ( true )
            {
                // Create a quad
                CubeQuad cubeQuad = null;

                // Lock the queue object and try and find a quad with pending changes
                lock ( createLockObject )
                {
                    // Check if there's any cubes to update on the queue
                    if ( createQueue.Count > 0 )
                    {
                        // Dequeue a cube
                        cubeQuad = createQueue.Dequeue();

                        // Check if it's a kill signal
                        if ( cubeQuad == null )
                        {
                            // We're done here
                            return;
                        }
                    }
                }

                // If there's a cube to be updated then do so
                if ( cubeQuad != null )
                {
                    // Create the quad
                    cubeQuad.UpdateQuad( playerDirection );

                    // Mark it as created
                    lock ( lockStateChangeObject )
                    {
                        // Mark it as created
                        cubeQuad.currentState = QuadState.Created;
                    }
                }

                // Otherwise wait a second until we're reloaded
                else
                {
                    createWaitHandle.WaitOne( 1000 );
                }
            }
        }

        /// <summary>
        /// Worker thread that controls deleting vertex and index buffers
        /// </summary>
        public void DeleteQuadsWorker()
        {
            while ( true )
            {
                // Create a quad
                CubeQuad cubeQuad = null;

                // Lock the queue object and try and find a quad with pending changes
                lock ( deleteLockObject )
                {
                    // Check if there's any cubes to update on the queue
                    if ( deleteQueue.Count > 0 )
                    {
                        // Dequeue a cube
                        cubeQuad = deleteQueue.Dequeue();

                        // Check if it's a kill signal
                        if ( cubeQuad == null )
                        {
                            // We're done here
                            return;
                        }
                    }
                }

                // If there's a cube to be updated then do so
                if ( cubeQuad != null )
                {
                    // Delete the cubeQuad
                    cubeQuad.Dispose();

                    // Mark it as deleted
                    lock ( lockStateChangeObject )
                    {
                        // Mark it as not created
                        cubeQuad.currentState = QuadState.NotCreated;
                    }
                }

                // Otherwise wait a second until we're reloaded
                else
                {
                    deleteWaitHandle.WaitOne( 1000 );
                }
            }
        }
        #endregion

        #region Dispose pattern
        /// <summary>
        /// Destructor for CubeQuadManager
        /// </summary>
        ~CubeQuadManager()
        {
            // Calls the dispose method
            Dispose( false );
        }

        /// <summary>
        /// Implements Dispose pattern
        /// </summary>
        public void Dispose()
        {
            // Call the dispose method
            Dispose( true );

            // Tell the garbage collector to clean us up
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Disposes the CubeQuadManager and all of its children
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose( bool disposing )
        {
            // If we're disposing the CubeQuadManager then free up the memory
            if ( disposing )
            {
                // Wait for the worker thread to finish processing before disposing of the data correctly.
                EnqueueUpdateTask( null );
                EnqueueCreateTask( null );
                EnqueueDeleteTask( null );

                // Wait for the threads to join
                updateWorkerThread.Join();
                createWorkerThread.Join();
                deleteWorkerThread.Join();

                // Free up the waithandle
                updateWaitHandle.Close();
                createWaitHandle.Close();
                deleteWaitHandle.Close();

                // Dispose the quads
                CubeQuad cubeQuad;
                // GetUpperBound gives the last valid index, so the bounds here use <=.
                for ( int i = 0; i <= cubeQuads.GetUpperBound( 0 ); i++ )
                {
                    for ( int k = 0; k <= cubeQuads.GetUpperBound( 1 ); k++ )
                    {
                        for ( int j = 0; j <= cubeQuads.GetUpperBound( 2 ); j++ )
                        {
                            // Get a quad reference
                            cubeQuad = cubeQuads[i, k, j];

                            // Dispose it, where the map reached this slot
                            if ( cubeQuad != null ) cubeQuad.Dispose();
                        }
                    }
                }
            }
        }
        #endregion
    }
}
