#region File descriptionc :)
// Sky
//
// Loads the sky background data
#endregion

#region Using directives
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AvatarBlockWar;
#endregion




namespace AvatarBlockWar.MapObjects
{
    /// <summary>
    /// Draws a textured sky model centered on the camera and behind all scene geometry; Model and
    /// Texture must be set first, and every mesh effect must be a BasicEffect or the loop's cast
    /// throws.
    /// </summary>
    public class Sky
    {
        public Model Model;
        public Texture2D Texture;
        private static readonly SamplerState WrapUClampV = new SamplerState
        {
            AddressU = TextureAddressMode.Wrap,
            AddressV = TextureAddressMode.Clamp,
        };

        public void Draw(Matrix view, Matrix projection)
        {
            GraphicsDevice graphicsDevice = Texture.GraphicsDevice;

            // Depth is tested but not written, so the sky hides nothing drawn after it.
            graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            graphicsDevice.SamplerStates[0] = WrapUClampV;
            graphicsDevice.BlendState = BlendState.Opaque;

            // Removing the view translation keeps the sky centered on the camera however it moves.
            view.Translation = Vector3.Zero;

            // Copying the w column into z makes depth z/w equal 1, which puts the sky on the far
            // plane so the far plane never clips it.
            projection.M13 = projection.M14;
            projection.M23 = projection.M24;
            projection.M33 = projection.M34;
            projection.M43 = projection.M44;

            foreach (ModelMesh mesh in this.Model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.View = view;
                    effect.Projection = projection;
                    effect.Texture = this.Texture;
                    effect.TextureEnabled = true;
                }

                mesh.Draw();
            }
            // Restores the depth and sampler defaults; the blend state is left Opaque.
            graphicsDevice.DepthStencilState = DepthStencilState.Default;
            graphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
        }
    }
}
