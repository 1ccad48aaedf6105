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
	/// A cube object for use as a helper
	/// </summary>
	public class CubePrimitive : GeometricPrimitive
	{
		#region Constructors
		/// <summary>
		/// Constructs a new cube helper object
		/// </summary>
		public CubePrimitive(GraphicsDevice graphicsDevice, Vector3 minPoint, Vector3 maxPoint)
		{
			// Create corner positions
			Vector3 corner1 = new Vector3(minPoint.X, minPoint.Y, maxPoint.Z);
			// Corners run clockwise as seen from outside each face, which keeps faces visible
			// under XNA's default counter-clockwise culling. This assumes minPoint is below
			// maxPoint on every axis; otherwise the normals point inward.
			Vector3 corner2 = new Vector3(minPoint.X, maxPoint.Y, maxPoint.Z);
			Vector3 corner3 = new Vector3(maxPoint.X, maxPoint.Y, maxPoint.Z);
			Vector3 corner4 = new Vector3(maxPoint.X, minPoint.Y, maxPoint.Z);

			// Add the vertices for the front face
			AddIndex(0); AddIndex(1); AddIndex(2);
			// Two triangles per face, (0,1,2) and (0,2,3), share the first and third corner. Index
			// values count four per face, so the faces must be added in this order.
			AddIndex(0); AddIndex(2); AddIndex(3);
			// Each face adds its own four vertices instead of sharing the cube's 8 corners, so
			// every face gets a flat normal: 24 vertices and 36 indices in all.
			AddVertex(corner1, new Vector3(0, 0, 1)); AddVertex(corner2, new Vector3(0, 0, 1));
			AddVertex(corner3, new Vector3(0, 0, 1)); AddVertex(corner4, new Vector3(0, 0, 1));

			// Reset our corner positions for the back face
			corner1 = new Vector3(maxPoint.X, minPoint.Y, minPoint.Z);
			// X runs from max to min here so the corners stay clockwise when seen from the -Z
			// side.
			corner2 = new Vector3(maxPoint.X, maxPoint.Y, minPoint.Z);
			corner3 = new Vector3(minPoint.X, maxPoint.Y, minPoint.Z);
			corner4 = new Vector3(minPoint.X, minPoint.Y, minPoint.Z);

			// Add the vertices for the back face
			AddIndex(4); AddIndex(5); AddIndex(6);
			AddIndex(4); AddIndex(6); AddIndex(7);
			AddVertex(corner1, new Vector3(0, 0, -1)); AddVertex(corner2, new Vector3(0, 0, -1));
			AddVertex(corner3, new Vector3(0, 0, -1)); AddVertex(corner4, new Vector3(0, 0, -1));

			// Reset our corner positions for the right face
			corner1 = new Vector3(maxPoint.X, minPoint.Y, maxPoint.Z);
			corner2 = new Vector3(maxPoint.X, maxPoint.Y, maxPoint.Z);
			corner3 = new Vector3(maxPoint.X, maxPoint.Y, minPoint.Z);
			corner4 = new Vector3(maxPoint.X, minPoint.Y, minPoint.Z);

			// Add the vertices for the right face
			AddIndex(8); AddIndex(9); AddIndex(10);
			AddIndex(8); AddIndex(10); AddIndex(11);
			AddVertex(corner1, new Vector3(1, 0, 0)); AddVertex(corner2, new Vector3(1, 0, 0));
			AddVertex(corner3, new Vector3(1, 0, 0)); AddVertex(corner4, new Vector3(1, 0, 0));

			// Reset our corner positions for the left face
			corner1 = new Vector3(minPoint.X, minPoint.Y, minPoint.Z);
			corner2 = new Vector3(minPoint.X, maxPoint.Y, minPoint.Z);
			corner3 = new Vector3(minPoint.X, maxPoint.Y, maxPoint.Z);
			corner4 = new Vector3(minPoint.X, minPoint.Y, maxPoint.Z);

			// Add the vertices for the left face
			AddIndex(12); AddIndex(13); AddIndex(14);
			AddIndex(12); AddIndex(14); AddIndex(15);
			AddVertex(corner1, new Vector3(-1, 0, 0)); AddVertex(corner2, new Vector3(-1, 0, 0));
			AddVertex(corner3, new Vector3(-1, 0, 0)); AddVertex(corner4, new Vector3(-1, 0, 0));

			// Reset our corner positions for the top face
			corner1 = new Vector3(minPoint.X, maxPoint.Y, maxPoint.Z);
			corner2 = new Vector3(minPoint.X, maxPoint.Y, minPoint.Z);
			corner3 = new Vector3(maxPoint.X, maxPoint.Y, minPoint.Z);
			corner4 = new Vector3(maxPoint.X, maxPoint.Y, maxPoint.Z);

			// Add the vertices for the top face
			AddIndex(16); AddIndex(17); AddIndex(18);
			AddIndex(16); AddIndex(18); AddIndex(19);
			AddVertex(corner1, new Vector3(0, 1, 0)); AddVertex(corner2, new Vector3(0, 1, 0));
			AddVertex(corner3, new Vector3(0, 1, 0)); AddVertex(corner4, new Vector3(0, 1, 0));

			// Reset our corner positions for the bottom face
			corner1 = new Vector3(minPoint.X, minPoint.Y, minPoint.Z);
			corner2 = new Vector3(minPoint.X, minPoint.Y, maxPoint.Z);
			corner3 = new Vector3(maxPoint.X, minPoint.Y, maxPoint.Z);
			corner4 = new Vector3(maxPoint.X, minPoint.Y, minPoint.Z);

			// Add the vertices for the bottom face
			AddIndex(20); AddIndex(21); AddIndex(22);
			AddIndex(20); AddIndex(22); AddIndex(23);
			AddVertex(corner1, new Vector3(0, -1, 0)); AddVertex(corner2, new Vector3(0, -1, 0));
			AddVertex(corner3, new Vector3(0, -1, 0)); AddVertex(corner4, new Vector3(0, -1, 0));

			// Called last, so all 24 vertices and 36 indices are already in place.
			InitializePrimitive(graphicsDevice);
		}
		#endregion
	}
}
