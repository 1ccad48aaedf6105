// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices.AvatarExpression (the avatar's facial
// expression), which MonoGame does not have. The stand-in avatars have no face, so it carries nothing.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The face of an avatar at one moment of an animation; handed from an AvatarAnimation to
    /// AvatarRenderer.Draw.
    /// </summary>
    public struct AvatarExpression
    {
    }
}
