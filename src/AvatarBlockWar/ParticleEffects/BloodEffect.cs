using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarBlockWar.ParticleEffects
{
    /// <summary>
    /// A spray of blood where a player is hit, placed in world space at body or head height. The
    /// drops burst out and fall.
    /// </summary>
    public class BloodEffect : ParticleEffect
    {
        public BloodEffect(ContentManager content, GraphicsDevice graphicsDevice)
            : base(content, graphicsDevice)
        {
            // Every setting is filled in before the ParticleSystem is built at the end.
            settings = new AvatarBlockWar.ParticleEngine.ParticleSettings();

            settings.TextureName = "EffectTextures/bloodEffect";
            settings.MaxParticles = 100;

            settings.Duration = TimeSpan.FromSeconds(0.8);
            settings.DurationRandomness = 1;
            // The effect is added with a zero velocity; only the random spread moves it, fast
            // enough to carry the drops out of the body.
            settings.EmitterVelocitySensitivity = 1;
            settings.MinHorizontalVelocity = 20;
            settings.MaxHorizontalVelocity = 40;
            settings.MinVerticalVelocity = 10;
            settings.MaxVerticalVelocity = 50;
            settings.EndVelocity = 0.2f;
            settings.MinColor = new Color(120, 0, 0);
            settings.MaxColor = new Color(200, 20, 20);

            settings.MinRotateSpeed = -2;
            settings.MaxRotateSpeed = 2;

            settings.MinStartSize = 4;
            settings.MaxStartSize = 6;
            settings.MinEndSize = 8;
            settings.MaxEndSize = 12;

            // The drops fall.
            settings.Gravity = new Vector3(0, -100, 0);

            settings.BlendState = BlendState.NonPremultiplied;

            particleSystem = new AvatarBlockWar.ParticleEngine.ParticleSystem(content, graphicsDevice, settings);
        }
    }
}
