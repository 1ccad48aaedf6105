#region File Description
//-----------------------------------------------------------------------------
// NetworkGameLogic.cs
//
// AvatarBlockWar.
//-----------------------------------------------------------------------------
#endregion

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

using AvatarBlockWar.PlayerProfiles;
using AvatarBlockWar.AudioManagers;
using AvatarBlockWar.AvatarModels;
using ScreenManagement;

namespace AvatarBlockWar.GameLogic
{
    /// <summary>
    /// Runs a networked match by keeping one HumanPlayerProfile per session gamer in gamer.Tag;
    /// every method gets a gamer's state back through that cast. The constructor splits the screen
    /// among local gamers, assigns alternating teams and places local players. Each Update first
    /// swaps packets: clients send their own players' input state to the host, and the host
    /// broadcasts every player's state plus team lives. The frame is then simulated, with hit
    /// checks and spawn timers decided by the host. Draw renders each local gamer's viewport, and
    /// Dispose clears the Tags before the session is disposed.
    /// </summary>
    public class NetworkGameLogic : GamePlayLogic
    {

        /// <summary>
        /// Holds one viewport per local gamer, and index i belongs to LocalGamers[i]. The capacity
        /// of 4 matches the largest layout in the constructor's switch.
        /// </summary>
        List<Viewport> viewPorts = new List<Viewport>(4);
        /// <summary>
        /// Shared by every send method. Each method writes one whole packet and sends it before the
        /// next method starts writing, so packets never mix in this writer.
        /// </summary>
        PacketWriter packetWriter = new PacketWriter();
        /// <summary>
        /// Shared by both read loops; each ReceiveData call refills it with the next packet.
        /// </summary>
        PacketReader packetReader = new PacketReader();

        public NetworkGameLogic(ContentManager content, NetworkSession networkSession, 
            GraphicsDevice graphicsDevice)
            : base(content, networkSession, graphicsDevice)
        {

            audioManager = new AudioManager(content, 200.0f, 0.5f);

            // Splits the screen by local gamer count. With one gamer the screen is whole, with two
            // it is halved side by side, with three there are two top quarters and a full-width
            // bottom half, and with four there are quadrants. For example, a 1280x720 screen with
            // 3 gamers gives (0,0,640,360), (640,0,640,360) and (0,360,1280,360). The loop below
            // reads viewPorts[i] and needs one entry here for each local gamer.
            switch (this.networkSession.LocalGamers.Count)
            {
                case 1:
                    viewPorts.Add(standardViewPort);
                    break;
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

            // Collects every gamer's profile in AllGamers order; this list is later passed to the
            // hit and block-destruction checks.
            playerProfiles = new List<PlayerProfile>(networkSession.AllGamers.Count);

            // Teams alternate. tmpIsNative starts from Program.isNative and flips before each
            // gamer is built, so the first gamer gets the opposite value. For example, if
            // Program.isNative is false, the gamers get true, false, true, and so on.
            bool tmpIsNative = Program.isNative;
            foreach (NetworkGamer gamer in this.networkSession.AllGamers)
            {
                if (!tmpIsNative) tmpIsNative = true;
                else tmpIsNative = false;

                // The profile goes into gamer.Tag, which is where all later code looks for it.
                // Local gamers are given a random start position and a split viewport in the loop
                // below, while remote gamers' positions are overwritten by received packets.
                gamer.Tag = new HumanPlayerProfile(gamer.Id, gamer.Gamertag, tmpIsNative, new Vector3(0, 5000, 0),
                    new Vector3(0, 0, -1), standardViewPort, content, graphicsDevice, gamer);

                playerProfiles.Add(gamer.Tag as PlayerProfile);
            }

            // Flips the global once after the loop, so the next game built here starts its team
            // alternation from the other value.
            if (!Program.isNative) Program.isNative = true;
            else Program.isNative = false;

            // Only local gamers get a start spot chosen by team and their own screen area; remote
            // gamers keep the full standard viewport.
            for (int i = 0; i < this.networkSession.LocalGamers.Count; i++)
            {
                HumanPlayerProfile player = this.networkSession.LocalGamers[i].Tag as HumanPlayerProfile;
                Vector3 position = StaticPlayerProfileMethods.getRandomStartPosition(player.isNative);
                player.playerPosition = position;
                player.viewPort = viewPorts[i];
            }

            Program.freeFlightCamera = false;
            lensFlare = new AvatarBlockWar.SunLight.LensFlare(graphicsDevice, content);

            audioManager.Play3DSound("freedom", true, this);
        }


        /// <summary>
        /// Calls the base Dispose, then disposes the cube engine of each local gamer's profile
        /// before the Tags are cleared.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                HumanPlayerProfile player = gamer.Tag as HumanPlayerProfile;
                player.cubeEngine.Dispose();
            }

