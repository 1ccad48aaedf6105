#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using ScreenManagement;
using AvatarBlockWar.AudioManagers;
using AvatarBlockWar.PlayerProfiles;
using AvatarBlockWar.SunLight;
#endregion

namespace AvatarBlockWar.GameLogic
{
    /// <summary>
    /// GamePlayLogic is the base class for the GameLogic classes which is responsible for singleplayer- and multiplayer gameplay logic.
    /// It's used to handle gameplay settings and graphics loading in case the user has chosen any kind of game (singleplayer, multiplayer).
    /// By derivating classes we can add all desired game play logic in them.
    /// </summary>
    public abstract class GamePlayLogic : IAudioEmitter
    {
        /// <summary>
        /// 8 * 16 = 128. This value is both the minimap's width and height and its left edge in
        /// pixels.
        /// </summary>
        public const int X_OFFSET = 8 * 16;             //  our minimap is 128*128 pixels big.
        public const int Y_OFFSET = 72;

        // audio and network
        public NetworkSession networkSession;           // the networksession for the current game, can be a Host- Local or LocalNetworkSession.

        public Viewport standardViewPort;               // screen viewport for this application. (used for rendering in another viewport)
        public AudioManager audioManager;
        public Model selectionCube;                     // the cube that is highlighted when cube is selectable.

        // Textures

        public Texture2D crosshairTexture;              // texture that is showed in middle of screen to show "shooting" direction.
        public Texture2D minimapTexture;                // background texture for minimap in game.
        public Texture2D arrowTexture;                  // player representation in minimap.
        public Texture2D bloodScreenTexture;            // needed for when you shoot enemy or someone hits local player.
        public SpriteFont gameFont;                     // font used in-game.

        // Sunray effect
        public LensFlare lensFlare;                     // the lens flare around the sun.

        // Player profiles
        public List<PlayerProfile> playerProfiles;      // a player profile is added in each derivated class.

        // normal lives for most blocks
        public int numberOfNativeLives;                     // how many lives "natives" have, this decides the length of the game and also when a game should be finished.
        public int numberOfSettlerLives;                    // how many lives "settlers" have, this decides the length of the game and also when a game should be finished.

        // gameplay logic
        public bool gameHasEnded = false;                   // decide if the current game is about to end.
        public string winningTeam = "";                     // the winner of this game (updated when game has ended).

        // rendering
        Vector3 position;                               // current camera position.
        Vector3 forward;                                // current camera position's forward vector        
        Vector3 up;                                     // current camera position's up vector.
        Vector3 velocity;                               // current camera position's velocity.

        #region Graphics Properties

        /// <summary>
        /// Gets or sets current camera postion in the game.
        /// </summary>
        /// <returns>The camera position, as Vector3.</returns>
        /// <value>The position value, as Vector3.</value>
        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Gets or sets the current camera position's forward vector.
        /// </summary>
        /// <returns>The forward vector to the camera, as Vector3.</returns>
        /// <value>The Vector3 used as new camera forward vector.</value>
        public Vector3 Forward
        {
            get { return forward; }
            set { forward = value; }
        }

        /// <summary>
        /// Gets or sets the current camera position's up vector.
        /// </summary>
        /// <returns>The up vector to the camera, as Vector3.</returns>
        /// <value>The Vector3 used as new camera up vector.</value>
        public Vector3 Up
        {
            get { return up; }
            set { up = value; }
        }

        /// <summary>
        /// Gets the current camera position's velocity.
        /// </summary>
        /// <returns>The velocity aplied to the camera, as Vector3.</returns>
        /// <value>No current valid values.</value>
        public Vector3 Velocity
        {
            get { return velocity; }
            protected set { velocity = value; }
        }

        #endregion

        #region Graphics and Content

