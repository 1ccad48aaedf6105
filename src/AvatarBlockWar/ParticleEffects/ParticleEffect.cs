using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using AvatarBlockWar.ParticleEngine;
using AvatarBlockWar.PlayerProfiles;

namespace AvatarBlockWar.ParticleEffects
{
    /// <summary>
    /// Base of the particle effects. A subclass fills settings and then builds particleSystem from
    /// them. Nothing updates an effect on its own: time moves on when the effect is drawn, once per
    /// game frame however many viewports draw it.
    /// </summary>
    public abstract class ParticleEffect
    {
        #region Fields

        /// <summary>
        /// How far in front of a held weapon's hand its shots come out, in world units.
        /// </summary>
        const float MUZZLE_DISTANCE = 20.0f;

        protected ParticleSettings settings;

        protected ParticleSystem particleSystem;

        // The game time of the last frame that moved the particles on.
        TimeSpan lastTotalGameTime = TimeSpan.MinValue;

        #endregion

        #region Constructors

        public ParticleEffect(ContentManager content, GraphicsDevice graphicsDevice)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Launches count particles at position, each with velocity (scaled by the effect's
        /// EmitterVelocitySensitivity) plus its random part. A full effect drops them.
        /// </summary>
        public void AddParticles(int count, Vector3 position, Vector3 velocity)
        {
            for (int i = 0; i < count; i++)
                particleSystem.AddParticle(position, velocity);
        }

        /// <summary>
        /// Draws particles that were placed in world space.
        /// </summary>
        public void DrawEffect(GameTime gameTime, Matrix view, Matrix projection)
        {
            DrawEffect(gameTime, view, projection, Vector3.Zero);
        }

        /// <summary>
        /// Draws particles placed relative to position, so they follow it (a local player's
        /// muzzle).
        /// </summary>
        public void DrawEffect(GameTime gameTime, Matrix view, Matrix projection, Vector3 position)
        {
            if (gameTime.TotalGameTime != lastTotalGameTime)
            {
                particleSystem.Update(gameTime.ElapsedGameTime);
                lastTotalGameTime = gameTime.TotalGameTime;
            }

            particleSystem.Draw(view, projection, position);
        }

        /// <summary>
        /// Draws particles placed relative to the muzzle of the weapon another player holds: just
        /// in front of the avatar's weapon hand, along the player's facing.
        /// </summary>
        public void DrawEffect(GameTime gameTime, Matrix view, Matrix projection, PlayerProfile player)
        {
            Vector3 muzzle = player.playerModel.bonesWorldSpace[49].Translation + player.playerDirection * MUZZLE_DISTANCE;

            DrawEffect(gameTime, view, projection, muzzle);
        }

        #endregion
    }
}
