using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Primitives3D
{
    /// <summary>
    /// Base of the shapes built from code: a subclass adds its vertices and indices, then calls
    /// InitializePrimitive to put them in GPU buffers.
    /// </summary>
    public abstract class GeometricPrimitive
    {
        #region Fields

        List<VertexPositionNormal> vertices = new List<VertexPositionNormal>();
        List<ushort> indices = new List<ushort>();

        protected VertexBuffer vertexBuffer;
        protected IndexBuffer indexBuffer;

        #endregion

        #region Methods

        protected void AddVertex(Vector3 position, Vector3 normal)
        {
            vertices.Add(new VertexPositionNormal(position, normal));
        }

        /// <summary>
        /// Adds an index into the vertices; indices are 16-bit.
        /// </summary>
        protected void AddIndex(int index)
        {
            indices.Add((ushort)index);
        }

        /// <summary>
        /// Copies the vertices and indices into GPU buffers.
        /// </summary>
        protected void InitializePrimitive(GraphicsDevice graphicsDevice)
        {
            vertexBuffer = new VertexBuffer(graphicsDevice, VertexPositionNormal.VertexDeclaration, vertices.Count, BufferUsage.None);
            vertexBuffer.SetData(vertices.ToArray());

            indexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, indices.Count, BufferUsage.None);
            indexBuffer.SetData(indices.ToArray());
        }

        #endregion
    }
}
