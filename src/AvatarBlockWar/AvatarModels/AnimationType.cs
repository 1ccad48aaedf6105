/*
 * Lists avatar animation kinds as a plain enum, so values take default integers in order: Idle1 is
 * 0 and WalkAndPistol is 10.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AvatarBlockWar.AvatarModels
{
    public enum AnimationType
    {
        Idle1,
        Idle2,
        Idle3,
        Idle4,
        Walk,
        Jump,
        Die,
        /// <summary>
        /// Holding poses come in rifle and pistol forms, later paired with walking.
        /// </summary>
        HoldsRifle,
        HoldsPistol,
        WalkAndRifle,
        WalkAndPistol
    }
}
