/*
 * Turns one player's gamepad, keyboard and mouse input into movement, looking, jumping, tool
 * choice, shooting and block building in the block map. HandlePlayerInput runs once per frame: the
 * cube menu takes input first, and while its large menu is open the player only finishes a rising
 * jump and keeps the camera following, through UpdateInPauseGame. Otherwise it moves and turns the
 * player, applies map bounds and cube collision, then sets the addBlocks, removeBlocks and
 * isShooting flags and picks the animation. AddRemoveBlocks acts on those flags, using
 * AimingCollisionWithCube, which marches a ray from the camera to find the aimed cube and the
 * empty neighbour a new block would fill. The mouse is read only for player one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using ScreenManagement;
using AvatarBlockWar.Tools;
using AvatarBlockWar.ParticleEffects;
using AvatarBlockWar.MapObjects;
using CubeEngines;
using AvatarBlockWar.AudioManagers;
using AvatarBlockWar.AvatarModels;
using Cameras;

namespace AvatarBlockWar.PlayerProfiles
{
    public class HumanPlayerProfile : PlayerProfile
    {
        /// <summary>
        /// Unit offset from the aimed cube to where a new block goes; AimingCollisionWithCube sets
        /// it, with (0,1,0) when the aimed face has no free in-map neighbour.
        /// </summary>
        public Vector3 addBlockVector = Vector3.Zero;

        public bool addBlocks = false;
        public bool removeBlocks = false;

        /// <summary>
        /// Milliseconds between block edits; AddRemoveBlocks subtracts frame time from
        /// blockDelayCounter and only edits once it is at or below zero.
        /// </summary>
        public int blockDelayTime = 500;
        public int blockDelayCounter = 0;

        public CubeQuadManager cubeEngine;

        public Camera camera;
        public Viewport viewPort;

        public CubeSelectionMenu cubeSelectionMenu;

        /// <summary>
        /// Mouse state taken right after the last recentring, the base for the next mouse delta.
        /// </summary>
        public MouseState previousMouseState;

        /// <summary>
        /// The PC turn rates are the mouse's, per pixel moved. Mouse look goes through previousMouseState
        /// and SetMousePosition.
        /// </summary>
        private float turnLeftRightPC = MathHelper.ToRadians(0.3f);
        /// <summary>
        /// Per pixel of mouse travel, so the same movement pitches more than three times as fast as
        /// it yaws.
        /// </summary>
        private float turnUpDownPC = MathHelper.ToRadians(1.0f);

        /// <summary>
        /// Per frame at full stick tilt, scaled by how far the right stick is pushed.
        /// </summary>
        private float turnLeftRightXBOX = MathHelper.ToRadians(1.4f);
        private float turnUpDownXBOX = MathHelper.ToRadians(1.4f);

        public CubeExplosionEffect cubeExplosionEffect;
        
        public HumanPlayerProfile(byte playerId, string playerName, bool isNative, Vector3 playerPosition, Vector3 playerDirection,
            Viewport viewPort, ContentManager content, GraphicsDevice graphicsDevice, Gamer gamer)
            : base(playerId, playerName, isNative, playerPosition, playerDirection)
        {
            this.viewPort = viewPort;
            // The first frame's mouse delta is taken against this state, before any recentring.
            previousMouseState = Mouse.GetState();
            camera = new Camera(playerPosition, playerDirection);
            cubeSelectionMenu = new CubeSelectionMenu(content);

            // Tool cycling steps through these slots in order and wraps, and currentTool is
            // compared with Tools.Type values, so the slot order has to match that enumeration.
            tools = new Tool[4];
            tools[0] = new Hammer(content.Load<Model>("Tools/Hammer/hammer"), new HammerShotEffect(content, graphicsDevice), new EnemyPistolShotEffect(content, graphicsDevice));
            tools[1] = new Pistol(content.Load<Model>("Tools/Pistol/berreta89"), new PistolShotEffect(content, graphicsDevice), new EnemyPistolShotEffect(content, graphicsDevice));
            tools[2] = new AssaultRifle(content.Load<Model>("Tools/AssaultRifle/weapon"), new AssaultRifleShotEffect(content, graphicsDevice), new EnemyRifleShotEffect(content, graphicsDevice));
            tools[3] = new DestructionRifle(content.Load<Model>("Tools/DestructionRifle/destruction"), new PistolShotEffect(content, graphicsDevice), new EnemyRifleShotEffect(content, graphicsDevice));
            
            playerModel = new AvatarModel(content, graphicsDevice);
            playerModel.LoadAvatar(gamer);

            cubeEngine = new CubeQuadManager(graphicsDevice, content);
            
            cubeExplosionEffect = new CubeExplosionEffect(content, graphicsDevice);
        }

        public void HandlePlayerInput(InputState input, PlayerIndex playerIndex, BlockMap3D blockMap3D, AudioManager audioManager)
        {
            // Keyboard and pad states are picked by player index; the mouse is read directly and
            // is not per player.
            KeyboardState currentKeyboardState = input.CurrentKeyboardStates[(int)playerIndex];
            KeyboardState lastKeyboardState = input.LastKeyboardStates[(int)playerIndex];
            GamePadState currentGamePadState = input.CurrentGamePadStates[(int)playerIndex];
            GamePadState lastGamePadState = input.LastGamePadStates[(int)playerIndex];

            MouseState currentMouseState = Mouse.GetState();

            previousPlayerPosition = playerPosition;

            // 0 is the animation when nothing sets one; Walk and then Jump overwrite it below, so
            // a jump wins over walking.
            byte animation = 0;

            cubeSelectionMenu.HandleMenuInput(currentKeyboardState, lastKeyboardState,
                currentGamePadState, lastGamePadState, cubeEngine);

            if (cubeSelectionMenu.isBigCubeMenuVisible)
            {
                // While the large menu is open no move, look or fire input is read, and the add,
                // remove and shoot flags keep their last values.
                UpdateInPauseGame();
            }
            else
            {
                #region handle forward and backward movement
                // 0.25 is the stick dead zone; forward and back can both fire on one frame and
                // cancel out.
                if (currentGamePadState.ThumbSticks.Left.Y > 0.25f || currentKeyboardState.IsKeyDown(Keys.W))
                {
                    playerPosition += playerDirection * playerSpeed;
                    animation = (byte)AnimationType.Walk;
                }

                if (currentGamePadState.ThumbSticks.Left.Y < -0.25f || currentKeyboardState.IsKeyDown(Keys.S))
                {
                    playerPosition -= playerDirection * playerSpeed;
                    animation = (byte)AnimationType.Walk;
                }
                #endregion
                #region handle left and right movement
                if (currentGamePadState.ThumbSticks.Left.X < -0.25f || currentKeyboardState.IsKeyDown(Keys.A))
                {
                    // Up crossed with forward points to the player's left: with up (0,1,0) and
                    // forward (0,0,-1) it is (-1,0,0), so A adds it and D subtracts it.
                    Vector3 cross = Vector3.Cross(camera.cameraUp, playerDirection);
                    playerPosition += cross * playerSpeed;
                    animation = (byte)AnimationType.Walk;
                }

                if (currentGamePadState.ThumbSticks.Left.X > 0.25f || currentKeyboardState.IsKeyDown(Keys.D))
                {
                    Vector3 cross = Vector3.Cross(camera.cameraUp, playerDirection);
                    playerPosition -= cross * playerSpeed;
                    animation = (byte)AnimationType.Walk;
                }
                #endregion
                #region handle weapon selection
                if ((currentGamePadState.IsButtonDown(Buttons.Y) && lastGamePadState.IsButtonUp(Buttons.Y)) ||
                    (currentKeyboardState.IsKeyDown(Keys.T) && lastKeyboardState.IsKeyUp(Keys.T)))
                {
                    // Edge-triggered, so holding the button changes tool once; with four tools,
                    // slot 3 wraps to 0.
                    currentTool = (byte)((currentTool + 1) % tools.Length);
                }
                #endregion
                #region handle zooming
                // Zoom narrows the view from 60° to 40° for every tool but the hammer; with the
                // hammer the same left trigger removes blocks instead.
                if ((currentTool != (byte)Tools.Type.Hammer) && currentGamePadState.IsButtonDown(Buttons.LeftTrigger))
                    camera.fieldOfView = MathHelper.ToRadians(40.0f);
                else
                    camera.fieldOfView = MathHelper.ToRadians(60.0f);
                #endregion
                #region handle running
                // The speed set here is the one the movement on the next frame uses, since the
                // moves above already ran with the old value.
                if (currentGamePadState.IsButtonDown(Buttons.LeftStick) || currentKeyboardState.IsKeyDown(Keys.LeftShift))
                    playerSpeed = RUN_SPEED;
                else
                    playerSpeed = WALK_SPEED;
                #endregion
                #region handle camera movement
                float turnLeftRight = 0.0f;
                float turnUpDown   = 0.0f;

                // Yaw and pitch come from the right stick, at 1.4 degrees per frame at full tilt,
                // and for player one also from the mouse. The stored option flips the sign of each axis.
                if (!Program.invertedAxisX[(byte)playerIndex])
                    turnLeftRight = (-turnLeftRightXBOX * currentGamePadState.ThumbSticks.Right.X);
                else
                    turnLeftRight = (turnLeftRightXBOX * currentGamePadState.ThumbSticks.Right.X);

                if (!Program.invertedAxisY[(byte)playerIndex])
                    turnUpDown = (-turnUpDownXBOX * currentGamePadState.ThumbSticks.Right.Y);
                else
                    turnUpDown = (turnUpDownXBOX * currentGamePadState.ThumbSticks.Right.Y);

                // The mouse belongs to player one, as the keyboard does. It turns the same way, by
                // how far it moved from the viewport centre.
                if (playerIndex == PlayerIndex.One)
                {
                    // Example: the mouse moves 10 pixels right with no inversion, adding -0.3° ×
                    // 10 = -3° of yaw on top of up to ±1.4° from the stick.
                    turnLeftRight += (Program.invertedAxisX[(byte)playerIndex] ? 1 : -1) * turnLeftRightPC * (currentMouseState.X - previousMouseState.X);
                    turnUpDown += (Program.invertedAxisY[(byte)playerIndex] ? -1 : 1) * turnUpDownPC * (currentMouseState.Y - previousMouseState.Y);
                    SetMousePosition();
                }

                // isShooting still holds last frame's value here, since it is set further down, so
                // recoil and vibration trail the trigger by one frame.
                if (isShooting)
                {
                    // Recoil jitters yaw by up to ±0.5° and lifts the aim by up to 0.1° a frame,
                    // because pitch subtracts turnUpDown.
                    turnLeftRight += MathHelper.ToRadians((float)rndGenerator.NextDouble() * 1f - 0.5f);
                    turnUpDown -= MathHelper.ToRadians((float)rndGenerator.NextDouble() * 0.1f);

                    if (!Program.vibrationOff)
                        GamePad.SetVibration(playerIndex, 0.5f, 0.5f);

                    if (currentTool == (byte)Tools.Type.DestructionRifle)
                    {
                        // The destruction rifle pushes the player back 0.05 units along the facing
                        // on each frame of fire.
                        playerPosition -= playerDirection * 0.05f;
                    }
                }
                else
                {
                    // Stopping the vibration runs whatever the vibrationOff option says.
                    GamePad.SetVibration(playerIndex, 0.0f, 0.0f);
                }

                // lookUpDown is not used as an angle: it is added as a Y offset to the forward
                // vector, so with a level unit facing the ±π/2 limit (about ±1.571) tilts the view
                // at most about 57.5° up or down.
                float pitch = lookUpDown;
                pitch -= (turnUpDown);

                if (pitch > MathHelper.ToRadians(90.0f))
                    lookUpDown = MathHelper.ToRadians(90.0f);
                else
                    if (pitch < MathHelper.ToRadians(-90.0f))
                        lookUpDown = MathHelper.ToRadians(-90.0f);
                    else lookUpDown = pitch;

                // Yaw turns the facing about the camera's up axis; normalising keeps float drift
                // from changing the length of the facing, which sets walk distance per frame.
                playerDirection = Vector3.Transform(playerDirection, Matrix.CreateFromAxisAngle(camera.cameraUp, turnLeftRight));
                playerDirection.Normalize();
                #endregion
                #region handle jumping
                if ((currentGamePadState.IsButtonDown(Buttons.A) && lastGamePadState.IsButtonUp(Buttons.A)) ||
                    (currentKeyboardState.IsKeyDown(Keys.Space) && lastKeyboardState.IsKeyUp(Keys.Space)))
                {
                    // A jump starts only from the ground, where jumpHeight is 0, and never in free
                    // flight.
                    if (jumpHeight == 0.0f && !Program.freeFlightCamera)
                    {
                        isJumping = true;
                        audioManager.Play3DSound("jumpSound", false, this);
                    }
                }

                if (isJumping)
                {
                    // Each frame of a jump raises the player by acceleration until jumpHeight
                    // reaches maxJumpHeight; only the rise is handled here.
                    if (jumpHeight < maxJumpHeight)
                    {
                        jumpHeight += acceleration;
                        playerPosition.Y += acceleration;
                    }
                    else
                    {
                        isJumping = false;
                    }
                    animation = (byte)AnimationType.Jump;
                }
                #endregion
                #region handle for freeflight camera settings

                // Free flight moves straight up or down by the current speed, and both keys can
                // cancel.
                if (Program.freeFlightCamera)
                {
                    if (currentGamePadState.IsButtonDown(Buttons.RightShoulder) || currentKeyboardState.IsKeyDown(Keys.PageUp))
                        playerPosition.Y += playerSpeed;

                    if (currentGamePadState.IsButtonDown(Buttons.LeftShoulder) || currentKeyboardState.IsKeyDown(Keys.PageDown))
                        playerPosition.Y -= playerSpeed;
                }
                #endregion

                // Bounds and cube collision run after every move of the frame, including the jump
                // rise and the recoil push, and before the fire flags are set.
                CheckIfPlayerIsOutsideTheMap(blockMap3D);

                PlayerCollisionWithCube(blockMap3D, 50.0f);

                #region check if the mouse buttons are pressed

                if (currentGamePadState.IsButtonDown(Buttons.RightTrigger) ||
                    currentMouseState.LeftButton == ButtonState.Pressed)
                {
                    // With the hammer the fire input adds blocks instead of shooting.
                    addBlocks = (currentTool == (byte)Tools.Type.Hammer);
                }
                else
                {
                    addBlocks = false;
                }

                if (currentGamePadState.IsButtonDown(Buttons.RightTrigger) ||
                    currentMouseState.LeftButton == ButtonState.Pressed)
                {
                    // No shooting while a jump is still rising.
                    if (currentTool != (byte)Tools.Type.Hammer && !isJumping)
                        isShooting = true;
                    else
                        isShooting = false;
                }
                else
                {
                    isShooting = false;
                }

                if (currentGamePadState.IsButtonDown(Buttons.LeftTrigger) ||
                    currentMouseState.RightButton == ButtonState.Pressed)
                {
                    // With the hammer the right mouse button or left trigger removes blocks; for
                    // other tools the trigger only zooms.
                    removeBlocks = (currentTool == (byte)Tools.Type.Hammer);
                }
                else
                {
                    removeBlocks = false;
                }
                #endregion
                #region additional animation handling

                if (isShooting)
                {
                    // Shooting animations: WalkAnd while walking and Holds while standing, for the
                    // pistol and the rifles. The hammer never shoots, so it has no branch
                    // here.
                    if (animation == (byte)AnimationType.Walk) // walking
                    {
                        if (currentTool == (byte)Tools.Type.Pistol)
                            playerModel.SetAnimation((int)AnimationType.WalkAndPistol);
                        else if (currentTool == (byte)Tools.Type.AssaultRifle || currentTool == (byte)Tools.Type.DestructionRifle)
                            playerModel.SetAnimation((int)AnimationType.WalkAndRifle);
                    }
                    else // stand
                    {
                        if (currentTool == (byte)Tools.Type.Pistol)
                            playerModel.SetAnimation((int)AnimationType.HoldsPistol);
                        else if (currentTool == (byte)Tools.Type.AssaultRifle || currentTool == (byte)Tools.Type.DestructionRifle)
                            playerModel.SetAnimation((int)AnimationType.HoldsRifle);
                    }
                }
                else
                {
                    // Not shooting, so the plain stand, walk or jump value chosen above is shown.
                    playerModel.SetAnimation(animation);
                }

                #endregion

                // The look target is the facing plus the pitch offset, the same vector
                // AimingCollisionWithCube aims along.
                camera.Update(playerPosition, playerDirection, new Vector3(0, lookUpDown, 0) + playerDirection, viewPort);

                // Only the yaw reaches the model rotation; pitch affects the camera alone.
                UpdatePlayerRotation(turnLeftRight);
            }
        }

        /// <summary>
        /// Runs while the large cube menu is open: a rising jump keeps rising and bounds, collision
        /// and the camera still update, but no input is read.
        /// </summary>
        public void UpdateInPauseGame()
        {
            previousPlayerPosition = playerPosition;

            byte animation = 0;

            #region handle jumping
            
            if (isJumping)
            {
                if (jumpHeight < maxJumpHeight)
                {
                    jumpHeight += acceleration;
                    playerPosition.Y += acceleration;
                }
                else
                {
                    isJumping = false;
                }
                // Jump is the only animation set here; otherwise the value 0 is shown.
                animation = (byte)AnimationType.Jump;
            }
            #endregion

            CheckIfPlayerIsOutsideTheMap(Program.currentBlockMap3D);
            PlayerCollisionWithCube(Program.currentBlockMap3D, 50.0f);

            camera.Update(playerPosition, playerDirection, new Vector3(0, lookUpDown, 0) + playerDirection, viewPort);
            playerModel.SetAnimation(animation);
        }

        public void UpdateWhenDead()
        {
            // The position is stored before the bounds and collision checks, as in the live
            // update.
            previousPlayerPosition = playerPosition;
            CheckIfPlayerIsOutsideTheMap(Program.currentBlockMap3D);
            PlayerCollisionWithCube(Program.currentBlockMap3D, 50.0f);
        }

        /// <summary>
        /// Does at most one add or remove per blockDelayTime. With both triggers held, add wins.
        /// Nothing happens while the aim hits no cube. The sound and delay start even if the map
        /// write was skipped. Only the local player spawns particles.
        /// </summary>
        public void AddRemoveBlocks(GameTime gameTime, AudioManager audioManager, bool isLocal)
        {
            if (blockDelayCounter <= 0)
            {
                AimingCollisionWithCube();
                // MaxValue means the ray hit no cube within reach, so nothing is edited and the
                // delay is not restarted.
                if (aimingCollisionDistanceCube == float.MaxValue)
                    return;

                if (addBlocks)
                {
                    // Only the top of the map is checked: X and Z offsets are chosen only toward
                    // in-map neighbours, a downward one only when Y minus 1 is at least 0, while
                    // the fallback upward offset can reach past the top.
                    if (cubeSelectionMenu.selectedBlock.Y + addBlockVector.Y < Program.currentBlockMap3D.mapHeightY)
                        Program.currentBlockMap3D.SetCubeValue((int)(cubeSelectionMenu.selectedBlock.X + addBlockVector.X),
                                                  (int)(cubeSelectionMenu.selectedBlock.Y + addBlockVector.Y),
                                                  (int)(cubeSelectionMenu.selectedBlock.Z + addBlockVector.Z),
                                                  cubeSelectionMenu.selectedBlockType);

                    audioManager.Play3DSound("addBlockSound", false, this);

                    if (isLocal)
                    {
                        // Particles, 20 of them from the current tool's shot effect, appear at the
                        // point where the aim ray hit the cube.
                        Vector3 cameraPosition = camera.cameraPosition;

                        Vector3 cameraDirection = playerDirection + new Vector3(0, lookUpDown, 0);
                        cameraDirection.Normalize();

                        Vector3 addBlockPosition = cameraPosition + cameraDirection * aimingCollisionDistanceCube;

                        this.tools[this.currentTool].playerShotEffect.AddParticles(20, addBlockPosition, Vector3.Zero);
                    }

                    blockDelayCounter = blockDelayTime;
                }
                else
                {
                    if (removeBlocks)
                    {
                        byte selectedBlockType = Program.currentBlockMap3D.GetCubeValue((int)cubeSelectionMenu.selectedBlock.X,
                                                                                        (int)cubeSelectionMenu.selectedBlock.Y,
                                                                                        (int)cubeSelectionMenu.selectedBlock.Z);

                        // Types 0 and 1 are never cleared; any higher type becomes 0.
                        if (selectedBlockType > 1)
                            Program.currentBlockMap3D.SetCubeValue((int)cubeSelectionMenu.selectedBlock.X,
                                                        (int)cubeSelectionMenu.selectedBlock.Y,
                                                        (int)cubeSelectionMenu.selectedBlock.Z,
                                                        0);

                        audioManager.Play3DSound("removeBlockSound", false, this);

                        if (isLocal)
                        {
                            Vector3 cameraPosition = camera.cameraPosition;

                            Vector3 cameraDirection = playerDirection + new Vector3(0, lookUpDown, 0);
                            cameraDirection.Normalize();

                            Vector3 addBlockPosition = cameraPosition + cameraDirection * aimingCollisionDistanceCube;

                            this.tools[this.currentTool].playerShotEffect.AddParticles(20, addBlockPosition, Vector3.Zero);
                        }

                        blockDelayCounter = blockDelayTime;
                    }
                }
            }
            else
            {
                // Counts down by frame time: at about 16 ms a frame, 500 ms takes 32 calls. It
                // only drops while positive, so a player who has not edited for a while can edit
                // at once.
                blockDelayCounter -= gameTime.ElapsedGameTime.Milliseconds;
            }
        }

        private void SetMousePosition()
        {
            // Recentring then reading the state straight away makes the next frame's delta the
            // distance moved from the viewport centre.
            Mouse.SetPosition(viewPort.Width / 2, viewPort.Height / 2);
            previousMouseState = Mouse.GetState();
        }

        public void AimingCollisionWithCube()
        {
            aimingCollisionDistanceCube = float.MaxValue;

            // The eye point is rebuilt from the player position and the camera constants instead
            // of being read from camera.
            Vector3 cameraPosition = playerPosition + new Vector3(0, Camera.CAMERA_HEIGHT_OVER_FEETS, 0) - playerDirection * Camera.CAMERA_OFFSET;

            Vector3 cameraDirection = playerDirection + new Vector3(0, lookUpDown, 0);
            cameraDirection.Normalize();

            Ray ray = new Ray(cameraPosition, cameraDirection);
            BoundingBox cubeBox = new BoundingBox();

            Vector3 collisionPoint = Vector3.Zero;

            // Each step moves one unit along the normalised direction, so the reach is 400 units.
            int maxSteps = 400;

            Vector3 cameraEnd = cameraPosition;

            for (int i = 0; i < maxSteps; i++)
            {
                cameraEnd += cameraDirection;

                // Truncating the coordinate then dividing by the cube size gives the cube index
                // the sample lies in.
                int cubeX = (int)cameraEnd.X / Program.currentBlockMap3D.cubeSize;
                int cubeZ = (int)cameraEnd.Z / Program.currentBlockMap3D.cubeSize;
                int cubeY = (int)cameraEnd.Y / Program.currentBlockMap3D.cubeSize;

                // Clamping makes samples outside the map test an edge cube; the box test below
                // then rejects any cube the ray does not really cross.
                if (cubeX <= 0) cubeX = 0;
                if (cubeZ <= 0) cubeZ = 0;
                if (cubeY <= 0) cubeY = 0;

                if (cubeX >= Program.currentBlockMap3D.mapWidthX) cubeX = Program.currentBlockMap3D.mapWidthX - 1;
                if (cubeZ >= Program.currentBlockMap3D.mapDepthZ) cubeZ = Program.currentBlockMap3D.mapDepthZ - 1;
                if (cubeY >= Program.currentBlockMap3D.mapHeightY) cubeY = Program.currentBlockMap3D.mapHeightY - 1;

                byte currentCubeValue = Program.currentBlockMap3D.GetCubeValue(cubeX, cubeY, cubeZ);
                if (currentCubeValue == 0)
                    continue;

                Vector3 cubeMin = new Vector3(cubeX * Program.currentBlockMap3D.cubeSize,
                                              cubeY * Program.currentBlockMap3D.cubeSize,
                                              cubeZ * Program.currentBlockMap3D.cubeSize);

                cubeBox.Min = cubeMin;
                cubeBox.Max = new Vector3(cubeMin.X + Program.currentBlockMap3D.cubeSize,
                                          cubeMin.Y + Program.currentBlockMap3D.cubeSize,
                                          cubeMin.Z + Program.currentBlockMap3D.cubeSize);

                // The distance is from the ray origin to where it enters the box; the first filled
                // cube the ray enters ends the march.
                float? distance = cubeBox.Intersects(ray);
                if (distance.HasValue)
                {
                    cubeSelectionMenu.selectedBlock = new Vector3(cubeX, cubeY, cubeZ);
                    aimingCollisionDistanceCube = (float)distance;

                    collisionPoint = cameraPosition + cameraDirection * aimingCollisionDistanceCube;

                    break;
                }
            }

            // With no hit, selectedBlock and addBlockVector keep their previous values.
            if (!(aimingCollisionDistanceCube < float.MaxValue))
                return;

            #region show what direction the cube is

            // Up is the fallback when the neighbour across the hit face is outside the map or
            // filled.
            addBlockVector = Vector3.Zero;
            addBlockVector.Y = 1;

            // Distances from the hit point to the six face planes; the smallest marks the face the
            // ray entered. Example with cube size 10: cube (10,4,6) spans (100,40,60) to
            // (110,50,70), a hit at (100,45,64) is 0 from the X-min plane, so if cube (9,4,6) is
            // empty the offset becomes (-1,0,0).
            float distance2Corner1 = Math.Abs(collisionPoint.X - cubeBox.Max.X);
            float distance2Corner2 = Math.Abs(collisionPoint.X - cubeBox.Min.X);
            float distance2Corner3 = Math.Abs(collisionPoint.Z - cubeBox.Max.Z);
            float distance2Corner4 = Math.Abs(collisionPoint.Z - cubeBox.Min.Z);
            float distance2Corner5 = Math.Abs(collisionPoint.Y - cubeBox.Max.Y);
            float distance2Corner6 = Math.Abs(collisionPoint.Y - cubeBox.Min.Y);

            List<float> listOfDistance2Corner = new List<float>();
            listOfDistance2Corner.Add(distance2Corner1);
            listOfDistance2Corner.Add(distance2Corner2);
            listOfDistance2Corner.Add(distance2Corner3);
            listOfDistance2Corner.Add(distance2Corner4);
            listOfDistance2Corner.Add(distance2Corner5);
            listOfDistance2Corner.Add(distance2Corner6);

            float minDistance = listOfDistance2Corner.Min();

            // Ties, as at an edge or corner, go in the order +X, -X, +Z, -Z, +Y, -Y.
            if (distance2Corner1 == minDistance)
            {
                if (cubeSelectionMenu.selectedBlock.X + 1 < Program.currentBlockMap3D.mapWidthX)
                    if (Program.currentBlockMap3D.GetCubeValue((int)cubeSelectionMenu.selectedBlock.X + 1, 
                        (int)cubeSelectionMenu.selectedBlock.Y, 
                        (int)cubeSelectionMenu.selectedBlock.Z) == 0)
                    {
                        addBlockVector = Vector3.Zero;
                        addBlockVector.X = 1;
                    }
            }
            else if (distance2Corner2 == minDistance)
            {
                if (cubeSelectionMenu.selectedBlock.X - 1 >= 0)
                    if (Program.currentBlockMap3D.GetCubeValue((int)cubeSelectionMenu.selectedBlock.X - 1,
                        (int)cubeSelectionMenu.selectedBlock.Y,
                        (int)cubeSelectionMenu.selectedBlock.Z) == 0)
                    {
                        addBlockVector = Vector3.Zero;
                        addBlockVector.X = -1;
                    }
            }
            else if (distance2Corner3 == minDistance)
            {
                if (cubeSelectionMenu.selectedBlock.Z + 1 < Program.currentBlockMap3D.mapDepthZ)
                    if (Program.currentBlockMap3D.GetCubeValue((int)cubeSelectionMenu.selectedBlock.X,
                        (int)cubeSelectionMenu.selectedBlock.Y,
                        (int)cubeSelectionMenu.selectedBlock.Z + 1) == 0)
                    {
                        addBlockVector = Vector3.Zero;
                        addBlockVector.Z = 1;
                    }
            }
            else if (distance2Corner4 == minDistance)
            {
                if (cubeSelectionMenu.selectedBlock.Z - 1 >= 0)
                    if (Program.currentBlockMap3D.GetCubeValue((int)cubeSelectionMenu.selectedBlock.X,
                        (int)cubeSelectionMenu.selectedBlock.Y,
                        (int)cubeSelectionMenu.selectedBlock.Z - 1) == 0)
                    {
                        addBlockVector = Vector3.Zero;
                        addBlockVector.Z = -1;
                    }
            }
            else if (distance2Corner5 == minDistance)
            {
                if (cubeSelectionMenu.selectedBlock.Y + 1 < Program.currentBlockMap3D.mapHeightY)
                    if (Program.currentBlockMap3D.GetCubeValue((int)cubeSelectionMenu.selectedBlock.X,
                        (int)cubeSelectionMenu.selectedBlock.Y + 1,
                        (int)cubeSelectionMenu.selectedBlock.Z) == 0)
                    {
                        addBlockVector = Vector3.Zero;
                        addBlockVector.Y = 1;
                    }
            }
            else if (distance2Corner6 == minDistance)
            {
                if (cubeSelectionMenu.selectedBlock.Y - 1 >= 0)
                    if (Program.currentBlockMap3D.GetCubeValue((int)cubeSelectionMenu.selectedBlock.X,
                        (int)cubeSelectionMenu.selectedBlock.Y - 1,
                        (int)cubeSelectionMenu.selectedBlock.Z) == 0)
                    {
                        addBlockVector = Vector3.Zero;
                        addBlockVector.Y = -1;
                    }
            }
            #endregion
        }
    }
}
