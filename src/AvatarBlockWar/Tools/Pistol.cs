using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarBlockWar.ParticleEffects;
using AvatarBlockWar.AudioManagers;

namespace AvatarBlockWar.Tools
{
    /// <summary>
    /// A pistol: a slower shot than the assault rifle with more damage per shot.
    /// </summary>
    public class Pistol : Tool
    {
        #region Constructors & Destructor

        public Pistol(Model tool, PistolShotEffect shotEffect, EnemyPistolShotEffect enemyShotEffect)
            : base(tool)
        {
            shotDelay = 300;
            healthDamage = 8;

            playerShotEffect = shotEffect;
            this.enemyShotEffect = enemyShotEffect;
        }

        #endregion

        #region Methods

        public override void DrawTool(Matrix view, Matrix projection)
        {
            // The camera's world transform. The model's forward axis lies along the camera's
            // Right vector, as for the rifles.
            Matrix cameraInverse = Matrix.Invert(view);

            Matrix worldMatrix = Matrix.CreateScale(0.1f)
                                 * Matrix.CreateWorld(cameraInverse.Translation, cameraInverse.Right, cameraInverse.Up);

            // 1 unit forward, 2.5 right and 2 down, as the assault rifle: the lower right of the
            // view.
            worldMatrix.Translation += cameraInverse.Forward
                                       + cameraInverse.Right * 2.5f
                                       + cameraInverse.Up * -2f;

            foreach (ModelMesh mesh in tool.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = worldMatrix;
                    effect.View = view;
                    effect.Projection = projection;
                    effect.EnableDefaultLighting();
                }

                mesh.Draw();
            }
        }

        public override void DrawEnemyTool(List<Matrix> bonesWorldSpace, Matrix view, Matrix projection)
        {
            // Placed in the space of bone 49, the right hand, which carries it into world space.
            // The model reaches 0.3 m ahead of its origin, so it is pulled back 0.3 m to the hand.
            Matrix worldMatrix = Matrix.CreateScale(0.01f)
                                 * Matrix.CreateRotationX(MathHelper.ToRadians(90));

            worldMatrix.Translation += new Vector3(0.3f, 0.0f, -0.05f);

            foreach (ModelMesh mesh in tool.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = worldMatrix * bonesWorldSpace[49];
                    effect.View = view;
                    effect.Projection = projection;
                }

                mesh.Draw();
            }
        }

        public override void PlayShotSound(AudioManager audioManager, IAudioEmitter audioEmitter)
        {
            audioManager.Play3DSound("pistolSound", false, audioEmitter);
        }

        #endregion
    }
}
