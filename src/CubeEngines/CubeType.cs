using Microsoft.Xna.Framework;

namespace CubeEngines
{
    /// <summary>
    /// One kind of block: its name, where its faces are in the cube texture map, and whether it is
    /// see-through.
    /// </summary>
    public class CubeType
    {
        public string cubeName;

        /// <summary>
        /// The top-left texture coordinates of the block's tiles: [0] top, [1] sides, [2] bottom.
        /// </summary>
        public Vector2[] cubeTextureOffset;

        /// <summary>
        /// Transparent blocks are drawn after the solid ones, blended.
        /// </summary>
        public bool isTransparent;

        public CubeType(string cubeName, Vector2[] cubeTextureOffset, bool isTransparent)
        {
            this.cubeName = cubeName;
            this.cubeTextureOffset = cubeTextureOffset;
            this.isTransparent = isTransparent;
        }
    }
}