            // Gamer Tags must be null before calling Dispose() on NetworkSession
            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {                
                gamer.Tag = null;
            }
        }

        /// <summary>
        /// A living player has input applied against the current block map. A dead player instead
        /// has rumble stopped and the dead-state update run. The cube engine's quad is updated in
        /// both cases.
        /// </summary>
        public override void HandlePlayerInput(LocalNetworkGamer gamer, InputState input, 
            PlayerIndex playerIndex)
        {
            HumanPlayerProfile humanPlayer = gamer.Tag as HumanPlayerProfile;

            if (!humanPlayer.isDead)
                humanPlayer.HandlePlayerInput(input, playerIndex, Program.currentBlockMap3D, audioManager);
            else
            {
                // Sets vibration to zero so any rumble started while alive stops once the player
                // is dead.
                GamePad.SetVibration(playerIndex, 0.0f, 0.0f);
                humanPlayer.UpdateWhenDead();
            }
            humanPlayer.cubeEngine.UpdateQuad(humanPlayer);
        }

        public override void Update(GameTime gameTime)
        {
            // Packets are exchanged first, so remote state received this frame is in place before
            // bullets, blocks and hits are simulated.
            UpdateNetworkSession();



            // The listener is set from each local gamer in turn. With several local gamers, the
            // last one's camera is the one that stays.
            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                HumanPlayerProfile humanPlayer = gamer.Tag as HumanPlayerProfile;
                audioManager.listener.Position = humanPlayer.camera.cameraPosition;
                audioManager.listener.Forward = humanPlayer.playerDirection;
                audioManager.listener.Up = Vector3.Up;
                audioManager.listener.Velocity = Vector3.Zero;

                // The same values go to this object's own Position, Forward, Up and Velocity.
                // Sounds played with "this" as the source are therefore placed where the listener
                // is.
                Position = humanPlayer.camera.cameraPosition;
                Forward = humanPlayer.playerDirection;
                Up = Vector3.Up;
                Velocity = Vector3.Zero;
            }

            audioManager.Update(gameTime);

            // Adds bullets for every living player until the game ends. The final argument is true
            // only for gamers on this machine.
            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                HumanPlayerProfile humanPlayer = gamer.Tag as HumanPlayerProfile;

                if (humanPlayer.isDead || gameHasEnded)
                    continue;

