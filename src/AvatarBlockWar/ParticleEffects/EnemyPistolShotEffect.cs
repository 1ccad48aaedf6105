using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarBlockWar.ParticleEffects
{
    /// <summary>
    /// Muzzle flash of a pistol (or hammer) held by another player, seen from afar: larger than the
    /// local flash, relative to the other player's weapon hand.
    /// </summary>
    public class EnemyPistolShotEffect : ParticleEffect
    {
        public EnemyPistolShotEffect(ContentManager content, GraphicsDevice graphicsDevice)
            : base(content, graphicsDevice)
        {
            // Every setting is filled in before the ParticleSystem is built at the end.
            settings = new AvatarBlockWar.ParticleEngine.ParticleSettings();

            settings.TextureName = "EffectTextures/fireEffect";
            settings.MaxParticles = 100;

            settings.Duration = TimeSpan.FromSeconds(0.2);
            settings.DurationRandomness = 1;
            // The unit facing becomes 60 units per second.
            settings.EmitterVelocitySensitivity = 60;
            settings.MinHorizontalVelocity = -5;
            settings.MaxHorizontalVelocity = 5;
            settings.MinVerticalVelocity = -5;
            settings.MaxVerticalVelocity = 5;
            settings.EndVelocity = 0;
            settings.MinColor = new Color(255, 200, 80);
            settings.MaxColor = new Color(255, 255, 200);

            settings.MinRotateSpeed = -3;
            settings.MaxRotateSpeed = 3;

            settings.MinStartSize = 4.0f;
            settings.MaxStartSize = 6.0f;
            settings.MinEndSize = 8.0f;
            settings.MaxEndSize = 12.0f;

            settings.Gravity = Vector3.Zero;

            settings.BlendState = BlendState.Additive;

            particleSystem = new AvatarBlockWar.ParticleEngine.ParticleSystem(content, graphicsDevice, settings);
        }
    }
}
