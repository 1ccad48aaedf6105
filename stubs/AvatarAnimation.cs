// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices.AvatarAnimation and
// AvatarAnimationPreset (the built-in avatar animations), which MonoGame does not have. There is no
// animation data: every clip keeps the avatar in its bind pose.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The built-in animations an AvatarAnimation can be made from.
    /// </summary>
    public enum AvatarAnimationPreset
    {
        Stand0,
        Stand1,
        Stand2,
        Stand3,
        Stand4,
        Stand5,
        Stand6,
        Stand7,
        Celebrate
    }

    /// <summary>
    /// Plays one preset: the bone transforms and expression of the bind pose.
    /// </summary>
    public class AvatarAnimation
    {
        #region Fields

        /// <summary>
        /// The number of bones of every avatar skeleton.
        /// </summary>
        internal const int BONE_COUNT = 71;

        static readonly ReadOnlyCollection<Matrix> bindPoseTransforms = CreateBindPoseTransforms();

        #endregion

        #region Constructors

        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The transform of each bone relative to its bind pose; identity keeps the bind pose.
        /// </summary>
        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return bindPoseTransforms; }
        }

        /// <summary>
        /// The facial expression.
        /// </summary>
        public AvatarExpression Expression
        {
            get { return new AvatarExpression(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The bind pose does not change with time, so there is nothing to move on.
        /// </summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
        }

        static ReadOnlyCollection<Matrix> CreateBindPoseTransforms()
        {
            Matrix[] transforms = new Matrix[BONE_COUNT];

            for (int i = 0; i < BONE_COUNT; i++)
                transforms[i] = Matrix.Identity;

            return new ReadOnlyCollection<Matrix>(transforms);
        }

        #endregion
    }
}
