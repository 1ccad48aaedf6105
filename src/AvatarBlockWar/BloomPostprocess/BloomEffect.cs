using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace AvatarBlockWar.BloomPostprocess
{
    /// <summary>
    /// This is a three-pass bloom: extract bright areas, blur horizontally and then vertically at
    /// half resolution, then combine the result with the original scene.
    /// </summary>
    public class BloomEffect
    {

        Effect bloomExtractEffect;
        Effect bloomCombineEffect;
        Effect gaussianBlurEffect;

        RenderTarget2D sceneRenderTarget;
        RenderTarget2D renderTarget1;
        RenderTarget2D renderTarget2;

        public float bloomThreshold = 0.25f;

        public float blurAmount = 1f;

        public float bloomIntensity = 1f;

        public float baseIntensity = .7f;

        public float bloomSaturation = .5f;

        public float baseSaturation = 1f;

        public BloomEffect(GraphicsDevice graphicsDevice, ContentManager contentManager)
        {
            bloomExtractEffect = contentManager.Load<Effect>("Effects/BloomExtract");
            bloomCombineEffect = contentManager.Load<Effect>("Effects/BloomCombine");
            gaussianBlurEffect = contentManager.Load<Effect>("Effects/GaussianBlur");

            PresentationParameters pp = graphicsDevice.PresentationParameters;

            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            SurfaceFormat format = pp.BackBufferFormat;

            // The scene target matches the back buffer in size, format, depth and multisampling,
            // so the scene renders the same as it would directly.
            sceneRenderTarget = new RenderTarget2D(graphicsDevice, width, height, false,
                                                   format, pp.DepthStencilFormat, pp.MultiSampleCount,
                                                   RenderTargetUsage.DiscardContents);

            // The blur targets are half the width and height, which gives a quarter of the pixels
            // to process.
            width /= 2;
            height /= 2;
            renderTarget1 = new RenderTarget2D(graphicsDevice, width, height, false, format, DepthFormat.None);
            renderTarget2 = new RenderTarget2D(graphicsDevice, width, height, false, format, DepthFormat.None);

            // These values are sent to the effects only here. Changing the public fields later has
            // no effect until this code runs again.
            bloomExtractEffect.Parameters["BloomThreshold"].SetValue(bloomThreshold);
            bloomCombineEffect.Parameters["BloomIntensity"].SetValue(bloomIntensity);
            bloomCombineEffect.Parameters["BaseIntensity"].SetValue(baseIntensity);
            bloomCombineEffect.Parameters["BloomSaturation"].SetValue(bloomSaturation);
            bloomCombineEffect.Parameters["BaseSaturation"].SetValue(baseSaturation);
        }

        public void Dispose()
        {
            sceneRenderTarget.Dispose();
            renderTarget1.Dispose();
            renderTarget2.Dispose();
        }

        public void BeginDraw(GraphicsDevice graphicsDevice)
        {
            graphicsDevice.SetRenderTarget(sceneRenderTarget);
        }

        public void Draw(GameTime gameTime, GraphicsDevice graphicsDevice, SpriteBatch spriteBatch)
        {
            // Sampler 1 holds the original scene for the combine pass. Clamping stops its edges
            // from wrapping around.
            graphicsDevice.SamplerStates[1] = SamplerState.LinearClamp;

            DrawFullscreenQuad(sceneRenderTarget, renderTarget1, bloomExtractEffect, graphicsDevice, spriteBatch);

            // One texel step is 1 / width, so this pass blurs only horizontally. It reads
            // renderTarget1 and writes renderTarget2.
            SetBlurEffectParameters(1.0f / renderTarget1.Width, 0);
            DrawFullscreenQuad(renderTarget1, renderTarget2, gaussianBlurEffect, graphicsDevice, spriteBatch);

            // The vertical pass writes back into renderTarget1, which the combine pass then reads.
            SetBlurEffectParameters(0, 1.0f / renderTarget1.Height);
            DrawFullscreenQuad(renderTarget2, renderTarget1, gaussianBlurEffect, graphicsDevice, spriteBatch);

            // The scene target must be unbound before it can be used as a texture below.
            graphicsDevice.SetRenderTarget(null);

            // The combine effect reads the unblurred scene from slot 1. SpriteBatch fills slot 0
            // with the blurred image.
            graphicsDevice.Textures[1] = sceneRenderTarget;

            Viewport viewport = graphicsDevice.Viewport;
            DrawFullscreenQuad(renderTarget1, viewport.Width, viewport.Height, bloomCombineEffect, graphicsDevice, spriteBatch);
        }

        void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget,
                                Effect effect, GraphicsDevice graphicsDevice, SpriteBatch spriteBatch)
        {
            graphicsDevice.SetRenderTarget(renderTarget);

            DrawFullscreenQuad(texture, renderTarget.Width, renderTarget.Height, effect, graphicsDevice, spriteBatch);
        }

        void DrawFullscreenQuad(Texture2D texture, int width, int height,
                                Effect effect, GraphicsDevice graphicsDevice, SpriteBatch spriteBatch)
        {
            // Opaque blending overwrites each target instead of adding to what it already holds.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, effect);

            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);

            spriteBatch.End();
        }

        void SetBlurEffectParameters(float dx, float dy)
        {
            EffectParameter weightsParameter, offsetsParameter;
            weightsParameter = gaussianBlurEffect.Parameters["SampleWeights"];
            offsetsParameter = gaussianBlurEffect.Parameters["SampleOffsets"];

            // Look up how many samples our gaussian blur effect supports.
            int sampleCount = weightsParameter.Elements.Count;

            // Create temporary arrays for computing our filter settings.
            float[] sampleWeights = new float[sampleCount];
            Vector2[] sampleOffsets = new Vector2[sampleCount];

            // The first sample always has a zero offset.
            sampleWeights[0] = ComputeGaussian(0);
            sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(i + 1);

                sampleWeights[i * 2 + 1] = weight;
                sampleWeights[i * 2 + 2] = weight;

                totalWeights += weight * 2;

                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                float sampleOffset = i * 2 + 1.5f;

                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                sampleOffsets[i * 2 + 1] = delta;
                sampleOffsets[i * 2 + 2] = -delta;
            }

            // Normalize the list of sample weightings, so they will always sum to one.
            for (int i = 0; i < sampleWeights.Length; i++)
            {
                // Dividing by the total of all taps keeps overall brightness unchanged. The centre
                // tap is counted once and each pair twice.
                sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new filter settings.
            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);
        }

        float ComputeGaussian(float n)
        {
            // blurAmount is used as the deviation, so larger values widen the falloff and blur
            // further.
            float theta = blurAmount;

            return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) *
                           Math.Exp(-(n * n) / (2 * theta * theta)));
        }
    }
    
}