        /// <summary>
        /// GamePlayLogic Constructor responsible for preloading textures, models and instances.
        /// </summary>
        /// <param name="content">Needed for loading this class content.</param>
        /// <param name="networkSession">For passing Host, Local or LocalNetworkSession to our instance.</param>
        /// <param name="graphicsDevice">For accessing GraphicsDevice (used for handling graphics in our instance).</param>
        public GamePlayLogic(ContentManager content, NetworkSession networkSession, GraphicsDevice graphicsDevice)
        {
            // Preload
            this.networkSession = networkSession;
            // The viewport is fixed at 1280x720 whatever the back buffer size is.
            standardViewPort = new Viewport(0, 0, 1280, 720);
            // Both teams start with the same number of lives.
            numberOfNativeLives = Program.numberOfLives;                // get settings for gameplay.
            numberOfSettlerLives = Program.numberOfLives;               // get settings for gameplay.

            // Load content.
            gameFont = content.Load<SpriteFont>("Fonts/gamefont");
            selectionCube = content.Load<Model>("Tools/SelectionCube/selectionCube");
            crosshairTexture = content.Load<Texture2D>("GameTextures/crosshair");
            minimapTexture = content.Load<Texture2D>("GameTextures/minimap");
            arrowTexture = content.Load<Texture2D>("GameTextures/redArrow");
            bloodScreenTexture = content.Load<Texture2D>("GameTextures/bloodScreen");
        }
        #endregion

        #region gameplay logic

        /// <summary>
        /// Method is used in multiplayer mode (when both singleplayer and multiplayer players are in a game session),
        /// to check if the player has paused (and thus by that means stop recieving packets to the paused player from the server).
        /// </summary>
        /// <param name="gamer">The user (gamer) that could be paused.</param>
        public virtual void UpdateInPauseGame(LocalNetworkGamer gamer)
        {
            // This part is needed, if someone joins the game AFTER the network session had been established (thus no player profiles are created when pressing start).
            if (gamer.Tag == null)
                return;

            // The null check above guarantees a Tag, but a Tag of another type would make this
            // null.
            HumanPlayerProfile localProfile = gamer.Tag as HumanPlayerProfile;
            localProfile.UpdateInPauseGame();
        }

        /// <summary>
        /// This virtual method is used to check if someones lives has run out (defined at start - so if someone has died then 
        /// it means that lives for that particular team has ran out) - and - if game has ended, then game is set to "not running",
        /// and winningteam is determined by the team with lives below 0.
        /// </summary>
        /// <param name="gameTime">Needed to be a part of the Gameplay update.</param>
        public virtual void CheckIfGameHasEnded(GameTime gameTime)
        {
            // Once a game has ended, the winner is never overwritten by later calls.
            if (gameHasEnded == true)
                return;             // no need for checking if game is about to end.

            // if nativelives reach 0, then settlers are the winners (and vice versa).
            if (numberOfNativeLives <= 0)
            {
                gameHasEnded = true;
                winningTeam = "SETTLERS";
            }
            // This is a separate if, not an else. If both teams reach zero in the same call,
            // NATIVES is the result.
            if (numberOfSettlerLives <= 0)
            {
                gameHasEnded = true;
                winningTeam = "NATIVES";
            }
        }

        #endregion

        #region Draw method and helper methods

