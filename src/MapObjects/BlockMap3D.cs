/*
 * Holds a voxel grid of cubes, each a byte texture number with 0 meaning empty, and builds that
 * grid from a heightmap texture. The constructor records the dimensions, then by terrain type
 * loads a heightmap and fills the grid using one of two layer-to-texture tables. GetHeightData
 * turns the texture's red channel into a column height of at least 1, and each column is filled
 * from layer 0 up to that height. Reads and writes after construction go through GetCubeValue and
 * SetCubeValue, which share one static lock across every instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace AvatarBlockWar.MapObjects
{
    public class BlockMap3D
    {
        // lock object
        private static readonly object lockObject = new object();


        /// <summary>
        /// cubeSize is the edge length of one cube in world units; the other three fields are grid
        /// counts in cubes.
        /// </summary>
        public byte cubeSize;
        public byte mapWidthX;
        public byte mapDepthZ;
        public byte mapHeightY;
        // Representation of cubes
        // first value is x coordinate
        // second value is y coordinate
        // third value is z coordinate
        private byte[, ,] cubes;

        // Creates a block map using the 
        // given dimensions and heightMap
        public BlockMap3D(byte mapWidthX, byte mapDepthZ, byte mapHeightY, byte cubeSize,
                          byte TerrainType, ContentManager content)
        {
            this.mapWidthX = mapWidthX;
            this.mapDepthZ = mapDepthZ;
            this.mapHeightY = mapHeightY;
            this.cubeSize = cubeSize;

            // Only values 0–3 build a grid; any other value leaves cubes null, so GetCubeValue and
            // SetCubeValue then throw.
            switch (TerrainType)
            {
                case 0:
                    // New flat grasslands map
                    CreateStandardTerrain(content.Load<Texture2D>(@"HeightMaps/flatGrass"));
                    break;
                case 1:
                    // New rocky grasslands map
                    CreateStandardTerrain(content.Load<Texture2D>(@"HeightMaps/rockyGrass"));
                    break;
                case 2:
                    // New sand canyon map
                    CreateSandTerrain(content.Load<Texture2D>(@"HeightMaps/sandCanyon"));
                    break;
                case 3:
                    // New rocky mountains map
                    CreateStandardTerrain(content.Load<Texture2D>(@"HeightMaps/rockyMountains"));
                    break;
            }
        }

        // mainly for derived class
        public BlockMap3D()
        {

        }

        // Set a cube at the specified location to be
        // the given texture number
        public void SetCubeValue(int x, int y, int z, byte textureNumber)
        {
            // The lock object is static, so accesses on all maps are serialized against each
            // other, not just those on this one.
            lock (lockObject)
                cubes[x, y, z] = textureNumber;
        }

        // Retrieves the cube's value at the 
        // specified location
        public byte GetCubeValue(int x, int y, int z)
        {
            byte value = 0;
            lock (lockObject)
                value = cubes[x, y, z];

            return value;
        }

        // Creates a standard 2D array of heights
        private void CreateStandardTerrain(Texture2D heightMap)
        {
            float[,] mapHeightData = GetHeightData(heightMap);

            byte textureNumber = 1;

            // The grid is indexed [x, y, z], although the constructor takes its sizes in width,
            // depth, height order.
            cubes = new byte[mapWidthX, mapHeightY, mapDepthZ];
            // The layer loop is outermost; byte counters are enough because every dimension is a
            // byte.
            for (byte h = 0; h < mapHeightY; h++)
                for (byte d = 0; d < mapDepthZ; d++)
                    for (byte w = 0; w < mapWidthX; w++)
                    {
                        // A column is solid for every layer below its height: a height of 5 fills
                        // layers 0–4.
                        if (mapHeightData[w, d] > h)
                        {
                            // The texture number depends on the layer alone; a height-5 column
                            // gets 1 at layer 0, 2 at layers 1–3 and 3 at layer 4.
                            if (h == 0)
                                textureNumber = 1;
                            else if (h > 0 && h < 4)
                                textureNumber = 2;
                            else if (h >= 4 && h < 5)
                                textureNumber = 3;
                            else if (h >= 5 && h < 6)
                                textureNumber = 5;
                            else if (h >= 6 && h < 7)
                                textureNumber = 6;
                            else if (h >= 7 && h < 10)
                                textureNumber = 15;
                            else if (h >= 10 && h < 14)
                                textureNumber = 33;
                            else if (h >= 14 && h < 18)
                                textureNumber = 24;
                            else if (h >= 18 && h < 24)
                                textureNumber = 35;
                            else if (h >= 24)
                                textureNumber = 14;
                        }
                        else
                        {
                            textureNumber = 0; // no cube
                        }

                        cubes[w, h, d] = textureNumber; // set cube
                    }
        }

        // Creates a sand canyon map
        private void CreateSandTerrain(Texture2D heightMap)
        {
            float[,] mapHeightData = GetHeightData(heightMap);

            byte textureNumber = 1;

            cubes = new byte[mapWidthX, mapHeightY, mapDepthZ];
            for (byte h = 0; h < mapHeightY; h++)
                for (byte d = 0; d < mapDepthZ; d++)
                    for (byte w = 0; w < mapWidthX; w++)
                    {
                        // Same fill rule as the standard terrain; only the layer-to-texture table
                        // differs.
                        if (mapHeightData[w, d] > h)
                        {
                            if (h == 0)
                                textureNumber = 1;
                            else if (h > 0 && h < 4)
                                textureNumber = 21;
                            else if (h >= 4 && h < 7)
                                textureNumber = 7;
                            else if (h >= 7 && h < 10)
                                textureNumber = 31;
                            else if (h >= 10 && h < 14)
                                textureNumber = 20;
                            else if (h >= 14 && h < 18)
                                textureNumber = 24;
                            else if (h >= 18 && h < 24)
                                textureNumber = 35;
                            else if (h >= 24)
                                textureNumber = 14;
                        }
                        else
                        {
                            textureNumber = 0; // no cube
                        }

                        cubes[w, h, d] = textureNumber; // set cube
                    }
        }

        /// <summary>
        /// Reads a fixed 192 by 192 texel grid, so a mapWidthX or mapDepthZ above 192 makes the
        /// fill loops index outside the returned array.
        /// </summary>
        private float[,] GetHeightData(Texture2D heightMap)
        {
            Color[] heightMapColors = new Color[192 * 192];
            heightMap.GetData<Color>(heightMapColors);

            float[,] mapHeightData = new float[192, 192];

            for (int w = 0; w < 192; w ++)
                for (int d = 0; d < 192; d ++)
                {
                    // Texel (w, d) sits at w + d * 192 in row-major order; its red byte, 0–255, is
                    // the column height in cubes.
                    mapHeightData[w, d] = heightMapColors[w + (d * 192)].R;
                    // Raising zero to 1 keeps layer 0 solid in every column, so the map always has
                    // a floor.
                    if (mapHeightData[w, d] 
                        <1)
                        mapHeightData[w, d] = 1;
                }

            return mapHeightData;
        }
    }
}
