/*
 * Runs a game session for gamers on one machine: the constructor loads or generates the block map,
 * splits the screen among the local gamers and builds the player list. Each local gamer's
 * HumanPlayerProfile is kept in that gamer's Tag, and eleven computer players follow it in
 * playerProfiles. Update runs one frame in a fixed order: audio listener, bullet creation, human
 * updates, computer updates, block destruction, bullet clearing and the end-of-game check.
 * HandlePlayerInput is driven per local gamer. Draw renders every gamer's view into that gamer's
 * viewport, then restores the full-screen viewport.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using ScreenManagement;
using AvatarBlockWar.PlayerProfiles;
using AvatarBlockWar.AudioManagers;
using AvatarBlockWar.MapObjects;
using AvatarBlockWar.DataStorage;
using AvatarBlockWar.SunLight;
#endregion

namespace AvatarBlockWar.GameLogic
{
    /// <summary>
    /// Every method here reads a human profile by casting a LocalNetworkGamer's Tag. This only
    /// works because the constructor stores a HumanPlayerProfile in the Tag of each local gamer.
    /// </summary>
    public class LocalGameLogic : GamePlayLogic
    {
        //members
        List<Viewport> viewPorts = new List<Viewport>(4);
        /// <summary>
        /// Holds the same computer profile objects that are appended to playerProfiles. A change
        /// made through either list is seen through both.
        /// </summary>
        public List<ComputerPlayerProfile> computerPlayerProfiles;

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="networkSession"></param>
        /// <param name="graphicsDevice"></param>
        public LocalGameLogic(ContentManager content, NetworkSession networkSession, GraphicsDevice graphicsDevice)
            : base(content, networkSession, graphicsDevice)
        {
            // Created first because the ambient sound played at the end of the constructor goes
            // through it.
            this.audioManager = new AudioManager(content, 200, 0.5f);

            //load map
            bool mapExists = MapDataStorage.CheckIfMapExist(Program.commonStorageDevice, Program.selectedMapName);
            // A custom map is loaded only when it was selected and a file with that name exists.
            // In every other case a new map is generated with fixed arguments and the current
            // terrain type, so a missing custom map falls back to a generated one.
            if (Program.useCustomMap && mapExists)
                Program.currentBlockMap3D = MapDataStorage.LoadMapFromFile(Program.commonStorageDevice, Program.selectedMapName, content);
            else
                Program.currentBlockMap3D = new BlockMap3D(192, 192, 32, 40, Program.terrainType, content);

            // Splits standardViewPort by local gamer count. With a 1280x720 viewport, two gamers
            // get side-by-side 640x720 halves. Three gamers get two 640x360 top quarters and one
            // 1280x360 bottom strip. Four gamers get four 640x360 quadrants. Entry i belongs to
            // local gamer i in the loop below.
            switch (networkSession.LocalGamers.Count)
            {
                case 1: viewPorts.Add(standardViewPort); break;
                case 2:
                    viewPorts.Add(new Viewport(0, 0, standardViewPort.Width / 2, standardViewPort.Height));
                    viewPorts.Add(new Viewport(standardViewPort.Width / 2, 0, standardViewPort.Width / 2, standardViewPort.Height));
                    break;
                case 3:
                    viewPorts.Add(new Viewport(0, 0, standardViewPort.Width / 2, standardViewPort.Height / 2));
                    viewPorts.Add(new Viewport(standardViewPort.Width / 2, 0, standardViewPort.Width / 2, standardViewPort.Height / 2));
                    viewPorts.Add(new Viewport(0, standardViewPort.Height / 2, standardViewPort.Width, standardViewPort.Height / 2));
                    break;
                case 4:
                    viewPorts.Add(new Viewport(0, 0, standardViewPort.Width / 2, standardViewPort.Height / 2));
                    viewPorts.Add(new Viewport(standardViewPort.Width / 2, 0, standardViewPort.Width / 2, standardViewPort.Height / 2));
                    viewPorts.Add(new Viewport(0, standardViewPort.Height / 2, standardViewPort.Width / 2, standardViewPort.Height / 2));
                    viewPorts.Add(new Viewport(standardViewPort.Width / 2, standardViewPort.Height / 2, standardViewPort.Width / 2, standardViewPort.Height / 2));
                    break;
            }

            // Human profiles are added first, in LocalGamers order, and the computer profiles come
            // after them.
            playerProfiles = new List<PlayerProfile>(16);
            for (int i = 0; i < networkSession.LocalGamers.Count; ++i)
            {
                LocalNetworkGamer localGamer = networkSession.LocalGamers[i];
                Vector3 playerPosition = StaticPlayerProfileMethods.getRandomStartPosition(true);

                // Every human starts at a random position chosen with the flag true, faces -Z and
                // gets the viewport matching its gamer index. Storing the profile in Tag is what
                // lets Update, Draw, Dispose and HandlePlayerInput find it again.
                localGamer.Tag = new HumanPlayerProfile(localGamer.Id, localGamer.Gamertag, true, playerPosition, 
                    new Vector3(0, 0, -1), viewPorts[i], content, graphicsDevice, localGamer);
                playerProfiles.Add(localGamer.Tag as HumanPlayerProfile);
            }

            this.computerPlayerProfiles = new List<ComputerPlayerProfile>(11);

            // Flips after each computer player, so even indices are created with false and odd
            // indices with true. Over i = 0..10 that gives six computers with false and five with
            // true.
            bool isNative = false;
            for (int i = 0; i < 11; i++)
            {
                Vector3 playerPosition = StaticPlayerProfileMethods.getRandomStartPosition(isNative);

                // Every computer player gets the same id, 122, and a name built from its index,
                // such as "Computer AI0" up to "Computer AI10".
                computerPlayerProfiles.Add(new ComputerPlayerProfile(122, "Computer AI" + i, isNative, 
                    playerPosition, new Vector3(0, 0, -1),
                    content, graphicsDevice));

                playerProfiles.Add(computerPlayerProfiles[i]);

                if (!isNative)
                    isNative = true;
                else
                    isNative = false;
            }

            // Turns off free-flight camera mode for this session.
            Program.freeFlightCamera = false;

            this.lensFlare = new LensFlare(graphicsDevice, content);

            // play some ambient sound
            this.audioManager.Play3DSound("freedom", true, this);
        }
        #endregion 

        #region Dispose
        public override void Dispose()
        {
            // After the base cleanup, only the cube engines of the human profiles are disposed
            // here.
            base.Dispose();

            foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
            {
                HumanPlayerProfile playerProfile = localGamer.Tag as HumanPlayerProfile;
                playerProfile.cubeEngine.Dispose();
            }
        }
        #endregion

        #region Updates local player movement
        /// <summary>
        /// Updates local gamers movements and input, audio etc. 
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // The listener and this object's Position/Forward are overwritten on each pass. With
            // several local gamers, the last gamer in LocalGamers decides where 3D sounds are
            // heard from.
            foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
            {
                HumanPlayerProfile gamerProfile = localGamer.Tag as HumanPlayerProfile;

                // Set audio manager listener position, forward and velocity
                this.audioManager.listener.Position = gamerProfile.camera.cameraPosition;
                this.audioManager.listener.Forward = gamerProfile.playerDirection;
                this.audioManager.listener.Up = Vector3.Up;
                this.audioManager.listener.Velocity = Vector3.Zero;

                // Reflect this info on game logic (used for determining where the sound are coming from)
                // if it was a multiplayer game we would have to take the nearest player to calcualte
                // distance for sounds
                this.Position = gamerProfile.camera.cameraPosition;
                this.Forward = gamerProfile.playerDirection;
                this.Up = Vector3.Up;
                this.Velocity = Vector3.Zero;
            }

            audioManager.Update(gameTime); 

            #region Add bullet fire
            // Living players get a bullet while the game runs. Humans fire from the camera height
            // above their feet, computers from 38 units up, and the final flag tells AddBullet
            // which kind of player fired.
            foreach (PlayerProfile gamerProfile in playerProfiles)
            {
                if (gamerProfile.isDead || gameHasEnded)
                    continue;

                if (gamerProfile is HumanPlayerProfile)
                    StaticPlayerProfileMethods.AddBullet(gameTime, gamerProfile, gamerProfile.lookUpDown, new Vector3(0, Cameras.Camera.CAMERA_HEIGHT_OVER_FEETS, 0), audioManager, true);
                else if (gamerProfile is ComputerPlayerProfile)
                    StaticPlayerProfileMethods.AddBullet(gameTime, gamerProfile, gamerProfile.lookUpDown, 
                        new Vector3(0, 38, 0), audioManager, false);
            }
            #endregion

            // Per-human order for the frame: avatar animation, then block placing or removing,
            // then audio, then the bullet hit check, then spawn timing. Audio is skipped while the
            // big cube menu is open. UpdateSpawnTime runs even for dead players and after the game
            // ended, so respawn countdowns keep moving.
            foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
            {
                HumanPlayerProfile gamerProfile = localGamer.Tag as HumanPlayerProfile;

                gamerProfile.playerModel.UpdateAvatar(gameTime, gamerProfile.playerPosition, gamerProfile.AvatarRotation);

                if (!gamerProfile.isDead && !gameHasEnded)
                    gamerProfile.AddRemoveBlocks(gameTime, audioManager, true);

                if (!gameHasEnded && !gamerProfile.cubeSelectionMenu.isBigCubeMenuVisible)
                    gamerProfile.UpdateAudio(gameTime, audioManager, true);

                if (!gamerProfile.isDead && !gameHasEnded)
                    gamerProfile.CheckIfPlayersIsHitByBullet(playerProfiles, this);

                gamerProfile.UpdateSpawnTime(gameTime);
            }
            #region Update Computer's movements
            // A living computer acts through HandlePlayerInput, which receives the map and every
            // profile. A dead one runs UpdateWhenDead instead. A living computer after the game
            // has ended does neither but is still animated.
            foreach (ComputerPlayerProfile gamerProfile in computerPlayerProfiles)
            {
                if (!gamerProfile.isDead && !gameHasEnded)
                    gamerProfile.HandlePlayerInput(Program.currentBlockMap3D, playerProfiles, audioManager);
                else if (gamerProfile.isDead)
                    gamerProfile.UpdateWhenDead();

                gamerProfile.playerModel.UpdateAvatar(gameTime, gamerProfile.playerPosition, gamerProfile.AvatarRotation);

                if (!gameHasEnded)
                    gamerProfile.UpdateAudio(gameTime, audioManager, false);

                if (!gamerProfile.isDead && !gameHasEnded)
                    gamerProfile.CheckIfPlayersIsHitByBullet(playerProfiles, this);

                gamerProfile.UpdateSpawnTime(gameTime);
            }
            #endregion

            #region Check if block should be destructed
            // Runs after all movement and hit checks, so block damage uses the bullets added
            // earlier in this same frame.
            foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
            {
                HumanPlayerProfile gamerProfile = localGamer.Tag as HumanPlayerProfile;
                gamerProfile.CheckForBlockDestruction(Program.currentBlockMap3D, playerProfiles, audioManager); 
            }
            #endregion

            // Bullets exist only within one Update call. They are created in the firing loop, read
            // by the hit and block checks, and then cleared here so none carries over to the next
            // frame.
            foreach (PlayerProfile profile in playerProfiles)
                profile.bullet = null;

            // End game if no lives left for native or settler
            CheckIfGameHasEnded(gameTime);
        }
        #endregion 

        #region Handle gamerinput
        /// <summary>
        /// Handle local gamers input.
        /// </summary>
        public override void HandlePlayerInput(LocalNetworkGamer gamer, InputState input, PlayerIndex playerIndex)
        {
            // Called per local gamer with that gamer's controller index. A dead gamer's own input
            // is ignored while the death camera updates, and the cube engine's quad is refreshed
            // in both cases.
            HumanPlayerProfile gamerProfile = gamer.Tag as HumanPlayerProfile;

            if (!gamerProfile.isDead)
                gamerProfile.HandlePlayerInput(input, playerIndex, Program.currentBlockMap3D, audioManager);
            else
            {
                // if user is dead then shut down controller vibration
                // and update camera with some headroll
                GamePad.SetVibration(playerIndex, 0.0f, 0.0f);
                gamerProfile.UpdateWhenDead();
            }

            gamerProfile.cubeEngine.UpdateQuad(gamerProfile);
        }
        #endregion 

        #region Draw para
        public override void Draw(GameTime gameTime, ScreenManager screenManager)
        {
            // Clear graphics
            screenManager.GraphicsDevice.Clear(Color.CornflowerBlue);

            foreach (LocalNetworkGamer localGamer in networkSession.LocalGamers)
            {
                HumanPlayerProfile gamerProfile = localGamer.Tag as HumanPlayerProfile;
                // Each local gamer draws into its own part of the screen.
                screenManager.GraphicsDevice.Viewport = gamerProfile.viewPort;

                // Built once per gamer from view times projection. It is reused for culling
                // computer avatars and for placing gamer tags.
                BoundingFrustum cameraFrustum = new BoundingFrustum(gamerProfile.camera.view * gamerProfile.camera.projection);

                if (Program.currentBlockMap3D != null)
                    gamerProfile.cubeEngine.DrawSolidCubes(screenManager.GraphicsDevice, gamerProfile.camera.view, gamerProfile.camera.projection);

                // draw each players Avatar
                foreach (LocalNetworkGamer localNetworkGamer in networkSession.LocalGamers)
                {
                    // A gamer's own avatar is not drawn in their own view. Only the other local
                    // humans are drawn here.
                    if (localNetworkGamer.Id == gamerProfile.playerId)
                        continue;

                    HumanPlayerProfile everyPlayerProfile = localNetworkGamer.Tag as HumanPlayerProfile;

                    everyPlayerProfile.playerModel.DrawAvatar(everyPlayerProfile.tools[everyPlayerProfile.currentTool],
                        gamerProfile.camera.view, gamerProfile.camera.projection);
                }

                // draw each computer Avatar
                foreach (ComputerPlayerProfile computerProfile in computerPlayerProfiles)
                {
                    // check distance and if "close enough" just draw
                    Vector3 positionDiff = computerProfile.playerPosition - gamerProfile.playerPosition;
                    float distanceBetweenPositions = positionDiff.Length();

                    Vector3 playerPositionCenter = computerProfile.playerPosition;
                    // The box is 20 units wide and deep around the computer's position and 50
                    // units tall from its feet. An avatar is drawn only when the box touches the
                    // frustum and lies under 960 units away. A computer 1000 units away is
                    // therefore skipped even when it is on screen.
                    BoundingBox computerBoundBox = new BoundingBox(new Vector3(playerPositionCenter.X - 10, playerPositionCenter.Y, playerPositionCenter.Z - 10),
                        new Vector3(playerPositionCenter.X + 10, playerPositionCenter.Y + 50, playerPositionCenter.Z + 10));

                    if (cameraFrustum.Contains(computerBoundBox) != ContainmentType.Disjoint && distanceBetweenPositions < 960f)
                        computerProfile.playerModel.DrawAvatar(computerProfile.tools[computerProfile.currentTool],
                            gamerProfile.camera.view, gamerProfile.camera.projection);
                }

                if (Program.currentBlockMap3D != null)
                    gamerProfile.cubeEngine.DrawTransparentCubes(screenManager.GraphicsDevice, gamerProfile.camera.view, gamerProfile.camera.projection);

                #region Draw Selection Cube
                // The selection cube appears only while the hammer is held. The selected block's
                // grid coordinates are multiplied by the map's cube size to get world units; with
                // a cube size s, block (3,5,2) becomes (3s,5s,2s).
                if (gamerProfile.currentTool == (byte)Tools.Type.Hammer)
                {
                    Vector3 selectedBlock = gamerProfile.cubeSelectionMenu.selectedBlock * Program.currentBlockMap3D.cubeSize;
                    DrawSelectionCube(screenManager.GraphicsDevice, 
                        selectedBlock, gamerProfile.camera.view, gamerProfile.camera.projection);
                }
                #endregion

                gamerProfile.tools[gamerProfile.currentTool].DrawTool(gamerProfile.camera.view, gamerProfile.camera.projection);

                // Inverting the view gives the camera's world matrix. Its translation is moved 10
                // units forward, 2 right and 0.5 down to give the point from which non-hammer shot
                // effects are drawn.
                Matrix inversViewMatrix = Matrix.Invert(gamerProfile.camera.view);
                inversViewMatrix.Translation += inversViewMatrix.Forward * 10.0f + inversViewMatrix.Right * 2.0f + inversViewMatrix.Up * -0.5f;

                #region Draw Player particle effects
                // Draw player
                for (byte i = 0; i < gamerProfile.tools.Length; i++)
                {
                    // for players own shooting effects
                    if (i == (byte)Tools.Type.Hammer)
                        gamerProfile.tools[i].playerShotEffect.DrawEffect(gameTime, gamerProfile.camera.view, gamerProfile.camera.projection);
                    else
                        gamerProfile.tools[i].playerShotEffect.DrawEffect(gameTime, gamerProfile.camera.view, gamerProfile.camera.projection, inversViewMatrix.Translation);
                }
                #endregion

                #region Draw Computer particle effects
                // Only each computer's current tool draws its enemy shot effect into this gamer's
                // view.
                foreach (ComputerPlayerProfile compProfile in computerPlayerProfiles)
                    compProfile.tools[compProfile.currentTool].enemyShotEffect.DrawEffect(
                        gameTime, gamerProfile.camera.view, gamerProfile.camera.projection, compProfile);
                #endregion

                #region Draw block destruction particle effects
                // Draws this gamer's block-explosion particles with this gamer's camera.
                gamerProfile.cubeExplosionEffect.DrawEffect(gameTime, gamerProfile.camera.view, gamerProfile.camera.projection);
                #endregion 

                // Draw lens flares
                lensFlare.Draw(screenManager.GraphicsDevice, screenManager.spriteBatch, gamerProfile.camera.view, gamerProfile.camera.projection);

                SpriteBatch spriteBatch = screenManager.spriteBatch;

                #region Draw HUD and displaystufrs etc.
                // A living player sees the HUD. A dead player sees a faded screen with respawn
                // text. Once the game has ended, neither is drawn.
                if (!gamerProfile.isDead && !gameHasEnded)
                {
                    spriteBatch.Begin();

                    #region Draw Blood screen if life low
                    // Below 50 health a tinted blood texture is drawn over a fixed 1280x720
                    // rectangle starting at the viewport's origin.
                    if (gamerProfile.health < 50)
                    {
                        spriteBatch.Draw(bloodScreenTexture, new Rectangle(0, 0, 1280, 720), null, new Color(0f, 0, 1f, 0.6f), 0,
                            Vector2.Zero, SpriteEffects.None, 0);
                    }
                    #endregion

                    // Draw gamer tags
                    foreach (ComputerPlayerProfile computerProfile in computerPlayerProfiles)
                    {
                        // Gamer tags are drawn only for computer players on the same side as this
                        // gamer.
                        if (gamerProfile.isNative == computerProfile.isNative)
                            computerProfile.DrawGamerTag(gamerProfile.viewPort, gamerProfile.camera.view, gamerProfile.camera.projection, spriteBatch, 
                                gameFont, gamerProfile.playerPosition, cameraFrustum);
                    }

                    // Draw crosshair
                    spriteBatch.Draw(crosshairTexture,
                        new Vector2(gamerProfile.viewPort.Width / 2 - crosshairTexture.Width / 2, gamerProfile.viewPort.Height / 2 - crosshairTexture.Height / 2), Color.White);

                    string localPlayerGamerTag = gamerProfile.isNative ? "Native" : "Settler";
                    localPlayerGamerTag += ", health: " + gamerProfile.health + " %";
                    spriteBatch.DrawString(gameFont, localPlayerGamerTag,
                        new Vector2(X_OFFSET, Y_OFFSET), Color.White);

                    string infoString = "K: " + gamerProfile.kills + ", D: " + gamerProfile.deaths;
                    spriteBatch.DrawString(gameFont, infoString, 
                        new Vector2(X_OFFSET, Y_OFFSET + 20), Color.White);

                    #region GameScore
                    // Each score line is right-aligned by subtracting its measured width and
                    // X_OFFSET from the viewport width.
                    string NumberOfLivesleftString = "Natives: " + numberOfNativeLives;
                    spriteBatch.DrawString(gameFont, NumberOfLivesleftString,
                        new Vector2(gamerProfile.viewPort.Width - gameFont.MeasureString(NumberOfLivesleftString).X
                        - X_OFFSET, Y_OFFSET), Color.White, 0, Vector2.Zero, 1.0f, 
                        SpriteEffects.None, 0);

                    NumberOfLivesleftString = "Settlers: " + numberOfSettlerLives;
                    spriteBatch.DrawString(gameFont, NumberOfLivesleftString,
                        new Vector2(gamerProfile.viewPort.Width - gameFont.MeasureString(NumberOfLivesleftString).X
                        - X_OFFSET, Y_OFFSET + 20), Color.White, 0, Vector2.Zero, 1.0f, 
                        SpriteEffects.None, 0);
                    #endregion 

                    DrawMinimap(spriteBatch, gamerProfile.playerPosition, gamerProfile.playerDirection);

                    gamerProfile.cubeSelectionMenu.DrawMenus(spriteBatch, this.gameFont, gamerProfile.cubeEngine);

                    spriteBatch.End();
                }
                else if (gamerProfile.isDead && !gameHasEnded)
                {
                    // Darkens the back buffer before the death text is drawn on top of it.
                    screenManager.FadeBackBufferToBlack(0.5f);

                    spriteBatch.Begin();

                    string deadPlayerIs = "You were disabled by " + gamerProfile.killedByGamerTag;
                    // The countdown is divided by 1000 to give the number shown as seconds.
                    string NumberOfSecondsToSpawn = "Respawn in " + gamerProfile.spawnCountDown / 1000 + " seconds";
                    Vector2 origin = new Vector2(gamerProfile.viewPort.Width/2, gamerProfile.viewPort.Height/2);
                    Vector2 vector = gameFont.MeasureString(deadPlayerIs) / 2f;
                    Color color = Color.White;
                    float textScale = 1.25f;

                    // Draws a grey copy offset by one pixel before the white text, which gives a
                    // drop shadow. Both strings are centered on the viewport's middle through
                    // their measured half-size origin.
                    spriteBatch.DrawString(gameFont, deadPlayerIs, origin + new Vector2(1f, 1f), new Color(0.7f, 0.7f, 0.7f), 0,
                         vector, textScale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(gameFont, deadPlayerIs, origin, color, 0,
                        vector, textScale, SpriteEffects.None, 0);

                    // The respawn line uses the same shadow technique, placed 40 pixels below the
                    // first line.
                    spriteBatch.DrawString(gameFont, NumberOfSecondsToSpawn, origin + new Vector2(1, 41), new Color(0.7f, 0.7f, 0.7f),
                        0, gameFont.MeasureString(NumberOfSecondsToSpawn) / 2f, textScale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(gameFont, NumberOfSecondsToSpawn, origin + new Vector2(0, 40), color,
                        0, gameFont.MeasureString(NumberOfSecondsToSpawn) / 2f, textScale, SpriteEffects.None, 0);

                    spriteBatch.End();
                }
                #endregion
            } 
            // Restores the full-screen viewport after the per-gamer loop, so anything drawn later
            // covers the whole screen.
            screenManager.GraphicsDevice.Viewport = standardViewPort;
        }
        #endregion 
    }
}
