using System;
using System.Collections.Generic;
using System.Linq;
using AvatarBlockWar.AvatarModels;
using Microsoft.Xna.Framework;
using AvatarBlockWar.AudioManagers;
using AvatarBlockWar.Tools;
using AvatarBlockWar.MapObjects;
using Microsoft.Xna.Framework.Graphics;
using AvatarBlockWar.GameLogic;

namespace AvatarBlockWar.PlayerProfiles
{
    /// <summary>
    /// Holds one player's position, aim, health, respawn and score state. It is also the 3D audio
    /// emitter for that player's sounds, and it sorts by kills.
    /// </summary>
    public class PlayerProfile : IComparable<PlayerProfile>, IAudioEmitter
    {
        /// <summary>
        /// These are static and not readonly, so changing one affects every player created
        /// afterwards.
        /// </summary>
        public static float WALK_SPEED = 2.0f;
        public static float RUN_SPEED = 4.0f;
        public static float ACCELERATION = 2.0f;

        public byte playerId;
        public String playerName;
        public bool isNative;
        public Vector3 playerPosition;
        public Vector3 previousPlayerPosition;
        public Vector3 playerDirection;
        public float lookUpDown = 0.0f;
        public float playerSpeed = PlayerProfile.WALK_SPEED;
        public Matrix rotationMatrix;
        public Quaternion AvatarRotation; // Client version of rotationMatrix
        public AvatarModel playerModel;
        public float jumpHeight = 0.0f;
        public float acceleration = PlayerProfile.ACCELERATION;
        public bool isJumping = false;
        public float maxJumpHeight = 60.0f;
        public Tool[] tools; 
        public byte currentTool = 0;
        public bool isShooting = false;
        public Bullet bullet = null;
        public Int32 shotDelayCounter = 0;
        /// <summary>
        /// This is the distance from this player's gun to the block in the line of fire. A player
        /// hit only counts when it is nearer than this, so a block in the way stops the shot.
        /// </summary>
        public float aimingCollisionDistanceCube = Single.MaxValue;
        public Int16 health = 100;
        public bool isDead = false;
        public byte killedByGamerId = 0;
        public String killedByGamerTag = "Unknown";
        /// <summary>
        /// Milliseconds. 10000 is 10 s until respawn.
        /// </summary>
        public Int32 spawnCountDown = 10000;
        public Int16 kills = 0;
        public Int16 deaths = 0;

        // Additional Walking sounds to prevent the player from floating
        protected int walkDelay = 470;
        protected int walkCountdown = 0;
        protected Int32 walkSoundIndex = 0;
        protected Random rndGenerator = new Random();


        private Vector3 position;
        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        private Vector3 forward;
        public Vector3 Forward
        {
            get { return forward; }
            set { forward = value; }
        }

        private Vector3 up;
        public Vector3 Up
        {
            get { return up; }
            set { up = value; }
        }

        private Vector3 velocity;
        public Vector3 Velocity
        {
            get { return velocity; }
            protected set { velocity = value; }
        }


        public PlayerProfile(byte playerId, String playerName, bool isNative, Vector3 playerPosition, Vector3 playerDirection)
        {
            this.playerId = playerId;
            this.playerName = playerName;
            this.isNative = isNative;
            this.playerPosition = playerPosition;
            this.playerDirection = playerDirection;

            rotationMatrix = Matrix.Identity;
        }
        /// <summary>
        /// Rotates and points the player in space
        /// </summary>
        /// <param name="turnAmount"></param>
        public void UpdatePlayerRotation(float turnAmount)
        {
            // Turns accumulate about the Y axis in radians. AvatarRotation is rebuilt from the
            // matrix on every turn so both stay in step.
            rotationMatrix *= Matrix.CreateRotationY(turnAmount);

            AvatarRotation = Quaternion.CreateFromRotationMatrix(rotationMatrix);
        }

