using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarBlockWar.SunLight
{
    /// <summary>
    /// The sun: when it is in front of the camera and on screen, a glow is drawn where it is and
    /// flares along the line from it through the centre of the view, blended additively over the
    /// finished scene. Blocks do not hide it.
    /// </summary>
    public class LensFlare
    {
        #region Fields

        /// <summary>
        /// The direction from the world towards the sun: high in front of the start facing (-Z),
        /// a little to the right.
        /// </summary>
        static readonly Vector3 sunDirection = Vector3.Normalize(new Vector3(0.3f, 0.35f, -1.0f));

        /// <summary>
        /// The glow's size in pixels for a view 720 pixels high.
        /// </summary>
        const float GLOW_SIZE = 200.0f;

        Texture2D glowTexture;

        // The flares: where each lies on the line (0 at the sun, 1 at the centre of the view), its
        // size in pixels for a view 720 pixels high, its colour and its texture.
        Flare[] flares;

        #endregion

        #region Nested Types

        class Flare
        {
            public float position;
            public float size;
            public Color color;
            public Texture2D texture;

            public Flare(float position, float size, Color color, Texture2D texture)
            {
                this.position = position;
                this.size = size;
                this.color = color;
                this.texture = texture;
            }
        }

        #endregion

        #region Constructors

        public LensFlare(GraphicsDevice graphicsDevice, ContentManager content)
        {
            glowTexture = content.Load<Texture2D>("LensFlare/glow");
            Texture2D flare1 = content.Load<Texture2D>("LensFlare/flare1");
            Texture2D flare2 = content.Load<Texture2D>("LensFlare/flare2");
            Texture2D flare3 = content.Load<Texture2D>("LensFlare/flare3");

            flares = new Flare[]
            {
                new Flare(-0.5f, 50, new Color(50, 25, 50), flare1),
                new Flare(0.3f, 30, new Color(100, 255, 200), flare1),
                new Flare(1.2f, 70, new Color(100, 50, 50), flare1),
                new Flare(1.5f, 110, new Color(50, 100, 50), flare1),
                new Flare(-0.3f, 50, new Color(200, 50, 50), flare2),
                new Flare(0.6f, 65, new Color(50, 100, 50), flare2),
                new Flare(0.7f, 30, new Color(50, 200, 200), flare2),
                new Flare(-0.7f, 50, new Color(50, 100, 25), flare3),
                new Flare(0.0f, 45, new Color(25, 25, 25), flare3),
                new Flare(2.0f, 100, new Color(25, 50, 100), flare3),
            };
        }

        #endregion

        #region Methods

        /// <summary>
        /// Draws the glow and flares over the current viewport with its own sprite batch.
        /// </summary>
        public void Draw(GraphicsDevice graphicsDevice, SpriteBatch spriteBatch, Matrix view, Matrix projection)
        {
            Viewport viewport = graphicsDevice.Viewport;

            // The sun is infinitely far away, so only the camera's turn matters: the view without
            // its translation, and a point 100 units along the sun's direction.
            Matrix sunView = view;
            sunView.Translation = Vector3.Zero;

            Vector3 projected = viewport.Project(sunDirection * 100.0f, projection, sunView, Matrix.Identity);

            // Behind the camera the depth falls outside 0 to 1.
            if (projected.Z < 0 || projected.Z > 1)
                return;

            // Positions inside this viewport, as the sprite batch draws them.
            Vector2 sunPosition = new Vector2(projected.X - viewport.X, projected.Y - viewport.Y);
            if (sunPosition.X < 0 || sunPosition.X > viewport.Width || sunPosition.Y < 0 || sunPosition.Y > viewport.Height)
                return;

            float pixelScale = viewport.Height / 720.0f;
            Vector2 screenCenter = new Vector2(viewport.Width, viewport.Height) / 2;
            Vector2 flareVector = screenCenter - sunPosition;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

            DrawSprite(spriteBatch, glowTexture, sunPosition, GLOW_SIZE * pixelScale, new Color(255, 255, 200));

            foreach (Flare flare in flares)
            {
                DrawSprite(spriteBatch, flare.texture, sunPosition + flareVector * flare.position,
                           flare.size * pixelScale, flare.color);
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Draws a texture centred on position, size pixels wide.
        /// </summary>
        static void DrawSprite(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, float size, Color color)
        {
            Vector2 origin = new Vector2(texture.Width, texture.Height) / 2;
            float scale = size / texture.Width;

            spriteBatch.Draw(texture, position, null, color, 0, origin, scale, SpriteEffects.None, 0);
        }

        #endregion
    }
}
