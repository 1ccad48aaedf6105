/*
 * Drives a computer-controlled player each frame: it looks for a visible enemy on the other side,
 * turns to face it and shoots, and otherwise wanders by switching between walking and standing and
 * by turning at random. HandlePlayerInput runs the frame in a fixed order: target search, aim
 * turn, walk and stand timer, random turn timer, map bounds, cube collision, a hop when blocked,
 * and finally the model rotation. Both timers count calls, not elapsed time, so how long they last
 * depends on how often the update runs. UpdateWhenDead makes no decisions and just applies the
 * bounds and cube collision to the body.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using AvatarBlockWar.Tools;
using AvatarBlockWar.ParticleEffects;
using AvatarBlockWar.AvatarModels;
using AvatarBlockWar.MapObjects;
using AvatarBlockWar.AudioManagers;

namespace AvatarBlockWar.PlayerProfiles
{
    public class ComputerPlayerProfile : PlayerProfile
    {
        /// <summary>
        /// Calls left before the next random turn; it drops by one on every call that does not
        /// turn, shooting or not, so it can sit below zero during a fight and the turn then fires
        /// on the first non-shooting call.
        /// </summary>
        public int turnAroundCounter = 0;
        public int turnAroundDelay = 600;

        /// <summary>
        /// Calls left in the current walk or stand phase; it starts at 0, so the first non-shooting
        /// call only takes it to -1 and the second one picks the first phase.
        /// </summary>
        public int walkStandCounter = 0;
        public int walkStandDuration = 600;
        public bool isWalking = false;

        public ComputerPlayerProfile(byte playerId, string playerName, bool isNative,
            Vector3 playerPosition, Vector3 playerDirection,
            ContentManager content, GraphicsDevice graphicsDevice)
            : base(playerId, playerName, isNative, playerPosition, playerDirection)
        {
            playerModel = new AvatarModel(content, graphicsDevice);
            playerModel.LoadRandomAvatar();

            // hard code to assault riffle only
            tools = new Tool[1];
            tools[0] = new AssaultRifle(content.Load<Model>("Tools/AssaultRifle/weapon"),
                new AssaultRifleShotEffect(content, graphicsDevice), new EnemyRifleShotEffect(content, graphicsDevice));

            // Starting full puts the first random turn about 600 calls away.
            turnAroundCounter = turnAroundDelay;
        }

        public void HandlePlayerInput(BlockMap3D blockMap3D, List<PlayerProfile> playerProfiles, AudioManager audioManager)
        {
            previousPlayerPosition = playerPosition;

            Vector3 direction = Vector3.Zero;
            PlayerProfile closestTarget = null;

            Vector3 currentPlayerPosition = playerPosition;
            // The sight box reaches 400 units each way in X and Z but is only a 2-unit slab in Y,
            // from 36 to 38 above the feet, so an enemy's 0 to 50 body box overlaps it only when
            // the enemy stands between 14 below and 38 above this bot.
            Vector3 boxMin = new Vector3(currentPlayerPosition.X - 400, currentPlayerPosition.Y + 36, currentPlayerPosition.Z - 400);
            BoundingBox sightBox = new BoundingBox(boxMin, new Vector3(currentPlayerPosition.X + 400, currentPlayerPosition.Y + 38, currentPlayerPosition.Z + 400));

            foreach (PlayerProfile otherPlayer in playerProfiles)
            {
                // skip this iteration, no enemy
                if (playerName == otherPlayer.playerName || otherPlayer.isDead || otherPlayer.isNative == isNative)
                    continue;

                // bounding box of other player
                Vector3 min = new Vector3(otherPlayer.playerPosition.X - 10, otherPlayer.playerPosition.Y + 0, otherPlayer.playerPosition.Z - 10);
                Vector3 max = new Vector3(otherPlayer.playerPosition.X + 10, otherPlayer.playerPosition.Y + 50, otherPlayer.playerPosition.Z + 10);
                BoundingBox otherPlayerBox = new BoundingBox(min, max);

                // are the two bounding box intersecting
                if (sightBox.Intersects(otherPlayerBox))
                {
                    Vector3 otherPlayerEyes = otherPlayer.playerPosition + new Vector3(0, 38, 0);
                    Vector3 myEyes = playerPosition + new Vector3(0, 38, 0);

                    // This is the full 3D eye-to-eye length; it only sets how many line-of-sight
                    // samples are taken.
                    float distance = Vector3.Distance(otherPlayerEyes, myEyes);

                    direction = otherPlayerEyes - myEyes;
                    direction.Normalize();

                    Vector3 dirXZ = new Vector3(direction.X, 0, direction.Z);
                    direction = dirXZ;
                    // The turn below needs a unit vector. The samples step along dirXZ, whose
                    // shorter steps end at the target's horizontal distance.
                    if (direction != Vector3.Zero)
                        direction.Normalize();

                    // One sample per 30 units, truncated: a target 95 away gives samples at 30, 60
                    // and 90, and one nearer than 30 gives none and counts as visible.
                    int steps = (int)(distance / 30);
                    Vector3 position = myEyes;
                    
                    bool insideCube = false;
                    for (int k = 0; k < steps; k++)
                    {
                        position += dirXZ * 30;

                        // A sample maps to a cube by truncating the coordinate and dividing by the
                        // cube size, then clamping into the map, so samples past an edge test the
                        // edge cube.
                        int cubeX = (int)position.X / blockMap3D.cubeSize;
                        int cubeZ = (int)position.Z / blockMap3D.cubeSize;
                        int cubeY = (int)position.Y / blockMap3D.cubeSize;

                        if (cubeX >= blockMap3D.mapWidthX) cubeX = blockMap3D.mapWidthX - 1;
                        if (cubeZ >= blockMap3D.mapDepthZ) cubeZ = blockMap3D.mapDepthZ - 1;
                        if (cubeY >= blockMap3D.mapHeightY) cubeY = blockMap3D.mapHeightY - 1;

                        // make sure it doesn't go under zero
                        if (cubeX < 0) cubeX = 0;
                        if (cubeZ < 0) cubeZ = 0;
                        if (cubeY < 0) cubeY = 0;

                        // is the next block filled
                        if (blockMap3D.GetCubeValue(cubeX, cubeY, cubeZ) != 0)
                        {
                            insideCube = true;
                            break;
                        }

                    }

                    // no cube between us, let's shoot
                    if (!insideCube)
                    {
                        // The first unblocked enemy in list order becomes the target, and later
                        // players are not checked.
                        closestTarget = otherPlayer;
                        break;
                    }
                }
            }

            // calculate the direction to the closest target
            float angle = 0;
            if (closestTarget != null)
            {
                // rigthUp lies level and at right angles to direction, and the sign of the facing
                // against it picks the turn side. Example: facing (1,0,0) with the target along
                // (0,0,-1), rigthUp is (1,0,0), dot is 0 and dot2 is 1, so the angle is +90° and
                // rotating (1,0,0) about Up gives (0,0,-1), facing the target in a single call.
                Vector3 rigthUp = Vector3.Cross(direction, Vector3.Up);

                float dot = Vector3.Dot(playerDirection, direction);
                float dot2 = Vector3.Dot(playerDirection, rigthUp);

                // Clamping keeps rounding from pushing the dot product past ±1, where Acos returns
                // NaN.
                dot = MathHelper.Clamp(dot, -1f, 1f);

                float fAngle = (float)Math.Acos(dot);

                if (dot2 < 0)
                    fAngle *= -1.0f;

                angle = fAngle;

                playerDirection = Vector3.Transform(playerDirection, Matrix.CreateFromAxisAngle(Vector3.Up, angle));
                
                // shoot on the target
                isShooting = true;
                playerModel.SetAnimation((int)AnimationType.HoldsRifle);
            }
            else
            {
                isShooting = false;
            }

            #region pause and walking

            if (!isShooting)
            {
                if (walkStandCounter < 0)
                {
                    // About 20% of decisions pick standing with a random idle animation and the
                    // rest pick walking; either phase lasts walkStandDuration calls.
                    double rndValue = rndGenerator.NextDouble();

                    if (rndValue < 0.2f)
                    {
                        isWalking = false;
                        playerModel.SetRandomIdleAnimation();
                    }
                    else
                    {
                        isWalking = true;
                    }

                    walkStandCounter = walkStandDuration;
                }
                else
                {
                    if (isWalking)
                    {
                        // Walking goes straight along the facing; running into a cube is handled
                        // by the hop below.
                        playerPosition += playerDirection * playerSpeed;

                        if (!isJumping)
                            playerModel.SetAnimation((int)AnimationType.Walk);
                    }

                    walkStandCounter--;
                }
            }

            #endregion

            if (turnAroundCounter < 0 && !isShooting)
            {
                // A yaw picked in [-90, 90) degrees; it only happens when not shooting, so it
                // never replaces the aim turn on the same call.
                double rndValue = rndGenerator.NextDouble() * 180 - 90;

                turnAroundCounter = turnAroundDelay;
                angle = MathHelper.ToRadians((float)rndValue);
                playerDirection = Vector3.Transform(playerDirection, Matrix.CreateFromAxisAngle(Vector3.Up, angle));
            }
            else
            {
                turnAroundCounter--;
            }

            CheckIfPlayerIsOutsideTheMap(blockMap3D);
            // A cube within 50 units while the bot is on the ground starts a jump, so a bot that
            // walks into a cube hops.
            bool collision = this.PlayerCollisionWithCube(blockMap3D, 50.0f);

            if ((jumpHeight == 0) && collision)
            {
                isJumping = true;
            }

            // Each call while jumping raises the bot by acceleration until jumpHeight reaches
            // maxJumpHeight; this method handles only the rise.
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

                playerModel.SetAnimation((int)AnimationType.Jump);
            }

            // angle is the aim turn, the random turn or 0, the same turn that was applied to
            // playerDirection on this call.
            UpdatePlayerRotation(angle);
        }

        public void UpdateWhenDead()
        {
            // The position is stored before the bounds and collision checks, as in the live
            // update.
            previousPlayerPosition = playerPosition;
            CheckIfPlayerIsOutsideTheMap(Program.currentBlockMap3D);
            PlayerCollisionWithCube(Program.currentBlockMap3D, 50.0f);
        }

    }
}