        /// <summary>
        /// The countdown only drops while dead, so the reset below only fires after a death. The
        /// player then returns with 100 health at a random start for their team, and the timer goes
        /// back to 10 s.
        /// </summary>
        public void UpdateSpawnTime(GameTime gameTime)
        {
            if (isDead)
                spawnCountDown -= gameTime.ElapsedGameTime.Milliseconds;

            if (spawnCountDown <= 0)
            {
                isDead = false;
                health = 100;
                playerPosition = StaticPlayerProfileMethods.getRandomStartPosition(isNative);
                spawnCountDown = 10000;
            }
        }
        /// <summary>
        /// It counts down the respawn time, gives last chance i.e 10 secs bcz network packets may get delayed.
        /// </summary>
        /// <param name="gameTime"></param>
        public void UpdateClientSpawnTime(GameTime gameTime)
        {
            // This never revives the player; that state comes from elsewhere. Once 4000 ms or less
            // remain, which is 6 s after death, the body is moved far above the map.
            if (isDead)
            {
                spawnCountDown -= gameTime.ElapsedGameTime.Milliseconds;
                if (spawnCountDown <= 4000)
                    playerPosition.Y = 10000.0f;
            }
            else
                spawnCountDown = 10000;
        }

        /// <summary>
        /// Emitter vectors are refreshed for every player, so remote players' 3D sounds still come
        /// from the right place. Footsteps play only for the local player outside free flight.
        /// </summary>
        public void UpdateAudio(GameTime gameTime, AudioManager audioManager, Boolean isLocal)
        {
            // Update Audio Position
            Position = this.playerPosition;

            // Update Forward Vector
            Forward = playerDirection;

            // Update Up
            Up = Vector3.Up;

            // Update Velocity
            Velocity = playerDirection * playerSpeed;

            // Play Walking Sounds if the player is walking, but NOT remote player
            if (isLocal && !Program.freeFlightCamera)
                if (playerModel.currentType == AnimationType.Walk || playerModel.currentType == AnimationType.WalkAndRifle || playerModel.currentType == AnimationType.WalkAndPistol)
                {
                    // The countdown only runs while a walk animation plays, so after a stop, steps
                    // resume with whatever delay was left.
                    if (walkCountdown <= 0)
                    {
                        #region Walking Sound
                        String walkSoundName;
                        // Alternates footstep0 and footstep1: index 0 plays footstep0 and becomes
                        // 1, and index 1 plays footstep1 and becomes 0.
                        if (walkSoundIndex == 0) walkSoundName = "footstep" + walkSoundIndex++;
                        else walkSoundName = "footstep" + walkSoundIndex--;
                        #endregion

                        // Play the Sound
                        audioManager.Play3DSound(walkSoundName, false, this);

                        walkCountdown = walkDelay;
                    }
                    else walkCountdown -= gameTime.ElapsedGameTime.Milliseconds;
                }
        }
        /// <summary>
        /// Checks if this player is hit by the bullet. Useful for aiming.
        /// Eg:- this player is shooting, so this player has bullet's information.
        /// </summary>
        /// <param name="playerProfiles"></param>
        public void CheckIfPlayersIsHitByBullet(List<PlayerProfile> playerProfiles, GamePlayLogic gameLogic)
        {
            // To check if the player or Built Block is closer than this
            float aimingCollisionDistancePlayer = 400.0f;

            // Bounding Sphere of the head of this player
            float currentPlayerHeadHeight = playerModel.avatarHeight;
            // With avatarHeight 80, the head sphere spans Y 60 to 80 above the feet and the body
            // box spans 0 to 60, 20 wide, so the two meet at height minus 20.
            Vector3 playerheadPosition = new Vector3(0.0f, currentPlayerHeadHeight - 10.0f, 0.0f) + playerPosition;
            BoundingSphere playerHeadBoundingSphere = new BoundingSphere(playerheadPosition, 10.0f);


            // Bounding Box of the body of this player
            Vector3 playerMinPoint = new Vector3(playerPosition.X - 10.0f, playerPosition.Y, playerPosition.Z - 10.0f);
            Vector3 playerMaxPoint = new Vector3(playerPosition.X + 10.0f, playerPosition.Y + (currentPlayerHeadHeight - 20.0f), playerPosition.Z + 10.0f);
            BoundingBox playerBoundingBox = new BoundingBox(playerMinPoint, playerMaxPoint);


            // For each players - See if any players are hit by this player's bullet
            foreach (PlayerProfile p in playerProfiles)
            {
                if (playerName == p.playerName || isNative == p.isNative)
                    continue;

                if (p.bullet == null)
                    continue;

                // Computer shooters reach 2000 units, and every other shooter 400.
                if (p is ComputerPlayerProfile)
                    aimingCollisionDistancePlayer = 2000.0f;
                else
                    aimingCollisionDistancePlayer = 400.0f;

                Nullable<float> headCollision = playerHeadBoundingSphere.Intersects(p.bullet.bulletRay);
                Nullable<float> bodyCollision = playerBoundingBox.Intersects(p.bullet.bulletRay);

                // Deduct health according to tool
                if (bodyCollision != null)
                {
                    // A hit must be nearer than the shooter's blocking cube and within range. The
                    // head is only tested when the ray misses the body, so a ray through both
                    // deals tool damage and not the fixed 40.
                    if (bodyCollision < p.aimingCollisionDistanceCube && bodyCollision < aimingCollisionDistancePlayer)
                    {
                        health -= p.tools[p.currentTool].healthDamage;
                        gameLogic.audioManager.Play3DSound("hitByBullet", false, this);
                    }
                }
                else // Check for head collision
                    if (headCollision != null && (headCollision < p.aimingCollisionDistanceCube && headCollision < aimingCollisionDistancePlayer))
                    {
                        health -= 40;
                        gameLogic.audioManager.Play3DSound("hitByBullet", false, this);
                    }

                if (health <= 0)
                {
                    isDead = true;
                    killedByGamerTag = p.playerName;
                    killedByGamerId = p.playerId;
                    p.kills++;
                    deaths++;
                    playerModel.SetAnimation((int)AnimationType.Die);

                    // Decrement the lives of this player's team
                    if (isNative)
                        gameLogic.numberOfNativeLives--;
                    if (!isNative)
                        gameLogic.numberOfSettlerLives--;

                    // One kill credit per death. Stopping here keeps later shooters in the list
                    // from scoring this player again.
                    break;
                }
            }
        }
        /// <summary>
        /// Destroys or inserts a cube from the Shooter's perspective.
        /// </summary>
        /// <param name="blockMap3D"></param>
        /// <param name="playerProfiles"></param>
        /// <param name="audioManager"></param>
        public void CheckForBlockDestruction(BlockMap3D blockMap3D, List<PlayerProfile> playerProfiles, AudioManager audioManager)
        {
            // Check only for the HumanPlayerProfile's bullet
            foreach (PlayerProfile p in playerProfiles)
            {
                // Only human players holding tool 3 affect blocks. Cube values above 1 are cleared
                // to 0, while 0 and 1 stay, and nothing is hit while the aim hits no cube. The
                // bullet is cleared even when nothing is removed, so each shot acts once.
                if (p is HumanPlayerProfile)
                    if (p.currentTool == (byte)Tools.Type.DestructionRifle) // Check if he is carrying the build block gun
                    {
                        HumanPlayerProfile profile = (HumanPlayerProfile)p;

                        if (profile.bullet != null)
                        {
                            // Get the value at this coordinate
                            Int16 cube = blockMap3D.GetCubeValue((Int32)profile.cubeSelectionMenu.selectedBlock.X, (Int32)profile.cubeSelectionMenu.selectedBlock.Y, (Int32)profile.cubeSelectionMenu.selectedBlock.Z);

                            // If it is destructable then destroy it
                            if (cube > 1 && profile.aimingCollisionDistanceCube < float.MaxValue)
                                blockMap3D.SetCubeValue((Int32)profile.cubeSelectionMenu.selectedBlock.X, (Int32)profile.cubeSelectionMenu.selectedBlock.Y, (Int32)profile.cubeSelectionMenu.selectedBlock.Z, 0);

                            // Remove the bullet off the list
                            profile.bullet = null;

                            // The gun sits 50 above the feet. The aim point follows the view
                            // direction, tilted by lookUpDown, out to the blocking-cube distance,
                            // and particles appear there.
                            Vector3 bulletGun = profile.playerPosition - (Cameras.Camera.CAMERA_OFFSET * profile.playerDirection) + new Vector3(0.0f, Cameras.Camera.CAMERA_HEIGHT_OVER_FEETS, 0.0f);
                            Vector3 bulletAim = bulletGun + (profile.playerDirection + new Vector3(0.0f, profile.lookUpDown, 0.0f)) * profile.aimingCollisionDistanceCube;

                            // Add Particle effects
                            if (profile.aimingCollisionDistanceCube < float.MaxValue)
                                profile.cubeExplosionEffect.AddParticles(10, bulletAim, Vector3.Zero);
                        }
                    }
            }
        }
        /// <summary>
        /// Makes sure the player don't walk outside or beyond the world
        /// </summary>
        /// <param name="blockMap3D"></param>
        public void CheckIfPlayerIsOutsideTheMap(BlockMap3D blockMap3D)
        {
            if (blockMap3D == null)
                return;

            // X and Z are kept one cube inside each edge; Y is left alone. With 64 cubes of size
            // 20, X stays in 20 to 1260.
            Int32 worldWidthSize = blockMap3D.mapWidthX * blockMap3D.cubeSize;
            Int32 worldDepthSize = blockMap3D.mapDepthZ * blockMap3D.cubeSize;

            // Checks
            if (playerPosition.X < blockMap3D.cubeSize)
                playerPosition.X = blockMap3D.cubeSize;

            if (playerPosition.X > worldWidthSize - blockMap3D.cubeSize)
                playerPosition.X = worldWidthSize - blockMap3D.cubeSize;

            if (playerPosition.Z < blockMap3D.cubeSize)
                playerPosition.Z = blockMap3D.cubeSize;

            if (playerPosition.Z > worldDepthSize - blockMap3D.cubeSize)
                playerPosition.Z = worldDepthSize - blockMap3D.cubeSize;
        }
        /// <summary>
        /// Checks if the player is colliding with the cube, then adjust the Player position accordingly.
        /// </summary>
        /// <param name="blockMap3D"></param>
        /// <returns></returns>
        public bool PlayerCollisionWithCube(BlockMap3D blockMap3D, float heightOverPlayersFeet)
        {
            // This returns true only when a side push happened. It also applies gravity and
            // landing, and above the map it returns false without a landing test.
            bool collision = false;

            if (blockMap3D == null)
                return collision;

            // A capacity of 20 covers the at most 3 x 3 x 2 = 18 cells scanned.
            List<BoundingBox> spots = new List<BoundingBox>(20);

            //  player.X.............. x index of the player
            //  player.Z.............. z index of the player
            //  player.Y.............. y index of the player's feet
            Int32 iMinX = (Int32)(playerPosition.X / blockMap3D.cubeSize) - 1;
            Int32 iMinZ = (Int32)(playerPosition.Z / blockMap3D.cubeSize) - 1;
            Int32 iMinY = ((Int32)(playerPosition.Y) / blockMap3D.cubeSize);

            if (iMinX < 0) iMinX = 0;
            if (iMinZ < 0) iMinZ = 0;
            if (iMinY < 0) iMinY = 0;
            if (iMinX >= blockMap3D.mapWidthX) iMinX = blockMap3D.mapWidthX - 1;
            if (iMinZ >= blockMap3D.mapDepthZ) iMinZ = blockMap3D.mapDepthZ - 1;

            Int32 iMaxY = iMinY + 2;
            Int32 iMaxX = iMinX + 3;
            Int32 iMaxZ = iMinZ + 3;

            if (iMaxX > blockMap3D.mapWidthX) iMaxX = blockMap3D.mapWidthX;
            if (iMaxZ > blockMap3D.mapDepthZ) iMaxZ = blockMap3D.mapDepthZ;
            if (iMaxY > blockMap3D.mapHeightY) iMaxY = blockMap3D.mapHeightY;

            for (Int32 y = iMinY; y < iMaxY; y++)
            {
                for (Int32 z = iMinZ; z < iMaxZ; z++)
                {
                    for (Int32 x = iMinX; x < iMaxX; x++)
                    {
                        if (blockMap3D.GetCubeValue(x, y, z) != 0)
                        {
                            Vector3 spot = new Vector3(x * blockMap3D.cubeSize, y * blockMap3D.cubeSize, z * blockMap3D.cubeSize);
                            BoundingBox box3D = new BoundingBox(spot, new Vector3(spot.X + blockMap3D.cubeSize, spot.Y + blockMap3D.cubeSize, spot.Z + blockMap3D.cubeSize));
                            spots.Add(box3D);
                        }
                    }
                }
            }

            Vector3 preBoundMinPoint = new Vector3(playerPosition.X - 10.0f, playerPosition.Y
                , playerPosition.Z - 10.0f);      // Represents X, Y and Z

            // The collision box is 20 wide and 60 tall from the feet, unlike the hit box, which
            // follows avatarHeight.
            Vector3 preBoundMaxPoint = new Vector3(playerPosition.X + 10.0f, playerPosition.Y + 60.0f
                , playerPosition.Z + 10.0f);      // Represents X, Y and Z
            BoundingBox player3D = new BoundingBox(preBoundMinPoint, preBoundMaxPoint);  // Declaration of the player Bounding box

            #region Post Bounding Box calculation Player - Getting the Closest box & action
            BoundingBox colideBox = new BoundingBox();                  // Box which the player will collide against
            float distanceFromColideBox = float.MaxValue;               // The distance between the colider box and the Player

            Vector3 boxCenter;
            foreach (BoundingBox box in spots)
            {
                // Adjust The Box center Height
                boxCenter = (box.Max + box.Min) / 2.0f;
                // The centre is moved to the player's height so only horizontal distance picks the
                // nearest block.
                boxCenter.Y = playerPosition.Y;

                if (player3D.Intersects(box))
                {
                    float playerDistance = Vector3.Distance(playerPosition, boxCenter);

                    if (playerDistance < distanceFromColideBox)
                    {
                        colideBox = box;
                        distanceFromColideBox = playerDistance;
                    }
                }
            }

            // The player is pushed along the first axis whose centre lies outside the block,
            // ending 10 (half the width) beyond that face. With the centre inside the block in
            // both X and Z, nothing moves but a collision is still reported.
            if (distanceFromColideBox < float.MaxValue)
            {
                // Check the collision on x path
                if (playerPosition.X > colideBox.Max.X)
                    playerPosition.X = colideBox.Max.X + 10.0f;
                else if (playerPosition.X < colideBox.Min.X)
                    playerPosition.X = colideBox.Min.X - 10.0f;
                else if (playerPosition.Z > colideBox.Max.Z)
                    playerPosition.Z = colideBox.Max.Z + 10.0f;
                else if (playerPosition.Z < colideBox.Min.Z)
                    playerPosition.Z = colideBox.Min.Z - 10.0f;

                collision = true;
            }
            #endregion

            // Checks if the jump is finished, to stop falling on the below floor.
            float newHeight = playerPosition.Y;
            // Gravity applies only when not jumping and not in free flight. Each call adds 5%:
            // starting from 2, the value passes 30 after 56 calls and then stops at about 30.7.
            if (isJumping == false && !Program.freeFlightCamera)
            {
                // Prevents the Player from falling very fast
                if (acceleration < 30.0f)
                    acceleration *= 1.05f;

                newHeight -= acceleration;

                // Makes sure it doesnt fall through the ground
                if (newHeight < 0)
                    newHeight = 0;
            }

            Int32 intX = (Int32)(playerPosition.X / blockMap3D.cubeSize);
            Int32 intZ = (Int32)(playerPosition.Z / blockMap3D.cubeSize);
            Int32 intY = (Int32)(newHeight / blockMap3D.cubeSize);

            if (intX < 0) intX = 0;
            if (intZ < 0) intZ = 0;
            if (intY < 0) intY = 0;

            if (intX >= blockMap3D.mapWidthX) intX = blockMap3D.mapWidthX - 1;
            if (intZ >= blockMap3D.mapDepthZ) intZ = blockMap3D.mapDepthZ - 1;

            // If the player is above the top of the map, keep falling
            if (intY >= blockMap3D.mapHeightY)
            {
                playerPosition.Y = newHeight;
                return false;
            }

            // If the player lands on the top of a surface, stop falling
            if (blockMap3D.GetCubeValue(intX, intY, intZ) != 0)
            {
                // The feet snap to the top of the cell: with size 20, a new height of 37 is cell
                // 1, so Y becomes 40. While jumping, the current height is tested instead, so
                // standing on a block keeps Y steady.
                playerPosition.Y = (intY * blockMap3D.cubeSize) + blockMap3D.cubeSize;
                acceleration = PlayerProfile.ACCELERATION;
                jumpHeight = 0;               
            }
            else 
            {
                playerPosition.Y = newHeight;
            }

            return collision;
        }
        /// <summary>
        /// This tests the cell holding the point and the one above it, so the player counts as two
        /// cells tall. Heights past the top are not clamped.
        /// </summary>
        private bool CollisionWithCube(float x, float y, float z)
        {
            bool collision = false;

            Int32 iX = (int)(x / Program.currentBlockMap3D.cubeSize);
            Int32 iZ = (int)(z / Program.currentBlockMap3D.cubeSize);
            Int32 iY = (int)(y / Program.currentBlockMap3D.cubeSize);

            if (iX < 0) iX = 0;
            if (iZ < 0) iZ = 0;
            if (iY < 0) iY = 0;

            if (iX >= Program.currentBlockMap3D.mapWidthX) iX = Program.currentBlockMap3D.mapWidthX - 1;
            if (iZ >= Program.currentBlockMap3D.mapDepthZ) iZ = Program.currentBlockMap3D.mapDepthZ - 1;

            if (Program.currentBlockMap3D.GetCubeValue(iX, iY, iZ) != 0
                || (iY + 1 < Program.currentBlockMap3D.mapHeightY && Program.currentBlockMap3D.GetCubeValue(iX, iY + 1, iZ) != 0))
            {
                collision = true;
            }

            return collision;
        }
        /// <summary>
        /// Draws the Gamer tags
        /// </summary>
        /// <param name="viewPort"></param>
        /// <param name="view"></param>
        /// <param name="projection"></param>
        /// <param name="spriteBatch"></param>
        /// <param name="font"></param>
        /// <param name="cameraPosition"></param>
        /// <param name="boundingFrustum"></param>
        public virtual void DrawGamerTag(Viewport viewPort, Matrix view, Matrix projection, SpriteBatch spriteBatch, SpriteFont font, Vector3 cameraPosition, BoundingFrustum boundingFrustum)
        {
            float scalingFactor = 0.0f;
            Vector2 screenPosition = Vector2.Zero;
            Color fontColour = Color.Black;
            Vector3 headPosition = new Vector3(playerPosition.X, playerPosition.Y + playerModel.avatarHeight + 10.0f, playerPosition.Z);
            BoundingSphere sphere = new BoundingSphere(headPosition, 5.0f);

            // A head point outside the frustum, including behind the camera, draws nothing.
            if (boundingFrustum.Contains(headPosition) == ContainmentType.Disjoint)
                return;

            float distance = Vector3.Distance(headPosition, cameraPosition);

            Vector3 v = viewPort.Project(sphere.Center, projection, view, Matrix.Identity);

            screenPosition.X = v.X;
            screenPosition.Y = v.Y;
            // The text is full size at 200 units and half size at 400. Project includes the
            // viewport offset, which is removed because the sprite batch draws inside the
            // viewport.
            scalingFactor = 200.0f / distance;
            spriteBatch.DrawString(font, playerName, new Vector2(screenPosition.X - viewPort.X, screenPosition.Y - viewPort.Y), fontColour, 0.0f,
                                             font.MeasureString(playerName) / 2.0f, scalingFactor,
                                             SpriteEffects.None, 0.0f);
        }


        /// <summary>
        /// Just for sorting with kills.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public virtual int CompareTo(PlayerProfile other)
        {
            // The comparison is reversed so that sorting puts the most kills first.
            return other.kills.CompareTo(kills);
        }
    }
}
