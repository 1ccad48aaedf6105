using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using AvatarBlockWar.ParticleEffects;
using AvatarBlockWar.Tools;

namespace AvatarBlockWar.AvatarModels
{
    /// <summary>
    /// A player's avatar in the world: its look, the animation it plays, where it stands, the
    /// weapon in its hand and the blood where it is hit. Avatars are made in metres and drawn
    /// AVATAR_SCALE times larger in world units.
    /// </summary>
    public class AvatarModel
    {
        #region Fields

        /// <summary>
        /// World units per metre: an avatar 1.78 m tall is 80 units tall, two cubes of 40.
        /// </summary>
        public const float AVATAR_SCALE = 45.0f;

        /// <summary>
        /// The preset played for each AnimationType, by its number.
        /// </summary>
        static readonly AvatarAnimationPreset[] animationPresets =
        {
            AvatarAnimationPreset.Stand0,       // Idle1
            AvatarAnimationPreset.Stand1,       // Idle2
            AvatarAnimationPreset.Stand2,       // Idle3
            AvatarAnimationPreset.Stand3,       // Idle4
            AvatarAnimationPreset.Stand4,       // Walk
            AvatarAnimationPreset.Celebrate,    // Jump
            AvatarAnimationPreset.Stand7,       // Die
            AvatarAnimationPreset.Stand5,       // HoldsRifle
            AvatarAnimationPreset.Stand5,       // HoldsPistol
            AvatarAnimationPreset.Stand6,       // WalkAndRifle
            AvatarAnimationPreset.Stand6        // WalkAndPistol
        };

        static Random random = new Random();

        public AnimationType currentType = AnimationType.Idle1;

        /// <summary>
        /// World units from the feet to the top of the head.
        /// </summary>
        public float avatarHeight = 80.0f;

        /// <summary>
        /// Blood spray where this avatar is hit, drawn with the avatar.
        /// </summary>
        public BloodEffect bloodEffect;

        /// <summary>
        /// The world transform of every bone, as of the last UpdateAvatar. Bone 49 is the right
        /// hand, which holds the weapon.
        /// </summary>
        public List<Matrix> bonesWorldSpace;

        AvatarRenderer avatarRenderer;
        AvatarAnimation avatarAnimation;

        Matrix world = Matrix.Identity;

        // The time of the last update, which the blood effect is drawn with.
        GameTime lastGameTime;

        #endregion

        #region Constructors

        public AvatarModel(ContentManager content, GraphicsDevice graphicsDevice)
        {
            bloodEffect = new BloodEffect(content, graphicsDevice);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Takes the avatar of the gamer.
        /// </summary>
        public void LoadAvatar(Gamer gamer)
        {
            IAsyncResult result = AvatarDescription.BeginGetFromGamer(gamer, null, null);
            SetDescription(AvatarDescription.EndGetFromGamer(result));
        }

        /// <summary>
        /// Takes a random avatar (computer players).
        /// </summary>
        public void LoadRandomAvatar()
        {
            SetDescription(AvatarDescription.CreateRandom());
        }

        void SetDescription(AvatarDescription avatarDescription)
        {
            avatarRenderer = new AvatarRenderer(avatarDescription);
            avatarHeight = avatarDescription.Height * AVATAR_SCALE;

            avatarAnimation = new AvatarAnimation(animationPresets[(int)currentType]);

            bonesWorldSpace = new List<Matrix>(avatarRenderer.BoneCount);
            for (int i = 0; i < avatarRenderer.BoneCount; i++)
                bonesWorldSpace.Add(Matrix.Identity);
            UpdateBones();
        }

        /// <summary>
        /// Plays the animation with this AnimationType number. It is called every frame, so the
        /// animation only starts over when the type changes.
        /// </summary>
        public void SetAnimation(int animationType)
        {
            if ((AnimationType)animationType == currentType)
                return;

            currentType = (AnimationType)animationType;
            avatarAnimation = new AvatarAnimation(animationPresets[animationType]);
        }

        /// <summary>
        /// Plays one of the four idle animations, chosen at random.
        /// </summary>
        public void SetRandomIdleAnimation()
        {
            SetAnimation(random.Next((int)AnimationType.Idle1, (int)AnimationType.Idle4 + 1));
        }

        /// <summary>
        /// Moves the animation on and stands the avatar with its feet at position, turned by
        /// rotation (identity faces -Z). A dying avatar falls on its back.
        /// </summary>
        public void UpdateAvatar(GameTime gameTime, Vector3 position, Quaternion rotation)
        {
            lastGameTime = gameTime;

            // Every animation loops but the death, which stays at its end.
            avatarAnimation.Update(gameTime.ElapsedGameTime, currentType != AnimationType.Die);

            // Avatars face +Z; the half turn makes them face -Z like the players.
            world = Matrix.CreateScale(AVATAR_SCALE) * Matrix.CreateRotationY(MathHelper.Pi);
            // Lying down, the body is lifted by half its depth (0.15 m) to rest on the ground.
            if (currentType == AnimationType.Die)
                world = Matrix.CreateRotationX(-MathHelper.PiOver2) * Matrix.CreateTranslation(0, 0.15f, 0) * world;
            world *= Matrix.CreateFromQuaternion(rotation) * Matrix.CreateTranslation(position);

            UpdateBones();
        }

        /// <summary>
        /// Works out the world transform of every bone: its animation transform, its bind pose
        /// relative to its parent, then its parent's world transform.
        /// </summary>
        void UpdateBones()
        {
            avatarRenderer.World = world;

            IList<Matrix> boneTransforms = avatarAnimation.BoneTransforms;
            IList<Matrix> bindPose = avatarRenderer.BindPose;
            IList<int> parentBones = avatarRenderer.ParentBones;

            for (int i = 0; i < avatarRenderer.BoneCount; i++)
            {
                Matrix parentWorld = parentBones[i] < 0 ? world : bonesWorldSpace[parentBones[i]];
                bonesWorldSpace[i] = boneTransforms[i] * bindPose[i] * parentWorld;
            }
        }

        /// <summary>
        /// Draws the avatar, the weapon in its right hand and its blood.
        /// </summary>
        public void DrawAvatar(Tool tool, Matrix view, Matrix projection)
        {
            avatarRenderer.View = view;
            avatarRenderer.Projection = projection;
            avatarRenderer.Draw(avatarAnimation.BoneTransforms, avatarAnimation.Expression);

            tool.DrawEnemyTool(bonesWorldSpace, view, projection);

            if (lastGameTime != null)
                bloodEffect.DrawEffect(lastGameTime, view, projection);
        }

        #endregion
    }
}
