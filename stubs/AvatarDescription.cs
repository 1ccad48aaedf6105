// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices.AvatarDescription (the look of a
// gamer's avatar), which MonoGame does not have. A description here is just a height and a body
// colour: random, or fixed per gamertag so a gamer looks the same on every machine.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Describes an avatar: its height in metres and the colour of its body.
    /// </summary>
    public class AvatarDescription
    {
        #region Fields

        static readonly Random random = new Random();

        /// <summary>
        /// The colour AvatarRenderer draws the body with.
        /// </summary>
        internal Color bodyColor;

        #endregion

        #region Constructors

        AvatarDescription(Random generator)
        {
            // Heights from 1.6 m to 1.9 m, and a bright colour with no channel below 64.
            Height = 1.6f + 0.3f * (float)generator.NextDouble();
            bodyColor = new Color(64 + generator.Next(192), 64 + generator.Next(192), 64 + generator.Next(192));
        }

        #endregion

        #region Properties

        /// <summary>
        /// The height of the avatar in metres, from the feet to the top of the head.
        /// </summary>
        public float Height { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Makes a description of a random avatar.
        /// </summary>
        public static AvatarDescription CreateRandom()
        {
            lock (random)
            {
                return new AvatarDescription(random);
            }
        }

        /// <summary>
        /// Starts getting the avatar of a gamer. The stand-in completes at once; its callback runs
        /// on the game thread from GamerServicesComponent.Update.
        /// </summary>
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            if (gamer == null)
            {
                throw new ArgumentNullException("gamer");
            }

            // The gamertag seeds the generator with a hash that is the same in every process, so
            // every machine makes the same avatar for the same gamer.
            int seed = 17;
            foreach (char c in gamer.Gamertag ?? string.Empty)
            {
                seed = unchecked(seed * 31 + c);
            }

            StubAsyncResult result = new StubAsyncResult(callback, state, true);
            result.Complete(new AvatarDescription(new Random(seed)), null, true);
            return result;
        }

        /// <summary>
        /// Gives the description that BeginGetFromGamer started to get.
        /// </summary>
        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return StubAsyncResult.End<AvatarDescription>(result);
        }

        #endregion
    }
}
