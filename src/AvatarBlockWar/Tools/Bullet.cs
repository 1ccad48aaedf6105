using Microsoft.Xna.Framework;

namespace AvatarBlockWar.Tools
{
    /// <summary>
    /// A shot, tested against the players in the frame it is fired and then cleared.
    /// </summary>
    public class Bullet
    {
        /// <summary>
        /// From the gun along the aim; the direction is unit length, so hit distances are in world
        /// units.
        /// </summary>
        public Ray bulletRay;

        public Bullet(Vector3 origin, Vector3 direction)
        {
            bulletRay = new Ray(origin, direction);
        }
    }
}
