/*
 * Sets up a gray smoke burst for the hammer tool. A fresh ParticleSettings is filled in, and then
 * a ParticleSystem is built from it. Fields that are not set here keep their ParticleSettings
 * defaults, such as EmitterVelocitySensitivity 1.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarBlockWar.ParticleEffects
{
    public class HammerShotEffect : ParticleEffect
    {
        public HammerShotEffect(ContentManager content, GraphicsDevice graphicsDevice)
            : base(content, graphicsDevice)
        {
            settings = new AvatarBlockWar.ParticleEngine.ParticleSettings();
            
            settings.TextureName = "EffectTextures/smokeEffect";
            settings.MaxParticles = 100;

            settings.Duration = TimeSpan.FromSeconds(1);
            // With a randomness of 1, particle lifetimes vary around the one-second duration
            // instead of all ending together.
            settings.DurationRandomness = 1;
            // Horizontal and vertical speeds both range from -50 to 50, so the smoke spreads out
            // in every direction.
            settings.MinHorizontalVelocity = -50;
            settings.MaxHorizontalVelocity = 50;
            settings.MinVerticalVelocity = -50;
            settings.MaxVerticalVelocity = 50;
            settings.EndVelocity = 10;
            settings.MinColor = Color.DarkGray;
            settings.MaxColor = Color.Gray;

            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            // Equal minimum and maximum sizes at start and end keep every particle at size 20 for
            // its whole life.
            settings.MinStartSize = 20;
            settings.MaxStartSize = 20;
            settings.MinEndSize = 20;
            settings.MaxEndSize = 20;

            // Set particles to fly upward
            settings.Gravity = new Vector3(0, 1f, 0);

            settings.BlendState = BlendState.NonPremultiplied;

            // The system is built last, after every setting has been filled in.
            particleSystem = new AvatarBlockWar.ParticleEngine.ParticleSystem(content, graphicsDevice, settings);
        }
    }
}
