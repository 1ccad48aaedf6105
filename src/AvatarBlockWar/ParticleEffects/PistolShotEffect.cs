using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarBlockWar.ParticleEffects
{
    /// <summary>
    /// Muzzle flash of the local player's pistol (and destruction rifle). The shots are added at
    /// the origin with the player's unit facing as velocity, and drawn relative to the muzzle point
    /// 10 units ahead of the camera, so the flash is small and quick.
    /// </summary>
    public class PistolShotEffect : ParticleEffect
    {
        public PistolShotEffect(ContentManager content, GraphicsDevice graphicsDevice)
            : base(content, graphicsDevice)
        {
            // Every setting is filled in before the ParticleSystem is built at the end.
            settings = new AvatarBlockWar.ParticleEngine.ParticleSettings();

            settings.TextureName = "EffectTextures/fireEffect";
            settings.MaxParticles = 100;

            settings.Duration = TimeSpan.FromSeconds(0.2);
            settings.DurationRandomness = 1;
            // The unit facing becomes 20 units per second: the sparks leave the muzzle forward.
            settings.EmitterVelocitySensitivity = 20;
            settings.MinHorizontalVelocity = -2;
            settings.MaxHorizontalVelocity = 2;
            settings.MinVerticalVelocity = -2;
            settings.MaxVerticalVelocity = 2;
            settings.EndVelocity = 0;
            settings.MinColor = new Color(255, 200, 80);
            settings.MaxColor = new Color(255, 255, 200);

            settings.MinRotateSpeed = -3;
            settings.MaxRotateSpeed = 3;

            settings.MinStartSize = 0.8f;
            settings.MaxStartSize = 1.2f;
            settings.MinEndSize = 1.5f;
            settings.MaxEndSize = 2.5f;

            // Sparks do not rise or fall in their short life.
            settings.Gravity = Vector3.Zero;

            settings.BlendState = BlendState.Additive;

            particleSystem = new AvatarBlockWar.ParticleEngine.ParticleSystem(content, graphicsDevice, settings);
        }
    }
}
