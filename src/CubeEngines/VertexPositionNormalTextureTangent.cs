/*
 * Defines a vertex with position, normal, texture coordinate and tangent for cube rendering. It
 * implements IVertexType through a static declaration whose byte offsets match the order of the
 * fields.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CubeEngines
{
    public struct VertexPositionNormalTextureTangent : IVertexType
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector2 textureCoordinate;
        /// <summary>
        /// Four floats, so this field fills bytes 32 to 47 of a 48-byte vertex.
        /// </summary>
        public Vector4 tangent;

        public VertexPositionNormalTextureTangent(Vector3 position, Vector3 normal, Vector2 textureCoordinate, Vector4 tangent)
        {
            this.position = position;
            this.normal = normal;
            this.textureCoordinate = textureCoordinate;
            this.tangent = tangent;
        }

        /// <summary>
        /// The explicit interface member returns the shared static declaration, so no new
        /// declaration is made per call.
        /// </summary>
        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }
        /// <summary>
        /// Each offset is the previous one plus its size. Position takes 3 floats of 4 bytes,
        /// ending at 12, and the normal ends at 24. The texture coordinate takes 8 more, so the
        /// tangent starts at 32. Reordering the fields would break this match.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new VertexElement[] { 
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0), 
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0), 
            new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.Tangent, 0)
        });
    }
}