                if (gamer is LocalNetworkGamer)
                    StaticPlayerProfileMethods.AddBullet(gameTime, humanPlayer, humanPlayer.lookUpDown, 
                        new Vector3(0.0f, Cameras.Camera.CAMERA_HEIGHT_OVER_FEETS, 0.0f), audioManager, true);
                else
                    StaticPlayerProfileMethods.AddBullet(gameTime, humanPlayer, humanPlayer.lookUpDown, 
                        new Vector3(0.0f, Cameras.Camera.CAMERA_HEIGHT_OVER_FEETS, 0.0f), audioManager, false);
            }

            // Avatars are updated even for dead players, which lets the die animation play. Block
            // edits need a living player, and audio is skipped while the big cube menu is open.
            // Only the host runs hit detection, and clients get the resulting health from packets.
            // The host runs spawn timers for everyone, while a client runs the client timer only
            // for its own local gamers.
            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                HumanPlayerProfile humanPlayer = gamer.Tag as HumanPlayerProfile;
                humanPlayer.playerModel.UpdateAvatar(gameTime, humanPlayer.playerPosition, 
                    humanPlayer.AvatarRotation);

                if (!humanPlayer.isDead && !gameHasEnded)
                    humanPlayer.AddRemoveBlocks(gameTime, audioManager, gamer.IsLocal);

                if (!gameHasEnded && !humanPlayer.cubeSelectionMenu.isBigCubeMenuVisible)
                    humanPlayer.UpdateAudio(gameTime, audioManager, gamer.IsLocal);

                if (!humanPlayer.isDead && !gameHasEnded && networkSession.IsHost)
                    humanPlayer.CheckIfPlayersIsHitByBullet(playerProfiles, this);

                if (networkSession.IsHost)
                    humanPlayer.UpdateSpawnTime(gameTime);
                if (!networkSession.IsHost && gamer.IsLocal)
                    humanPlayer.UpdateClientSpawnTime(gameTime);

            }

            // Runs after every player's block edits and hit checks for this frame, so destruction
            // sees all of them.
            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                HumanPlayerProfile humanPlayer = gamer.Tag as HumanPlayerProfile;
                humanPlayer.CheckForBlockDestruction(Program.currentBlockMap3D, playerProfiles, audioManager);
            }

            // Clears each bullet only after every step above has used it, so a shot is handled in
            // exactly one frame.
            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                HumanPlayerProfile humanPlayer = gamer.Tag as HumanPlayerProfile;
                humanPlayer.bullet = null;
            }

            // The end check comes last, so it sees this frame's results.
            CheckIfGameHasEnded(gameTime);
        }

        public override void Draw(GameTime gameTime, ScreenManager screenManager)
        {
            // Clears the whole back buffer once, before any viewport is set.
            screenManager.GraphicsDevice.Clear(Color.CornflowerBlue);

            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                
                HumanPlayerProfile local = gamer.Tag as HumanPlayerProfile;
                // Each local gamer draws into its own part of the screen.
                screenManager.GraphicsDevice.Viewport = local.viewPort;

                // This frustum, taken from the local camera, is used to cull both avatars and
                // gamer tags.
                BoundingFrustum frustum = new BoundingFrustum(local.camera.view * local.camera.projection);

                if (Program.currentBlockMap3D != null)
                    local.cubeEngine.DrawSolidCubes(screenManager.GraphicsDevice, 
                        local.camera.view, local.camera.projection);

                // Draws the other players' avatars; the local player is skipped by id.
                foreach (NetworkGamer gamer2 in networkSession.AllGamers)
                {
                    if (gamer2.Id == local.playerId)
                        continue;

                    HumanPlayerProfile player = gamer2.Tag as HumanPlayerProfile;
                    Vector3 lengthVector = Vector3.Subtract(player.playerPosition, local.playerPosition);
                    float lengthFloat = lengthVector.Length();
                    // The box is 20 units wide in X and Z around the feet and rises by the
                    // avatar's height.
                    BoundingBox boundingBox = new BoundingBox(new Vector3(player.playerPosition.X - 10,
                        player.playerPosition.Y, player.playerPosition.Z - 10),
                        new Vector3(player.playerPosition.X + 10,
                        player.playerPosition.Y + player.playerModel.avatarHeight,
                        player.playerPosition.Z + 10));
                    // An avatar is drawn only if its box touches the frustum and it is closer than
                    // 960 units (16 * 60). For example, an enemy 1000 units away is not drawn even
                    // when it is in view.
                    if (frustum.Contains(boundingBox) != ContainmentType.Disjoint && lengthFloat < 16.0f * 60.0f)
                        player.playerModel.DrawAvatar(player.tools[player.currentTool], 
                            local.camera.view, local.camera.projection);
                }

                // Transparent cubes come after the solid cubes and avatars, so they blend over
                // what is already drawn.
                if (Program.currentBlockMap3D != null)
                    local.cubeEngine.DrawTransparentCubes(screenManager.GraphicsDevice, 
                        local.camera.view, local.camera.projection);

                if (local.currentTool == (byte)Tools.Type.Hammer)
                {
                    // Converts block coordinates to world space. For example, selectedBlock
                    // (3,1,2) with cubeSize 10 puts the selection cube at (30,10,20).
                    Vector3 cubePos = local.cubeSelectionMenu.selectedBlock *
                        Program.currentBlockMap3D.cubeSize;
                    DrawSelectionCube(screenManager.GraphicsDevice, cubePos,
                        local.camera.view, local.camera.projection);
                }

                local.tools[local.currentTool].DrawTool(local.camera.view, local.camera.projection);

                // Inverting the view gives the camera's world matrix. Its translation is then
                // moved 10 units forward, 2 right and 0.5 down, which gives a point in front of
                // the camera.
                Matrix invertedView = Matrix.Invert(local.camera.view);
                invertedView.Translation += invertedView.Forward * 10f + invertedView.Right * 2f + invertedView.Up * -0.5f;


                // Draws the local player's shot effect for every tool. The hammer's effect gets no
                // origin point, and every other tool's effect starts from the point computed
                // above.
                for (byte i = 0; i < local.tools.Length; i++)
                {
                    if (i == (byte)Tools.Type.Hammer)
                        local.tools[i].playerShotEffect.DrawEffect(gameTime, local.camera.view,
                            local.camera.projection);
                    else
                        local.tools[i].playerShotEffect.DrawEffect(gameTime, local.camera.view,
                            local.camera.projection, invertedView.Translation);
                }

                // Draws other players' shot effects for the tool each one currently holds.
                foreach (NetworkGamer gamer2 in networkSession.AllGamers)
                {
                    if (gamer2.Id == local.playerId)
                        continue;

                    HumanPlayerProfile player = gamer2.Tag as HumanPlayerProfile;
                    player.tools[player.currentTool].enemyShotEffect.DrawEffect(gameTime,
                        local.camera.view, local.camera.projection, player);
                }

                // Explosion effects are drawn for all players, including the local one.
                foreach (NetworkGamer gamer2 in networkSession.AllGamers)
                {
                    HumanPlayerProfile player = gamer2.Tag as HumanPlayerProfile;
                    player.cubeExplosionEffect.DrawEffect(gameTime, local.camera.view, 
                        local.camera.projection);
                }                

                lensFlare.Draw(screenManager.GraphicsDevice, screenManager.spriteBatch, local.camera.view, 
                    local.camera.projection);

                SpriteBatch spriteBatch = screenManager.spriteBatch;

                // The HUD is drawn only while the player is alive and the game is still running.
                if (!local.isDead && !gameHasEnded)
                {
                    spriteBatch.Begin();
              
                    if (local.health < 50)
                    {                     
                        // The tint rectangle is fixed at 1280x720 whatever the viewport size.
                        // SpriteBatch draws inside the current viewport, so in split screen the
                        // rectangle is clipped to that area.
                        spriteBatch.Draw(bloodScreenTexture, 
                            new Rectangle(0, 0, 1280, 720), null, 
                            new Color(0.0f, 0.0f, 1.0f, 0.6f), 0f, Vector2.Zero, SpriteEffects.None, 0f);
                    }

                    foreach (NetworkGamer gamer2 in networkSession.AllGamers)
                    {                        
                        if (gamer2.Id == local.playerId)
                            continue;

                        HumanPlayerProfile player = gamer2.Tag as HumanPlayerProfile;
                        // Gamer tags are drawn only for teammates, meaning players whose isNative
                        // matches the local player's.
                        if(local.isNative == player.isNative)
                        player.DrawGamerTag(local.viewPort, local.camera.view, local.camera.projection, 
                            spriteBatch, gameFont, local.playerPosition, frustum);

                    }

                    //draw crosshair
                    spriteBatch.Draw(crosshairTexture, new Vector2(local.viewPort.Width / 2 - 
                        crosshairTexture.Width / 2, local.viewPort.Height / 2 - 
                        crosshairTexture.Height / 2), Color.White);

                    string info = local.isNative ? "Native" : "Settler";
                    info += ", health: " + local.health + " %";
                    spriteBatch.DrawString(gameFont, info, new Vector2(X_OFFSET, Y_OFFSET), Color.White);

                    info = "K: " + local.kills + ", D: " + local.deaths;
                    spriteBatch.DrawString(gameFont, info, new Vector2(X_OFFSET, Y_OFFSET + 20), Color.White);


                    info = "Natives: " + numberOfNativeLives.ToString();
                    // Right-aligns the text, so x equals the viewport width minus the text width
                    // minus X_OFFSET.
                    spriteBatch.DrawString(gameFont, info, new Vector2(local.viewPort.Width -
                        gameFont.MeasureString(info).X - X_OFFSET, Y_OFFSET),
                        Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    info = "Settlers: " + numberOfSettlerLives.ToString();
                    spriteBatch.DrawString(gameFont, info, new Vector2(local.viewPort.Width -
                        gameFont.MeasureString(info).X - X_OFFSET, Y_OFFSET + 20),
                        Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

                    DrawMinimap(spriteBatch, local.playerPosition, local.playerDirection);
                    local.cubeSelectionMenu.DrawMenus(spriteBatch, gameFont, local.cubeEngine);

                    spriteBatch.End();
                }
                else
                {
                    // A dead player sees the darkened screen and a message. Once the game has
                    // ended, this branch draws nothing.
                    if (local.isDead && !gameHasEnded)
                    {
                        screenManager.FadeBackBufferToBlack(0.5f);

                        spriteBatch.Begin();
                  
                        string message = "You were disabled by " + local.killedByGamerTag;
                        // spawnCountDown is divided by 1000 and the result is shown as seconds.
                        string respawnMessage = "Respawn in " + (local.spawnCountDown / 1000) + " seconds";
                        Vector2 position = new Vector2(local.viewPort.Width / 2,
                            local.viewPort.Height / 2);
                        Vector2 origin = gameFont.MeasureString(message) / 2;
                        Color color = Color.White;
                        float scale = 1.25f;
                        // Each line is drawn twice: first a grey copy offset by one pixel as a
                        // shadow, then the white text on top. The respawn line sits 40 pixels
                        // below the first message.
                        spriteBatch.DrawString(gameFont, message, position + new Vector2(1.0f, 1.0f), 
                            new Color(178, 178, 178), 
                            0.0f, origin, scale, SpriteEffects.None, 0f);
                        spriteBatch.DrawString(gameFont, message, position, color, 0.0f, origin, scale,
                            SpriteEffects.None, 0.0f);
                        spriteBatch.DrawString(gameFont, respawnMessage, position + new Vector2(1.0f, 41.0f), 
                            new Color(178, 178, 178), 0.0f,
                            gameFont.MeasureString(respawnMessage) / 2, scale, SpriteEffects.None, 0.0f);
                        spriteBatch.DrawString(gameFont, respawnMessage, position + new Vector2(0.0f, 40.0f), color, 0.0f,
                            gameFont.MeasureString(respawnMessage) / 2, scale, SpriteEffects.None, 0.0f);

                        spriteBatch.End();
                    }
                }
                
            }
            // Restores the full-screen viewport for whatever is drawn after this method.
            screenManager.GraphicsDevice.Viewport = standardViewPort;
            
        }

        void UpdateNetworkSession()
        {
            // Clients send only the state of their own local gamers, and only to the host.
            if (!networkSession.IsHost)
            {
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    SendPositionDataToServer(gamer);
                }
            }

            // The host sends every gamer's state, including its own, and then the lives counters.
            if (networkSession.IsHost)
            {
                foreach (NetworkGamer gamer in networkSession.AllGamers)
                {
                    SendPositionDataToClients(gamer);
                }
                SendLivesDataToClients();
            }
    
            // Pumps the session so that packets are sent and incoming packets become available
            // before the reads below.
            networkSession.Update();

            if(networkSession != null)
            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                // On the host machine, local gamers read client packets; on a client, they read
                // the host's broadcasts.
                if (gamer.IsHost)
                {
                    ServerReadDataFromClients(gamer);
                }
                else
                {
                    ClientReadDataFromServer(gamer);
                }
            }
        }

        /// <summary>
        /// Sends a packet to the host in this order: type byte, position, direction, lookUpDown,
        /// rotation, tool, animation byte, block type and three flags. ServerReadDataFromClients
        /// reads the fields in exactly this order.
        /// </summary>
        void SendPositionDataToServer(LocalNetworkGamer gamer)
        {
            HumanPlayerProfile humanPlayer = gamer.Tag as HumanPlayerProfile;
            packetWriter.Write((byte)ServerNetworkDataTypes.PositionData);
            packetWriter.Write(humanPlayer.playerPosition);
            packetWriter.Write(humanPlayer.playerDirection);
            packetWriter.Write(humanPlayer.lookUpDown);
            packetWriter.Write(humanPlayer.AvatarRotation);
            packetWriter.Write(humanPlayer.currentTool);
            packetWriter.Write((byte)humanPlayer.playerModel.currentType);
            packetWriter.Write(humanPlayer.cubeSelectionMenu.selectedBlockType);
            packetWriter.Write(humanPlayer.addBlocks);
            packetWriter.Write(humanPlayer.removeBlocks);
            packetWriter.Write(humanPlayer.isShooting);
            gamer.SendData(packetWriter, SendDataOptions.InOrder, networkSession.Host);
        }

        /// <summary>
        /// Writes the client packet layout with playerId added after the type byte, and health,
        /// isDead, killer id, kills and deaths added at the end. ClientReadDataFromServer must read
        /// the fields in this same order and with these same sizes.
        /// </summary>
        void SendPositionDataToClients(NetworkGamer gamer)
        {
            HumanPlayerProfile humanPlayer = gamer.Tag as HumanPlayerProfile;

            packetWriter.Write((byte)ServerNetworkDataTypes.PositionData);
            packetWriter.Write(humanPlayer.playerId);
            packetWriter.Write(humanPlayer.playerPosition);
            packetWriter.Write(humanPlayer.playerDirection);
            packetWriter.Write(humanPlayer.lookUpDown);
            packetWriter.Write(humanPlayer.AvatarRotation);
            packetWriter.Write(humanPlayer.currentTool);
            packetWriter.Write((byte)humanPlayer.playerModel.currentType);
            packetWriter.Write(humanPlayer.cubeSelectionMenu.selectedBlockType);
            packetWriter.Write(humanPlayer.addBlocks);
            packetWriter.Write(humanPlayer.removeBlocks);
            packetWriter.Write(humanPlayer.isShooting);
            packetWriter.Write(humanPlayer.health);
            packetWriter.Write(humanPlayer.isDead);
            packetWriter.Write(humanPlayer.killedByGamerId);
            packetWriter.Write(humanPlayer.kills);
            packetWriter.Write(humanPlayer.deaths);
            // This cast is valid because the method runs only on the host. SendData with no
            // recipient sends the packet to every gamer in the session.
            LocalNetworkGamer server = (LocalNetworkGamer)networkSession.Host;
            server.SendData(packetWriter, SendDataOptions.InOrder);
        }

        /// <summary>
        /// Sends the type byte followed by the native and settler lives counts, which the client
        /// reads back as two Int32 values.
        /// </summary>
        void SendLivesDataToClients()
        {
            packetWriter.Write((byte)ServerNetworkDataTypes.LivesData);
            packetWriter.Write(numberOfNativeLives);
            packetWriter.Write(numberOfSettlerLives);
            LocalNetworkGamer server = (LocalNetworkGamer)networkSession.Host;
            server.SendData(packetWriter, SendDataOptions.InOrder);
        }

        void ServerReadDataFromClients(LocalNetworkGamer gamer)
        {
            // Drains every packet that is waiting for this gamer in the current frame.
            while (gamer.IsDataAvailable)
            {
                NetworkGamer sender;
                gamer.ReceiveData(packetReader, out sender);
                byte dataType = packetReader.ReadByte();

                // Packets from this machine's own gamers, such as the host's broadcasts, are
                // skipped once their type byte has been read. The rest of the packet is thrown
                // away when the next ReceiveData call refills the reader.
                if (sender.IsLocal)
                    continue;
                if (dataType == (byte)ServerNetworkDataTypes.PositionData)
                {
                    HumanPlayerProfile humanPlayer = sender.Tag as HumanPlayerProfile;
                    humanPlayer.playerPosition = packetReader.ReadVector3();
                    humanPlayer.playerDirection = packetReader.ReadVector3();
                    humanPlayer.lookUpDown = packetReader.ReadSingle();
                    humanPlayer.AvatarRotation = packetReader.ReadQuaternion();
                    byte currentTool = packetReader.ReadByte();
                    // A tool index outside the tools array is ignored, and the player keeps their
                    // previous tool.
                    if (currentTool < humanPlayer.tools.Length)
                        humanPlayer.currentTool = currentTool;
                    humanPlayer.playerModel.SetAnimation(packetReader.ReadByte());
                    humanPlayer.cubeSelectionMenu.selectedBlockType = packetReader.ReadByte();
                    humanPlayer.addBlocks = packetReader.ReadBoolean();
                    humanPlayer.removeBlocks = packetReader.ReadBoolean();
                    humanPlayer.isShooting = packetReader.ReadBoolean();                    
                }
            }
        }

        void ClientReadDataFromServer(LocalNetworkGamer gamer)
        {
            while (gamer.IsDataAvailable)
            {
                NetworkGamer sender;
                gamer.ReceiveData(packetReader, out sender);
                byte dataType = packetReader.ReadByte();

                if (dataType == (byte)ServerNetworkDataTypes.PositionData)
                {
                   
                    byte playerId = packetReader.ReadByte();
                    // If no gamer matches the id, the rest of this packet is left unread and is
                    // replaced by the next one.
                    NetworkGamer receiver = networkSession.FindGamerById(playerId);
                    if (receiver != null)
                    {
                        HumanPlayerProfile humanPlayer = receiver.Tag as HumanPlayerProfile;
                        Vector3 playerPosition = packetReader.ReadVector3();
                        Vector3 playerDirection = packetReader.ReadVector3();
                        float lookUpDown = packetReader.ReadSingle();
                        Quaternion AvatarRotation = packetReader.ReadQuaternion();
                        byte currentTool = packetReader.ReadByte();
                        byte animationType = packetReader.ReadByte();
                        byte selectedBlockType = packetReader.ReadByte();
                        bool addBlocks = packetReader.ReadBoolean();
                        bool removeBlocks = packetReader.ReadBoolean();
                        bool isShooting = packetReader.ReadBoolean();
                        
                        short health = packetReader.ReadInt16();
                        bool isDead = packetReader.ReadBoolean();
                        byte killedByGamerId = packetReader.ReadByte();
                        short kills = packetReader.ReadInt16();
                        short deaths = packetReader.ReadInt16();

                        // When another player's health drops, blood particles and a hit sound
                        // play. The particles appear lower on a living body (avatarHeight - 35)
                        // than on one that health 0 or below has killed (avatarHeight - 10). For
                        // example, with avatarHeight 70 that is 35 or 60 units above the feet.
                        if (receiver.Id != gamer.Id && health < humanPlayer.health)
                        {
                            Vector3 position;
                            if (health > 0)
                                position = humanPlayer.playerPosition + new Vector3(0, humanPlayer.playerModel.avatarHeight - 35, 0);
                            else
                                position = humanPlayer.playerPosition + new Vector3(0, humanPlayer.playerModel.avatarHeight - 10, 0);

                            humanPlayer.playerModel.bloodEffect.AddParticles(10, position, Vector3.Zero);
                            audioManager.Play3DSound("hitByBullet", false, this);
                        }

                        // This check and the next compare the new flag with the old isDead, so
                        // they must run before isDead is overwritten below.
                        if (isDead && !humanPlayer.isDead)                        
                            humanPlayer.playerModel.SetAnimation((byte)AnimationType.Die);
                        
                        // A local player going from dead to alive is given a new random start
                        // spot.
                        if (receiver.IsLocal && !isDead && humanPlayer.isDead)                        
                            humanPlayer.playerPosition = StaticPlayerProfileMethods.getRandomStartPosition(humanPlayer.isNative);

                        // Only remote players take motion and input state from the host; local
                        // players keep their own values.
                        if (!receiver.IsLocal)
                        {
                            humanPlayer.playerPosition = playerPosition;
                            humanPlayer.playerDirection = playerDirection;
                            humanPlayer.lookUpDown = lookUpDown;
                            humanPlayer.AvatarRotation = AvatarRotation;
                            if (currentTool < humanPlayer.tools.Length)
                                humanPlayer.currentTool = currentTool;
                            humanPlayer.playerModel.SetAnimation(animationType);
                            humanPlayer.cubeSelectionMenu.selectedBlockType = selectedBlockType;
                            humanPlayer.addBlocks = addBlocks;
                            humanPlayer.removeBlocks = removeBlocks;
                            humanPlayer.isShooting = isShooting;
                        }
                        // The host decides health, death and scores for every player, including
                        // local ones.
                        humanPlayer.health = health;
                        humanPlayer.isDead = isDead;
                        humanPlayer.kills = kills;
                        humanPlayer.deaths = deaths;

                        NetworkGamer killerGamer = networkSession.FindGamerById(killedByGamerId);                       
                        if (killerGamer != null)
                        {
                            humanPlayer.killedByGamerTag = killerGamer.Gamertag;
                        }
                            
                    }
                }
                // Stores the lives counts from the host's LivesData packet.
                if (dataType == (byte)ServerNetworkDataTypes.LivesData)
                {                   
                    numberOfNativeLives = packetReader.ReadInt32();
                    numberOfSettlerLives = packetReader.ReadInt32();
                }
            }
        }

    }
}
