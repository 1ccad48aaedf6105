/*
 * Defines the assault rifle: its fire delay and damage, the shot effects it is given, and how its
 * model is drawn in first person and on other players' avatars.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarBlockWar.ParticleEffects;
using AvatarBlockWar.AudioManagers;

namespace AvatarBlockWar.Tools
{
    public class AssaultRifle : Tool
    {
        #region Constructors & Destructor

        public AssaultRifle(Model tool, AssaultRifleShotEffect shotEffect, EnemyRifleShotEffect enemyShotEffect)
            : base(tool)
        {
            // These fill in the delay and damage values that Tool leaves to each subclass.
            shotDelay = 100;
            healthDamage = 3;

            playerShotEffect = shotEffect;
            this.enemyShotEffect = enemyShotEffect;
        }

        #endregion

        #region Methods

        public override void DrawTool(Matrix view, Matrix projection)
        {
            // Inverting the view matrix yields the camera's world transform, whose position and
            // axes anchor the gun to the viewer.
            Matrix cameraInverse = Matrix.Invert(view);

            //this is our world Matrix
            Matrix worldMatrix = Matrix.CreateScale(0.1f)
                                 * Matrix.CreateWorld(cameraInverse.Translation, cameraInverse.Right, cameraInverse.Up);

            // The offset of one unit forward, 2.5 right and 2 down is added after scaling, in
            // world units along the camera's axes, so the gun sits low and to the right of the
            // view.
            worldMatrix.Translation += cameraInverse.Forward
                                       + cameraInverse.Right * 2.5f
                                       + cameraInverse.Up * -2f;

            foreach (ModelMesh mesh in tool.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    //we must specify how the models content is to be drawn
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
            //World Matrix for the tool
            Matrix worldMatrix = Matrix.CreateScale(0.01f)
                                 * Matrix.CreateRotationX(MathHelper.ToRadians(90))
                                 * Matrix.CreateRotationZ(MathHelper.ToRadians(20));

            // This offset is applied before the bone transform, so it is measured in the bone's
            // local space.
            worldMatrix.Translation += new Vector3(-0.03f, 0.03f, 0.07f);

            foreach (ModelMesh mesh in tool.Meshes)
            {
                // This is where the mesh orientation is set, as well 
                // as our camera and projection.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    // Multiplying by the bone at index 49 makes the rifle follow that bone of the
                    // avatar as it animates.
                    effect.World = worldMatrix * bonesWorldSpace[49];
                    effect.View = view;
                    effect.Projection = projection;
                }

                // Draw the mesh, using the effects set above.
                mesh.Draw();
            }
        }

        public override void PlayShotSound(AudioManager audioManager, IAudioEmitter audioEmitter)
        {
            audioManager.Play3DSound("rifleSound", false, audioEmitter);
        }

        #endregion
    }
}
