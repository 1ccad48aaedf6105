#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Primitives3D
{
	/// <summary>
	/// Defines a Vertex that contains position and normal information
	/// </summary>
	public struct VertexPositionNormal : IVertexType
	{
		#region Public Fields
		/// <summary>
		/// Position of the vertex
		/// </summary>
		public Vector3 Position;

		/// <summary>
		/// Normal of the vertex
		/// </summary>
		public Vector3 Normal;
		#endregion

		#region Static Members
		/// <summary>
		/// Vertex declaration, which defines per-vertex data.
		/// </summary>
		public readonly static VertexDeclaration VertexDeclaration = new VertexDeclaration
		(
			new VertexElement (0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
			new VertexElement (12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0)
		);
		#endregion

		#region Constructors
		/// <summary>
		/// Constructs a new VertexPositionNormal instance
		/// </summary>
		public VertexPositionNormal(Vector3 position, Vector3 normal)
		{
			// The field order must match the declaration: Position at byte offset 0 and Normal at
			// 12, since a Vector3 is three 4-byte floats. Each vertex is 24 bytes.
			Position = position;
			Normal = normal;
		}
		#endregion

		#region IVertexType Members

		/// <summary>
		/// An explicit interface member returning the shared static declaration, so every vertex
		/// reports the same layout.
		/// </summary>
		VertexDeclaration IVertexType.VertexDeclaration
		{
			get { return VertexDeclaration; }
		}

		#endregion
	}
}
