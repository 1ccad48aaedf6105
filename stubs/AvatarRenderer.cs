// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices.AvatarRenderer (draws a gamer's
// avatar), which MonoGame does not have. There is no avatar art: the body is a plain box of the
// avatar's height in its description's colour, feet at the origin of World, facing +Z. The skeleton
// has the 71 bones of an XNA avatar, of which a few (hips, upper back, right shoulder and the right
// hand, bone 49, that holds objects) are placed; the others sit at the hips.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Draws the avatar of one description with the bone transforms of an animation.
    /// </summary>
    public class AvatarRenderer
    {
        #region Fields

        const float BODY_WIDTH = 0.5f;
        const float BODY_DEPTH = 0.3f;

        readonly AvatarDescription avatarDescription;
        readonly ReadOnlyCollection<Matrix> bindPose;
        readonly ReadOnlyCollection<int> parentBones;

        VertexPositionNormalTexture[] vertices;
        short[] indices;
        BasicEffect effect;

        #endregion

        #region Constructors

        public AvatarRenderer(AvatarDescription avatarDescription)
        {
            this.avatarDescription = avatarDescription;

            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;

            float height = avatarDescription.Height;
            Matrix[] pose = new Matrix[AvatarAnimation.BONE_COUNT];
            int[] parents = new int[AvatarAnimation.BONE_COUNT];

            // Bind pose transforms are relative to the parent bone, in metres. The avatar faces
            // +Z, so its right side is -X.
            for (int i = 1; i < pose.Length; i++)
            {
                parents[i] = 1;
                pose[i] = Matrix.Identity;
            }
            parents[0] = -1;
            pose[0] = Matrix.Identity;                                                // root, at the feet
            SetBone(pose, parents, 1, 0, Matrix.CreateTranslation(0, 0.52f * height, 0));   // lower back (hips)
            SetBone(pose, parents, 4, 1, Matrix.CreateTranslation(0, 0.2f * height, 0));    // upper back
            SetBone(pose, parents, 13, 4, Matrix.CreateTranslation(-0.18f, 0.11f * height, 0)); // right shoulder

            // The right hand holds objects a little in front of the body at 0.6 of the height. Its
            // -X axis points forward and its Z axis up, the way held objects are laid out.
            Matrix handRotation = new Matrix(0, 0, -1, 0,
                                             -1, 0, 0, 0,
                                             0, 1, 0, 0,
                                             0, 0, 0, 1);
            SetBone(pose, parents, 49, 13, handRotation * Matrix.CreateTranslation(-0.04f, -0.23f * height, 0.22f));

            bindPose = new ReadOnlyCollection<Matrix>(pose);
            parentBones = new ReadOnlyCollection<int>(parents);

            CreateBox(height);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Where the avatar stands: the feet are at the origin of this transform.
        /// </summary>
        public Matrix World { get; set; }

        public Matrix View { get; set; }

        public Matrix Projection { get; set; }

        /// <summary>
        /// The number of bones of the skeleton.
        /// </summary>
        public int BoneCount
        {
            get { return AvatarAnimation.BONE_COUNT; }
        }

        /// <summary>
        /// Each bone's transform relative to its parent when the avatar stands at rest.
        /// </summary>
        public ReadOnlyCollection<Matrix> BindPose
        {
            get { return bindPose; }
        }

        /// <summary>
        /// The parent of each bone; -1 for the root. A parent always comes before its children.
        /// </summary>
        public ReadOnlyCollection<int> ParentBones
        {
            get { return parentBones; }
        }

        #endregion

        #region Methods

        static void SetBone(Matrix[] pose, int[] parents, int bone, int parent, Matrix transform)
        {
            pose[bone] = transform;
            parents[bone] = parent;
        }

        /// <summary>
        /// Builds the body box: 24 vertices with flat normals, clockwise seen from outside.
        /// </summary>
        void CreateBox(float height)
        {
            Vector3 halfSize = new Vector3(BODY_WIDTH / 2, height / 2, BODY_DEPTH / 2);
            Vector3 center = new Vector3(0, height / 2, 0);

            // Each face: its normal and two axes u, v with u x v = normal.
            Vector3[,] faces =
            {
                { Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ },
                { -Vector3.UnitX, Vector3.UnitZ, Vector3.UnitY },
                { Vector3.UnitY, Vector3.UnitZ, Vector3.UnitX },
                { -Vector3.UnitY, Vector3.UnitX, Vector3.UnitZ },
                { Vector3.UnitZ, Vector3.UnitX, Vector3.UnitY },
                { -Vector3.UnitZ, Vector3.UnitY, Vector3.UnitX },
            };

            vertices = new VertexPositionNormalTexture[24];
            indices = new short[36];

            for (int f = 0; f < 6; f++)
            {
                Vector3 normal = faces[f, 0];
                Vector3 u = faces[f, 1];
                Vector3 v = faces[f, 2];

                vertices[f * 4 + 0] = new VertexPositionNormalTexture(center + (normal - u - v) * halfSize, normal, Vector2.Zero);
                vertices[f * 4 + 1] = new VertexPositionNormalTexture(center + (normal - u + v) * halfSize, normal, Vector2.UnitY);
                vertices[f * 4 + 2] = new VertexPositionNormalTexture(center + (normal + u + v) * halfSize, normal, Vector2.One);
                vertices[f * 4 + 3] = new VertexPositionNormalTexture(center + (normal + u - v) * halfSize, normal, Vector2.UnitX);

                indices[f * 6 + 0] = (short)(f * 4);
                indices[f * 6 + 1] = (short)(f * 4 + 1);
                indices[f * 6 + 2] = (short)(f * 4 + 2);
                indices[f * 6 + 3] = (short)(f * 4);
                indices[f * 6 + 4] = (short)(f * 4 + 2);
                indices[f * 6 + 5] = (short)(f * 4 + 3);
            }
        }

        /// <summary>
        /// The game's device. XNA's renderer finds it through the gamer services, as here: the
        /// GamerServicesComponent hands its game on.
        /// </summary>
        static GraphicsDevice FindGraphicsDevice()
        {
            return Guide.game.GraphicsDevice;
        }

        /// <summary>
        /// Draws the avatar with the given bone transforms (relative to the bind pose); the box
        /// follows the root bone.
        /// </summary>
        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
            if (effect == null)
            {
                effect = new BasicEffect(FindGraphicsDevice());
                effect.EnableDefaultLighting();
                effect.SpecularColor = Vector3.Zero;
                effect.DiffuseColor = avatarDescription.bodyColor.ToVector3();
            }

            GraphicsDevice graphicsDevice = effect.GraphicsDevice;
            graphicsDevice.BlendState = BlendState.Opaque;
            graphicsDevice.DepthStencilState = DepthStencilState.Default;
            graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

            effect.World = bones[0] * World;
            effect.View = View;
            effect.Projection = Projection;

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length, indices, 0, indices.Length / 3);
            }
        }

        #endregion
    }
}
