/*
 * A rifle tool that draws one model two ways: in first person, fixed relative to the camera, and
 * on other players attached to a skeleton bone. Its 3D shot sound is played at the given emitter.
 * The constructor fills in the shot delay, damage and particle effects that Tool holds for its
 * shooting logic.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarBlockWar.AudioManagers;
using AvatarBlockWar.ParticleEffects;
using System.Collections.Generic;

namespace AvatarBlockWar.Tools
{
    public class DestructionRifle : Tool
    {
        public DestructionRifle(Model tool, PistolShotEffect shotEffect, EnemyRifleShotEffect enemyShotEffect)
            : base(tool)
        {
            // The gap required between shots, in whatever units Tool uses for shotDelay.
            this.shotDelay = 500;

            this.healthDamage = 10;
            this.playerShotEffect = shotEffect;
            this.enemyShotEffect = enemyShotEffect;
        }

        public override void DrawTool(Matrix view, Matrix projection)
        {
            // Inverting the view matrix gives the camera's world matrix, whose position and axes
            // are used to place the gun.
            Matrix cameraWorldTransform = Matrix.Invert(view);

            // Passing the camera's Right vector as the forward argument turns the model's forward
            // axis sideways relative to the view. The 0.7 scale is applied before that
            // orientation.
            Matrix worldTransform = Matrix.CreateScale(.7f) * Matrix.CreateWorld(cameraWorldTransform.Translation,
                                               cameraWorldTransform.Right,
                                               cameraWorldTransform.Up);

            // Shifts the gun 3 units forward, 3 right and 1 down from the camera, so it sits at
            // the lower right of the view.
            worldTransform.Translation += cameraWorldTransform.Forward * 3 + cameraWorldTransform.Right * 3 + cameraWorldTransform.Up * -1;


            foreach (ModelMesh mesh in tool.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = worldTransform;
                    effect.View = view;
                    effect.Projection = projection;
                    effect.EnableDefaultLighting();
                }
                mesh.Draw();
            }
        }

        public override void DrawEnemyTool(List<Matrix>bonesWorldSpace, Matrix view, Matrix projection)
        {
            // Scale, then a 90° turn about X and a 20° turn about Z, all expressed in the attached
            // bone's local space.
            Matrix worldTransform = Matrix.CreateScale(.05f) * Matrix.CreateRotationX(MathHelper.ToRadians(90)) * Matrix.CreateRotationZ(MathHelper.ToRadians(20));

            worldTransform.Translation += new Vector3(.01f, .05f, .1f);

            foreach (ModelMesh mesh in tool.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    // Multiplying by bone 49's world matrix makes the rifle follow that bone, so
                    // bonesWorldSpace must hold at least 50 entries.
                    effect.World = worldTransform * bonesWorldSpace[49];
                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }

        }

        public override void PlayShotSound(AudioManager audioManager, IAudioEmitter audioEmitter)
        {
            audioManager.Play3DSound("explosion", false, audioEmitter); 
        }
    }
}
