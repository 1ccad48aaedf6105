/*
 * Names five quad states; as a plain enum NotCreated is 0, the default for any unset field.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace CubeEngines
{
    public enum QuadState
    {
        NotCreated,
        Created,
        /// <summary>
        /// The Awaiting states mark pending changes.
        /// </summary>
        AwaitingCreation,
        AwaitingUpdate,
        AwaitingDeletion
    }
}
