/*
 * Builds and holds the mesh for one cubic region of the global block map, keeping solid and
 * transparent faces in separate sets. UpdateQuad walks every block in the region and emits only
 * the faces whose neighbour leaves them visible, filling CPU vertex and index arrays through the
 * Add helpers. It then packs the results into a closure that UploadBuffers runs later on the game
 * thread to replace the GPU buffers. The building thread and the drawing thread share that pending
 * closure and the buffer swap through cubeLockObject. CompareTo orders regions by the distance of
 * their box centre from one static camera position shared by all instances, and Dispose releases
 * the GPU buffers.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarBlockWar;

namespace CubeEngines
{
    /// <summary>
    /// Implements IComparable so a list of regions can be sorted by distance from the shared camera
    /// position, with the nearest first.
    /// </summary>
    public class CubeQuad : IComparable<CubeQuad>
    {
        /// <summary>
        /// CPU-side staging arrays for one rebuild. They are allocated at the start of UpdateQuad,
        /// filled through AddSolidVertex and AddTransparentVertex, and set back to null once the
        /// upload closure holds its own references, so outside a rebuild they are normally null.
        /// </summary>
        public VertexPositionTexture[] solidCubeVertices;
        public VertexPositionTexture[] transparentCubeVertices;

        /// <summary>
        /// GPU buffers are replaced only inside the closure that UploadBuffers runs. Each new
        /// buffer is sized to the exact filled count of its rebuild, not to the worst-case array
        /// length.
        /// </summary>
        public VertexBuffer solidCubeVertexBuffer;
        public VertexBuffer transparentCubeVertexBuffer;

        /// <summary>
        /// Index arrays hold 16-bit values, matching the IndexElementSize.SixteenBits buffers
        /// created in the upload closure. Each entry is an offset into the vertex array of the same
        /// kind from the same rebuild.
        /// </summary>
        public short[] solidCubeIndices;
        public short[] transparentCubeIndices;

        public IndexBuffer solidCubeIndexBuffer;
        public IndexBuffer transparentCubeIndexBuffer;

        /// <summary>
        /// Write cursors into the staging arrays. Each Add helper stores at its cursor and then
        /// advances it, so after a rebuild each cursor equals the number of filled entries, which
        /// the upload uses as its buffer size. UpdateQuad resets them to zero each time.
        /// </summary>
        int solidCubeVerticesCount = 0;
        int transparentCubeVerticesCount = 0;
        int solidCubeIndicesCount = 0;
        int transparentCubeIndicesCount = 0;

        /// <summary>
        /// Region origin in block-grid units, not world units; the constructor multiplies it by
        /// cubeSize to get world positions. The constructor takes its arguments in X, Z, Y order.
        /// </summary>
        public int startX = 0;
        public int startZ = 0;
        public int startY = 0;

        public QuadState currentState = QuadState.NotCreated;
        /// <summary>
        /// Guards pendingUpload and, through UploadBuffers, the swap of the buffer fields. It is
        /// readonly, so every thread locks the same object.
        /// </summary>
        public readonly object cubeLockObject = new object();

        /// <summary>
        /// The GPU buffer swap of the last rebuild, waiting for the game thread.
        /// </summary>
        Action pendingUpload;

        /// <summary>
        /// World-space bounds of the full region, computed once in the constructor from
        /// REGION_SIZE. They are not clipped to the map edge the way UpdateQuad's walk is.
        /// </summary>
        public BoundingBox quadBox;

        /// <summary>
        /// Static, so every region shares one camera position. CompareTo reads it, so it must be
        /// set before sorting.
        /// </summary>
        public static Vector3 cameraPosition;

        /// <summary>
        /// Translation to the region's minimum corner. Mesh vertices are built relative to that
        /// corner, and this matrix places them in the world.
        /// </summary>
        public Matrix world;

        /// <summary>
        /// Computes the region's world bounds and world matrix once. Both scale the block-grid
        /// origin by the map's cubeSize, so Program.currentBlockMap3D must be set before any region
        /// is constructed.
        /// </summary>
        public CubeQuad(int startX, int startZ, int startY)
        {
            this.startX = startX;
            this.startZ = startZ;
            this.startY = startY;

            // Example: with cubeSize 2 and startX 16, minPoint.X is 32; if REGION_SIZE were 16,
            // maxPoint.X would be 32 + 2 * 16 = 64.
            short cubeSize = Program.currentBlockMap3D.cubeSize;
            Vector3 minPoint = new Vector3(startX * cubeSize, startY * cubeSize, startZ * cubeSize);
            Vector3 maxPoint = new Vector3(minPoint.X + cubeSize * CubeQuadManager.REGION_SIZE, minPoint.Y + cubeSize * CubeQuadManager.REGION_SIZE,
                minPoint.Z + cubeSize * CubeQuadManager.REGION_SIZE);
            
            quadBox = new BoundingBox(minPoint, maxPoint);

            world = Matrix.CreateTranslation(minPoint);
        }

        /// <summary>
        /// Runs the pending GPU buffer swap, if any. Call it on the game thread, holding
        /// cubeLockObject.
        /// </summary>
        public void UploadBuffers()
        {
            // Runs the closure at most once, because it is cleared right after. Repeated calls
            // with no new rebuild in between do nothing.
            if (pendingUpload != null) pendingUpload();
            pendingUpload = null;
        }

        /// <summary>
        /// Rebuilds both meshes from the current block map and queues their upload. playerDirection
        /// only affects the order in which blocks are visited.
        /// </summary>
        public void UpdateQuad(Vector3 playerDirection) // 16x16x16 blocks per cube
        {
            // Worst-case capacity: each block yields at most six faces, each with four vertices
            // and six indices, hence 24 vertices and 36 indices per block for MAX_INSTANCE_COUNT
            // blocks. New arrays each rebuild matter, because an upload closure that has not run
            // yet may still hold the previous ones.
            solidCubeVertices = new VertexPositionTexture[
                CubeQuadManager.MAX_INSTANCE_COUNT * 24];
            transparentCubeVertices = new VertexPositionTexture[
                CubeQuadManager.MAX_INSTANCE_COUNT * 24];

            solidCubeIndices = new short[CubeQuadManager.MAX_INSTANCE_COUNT * 36];
            transparentCubeIndices = new short[CubeQuadManager.MAX_INSTANCE_COUNT * 36];

            solidCubeVerticesCount = 0;
            transparentCubeVerticesCount = 0;

            solidCubeIndicesCount = 0;
            transparentCubeIndicesCount = 0;

            // Exclusive upper bounds of the walk, clamped to the map's dimensions. Example: startX
            // 32 on a 40-wide map with a REGION_SIZE of 16 gives endX 48, which is clamped to 40,
            // so x covers 32 to 39.
            int endX = startX + CubeQuadManager.REGION_SIZE;
            int endZ = startZ + CubeQuadManager.REGION_SIZE;
            int endY = startY + CubeQuadManager.REGION_SIZE;

            if (endX > Program.currentBlockMap3D.mapWidthX)
                endX = Program.currentBlockMap3D.mapWidthX;

            if (endZ > Program.currentBlockMap3D.mapDepthZ)
                endZ = Program.currentBlockMap3D.mapDepthZ;

            if (endY > Program.currentBlockMap3D.mapHeightY)
                endY = Program.currentBlockMap3D.mapHeightY;

            // Step direction for each axis. Y always steps downward. X and Z step toward negative
            // coordinates when the player's direction is negative on that axis, and positive
            // otherwise, including zero. This changes only the order in which faces are appended
            // to the buffers.
            int nextZ = 1;
            int nextX = 1;
            int nextY = -1;

            if (playerDirection.Z < 0)
            {
                nextZ = -1;
            }

            if (playerDirection.X < 0)
            {
                nextX = -1;
            }

            int firstZ;
            int firstX;
            int firstY;

            // A negative step starts at end - 1 and stops below start; a positive step starts at
            // start and stops at end. Example: startX 16, endX 32 and nextX -1 give x = 31, 30,
            // ..., 16.
            if (nextX < 0)
                firstX = endX - 1;
            else
                firstX = startX;

            if (nextZ < 0)
                firstZ = endZ - 1;
            else
                firstZ = startZ;

            if (nextY < 0)
                firstY = endY - 1;
            else
                firstY = startY;

            // Each loop condition follows the sign of its step, so both directions visit the same
            // cells. Because nextY is fixed at -1, y always runs from endY - 1 down to startY.
            for (int y = firstY; nextY < 0 ? y >= startY : y < endY; y += nextY)
            {
                for (int x = firstX; nextX < 0 ? x >= startX : x < endX; x += nextX)
                {
                    for (int z = firstZ; nextZ < 0 ? z >= startZ : z < endZ; z += nextZ)
                    {
                        // Value 0 is empty and produces no geometry. Any other value indexes
                        // cubeTypes for its transparency flag and its texture offsets.
                        byte currentBlock = Program.currentBlockMap3D.GetCubeValue(x, y, z);

                        if (currentBlock == 0)
                            continue;

                        // Corners in region-local units: the block's offset from the region origin
                        // times cubeSize. Example: cubeSize 2, startX 16 and x 18 give minPoint.X
                        // 4 and maxPoint.X 6; the world matrix adds the region offset back.
                        Vector3 minPoint = new Vector3((x - startX) * Program.currentBlockMap3D.cubeSize, (y - startY) * Program.currentBlockMap3D.cubeSize,
                            (z - startZ) * Program.currentBlockMap3D.cubeSize);
                        Vector3 maxPoint = new Vector3(minPoint.X + Program.currentBlockMap3D.cubeSize, minPoint.Y + Program.currentBlockMap3D.cubeSize,
                            minPoint.Z + Program.currentBlockMap3D.cubeSize);

                        // Transparent and solid blocks fill separate arrays, which are uploaded as
                        // separate buffers.
                        if (CubeQuadManager.cubeTypes[currentBlock].isTransparent)
                        {
                            // The block's absolute map coordinates go in as shorts for the
                            // neighbour lookups, while minPoint and maxPoint are local. A
                            // texCoordScale of 1 leaves texture coordinates unchanged.
                            CreateTransparentCube(new short[3] { (short)x, (short)y, (short)z }, minPoint, maxPoint,
                                CubeQuadManager.cubeTypes[currentBlock].cubeTextureOffset, 1f);
                        }
                        else
                        {
                            CreateSolidCube(new short[3] { (short)x, (short)y, (short)z }, minPoint, maxPoint,
                                 CubeQuadManager.cubeTypes[currentBlock].cubeTextureOffset, 1f);
                        }
                    }
                }
            }

            // DesktopGL creates GPU buffers on the game thread only, so this worker hands the
            // finished meshes over and UploadBuffers, called by the draws, swaps in the new GPU
            // buffers under cubeLockObject, so a draw holding the same lock sees a complete swap.
            // Each old buffer is disposed before its replacement is created.
            VertexPositionTexture[] solidVertices = solidCubeVertices;
            // The closure captures these locals, so it keeps this rebuild's arrays and counts. The
            // fields are nulled below and reset by the next rebuild, so a closure reading the
            // fields would find null or another rebuild's data.
            VertexPositionTexture[] transparentVertices = transparentCubeVertices;
            short[] solidIndices = solidCubeIndices;
            short[] transparentIndices = transparentCubeIndices;
            int solidVerticesCount = solidCubeVerticesCount;
            int transparentVerticesCount = transparentCubeVerticesCount;
            int solidIndicesCount = solidCubeIndicesCount;
            int transparentIndicesCount = transparentCubeIndicesCount;
            // The closure assigns the instance buffer fields, so running it replaces what the next
            // draw uses. It runs only through UploadBuffers.
            Action upload = () =>
            {
                // With a count of zero, no new buffer of this kind is created; the previous one is
                // only disposed.
                if (solidVerticesCount > 0)
                {
                    if (solidCubeVertexBuffer != null) solidCubeVertexBuffer.Dispose();
                    
                    // SetData copies only elements 0 to count - 1 of the staging array, matching
                    // the buffer's size.
                    solidCubeVertexBuffer = new VertexBuffer(CubeQuadManager.graphicsDevice,
                                typeof(VertexPositionTexture), solidVerticesCount, BufferUsage.WriteOnly);
                    solidCubeVertexBuffer.SetData(solidVertices, 0, solidVerticesCount);
                }
                else
                {
                    if (solidCubeVertexBuffer != null) solidCubeVertexBuffer.Dispose();
                }

                if (transparentVerticesCount > 0)
                {
                    if (transparentCubeVertexBuffer != null) transparentCubeVertexBuffer.Dispose();

                    transparentCubeVertexBuffer = new VertexBuffer(CubeQuadManager.graphicsDevice,
                                typeof(VertexPositionTexture), transparentVerticesCount, BufferUsage.WriteOnly);
                    transparentCubeVertexBuffer.SetData(transparentVertices, 0, transparentVerticesCount);
                }
                else
                {
                    if (transparentCubeVertexBuffer != null) transparentCubeVertexBuffer.Dispose();
                }

                // Index buffers follow the same pattern, with 16-bit elements matching the short
                // arrays.
                if (solidIndicesCount > 0)
                {
                    if (solidCubeIndexBuffer != null) solidCubeIndexBuffer.Dispose();

                    solidCubeIndexBuffer = new IndexBuffer(CubeQuadManager.graphicsDevice, IndexElementSize.SixteenBits,
                        solidIndicesCount, BufferUsage.WriteOnly);
                    solidCubeIndexBuffer.SetData(solidIndices, 0, solidIndicesCount);
                }
                else
                {
                    if (solidCubeIndexBuffer != null) solidCubeIndexBuffer.Dispose();
                }

                if (transparentIndicesCount > 0)
                {
                    if (transparentCubeIndexBuffer != null) transparentCubeIndexBuffer.Dispose();

                    transparentCubeIndexBuffer = new IndexBuffer(CubeQuadManager.graphicsDevice, IndexElementSize.SixteenBits,
                        transparentIndicesCount, BufferUsage.WriteOnly);
                    transparentCubeIndexBuffer.SetData(transparentIndices, 0, transparentIndicesCount);
                }
                else
                {
                    if (transparentCubeIndexBuffer != null) transparentCubeIndexBuffer.Dispose();
                }
            };

            // Only the newest rebuild is kept. A closure from an earlier rebuild that
            // UploadBuffers has not run yet is replaced and never runs, and its arrays are left to
            // the garbage collector.
            lock (cubeLockObject)
            {
                pendingUpload = upload;
            }

            // The CPU-side arrays are dropped once handed over, and the next draw uploads them,
            // in view or not, so the large worst-case arrays do not stay in memory between rebuilds.
            solidCubeVertices = null;
            transparentCubeVertices = null;
            solidCubeIndices = null;
            transparentCubeIndices = null;
        }

        /// <summary>
        /// Emits each face of an opaque block whose neighbour is empty (0) or transparent, since an
        /// opaque neighbour hides the face. At the map boundary the missing neighbour counts as
        /// type 1 for the four sides and the bottom, so those faces depend on
        /// cubeTypes[1].isTransparent. It counts as empty for the top, so top faces on the highest
        /// layer are always emitted.
        /// </summary>
        void CreateSolidCube(short[] currentBlock, Vector3 minPoint, Vector3 maxPoint, Vector2[] cubeTextureOffset, float texCoordScale)
        {
            Vector3 Point1;
            Vector3 Point2;
            Vector3 Point3;
            Vector3 Point4;

            short otherBlock;

            // The front neighbour is at z + 1. The guard keeps the lookup inside the map on the
            // last Z layer.
            if (currentBlock[2] != Program.currentBlockMap3D.mapDepthZ - 1)
                otherBlock = Program.currentBlockMap3D.GetCubeValue(currentBlock[0], currentBlock[1], currentBlock[2] + 1);
            else
                otherBlock = 1;

            if (otherBlock == 0 || CubeQuadManager.cubeTypes[otherBlock].isTransparent)
            {
                // Front side
                Point1 = new Vector3(minPoint.X, minPoint.Y, maxPoint.Z);
                Point2 = new Vector3(minPoint.X, maxPoint.Y, maxPoint.Z);
                Point3 = new Vector3(maxPoint.X, maxPoint.Y, maxPoint.Z);
                Point4 = new Vector3(maxPoint.X, minPoint.Y, maxPoint.Z);

                // Indices are written before the vertices because they are offsets from the vertex
                // count as it stands now; the triangles 0-1-2 and 0-2-3 cover the quad. Example:
                // with 8 vertices already stored, the indices are 8, 9, 10, 8, 10, 11, and the
                // four vertices then land at 8 to 11.
                AddSolidIndex(solidCubeVerticesCount + 0);
                AddSolidIndex(solidCubeVerticesCount + 1);
                AddSolidIndex(solidCubeVerticesCount + 2);
                AddSolidIndex(solidCubeVerticesCount + 0);
                AddSolidIndex(solidCubeVerticesCount + 2);
                AddSolidIndex(solidCubeVerticesCount + 3);

                // Texture coordinates cover a square of side 0.03125 starting at
                // cubeTextureOffset[1], which all four side faces share. Point1 gets the offset
                // plus 0.03125 in V, and Point3 gets the offset plus 0.03125 in U. texCoordScale
                // multiplies the offset as well as the span.
                AddSolidVertex(Point1, new Vector2(cubeTextureOffset[1].X + 0.0f, cubeTextureOffset[1].Y + 0.03125f) * texCoordScale);
                AddSolidVertex(Point2, new Vector2(cubeTextureOffset[1].X + 0.0f, cubeTextureOffset[1].Y + 0.0f) * texCoordScale);
                AddSolidVertex(Point3, new Vector2(cubeTextureOffset[1].X + 0.03125f, cubeTextureOffset[1].Y + 0.0f) * texCoordScale);
                AddSolidVertex(Point4, new Vector2(cubeTextureOffset[1].X + 0.03125f, cubeTextureOffset[1].Y + 0.03125f) * texCoordScale);            
            }

            // The back neighbour is at z - 1. At z 0 there is none, so type 1 stands in.
            if (currentBlock[2] != 0)
                otherBlock = Program.currentBlockMap3D.GetCubeValue(currentBlock[0], currentBlock[1], currentBlock[2] - 1);
            else
                otherBlock = 1;

            if (otherBlock == 0 || CubeQuadManager.cubeTypes[otherBlock].isTransparent)
            {
                // Back side
                Point1 = new Vector3(maxPoint.X, minPoint.Y, minPoint.Z);
                Point2 = new Vector3(maxPoint.X, maxPoint.Y, minPoint.Z);
                Point3 = new Vector3(minPoint.X, maxPoint.Y, minPoint.Z);
                Point4 = new Vector3(minPoint.X, minPoint.Y, minPoint.Z);

                AddSolidIndex(solidCubeVerticesCount + 0);
                AddSolidIndex(solidCubeVerticesCount + 1);
                AddSolidIndex(solidCubeVerticesCount + 2);
                AddSolidIndex(solidCubeVerticesCount + 0);
                AddSolidIndex(solidCubeVerticesCount + 2);
                AddSolidIndex(solidCubeVerticesCount + 3);

                AddSolidVertex(Point1, new Vector2(cubeTextureOffset[1].X + 0.0f, cubeTextureOffset[1].Y + 0.03125f) * texCoordScale);
                AddSolidVertex(Point2, new Vector2(cubeTextureOffset[1].X + 0.0f, cubeTextureOffset[1].Y + 0.0f) * texCoordScale);
                AddSolidVertex(Point3, new Vector2(cubeTextureOffset[1].X + 0.03125f, cubeTextureOffset[1].Y + 0.0f) * texCoordScale);
                AddSolidVertex(Point4, new Vector2(cubeTextureOffset[1].X + 0.03125f, cubeTextureOffset[1].Y + 0.03125f) * texCoordScale);
            }

            // The right neighbour is at x + 1 and the left one at x - 1, each guarded at the map's
            // X limits the same way.
            if (currentBlock[0] != Program.currentBlockMap3D.mapWidthX - 1)
                otherBlock = Program.currentBlockMap3D.GetCubeValue(currentBlock[0] + 1, currentBlock[1], currentBlock[2]);
            else
                otherBlock = 1;

            if (otherBlock == 0 || CubeQuadManager.cubeTypes[otherBlock].isTransparent)
            {
                // Right side
                Point1 = new Vector3(maxPoint.X, minPoint.Y, maxPoint.Z);
                Point2 = new Vector3(maxPoint.X, maxPoint.Y, maxPoint.Z);
                Point3 = new Vector3(maxPoint.X, maxPoint.Y, minPoint.Z);
                Point4 = new Vector3(maxPoint.X, minPoint.Y, minPoint.Z);

                AddSolidIndex(solidCubeVerticesCount + 0);
                AddSolidIndex(solidCubeVerticesCount + 1);
                AddSolidIndex(solidCubeVerticesCount + 2);
                AddSolidIndex(solidCubeVerticesCount + 0);
                AddSolidIndex(solidCubeVerticesCount + 2);
                AddSolidIndex(solidCubeVerticesCount + 3);

                AddSolidVertex(Point1, new Vector2(cubeTextureOffset[1].X + 0.0f, cubeTextureOffset[1].Y + 0.03125f) * texCoordScale);
                AddSolidVertex(Point2, new Vector2(cubeTextureOffset[1].X + 0.0f, cubeTextureOffset[1].Y + 0.0f) * texCoordScale);
                AddSolidVertex(Point3, new Vector2(cubeTextureOffset[1].X + 0.03125f, cubeTextureOffset[1].Y + 0.0f) * texCoordScale);
                AddSolidVertex(Point4, new Vector2(cubeTextureOffset[1].X + 0.03125f, cubeTextureOffset[1].Y + 0.03125f) * texCoordScale);           
            }

            if (currentBlock[0] != 0)
                otherBlock = Program.currentBlockMap3D.GetCubeValue(currentBlock[0] - 1, currentBlock[1], currentBlock[2]);
            else
                otherBlock = 1;

            if (otherBlock == 0 || CubeQuadManager.cubeTypes[otherBlock].isTransparent)
            {
                // Left side
                Point1 = new Vector3(minPoint.X, minPoint.Y, minPoint.Z);
                Point2 = new Vector3(minPoint.X, maxPoint.Y, minPoint.Z);
                Point3 = new Vector3(minPoint.X, maxPoint.Y, maxPoint.Z);
                Point4 = new Vector3(minPoint.X, minPoint.Y, maxPoint.Z);

                AddSolidIndex(solidCubeVerticesCount + 0);
                AddSolidIndex(solidCubeVerticesCount + 1);
                AddSolidIndex(solidCubeVerticesCount + 2);
                AddSolidIndex(solidCubeVerticesCount + 0);
                AddSolidIndex(solidCubeVerticesCount + 2);
                AddSolidIndex(solidCubeVerticesCount + 3);

                AddSolidVertex(Point1, new Vector2(cubeTextureOffset[1].X + 0.0f, cubeTextureOffset[1].Y + 0.03125f) * texCoordScale);
                AddSolidVertex(Point2, new Vector2(cubeTextureOffset[1].X + 0.0f, cubeTextureOffset[1].Y + 0.0f) * texCoordScale);
                AddSolidVertex(Point3, new Vector2(cubeTextureOffset[1].X + 0.03125f, cubeTextureOffset[1].Y + 0.0f) * texCoordScale);
                AddSolidVertex(Point4, new Vector2(cubeTextureOffset[1].X + 0.03125f, cubeTextureOffset[1].Y + 0.03125f) * texCoordScale);
            }

            // Above the top layer the neighbour counts as empty, unlike at the other boundaries,
            // so the up face of a block on the highest layer is always emitted.
            if (currentBlock[1] != Program.currentBlockMap3D.mapHeightY - 1)
                otherBlock = Program.currentBlockMap3D.GetCubeValue(currentBlock[0], currentBlock[1] + 1, currentBlock[2]);
            else
                otherBlock = 0;

            if (otherBlock == 0 || CubeQuadManager.cubeTypes[otherBlock].isTransparent)
            {
                // Up side
                Point1 = new Vector3(minPoint.X, maxPoint.Y, maxPoint.Z);
                Point2 = new Vector3(minPoint.X, maxPoint.Y, minPoint.Z);
                Point3 = new Vector3(maxPoint.X, maxPoint.Y, minPoint.Z);
                Point4 = new Vector3(maxPoint.X, maxPoint.Y, maxPoint.Z);

                AddSolidIndex(solidCubeVerticesCount + 0);
                AddSolidIndex(solidCubeVerticesCount + 1);
                AddSolidIndex(solidCubeVerticesCount + 2);
                AddSolidIndex(solidCubeVerticesCount + 0);
                AddSolidIndex(solidCubeVerticesCount + 2);
                AddSolidIndex(solidCubeVerticesCount + 3);

                // The up face samples cubeTextureOffset[0] instead of the side offset.
                AddSolidVertex(Point1, new Vector2(cubeTextureOffset[0].X + 0.0f, cubeTextureOffset[0].Y + 0.03125f) * texCoordScale);
                AddSolidVertex(Point2, new Vector2(cubeTextureOffset[0].X + 0.0f, cubeTextureOffset[0].Y + 0.0f) * texCoordScale);
                AddSolidVertex(Point3, new Vector2(cubeTextureOffset[0].X + 0.03125f, cubeTextureOffset[0].Y + 0.0f) * texCoordScale);
                AddSolidVertex(Point4, new Vector2(cubeTextureOffset[0].X + 0.03125f, cubeTextureOffset[0].Y + 0.03125f) * texCoordScale); 
            }

            // The bottom neighbour is at y - 1. At y 0, type 1 stands in.
            if (currentBlock[1] != 0)
                otherBlock = Program.currentBlockMap3D.GetCubeValue(currentBlock[0], currentBlock[1] - 1, currentBlock[2]);
            else
                otherBlock = 1;

            if (otherBlock == 0 || CubeQuadManager.cubeTypes[otherBlock].isTransparent)
            {
                // Bottom side
                Point1 = new Vector3(minPoint.X, minPoint.Y, minPoint.Z);
                Point2 = new Vector3(minPoint.X, minPoint.Y, maxPoint.Z);
                Point3 = new Vector3(maxPoint.X, minPoint.Y, maxPoint.Z);
                Point4 = new Vector3(maxPoint.X, minPoint.Y, minPoint.Z);

                AddSolidIndex(solidCubeVerticesCount + 0);
                AddSolidIndex(solidCubeVerticesCount + 1);
                AddSolidIndex(solidCubeVerticesCount + 2);
                AddSolidIndex(solidCubeVerticesCount + 0);
                AddSolidIndex(solidCubeVerticesCount + 2);
                AddSolidIndex(solidCubeVerticesCount + 3);

                // The bottom face samples cubeTextureOffset[2].
                AddSolidVertex(Point1, new Vector2(cubeTextureOffset[2].X + 0.0f, cubeTextureOffset[2].Y + 0.03125f) * texCoordScale);
                AddSolidVertex(Point2, new Vector2(cubeTextureOffset[2].X + 0.0f, cubeTextureOffset[2].Y + 0.0f) * texCoordScale);
                AddSolidVertex(Point3, new Vector2(cubeTextureOffset[2].X + 0.03125f, cubeTextureOffset[2].Y + 0.0f) * texCoordScale);
                AddSolidVertex(Point4, new Vector2(cubeTextureOffset[2].X + 0.03125f, cubeTextureOffset[2].Y + 0.03125f) * texCoordScale);            
            }
        }

        /// <summary>
        /// Uses the same face layout, boundary handling and texture offsets as CreateSolidCube, but
        /// writes to the transparent arrays and emits a face only when the neighbour is exactly
        /// empty. Faces touching any block, solid or transparent, are skipped, so adjoining
        /// transparent blocks show no inner faces. Edge neighbours count as type 1, which is
        /// non-zero, so no side or bottom face at the map boundary is emitted; top faces on the
        /// highest layer still are.
        /// </summary>
        void CreateTransparentCube(short[] currentBlock, Vector3 minPoint, Vector3 maxPoint, Vector2[] cubeTextureOffset, float texCoordScale)
        {
            Vector3 Point1;
            Vector3 Point2;
            Vector3 Point3;
            Vector3 Point4;

            short otherBlock;

            if (currentBlock[2] != Program.currentBlockMap3D.mapDepthZ - 1)
                otherBlock = Program.currentBlockMap3D.GetCubeValue(currentBlock[0], currentBlock[1], currentBlock[2] + 1);
            else
                otherBlock = 1;

            // Only value 0 exposes a transparent face; cubeTypes is not consulted here.
            if (otherBlock == 0)
            {
                // Front side
                Point1 = new Vector3(minPoint.X, minPoint.Y, maxPoint.Z);
                Point2 = new Vector3(minPoint.X, maxPoint.Y, maxPoint.Z);
                Point3 = new Vector3(maxPoint.X, maxPoint.Y, maxPoint.Z);
                Point4 = new Vector3(maxPoint.X, minPoint.Y, maxPoint.Z);

                // Uses the same index-before-vertex order as the solid path, based on the
                // transparent vertex count.
                AddTransparentIndex(transparentCubeVerticesCount + 0);
                AddTransparentIndex(transparentCubeVerticesCount + 1);
                AddTransparentIndex(transparentCubeVerticesCount + 2);
                AddTransparentIndex(transparentCubeVerticesCount + 0);
                AddTransparentIndex(transparentCubeVerticesCount + 2);
                AddTransparentIndex(transparentCubeVerticesCount + 3);

                AddTransparentVertex(Point1, new Vector2(cubeTextureOffset[1].X + 0.0f, cubeTextureOffset[1].Y + 0.03125f) * texCoordScale);
                AddTransparentVertex(Point2, new Vector2(cubeTextureOffset[1].X + 0.0f, cubeTextureOffset[1].Y + 0.0f) * texCoordScale);
                AddTransparentVertex(Point3, new Vector2(cubeTextureOffset[1].X + 0.03125f, cubeTextureOffset[1].Y + 0.0f) * texCoordScale);
                AddTransparentVertex(Point4, new Vector2(cubeTextureOffset[1].X + 0.03125f, cubeTextureOffset[1].Y + 0.03125f) * texCoordScale);            
            }

            if (currentBlock[2] != 0)
                otherBlock = Program.currentBlockMap3D.GetCubeValue(currentBlock[0], currentBlock[1], currentBlock[2] - 1);
            else
                otherBlock = 1;

            if (otherBlock == 0)
            {
                // Back side
                Point1 = new Vector3(maxPoint.X, minPoint.Y, minPoint.Z);
                Point2 = new Vector3(maxPoint.X, maxPoint.Y, minPoint.Z);
                Point3 = new Vector3(minPoint.X, maxPoint.Y, minPoint.Z);
                Point4 = new Vector3(minPoint.X, minPoint.Y, minPoint.Z);

                AddTransparentIndex(transparentCubeVerticesCount + 0);
                AddTransparentIndex(transparentCubeVerticesCount + 1);
                AddTransparentIndex(transparentCubeVerticesCount + 2);
                AddTransparentIndex(transparentCubeVerticesCount + 0);
                AddTransparentIndex(transparentCubeVerticesCount + 2);
                AddTransparentIndex(transparentCubeVerticesCount + 3);

                AddTransparentVertex(Point1, new Vector2(cubeTextureOffset[1].X + 0.0f, cubeTextureOffset[1].Y + 0.03125f) * texCoordScale);
                AddTransparentVertex(Point2, new Vector2(cubeTextureOffset[1].X + 0.0f, cubeTextureOffset[1].Y + 0.0f) * texCoordScale);
                AddTransparentVertex(Point3, new Vector2(cubeTextureOffset[1].X + 0.03125f, cubeTextureOffset[1].Y + 0.0f) * texCoordScale);
                AddTransparentVertex(Point4, new Vector2(cubeTextureOffset[1].X + 0.03125f, cubeTextureOffset[1].Y + 0.03125f) * texCoordScale);
            }

            if (currentBlock[0] != Program.currentBlockMap3D.mapWidthX - 1)
                otherBlock = Program.currentBlockMap3D.GetCubeValue(currentBlock[0] + 1, currentBlock[1], currentBlock[2]);
            else
                otherBlock = 1;

            if (otherBlock == 0)
            {
                // Right side
                Point1 = new Vector3(maxPoint.X, minPoint.Y, maxPoint.Z);
                Point2 = new Vector3(maxPoint.X, maxPoint.Y, maxPoint.Z);
                Point3 = new Vector3(maxPoint.X, maxPoint.Y, minPoint.Z);
                Point4 = new Vector3(maxPoint.X, minPoint.Y, minPoint.Z);

                AddTransparentIndex(transparentCubeVerticesCount + 0);
                AddTransparentIndex(transparentCubeVerticesCount + 1);
                AddTransparentIndex(transparentCubeVerticesCount + 2);
                AddTransparentIndex(transparentCubeVerticesCount + 0);
                AddTransparentIndex(transparentCubeVerticesCount + 2);
                AddTransparentIndex(transparentCubeVerticesCount + 3);

                AddTransparentVertex(Point1, new Vector2(cubeTextureOffset[1].X + 0.0f, cubeTextureOffset[1].Y + 0.03125f) * texCoordScale);
                AddTransparentVertex(Point2, new Vector2(cubeTextureOffset[1].X + 0.0f, cubeTextureOffset[1].Y + 0.0f) * texCoordScale);
                AddTransparentVertex(Point3, new Vector2(cubeTextureOffset[1].X + 0.03125f, cubeTextureOffset[1].Y + 0.0f) * texCoordScale);
                AddTransparentVertex(Point4, new Vector2(cubeTextureOffset[1].X + 0.03125f, cubeTextureOffset[1].Y + 0.03125f) * texCoordScale);           
            }

            if (currentBlock[0] != 0)
                otherBlock = Program.currentBlockMap3D.GetCubeValue(currentBlock[0] - 1, currentBlock[1], currentBlock[2]);
            else
                otherBlock = 1;

            if (otherBlock == 0)
            {
                // Left side
                Point1 = new Vector3(minPoint.X, minPoint.Y, minPoint.Z);
                Point2 = new Vector3(minPoint.X, maxPoint.Y, minPoint.Z);
                Point3 = new Vector3(minPoint.X, maxPoint.Y, maxPoint.Z);
                Point4 = new Vector3(minPoint.X, minPoint.Y, maxPoint.Z);

                AddTransparentIndex(transparentCubeVerticesCount + 0);
                AddTransparentIndex(transparentCubeVerticesCount + 1);
                AddTransparentIndex(transparentCubeVerticesCount + 2);
                AddTransparentIndex(transparentCubeVerticesCount + 0);
                AddTransparentIndex(transparentCubeVerticesCount + 2);
                AddTransparentIndex(transparentCubeVerticesCount + 3);

                AddTransparentVertex(Point1, new Vector2(cubeTextureOffset[1].X + 0.0f, cubeTextureOffset[1].Y + 0.03125f) * texCoordScale);
                AddTransparentVertex(Point2, new Vector2(cubeTextureOffset[1].X + 0.0f, cubeTextureOffset[1].Y + 0.0f) * texCoordScale);
                AddTransparentVertex(Point3, new Vector2(cubeTextureOffset[1].X + 0.03125f, cubeTextureOffset[1].Y + 0.0f) * texCoordScale);
                AddTransparentVertex(Point4, new Vector2(cubeTextureOffset[1].X + 0.03125f, cubeTextureOffset[1].Y + 0.03125f) * texCoordScale);            
            }

            if (currentBlock[1] != Program.currentBlockMap3D.mapHeightY - 1)
                otherBlock = Program.currentBlockMap3D.GetCubeValue(currentBlock[0], currentBlock[1] + 1, currentBlock[2]);
            else
                otherBlock = 0;

            if (otherBlock == 0)
            {
                // Up side
                Point1 = new Vector3(minPoint.X, maxPoint.Y, maxPoint.Z);
                Point2 = new Vector3(minPoint.X, maxPoint.Y, minPoint.Z);
                Point3 = new Vector3(maxPoint.X, maxPoint.Y, minPoint.Z);
                Point4 = new Vector3(maxPoint.X, maxPoint.Y, maxPoint.Z);

                AddTransparentIndex(transparentCubeVerticesCount + 0);
                AddTransparentIndex(transparentCubeVerticesCount + 1);
                AddTransparentIndex(transparentCubeVerticesCount + 2);
                AddTransparentIndex(transparentCubeVerticesCount + 0);
                AddTransparentIndex(transparentCubeVerticesCount + 2);
                AddTransparentIndex(transparentCubeVerticesCount + 3);

                AddTransparentVertex(Point1, new Vector2(cubeTextureOffset[0].X + 0.0f, cubeTextureOffset[0].Y + 0.03125f) * texCoordScale);
                AddTransparentVertex(Point2, new Vector2(cubeTextureOffset[0].X + 0.0f, cubeTextureOffset[0].Y + 0.0f) * texCoordScale);
                AddTransparentVertex(Point3, new Vector2(cubeTextureOffset[0].X + 0.03125f, cubeTextureOffset[0].Y + 0.0f) * texCoordScale);
                AddTransparentVertex(Point4, new Vector2(cubeTextureOffset[0].X + 0.03125f, cubeTextureOffset[0].Y + 0.03125f) * texCoordScale);            
            }

            if (currentBlock[1] != 0)
                otherBlock = Program.currentBlockMap3D.GetCubeValue(currentBlock[0], currentBlock[1] - 1, currentBlock[2]);
            else
                otherBlock = 1;

            if (otherBlock == 0)
            {
                // Bottom side
                Point1 = new Vector3(minPoint.X, minPoint.Y, minPoint.Z);
                Point2 = new Vector3(minPoint.X, minPoint.Y, maxPoint.Z);
                Point3 = new Vector3(maxPoint.X, minPoint.Y, maxPoint.Z);
                Point4 = new Vector3(maxPoint.X, minPoint.Y, minPoint.Z);

                AddTransparentIndex(transparentCubeVerticesCount + 0);
                AddTransparentIndex(transparentCubeVerticesCount + 1);
                AddTransparentIndex(transparentCubeVerticesCount + 2);
                AddTransparentIndex(transparentCubeVerticesCount + 0);
                AddTransparentIndex(transparentCubeVerticesCount + 2);
                AddTransparentIndex(transparentCubeVerticesCount + 3);

                AddTransparentVertex(Point1, new Vector2(cubeTextureOffset[2].X + 0.0f, cubeTextureOffset[2].Y + 0.03125f) * texCoordScale);
                AddTransparentVertex(Point2, new Vector2(cubeTextureOffset[2].X + 0.0f, cubeTextureOffset[2].Y + 0.0f) * texCoordScale);
                AddTransparentVertex(Point3, new Vector2(cubeTextureOffset[2].X + 0.03125f, cubeTextureOffset[2].Y + 0.0f) * texCoordScale);
                AddTransparentVertex(Point4, new Vector2(cubeTextureOffset[2].X + 0.03125f, cubeTextureOffset[2].Y + 0.03125f) * texCoordScale);            
            }
        }

        /// <summary>
        /// Stores the index at the cursor and advances it, narrowed to the 16-bit form the index
        /// buffer uses. It works only during a rebuild, while UpdateQuad has the staging arrays
        /// allocated.
        /// </summary>
        void AddSolidIndex(int index)
        {
            solidCubeIndices[solidCubeIndicesCount++] = (short)index;
        }

        void AddTransparentIndex(int index)
        {
            transparentCubeIndices[transparentCubeIndicesCount++] = (short)index;
        }

        /// <summary>
        /// Appends one vertex at the cursor; callers add four per face, right after that face's six
        /// indices.
        /// </summary>
        void AddSolidVertex(Vector3 position, Vector2 textureCoordinates)
        {
            solidCubeVertices[solidCubeVerticesCount++] = new VertexPositionTexture(position, textureCoordinates);
        }

        void AddTransparentVertex(Vector3 position, Vector2 textureCoordinates)
        {
            transparentCubeVertices[transparentCubeVerticesCount++] = new VertexPositionTexture(position, textureCoordinates);
        }

        /// <summary>
        /// Compares straight-line distances from cameraPosition to each box centre. Nearer regions
        /// compare as less, so an ascending sort puts the nearest first, and equal distances give
        /// 0. Example: with the camera at the origin, centres at distances 10 and 25 give -1.
        /// </summary>
        public int CompareTo(CubeQuad otherCubeQuad)
        {
            int result = 0;

            float firstDistance = Vector3.Distance(cameraPosition, (quadBox.Max + quadBox.Min) / 2);
            float secondDistance = Vector3.Distance(cameraPosition, (otherCubeQuad.quadBox.Max + otherCubeQuad.quadBox.Min) / 2);

            if (firstDistance > secondDistance)
                result = 1;

            if (firstDistance < secondDistance)
                result = -1;

            return result;
        }

        /// <summary>
        /// Releases whichever of the four GPU buffers are set and skips the null ones. The class
        /// does not declare IDisposable, so callers invoke this directly rather than through using.
        /// </summary>
        public void Dispose()
        {
            if (solidCubeVertexBuffer != null)
                solidCubeVertexBuffer.Dispose();

            if (solidCubeIndexBuffer != null)
                solidCubeIndexBuffer.Dispose();

            if (transparentCubeVertexBuffer != null)
                transparentCubeVertexBuffer.Dispose();

            if (transparentCubeIndexBuffer != null)
                transparentCubeIndexBuffer.Dispose();
        }
    }
}
