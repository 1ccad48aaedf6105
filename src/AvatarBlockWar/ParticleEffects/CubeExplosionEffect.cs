using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarBlockWar.ParticleEffects
{
    /// <summary>
    /// Dust and debris where the destruction rifle hits a block, placed in world space. Puffs about
    /// the size of a block spread out, slow down and sink.
    /// </summary>
    public class CubeExplosionEffect : ParticleEffect
    {
        public CubeExplosionEffect(ContentManager content, GraphicsDevice graphicsDevice)
            : base(content, graphicsDevice)
        {
            // Every setting is filled in before the ParticleSystem is built at the end.
            settings = new AvatarBlockWar.ParticleEngine.ParticleSettings();

            settings.TextureName = "EffectTextures/smokeEffect";
            settings.MaxParticles = 200;

            settings.Duration = TimeSpan.FromSeconds(1.5);
            settings.DurationRandomness = 1;
            // The effect is added with a zero velocity; only the random spread moves it.
            settings.EmitterVelocitySensitivity = 1;
            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 40;
            settings.MinVerticalVelocity = -20;
            settings.MaxVerticalVelocity = 40;
            settings.EndVelocity = 0.1f;
            settings.MinColor = new Color(120, 110, 100);
            settings.MaxColor = new Color(180, 170, 150);

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 10;
            settings.MaxStartSize = 20;
            settings.MinEndSize = 30;
            settings.MaxEndSize = 50;

            // The debris sinks slowly.
            settings.Gravity = new Vector3(0, -20, 0);

            settings.BlendState = BlendState.NonPremultiplied;

            particleSystem = new AvatarBlockWar.ParticleEngine.ParticleSystem(content, graphicsDevice, settings);
        }
    }
}
