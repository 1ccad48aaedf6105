using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarBlockWar.ParticleEngine
{
    /// <summary>
    /// Particles that follow a ParticleSettings: each one is launched with a position and a
    /// velocity, and from then on its place, size, spin and colour are worked out from its age
    /// alone. They are simulated on the CPU and drawn as textured quads that face the camera,
    /// with a BasicEffect. The particles live in a ring buffer of MaxParticles: the oldest at the
    /// front retire when their time is up, and a new particle is dropped while the buffer is full.
    /// </summary>
    public class ParticleSystem
    {
        #region Fields

        static Random random = new Random();

        ParticleSettings settings;
        GraphicsDevice graphicsDevice;
        BasicEffect basicEffect;

        Particle[] particles;
        int firstParticle = 0;
        int particleCount = 0;

        // Seconds since the system was made; advanced by Update.
        float currentTime = 0.0f;

        VertexPositionColorTexture[] vertices;
        short[] indices;

        #endregion

        #region Nested Types

        /// <summary>
        /// One particle: everything is fixed at launch, and the age decides the rest.
        /// </summary>
        struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public float birthTime;
            public float durationScale;
            public float startSize;
            public float endSize;
            public float rotateSpeed;
            public Color color;
        }

        #endregion

        #region Constructors

        public ParticleSystem(ContentManager content, GraphicsDevice graphicsDevice, ParticleSettings settings)
        {
            this.settings = settings;
            this.graphicsDevice = graphicsDevice;

            particles = new Particle[settings.MaxParticles];
            vertices = new VertexPositionColorTexture[settings.MaxParticles * 4];

            // Two triangles per particle, over its four corners.
            indices = new short[settings.MaxParticles * 6];
            for (int i = 0; i < settings.MaxParticles; i++)
            {
                indices[i * 6 + 0] = (short)(i * 4 + 0);
                indices[i * 6 + 1] = (short)(i * 4 + 1);
                indices[i * 6 + 2] = (short)(i * 4 + 2);
                indices[i * 6 + 3] = (short)(i * 4 + 0);
                indices[i * 6 + 4] = (short)(i * 4 + 2);
                indices[i * 6 + 5] = (short)(i * 4 + 3);
            }

            basicEffect = new BasicEffect(graphicsDevice);
            basicEffect.TextureEnabled = true;
            basicEffect.VertexColorEnabled = true;
            basicEffect.LightingEnabled = false;
            basicEffect.Texture = content.Load<Texture2D>(settings.TextureName);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Launches one particle. The emitter's velocity is scaled by EmitterVelocitySensitivity,
        /// then a random horizontal speed in a random direction and a random vertical speed are
        /// added.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (particleCount == particles.Length)
                return;

            velocity *= settings.EmitterVelocitySensitivity;

            float horizontalVelocity = MathHelper.Lerp(settings.MinHorizontalVelocity, settings.MaxHorizontalVelocity, (float)random.NextDouble());
            double horizontalAngle = random.NextDouble() * MathHelper.TwoPi;

            velocity.X += horizontalVelocity * (float)Math.Cos(horizontalAngle);
            velocity.Z += horizontalVelocity * (float)Math.Sin(horizontalAngle);
            velocity.Y += MathHelper.Lerp(settings.MinVerticalVelocity, settings.MaxVerticalVelocity, (float)random.NextDouble());

            Particle particle;
            particle.position = position;
            particle.velocity = velocity;
            particle.birthTime = currentTime;
            // A particle ages faster by up to DurationRandomness, so it ends sooner.
            particle.durationScale = 1.0f + (float)random.NextDouble() * settings.DurationRandomness;
            particle.startSize = MathHelper.Lerp(settings.MinStartSize, settings.MaxStartSize, (float)random.NextDouble());
            particle.endSize = MathHelper.Lerp(settings.MinEndSize, settings.MaxEndSize, (float)random.NextDouble());
            particle.rotateSpeed = MathHelper.Lerp(settings.MinRotateSpeed, settings.MaxRotateSpeed, (float)random.NextDouble());
            particle.color = Color.Lerp(settings.MinColor, settings.MaxColor, (float)random.NextDouble());

            particles[(firstParticle + particleCount) % particles.Length] = particle;
            particleCount++;
        }

        /// <summary>
        /// Moves time on and retires the particles whose Duration has passed.
        /// </summary>
        public void Update(TimeSpan elapsedTime)
        {
            currentTime += (float)elapsedTime.TotalSeconds;

            float duration = (float)settings.Duration.TotalSeconds;

            // Particles are launched in time order, so the oldest is always at the front.
            while (particleCount > 0 && currentTime - particles[firstParticle].birthTime >= duration)
            {
                firstParticle = (firstParticle + 1) % particles.Length;
                particleCount--;
            }
        }

        /// <summary>
        /// Draws the live particles, with worldOffset added to their positions (zero for particles
        /// placed in world space). They test depth but do not write it.
        /// </summary>
        public void Draw(Matrix view, Matrix projection, Vector3 worldOffset)
        {
            if (particleCount == 0)
                return;

            // The camera's right and up axes, from the inverse of the view.
            Matrix cameraWorld = Matrix.Invert(view);
            Vector3 cameraRight = cameraWorld.Right;
            Vector3 cameraUp = cameraWorld.Up;

            float duration = (float)settings.Duration.TotalSeconds;
            // AlphaBlend expects colours multiplied by their alpha; the other states (NonPremultiplied,
            // Additive) weigh the colour by its alpha themselves.
            bool premultiplied = settings.BlendState == BlendState.AlphaBlend;

            for (int i = 0; i < particleCount; i++)
            {
                Particle particle = particles[(firstParticle + i) % particles.Length];

                float age = (currentTime - particle.birthTime) * particle.durationScale;
                float normalizedAge = MathHelper.Clamp(age / duration, 0.0f, 1.0f);

                // The speed goes from the launch speed to EndVelocity times it over the lifetime;
                // its integral gives the distance travelled along the launch direction.
                float startVelocity = particle.velocity.Length();
                float endVelocity = startVelocity * settings.EndVelocity;
                float velocityIntegral = startVelocity * normalizedAge +
                                         (endVelocity - startVelocity) * normalizedAge * normalizedAge / 2.0f;

                Vector3 position = particle.position + worldOffset;
                if (startVelocity > 0.0f)
                    position += particle.velocity / startVelocity * velocityIntegral * duration;
                position += settings.Gravity * age * normalizedAge;

                float size = MathHelper.Lerp(particle.startSize, particle.endSize, normalizedAge);
                float rotation = particle.rotateSpeed * age;

                // Fades in quickly and out slowly: 0 at both ends, about 1 at a third of the life.
                float alpha = normalizedAge * (1.0f - normalizedAge) * (1.0f - normalizedAge) * 6.7f;
                alpha = MathHelper.Clamp(alpha, 0.0f, 1.0f);
                Color color;
                if (premultiplied)
                    color = particle.color * alpha;
                else
                    color = new Color(particle.color.R, particle.color.G, particle.color.B, (byte)(particle.color.A * alpha));

                // The corners of a square of side size, turned by the rotation in the camera plane.
                float cos = (float)Math.Cos(rotation) * size / 2.0f;
                float sin = (float)Math.Sin(rotation) * size / 2.0f;
                Vector3 axisX = cameraRight * cos + cameraUp * sin;
                Vector3 axisY = cameraUp * cos - cameraRight * sin;

                vertices[i * 4 + 0] = new VertexPositionColorTexture(position - axisX - axisY, color, new Vector2(0, 1));
                vertices[i * 4 + 1] = new VertexPositionColorTexture(position - axisX + axisY, color, new Vector2(0, 0));
                vertices[i * 4 + 2] = new VertexPositionColorTexture(position + axisX + axisY, color, new Vector2(1, 0));
                vertices[i * 4 + 3] = new VertexPositionColorTexture(position + axisX - axisY, color, new Vector2(1, 1));
            }

            graphicsDevice.BlendState = settings.BlendState;
            graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            graphicsDevice.RasterizerState = RasterizerState.CullNone;

            basicEffect.World = Matrix.Identity;
            basicEffect.View = view;
            basicEffect.Projection = projection;

            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, particleCount * 4,
                                                         indices, 0, particleCount * 2);
            }

            graphicsDevice.DepthStencilState = DepthStencilState.Default;
            graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        }

        #endregion
    }
}
