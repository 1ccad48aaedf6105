using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarBlockWar.ParticleEffects
{
    /// <summary>
    /// Muzzle flash of the local player's assault rifle, relative to the muzzle point 10 units
    /// ahead of the camera. Ten shots a second keep a steady flicker.
    /// </summary>
    public class AssaultRifleShotEffect : ParticleEffect
    {
        public AssaultRifleShotEffect(ContentManager content, GraphicsDevice graphicsDevice)
            : base(content, graphicsDevice)
        {
            // Every setting is filled in before the ParticleSystem is built at the end.
            settings = new AvatarBlockWar.ParticleEngine.ParticleSettings();

            settings.TextureName = "EffectTextures/fireEffect";
            settings.MaxParticles = 200;

            settings.Duration = TimeSpan.FromSeconds(0.15);
            settings.DurationRandomness = 1;
            // The unit facing becomes 30 units per second.
            settings.EmitterVelocitySensitivity = 30;
            settings.MinHorizontalVelocity = -3;
            settings.MaxHorizontalVelocity = 3;
            settings.MinVerticalVelocity = -3;
            settings.MaxVerticalVelocity = 3;
            settings.EndVelocity = 0;
            settings.MinColor = new Color(255, 160, 60);
            settings.MaxColor = new Color(255, 240, 160);

            settings.MinRotateSpeed = -4;
            settings.MaxRotateSpeed = 4;

            settings.MinStartSize = 1.0f;
            settings.MaxStartSize = 1.5f;
            settings.MinEndSize = 2.0f;
            settings.MaxEndSize = 3.0f;

            settings.Gravity = Vector3.Zero;

            settings.BlendState = BlendState.Additive;

            particleSystem = new AvatarBlockWar.ParticleEngine.ParticleSystem(content, graphicsDevice, settings);
        }
    }
}
