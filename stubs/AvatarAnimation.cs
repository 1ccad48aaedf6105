// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices.AvatarAnimation and
// AvatarAnimationPreset (the built-in avatar animations), which MonoGame does not have. There is no
// animation data: every clip keeps the avatar in its bind pose while its clock runs.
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
    /// Plays one preset: a clock over the clip's length, and the bone transforms and expression at
    /// the current time.
    /// </summary>
    public class AvatarAnimation
    {
        #region Fields

        /// <summary>
        /// The number of bones of every avatar skeleton.
        /// </summary>
        internal const int BONE_COUNT = 71;

        static readonly ReadOnlyCollection<Matrix> bindPoseTransforms = CreateBindPoseTransforms();

        TimeSpan currentPosition = TimeSpan.Zero;

        #endregion

        #region Constructors

        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
            // Every clip is a few seconds long, so a looping clip wraps now and then.
            Length = TimeSpan.FromSeconds(3 + (int)animationPreset % 3);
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
        /// The facial expression at the current time.
        /// </summary>
        public AvatarExpression Expression
        {
            get { return new AvatarExpression(); }
        }

        /// <summary>
        /// The time into the clip, from zero to Length.
        /// </summary>
        public TimeSpan CurrentPosition
        {
            get { return currentPosition; }
            set { currentPosition = value; }
        }

        /// <summary>
        /// The length of the clip.
        /// </summary>
        public TimeSpan Length { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Moves the clock on by elapsedAnimationTime. A looping clip wraps at its end; any other
        /// stops there.
        /// </summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            currentPosition += elapsedAnimationTime;

            if (currentPosition >= Length)
            {
                if (loop)
                    currentPosition = TimeSpan.FromTicks(currentPosition.Ticks % Length.Ticks);
                else
                    currentPosition = Length;
            }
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