        /// <summary>
        /// Draws a 2D minimap with bottom left as startingpoint for the gameplay.
        /// </summary>
        /// <param name="spriteBatch">The SpriteBatch the minimap will be drawn from.</param>
        /// <param name="playerPosition">The player position (used for correct positioning the little arrow).</param>
        /// <param name="playerDirection">The player direction (used for correct rotation of the little arrow).</param>
        public virtual void DrawMinimap(SpriteBatch spriteBatch, Vector3 playerPosition, Vector3 playerDirection)
        {
            // Draw minimap background.
            spriteBatch.Draw(minimapTexture, new Rectangle(X_OFFSET, 520, X_OFFSET, X_OFFSET), null, new Color(70, 70, 70, 10), 0.0f, Vector2.Zero, SpriteEffects.None, 0.0f);

            // Draw red player arrow inside minimap.
            int xCurrent = (int)(playerPosition.X / 60);
            int yCurrent = (int)(playerPosition.Z / 60);

            // The distance from 128 is mirrored into the map. For example, xCurrent 10 gives |10 -
            // 128| = 118, so the arrow is drawn at x = 128 + 118 = 246.
            int minimapX = Math.Abs(xCurrent - X_OFFSET);
            int minimapY = Math.Abs(yCurrent - X_OFFSET);

            // This is the vector perpendicular to the facing direction, on the ground plane. Its
            // dot with +Z tells which side of +Z the player faces.
            Vector3 a = Vector3.Cross(playerDirection, Vector3.Up);
            float angle1 = Vector3.Dot(new Vector3(0.0f, 0.0f, 1.0f), playerDirection);
            float angle2 = Vector3.Dot(new Vector3(0.0f, 0.0f, 1.0f), a);
            // Rounding can push the dot product slightly outside [-1, 1], where Acos returns NaN.
            angle1 = MathHelper.Clamp(angle1, -1.0f, 1.0f);

            // Acos only gives 0..pi. The sign from angle2 extends this to a full turn, so facing
            // +Z gives theta 0.
            float theta = (float)Math.Acos(angle1);
            if (angle2 < 0) theta *= -1.0f;
        
            // The origin (8, 8) rotates the arrow about that point of its texture. The rotation is
            // negated to match screen-space direction.
            spriteBatch.Draw(arrowTexture, new Vector2(X_OFFSET + minimapX, 520 + minimapY), null, Color.White, -theta, new Vector2(8, 8), 1, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws a selection cube around the selected vertex. This can for instance be used for walking or destroying current block.
        /// </summary>
        /// <param name="graphicsDevice">The graphicsDevice that needs to be decided if we want to operate.</param>
        /// <param name="minPosition">The first (minimum) position in the range of the selection cube.</param>
        /// <param name="view">The view matrix for our camera.</param>
        /// <param name="projection">The projection matrix for our camera.</param>
        public virtual void DrawSelectionCube(GraphicsDevice graphicsDevice, Vector3 minPosition, Matrix view, Matrix projection)
        {
            // Create selectionCube postition and set it to be a little bigger than cubeSize.
            float halfCubeSize = Program.currentBlockMap3D.cubeSize / 2;
            Vector3 cubePosition = new Vector3(minPosition.X + halfCubeSize, minPosition.Y + halfCubeSize, minPosition.Z + halfCubeSize);
            // The extra 0.1 makes the highlight slightly larger than the block it surrounds.
            Matrix worldMatrix = Matrix.CreateScale(halfCubeSize + 0.1f) * Matrix.CreateTranslation(cubePosition);

            // Non-premultiplied blending lets the cube's alpha show the block behind it. The
            // default depth state keeps it hidden behind nearer geometry.
            graphicsDevice.BlendState = BlendState.NonPremultiplied;
            graphicsDevice.DepthStencilState = DepthStencilState.Default;

            foreach (ModelMesh mesh in selectionCube.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = worldMatrix;
                    effect.View = view;
                    effect.Projection = projection;
                    effect.SpecularColor = new Vector3(1, 1, .7f); // a kind of yellow effect ;-).
                    effect.SpecularPower = 16;
                    effect.FogEnabled = false;

                    // This runs after the specular values are set. The default lighting is applied
                    // together with them on every draw.
                    effect.EnableDefaultLighting();
                }
                mesh.Draw();
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes everything (only called when game is about to be terminated).
        /// </summary>
        public virtual void Dispose()
        {
            // the only thing we currently want to dispose manually is our audioManager.
            audioManager.Dispose(true);
        }

        #endregion

        #region Abstract Methods

        public abstract void HandlePlayerInput(LocalNetworkGamer gamer, InputState input, PlayerIndex playerIndex);

        public abstract void Update(GameTime gameTime);

        /// <summary>
        /// Called when the game state is being drawn.
        /// </summary>
        /// <param name="gameTime">A snapshot of the timing values in a game.</param>
        /// <param name="screenManager">Needed for drawing upon the menues.</param>
        public abstract void Draw(GameTime gameTime, ScreenManager screenManager);
        #endregion
    }
}
