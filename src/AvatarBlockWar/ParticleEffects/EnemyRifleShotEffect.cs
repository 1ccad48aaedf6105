using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarBlockWar.ParticleEffects
{
    /// <summary>
    /// Muzzle flash of a rifle held by another player or a computer player, seen from afar,
    /// relative to the shooter's weapon hand.
    /// </summary>
    public class EnemyRifleShotEffect : ParticleEffect
    {
        public EnemyRifleShotEffect(ContentManager content, GraphicsDevice graphicsDevice)
            : base(content, graphicsDevice)
        {
            // Every setting is filled in before the ParticleSystem is built at the end.
            settings = new AvatarBlockWar.ParticleEngine.ParticleSettings();

            settings.TextureName = "EffectTextures/fireEffect";
            settings.MaxParticles = 200;

            settings.Duration = TimeSpan.FromSeconds(0.15);
            settings.DurationRandomness = 1;
            // The unit facing becomes 80 units per second.
            settings.EmitterVelocitySensitivity = 80;
            settings.MinHorizontalVelocity = -6;
            settings.MaxHorizontalVelocity = 6;
            settings.MinVerticalVelocity = -6;
            settings.MaxVerticalVelocity = 6;
            settings.EndVelocity = 0;
            settings.MinColor = new Color(255, 160, 60);
            settings.MaxColor = new Color(255, 240, 160);

            settings.MinRotateSpeed = -4;
            settings.MaxRotateSpeed = 4;

            settings.MinStartSize = 5.0f;
            settings.MaxStartSize = 8.0f;
            settings.MinEndSize = 10.0f;
            settings.MaxEndSize = 15.0f;

            settings.Gravity = Vector3.Zero;

            settings.BlendState = BlendState.Additive;

            particleSystem = new AvatarBlockWar.ParticleEngine.ParticleSystem(content, graphicsDevice, settings);
        }
    }
}
