/*
 * Runs a single-player session in which one signed-in gamer walks around a block map and changes
 * it. The constructor loads the selected map from storage, or builds a new one, and then stores a
 * HumanPlayerProfile in the gamer's Tag. Update, HandlePlayerInput, Draw and Dispose all read that
 * profile back from the Tag, so the constructor must run before any of them. Each frame, Update
 * moves the audio listener to the camera, then runs block editing and bullets. Draw renders the
 * cubes, tools, shot effects, lens flare and HUD from the same camera.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using AvatarBlockWar.MapObjects;
using ScreenManagement;
using AvatarBlockWar.Screens.GameScreens;
using AvatarBlockWar.AudioManagers;
using CubeEngines;
using AvatarBlockWar.ParticleEngine;
using AvatarBlockWar.ParticleEffects;
using AvatarBlockWar.DataStorage;
using AvatarBlockWar.PlayerProfiles;
using AvatarBlockWar.SunLight;

namespace AvatarBlockWar.GameLogic
{
    public class BuildMapLogic : GamePlayLogic
    {

        #region Fields

        /// <summary>
        /// The gamer named by the controlling player index, kept so the other methods can find its
        /// profile through Gamer.SignedInGamers and Tag.
        /// </summary>
        public SignedInGamer singleGamer;

        #endregion

        public BuildMapLogic(ContentManager content, NetworkSession networkSession, GraphicsDevice graphicsDevice, PlayerIndex controllingPlayer)
            : base(content, networkSession, graphicsDevice)
        {
            audioManager = new AudioManager(content, 200, 0.5f);

            // An existing map with the selected name is loaded. Otherwise a fresh BlockMap3D is
            // built from the chosen terrain type. Either way, Program.currentBlockMap3D holds the
            // map that the later calls use.
            bool mapExists = MapDataStorage.CheckIfMapExist(Program.commonStorageDevice, Program.selectedMapName);
            if (mapExists)
                Program.currentBlockMap3D = MapDataStorage.LoadMapFromFile(Program.commonStorageDevice, Program.selectedMapName, content);
            else
                Program.currentBlockMap3D = new BlockMap3D(192, 192, 32, 40, Program.terrainType, content);

            singleGamer = Gamer.SignedInGamers[controllingPlayer];
            Vector3 randomStart = StaticPlayerProfileMethods.getRandomStartPosition(true);
            // The profile is stored in Tag, and every later cast back to HumanPlayerProfile
            // depends on it.
            singleGamer.Tag = new HumanPlayerProfile(
                1, Gamer.SignedInGamers[controllingPlayer].Gamertag, true, randomStart, new Vector3(0, 0, -1),
                standardViewPort, content, graphicsDevice, singleGamer);

            lensFlare = new LensFlare(graphicsDevice, content);

            

            // This object is passed to Play3DSound, and Update copies the listener's pose onto it
            // each frame.
            audioManager.Play3DSound("freedom", true, this);



        }

        public override void Dispose()
        {
            base.Dispose();
            // base.Dispose runs first, and then the player's cube engine is released. The Tag must
            // still hold the profile set in the constructor.
            HumanPlayerProfile currentPlayer = Gamer.SignedInGamers[singleGamer.PlayerIndex].Tag as HumanPlayerProfile;
            currentPlayer.cubeEngine.Dispose();
        }


        public override void Update(GameTime gameTime)
        {
            HumanPlayerProfile currentPlayer = Gamer.SignedInGamers[singleGamer.PlayerIndex].Tag as HumanPlayerProfile;

            #region Manage Audio

            audioManager.listener.Position = currentPlayer.camera.cameraPosition;
            audioManager.listener.Forward = currentPlayer.playerDirection;
            audioManager.listener.Up = Vector3.Up;
            audioManager.listener.Velocity = Vector3.Zero;
            // These are the same values as the listener's, so the sound started with this object
            // stays at the player's position.
            this.Position = currentPlayer.camera.cameraPosition;
            this.Forward = currentPlayer.playerDirection;
            this.Up = Vector3.Up;
            this.Velocity = Vector3.Zero;

            // Player sounds are queued first, and audioManager.Update then applies them along with
            // the listener pose set above.
            currentPlayer.UpdateAudio(gameTime, audioManager, true);
            audioManager.Update(gameTime);

            #endregion

            #region Manage Block Sizes

            currentPlayer.AddRemoveBlocks(gameTime, audioManager, true);

            #endregion

            #region Manage Bullets

            // The offset lifts the bullet origin from the feet to camera height.
            StaticPlayerProfileMethods.AddBullet(gameTime, currentPlayer, currentPlayer.lookUpDown, new Vector3(0, Cameras.Camera.CAMERA_HEIGHT_OVER_FEETS, 0), audioManager, true);

            #endregion
        }


        public override void HandlePlayerInput(LocalNetworkGamer gamer, InputState input, PlayerIndex playerIndex)
        {
            HumanPlayerProfile currentPlayer = Gamer.SignedInGamers[playerIndex].Tag as HumanPlayerProfile;

            // Handles the player movement
            currentPlayer.HandlePlayerInput(input, playerIndex, Program.currentBlockMap3D, audioManager);
            // The cube engine refreshes its quads right after movement, so the cubes follow the
            // new position.
            currentPlayer.cubeEngine.UpdateQuad(currentPlayer);
        }



        public override void Draw(GameTime gameTime, ScreenManager screenManager)
        {
            screenManager.GraphicsDevice.Clear(Color.CornflowerBlue);

            HumanPlayerProfile singlePlayer = singleGamer.Tag as HumanPlayerProfile;

            #region Normal Draw

            // Solid cubes are drawn before transparent ones, so the transparent faces blend over
            // geometry that is already there.
            if (Program.currentBlockMap3D != null)
                singlePlayer.cubeEngine.DrawSolidCubes(screenManager.GraphicsDevice, singlePlayer.camera.view, singlePlayer.camera.projection);
            if (Program.currentBlockMap3D != null)
                singlePlayer.cubeEngine.DrawTransparentCubes(screenManager.GraphicsDevice, singlePlayer.camera.view, singlePlayer.camera.projection);
            if (singlePlayer.currentTool == (byte)Tools.Type.Hammer)
            {
                // Grid coordinates are scaled to world units. For example, a selectedBlock of
                // (3,1,5) with cubeSize 2 gives (6,2,10).
                Vector3 selectionPosition = singlePlayer.cubeSelectionMenu.selectedBlock * Program.currentBlockMap3D.cubeSize;
                DrawSelectionCube(screenManager.GraphicsDevice, selectionPosition, singlePlayer.camera.view, singlePlayer.camera.projection);
            }


            singlePlayer.tools[singlePlayer.currentTool].DrawTool(singlePlayer.camera.view, singlePlayer.camera.projection);

            // Inverting the view gives the camera's world matrix. Its translation is then moved 10
            // units forward, 2 right and 0.5 down, to a point in front of and below the camera.
            Matrix temporaryView = Matrix.Invert(singlePlayer.camera.view);
            temporaryView.Translation += temporaryView.Forward * 10 + temporaryView.Right * 2 + temporaryView.Up * -.5f;
            for (byte i = 0; i < singlePlayer.tools.Length; i++)
            {
                // The hammer effect is drawn without a position. Every other tool's shot effect
                // starts at the point computed above.
                if (i == (byte)Tools.Type.Hammer)
                    singlePlayer.tools[i].playerShotEffect.DrawEffect(gameTime, singlePlayer.camera.view, singlePlayer.camera.projection);
                else
                    singlePlayer.tools[i].playerShotEffect.DrawEffect(gameTime, singlePlayer.camera.view, singlePlayer.camera.projection, temporaryView.Translation);
            }            

            lensFlare.Draw(screenManager.GraphicsDevice, screenManager.spriteBatch, singlePlayer.camera.view, singlePlayer.camera.projection);

            #endregion


            #region Draw HUD

            SpriteBatch spriteBatch = screenManager.spriteBatch;
            spriteBatch.Begin();

            // Draws the crosshair in the middle of the screen
            spriteBatch.Draw(crosshairTexture,
                new Vector2(singlePlayer.viewPort.Width / 2 - crosshairTexture.Width / 2,
                    singlePlayer.viewPort.Height / 2 - crosshairTexture.Height / 2),
                Color.White);
            DrawMinimap(spriteBatch, singlePlayer.playerPosition, singlePlayer.playerDirection);

            singlePlayer.cubeSelectionMenu.DrawMenus(spriteBatch, gameFont, singlePlayer.cubeEngine);

            spriteBatch.End();
            #endregion
        }
    }
}
