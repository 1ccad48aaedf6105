/*
 * Holds the tuning values for a particle system as public fields with defaults. Each Min/Max pair
 * gives a range. An effect class fills in an instance and passes it to ParticleSystem.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarBlockWar.ParticleEngine
{
    /// <summary>
    /// Settings for a particle system that are set in a ParticleEffects class.
    /// </summary>
    public class ParticleSettings
    {
        /// <summary>
        /// Defaults to null, so an effect sets its own texture, as HammerShotEffect does.
        /// </summary>
        public string TextureName = null;
        public int MaxParticles = 100;

        public TimeSpan Duration = TimeSpan.FromSeconds(1);
        /// <summary>
        /// At 0, every particle lasts exactly Duration.
        /// </summary>
        public float DurationRandomness = 0.0f;
        public float EmitterVelocitySensitivity = 1.0f;
        public float MinHorizontalVelocity = 0.0f;
        public float MaxHorizontalVelocity = 0.0f;
        public float MinVerticalVelocity = 0.0f;
        public float MaxVerticalVelocity = 0.0f;
        public Vector3 Gravity = Vector3.Zero;
        public float EndVelocity = 1.0f;
        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;
        public float MinRotateSpeed = 0.0f;
        public float MaxRotateSpeed = 0.0f;
        /// <summary>
        /// Start and end sizes both default to 100, so particles do not grow or shrink unless an
        /// effect overrides these.
        /// </summary>
        public float MinStartSize = 100.0f;
        public float MaxStartSize = 100.0f;
        public float MinEndSize = 100.0f;
        public float MaxEndSize = 100.0f;

        /// <summary>
        /// Blend state for the particle effect
        /// </summary>
        public BlendState BlendState = BlendState.NonPremultiplied;
    }
}
