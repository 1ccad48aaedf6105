/*
 * Places players at spawn points and fires their shots, working on Program.currentBlockMap3D and
 * on PlayerProfile state. getRandomStartPosition picks a random X/Z in one half of the map
 * depending on side, then scans down from above the map to stand the player on the first solid
 * cube. AddBullet is called each frame: it counts the shot delay down by elapsed time and, once
 * the delay is below zero while the player is shooting, replaces the player's bullet and restarts
 * the delay from the current tool.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AvatarBlockWar;
using AvatarBlockWar.AudioManagers;
using AvatarBlockWar.Tools;

namespace AvatarBlockWar.PlayerProfiles
{
    public static class StaticPlayerProfileMethods
    {
        /// <summary>
        /// Sets a random start position.
        /// </summary>
        /// <param name="isNative">The player spawns at the native base.</param>
        public static Vector3 getRandomStartPosition(bool isNative)
        {
            // A new Random per call. On .NET each one takes its own random seed, not the clock,
            // so two calls within the same tick still give different positions.
            Random myRandom = new Random();

            int startX = 0;
            int startZ = 0;
            // Largest world coordinate that still lies inside the last cube; mapWidthX 10 and
            // cubeSize 40 give 400 - 40 = 360.
            int maxmapWidthX = Program.currentBlockMap3D.mapWidthX * Program.currentBlockMap3D.cubeSize - Program.currentBlockMap3D.cubeSize;
            int maxmapDepthZ = Program.currentBlockMap3D.mapDepthZ * Program.currentBlockMap3D.cubeSize - Program.currentBlockMap3D.cubeSize;
            int maxmapHeightY = Program.currentBlockMap3D.mapHeightY * Program.currentBlockMap3D.cubeSize;

            int halfMapWidthX = maxmapWidthX / 2;
            int halfMapDepthZ = maxmapDepthZ / 2;

            // With a max of 360 and a half of 180, native X falls in [40, 220) and other X in
            // [180, 360).
            if (isNative)
            {
                startX = (int)(myRandom.NextDouble() * halfMapWidthX) + Program.currentBlockMap3D.cubeSize;
                startZ = (int)(myRandom.NextDouble() * halfMapDepthZ) + Program.currentBlockMap3D.cubeSize;
            }
            else
            {
                startX = (int)(myRandom.NextDouble() * halfMapWidthX) + (maxmapWidthX - halfMapWidthX);
                startZ = (int)(myRandom.NextDouble() * halfMapDepthZ) + (maxmapDepthZ - halfMapDepthZ);
            }

            int maxIterY = (maxmapHeightY + 20) / Program.currentBlockMap3D.cubeSize;

            Vector3 testVector = new Vector3(startX, maxmapHeightY + 20, startZ);
            for (int h = 0; h < maxIterY; h++)
            {
                // Steps down by a fixed 40 units each pass, not by cubeSize.
                testVector.Y -= 40;
                int cubeNumberX = (int)testVector.X / Program.currentBlockMap3D.cubeSize;
                int cubeNumberZ = (int)testVector.Z / Program.currentBlockMap3D.cubeSize;
                int cubeNumberY = (int)testVector.Y / Program.currentBlockMap3D.cubeSize;
                // Clamping keeps GetCubeValue inside the grid; the int cast truncates toward zero,
                // so a Y just below 0 also maps to layer 0.
                if (cubeNumberX >= Program.currentBlockMap3D.mapWidthX)
                    cubeNumberX = Program.currentBlockMap3D.mapWidthX - 1;
                if (cubeNumberZ >= Program.currentBlockMap3D.mapDepthZ)
                    cubeNumberZ = Program.currentBlockMap3D.mapDepthZ - 1;
                if (cubeNumberY >= Program.currentBlockMap3D.mapHeightY)
                    cubeNumberY = Program.currentBlockMap3D.mapHeightY - 1;

                if (cubeNumberX <= 0)
                    cubeNumberX = 0;
                if (cubeNumberZ <= 0)
                    cubeNumberZ = 0;
                if (cubeNumberY <= 0)
                    cubeNumberY = 0;

                // First solid cube found from above: the player stands on its top face, e.g. layer
                // 3 with cubeSize 40 gives Y = 160. With no hit, Y keeps the last test value.
                if (Program.currentBlockMap3D.GetCubeValue(cubeNumberX, cubeNumberY, cubeNumberZ) != 0)
                {
                    testVector.Y = cubeNumberY * Program.currentBlockMap3D.cubeSize + Program.currentBlockMap3D.cubeSize;
                    break;
                }
            }
            return new Vector3(startX, testVector.Y, startZ);
        }

        #region Bullet shooting
        public static void AddBullet(GameTime gameTime, PlayerProfile player, float lookUpDown, Vector3 heightOverPlayersFeet, AudioManager audioManager, Boolean localGamer)
        {
            if (player.shotDelayCounter < 0 && player.isShooting)
            {
                Vector3 pos;
                // Humans shoot from the camera position, which sits CAMERA_OFFSET behind the
                // player along its direction.
                if (player is HumanPlayerProfile)
                    pos = player.playerPosition - (Cameras.Camera.CAMERA_OFFSET * player.playerDirection) + heightOverPlayersFeet;
                else
                    pos = player.playerPosition + heightOverPlayersFeet;
                // lookUpDown tilts the aim vertically before the direction is normalized to unit
                // length.
                Vector3 dir = player.playerDirection + new Vector3(0, lookUpDown, 0);
                dir.Normalize();

                // Overwrites any previous bullet, so a player holds at most one at a time.
                player.bullet = new Bullet(pos, dir);
                // A 300 ms delay with 16 ms frames counts down to -4 after 19 frames, and the shot
                // fires on the next call.
                player.shotDelayCounter = player.tools[player.currentTool].shotDelay;
                // The shooter's own effect plays only for the local gamer; the enemy effect and
                // the sound run for every shot.
                if (localGamer)
                {
                    player.tools[player.currentTool].playerShotEffect.AddParticles(10, Vector3.Zero, player.playerDirection);
                }
                player.tools[player.currentTool].enemyShotEffect.AddParticles(10, Vector3.Zero, player.playerDirection);
                player.tools[player.currentTool].PlayShotSound(audioManager,player);
            }
            else
            {
                player.shotDelayCounter -= gameTime.ElapsedGameTime.Milliseconds;
            }
        }
        #endregion
    }
}
