/*
 * Exposes read-only position, forward, up and velocity vectors, the same set of values XNA's
 * AudioEmitter holds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace AvatarBlockWar.AudioManagers
{
    public interface IAudioEmitter
    {
        Vector3 Position { get; }
        Vector3 Forward { get; }
        Vector3 Up { get; }
        Vector3 Velocity { get; }
    }
}
