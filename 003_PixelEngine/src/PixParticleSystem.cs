using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using PixelEngine;

namespace PixelEngine
{
    /// <summary>
    /// The main system responsible for spawning, updating, and drawing active particles.
    /// </summary>
    public class PixParticleSystem : PixObject
    {

        /// <summary>
        /// Gets the currently active particles.
        /// </summary>
        /// <value>The active particles.</value>
        public ThreadSafeList<PixParticle> ActiveParticles
        {
            // This is the live list, so changes made through it affect the particles being
            // simulated.
            get { return activeParticles; }
        }
        
        /// <summary>
        /// The sprite sheet image holding all the sprites for particles.
        /// </summary>
        private PixImage spriteSheetImage;

        /// <summary>
        /// The sprite width of particle sprites in the sprite sheet.
        /// </summary>
        private int spriteWidth;

        /// <summary>
        /// The sprite height of particle sprites in the sprite sheet.
        /// </summary>
        private int spriteHeight;

        /// <summary>
        /// A pool of particles for fast spawning.
        /// </summary>
        private ObjectPool<PixParticle> particlePool;

        /// <summary>
        /// A rectangle representing the actual on-screen dimensions of a single sprite.
        /// </summary>
        private Rectangle spriteSubRectangle;


        /// <summary>
        /// A set of particle types.
        /// </summary>
        private Dictionary<string, PixParticleType> particleTypes = new Dictionary<string, PixParticleType>();


        /// <summary>
        /// The list of active particles drawn to the screen.
        /// </summary>
        private ThreadSafeList<PixParticle> activeParticles = new ThreadSafeList<PixParticle>();


        /// <summary>
        /// Initializes a new instance of the <see cref="PixelEngine.PixParticleSystem"/> class.
        /// </summary>
        /// <param name="spriteSheetImage">The source image for particle sprites.</param>
        /// <param name="spriteWidth">Width of a single sprite within the sheet.</param>
        /// <param name="spriteHeight">Height of a single sprite within the sheet.</param>
        /// <param name="initialSize">Initial size of the particle pool.</param>
        public PixParticleSystem(PixImage spriteSheetImage, int spriteWidth, int spriteHeight, int initialSize)
        {
            // Initialize all the sprite and sizing properties.
            this.spriteSheetImage = spriteSheetImage;
            this.spriteWidth = spriteWidth;
            this.spriteHeight = spriteHeight;
            // Width and height are fixed here. Only X and Y change per particle in Draw.
            spriteSubRectangle.Width = spriteWidth;
            spriteSubRectangle.Height = spriteHeight;

            // Create the pool.
            particlePool = new ObjectPool<PixParticle>(initialSize);
        }


        /// <summary>
        /// Adds a particle type to the particle system.
        /// </summary>
        /// <param name="name">The particle type name.</param>
        /// <param name="particleType">The particle type object.</param>
        public void AddParticleType(string name, PixParticleType particleType)
        {
            // The type is bound to this system. Adding the same name again replaces the earlier
            // type.
            particleType.ParticleSystem = this;
            particleTypes[name] = particleType;
        }

        /// <summary>
        /// Gets a previously added particle type.
        /// </summary>
        /// <returns>The particle type.</returns>
        /// <param name="name">The particle type name.</param>
        public PixParticleType GetParticleType(string name)
        {
            // An unknown name throws KeyNotFoundException.
            return particleTypes[name];
        }

        /// <summary>
        /// Spawns a particle.
        /// </summary>
        /// <param name="particleType">The name of the particle type to spawn.</param>
        /// <param name="x">The X position of the particle.</param>
        /// <param name="y">The Y position of the particle.</param>
        /// <param name="depth">The depth of the particle.</param>
        public PixParticle Emit(string particleType, float x, float y, float depth)
        {
            return Emit(particleType, x, y, 0f, 0f, depth, PixColor.White);
        }

        /// <summary>
        /// Spawns a particle.
        /// </summary>
        /// <param name="particleType">The name of the particle type to spawn.</param>
        /// <param name="x">The X position of the particle.</param>
        /// <param name="y">The Y position of the particle.</param>
        /// <param name="depth">The depth of the particle.</param>
        /// <param name="color">The color of the particle.</param>
        public PixParticle Emit(string particleType, float x, float y, float depth, PixColor color)
        {
            return Emit(particleType, x, y, 0f, 0f, depth, color);
        }

        /// <summary>
        /// Spawns a particle.
        /// </summary>
        /// <param name="particleType">The name of the particle type to spawn.</param>
        /// <param name="x">The X position of the particle.</param>
        /// <param name="y">The Y position of the particle.</param>
        /// <param name="dx">The X velocity of the particle.</param>
        /// <param name="dy">The Y velocity of the particle.</param>
        /// <param name="depth">The depth of the particle.</param>
        /// <param name="color">The color of the particle.</param>
        public PixParticle Emit(string particleType, float x, float y, float dx, float dy, float depth, PixColor color)
        {
            // Obtain the particle from the object pool.
            PixParticle particle = particlePool.ObtainObject();

            // An unknown type name throws here, after the particle has already been taken from the
            // pool.
            particle.Type = particleTypes[particleType];
            particle.X = x;
            particle.Y = y;
            particle.DX = dx;
            particle.DY = dy;
            particle.Depth = depth;
            particle.Color = color;
            // Type initialization runs after all fields are set, because SimplePhysicsParticle
            // adds to DX and DY rather than replacing them.
            particle.Type.InitParticle(particle);

            activeParticles.AddLast(particle);

            // Return the particle.
            return particle;
        }

        /// <summary>
        /// Removes all active particles.
        /// </summary>
        public void Clear()
        {
            foreach (PixParticle particle in activeParticles)
            {
                // Removes while enumerating the same list. That works only if ThreadSafeList's
                // enumerator tolerates changes during iteration.
                activeParticles.Remove(particle);
                particlePool.ReleaseObject(particle);
            }
        }
        
        /// <summary>
        /// Update this particle system.
        /// </summary>
        /// <param name="secondsElapsed">The amount of seconds that have elapsed since the last call to this update function.</param>
        /// <remarks>You should never call this yourself.</remarks>
        public override void Update(float secondsElapsed)
        {
            // Update each particle and return it to the pool if it's inactive.
            foreach (PixParticle particle in activeParticles)
            {
                // If the particle returns false from its update code, remove it.
                if (!particle.Update(secondsElapsed))
                {
                    // Removing during the foreach depends on ThreadSafeList allowing it. The
                    // particle goes back to the pool, so any reference returned by Emit may be
                    // reused.
                    activeParticles.Remove(particle);
                    particlePool.ReleaseObject(particle);
                }
            }
        }
        
        /// <summary>
        /// Draws the active particles.
        /// </summary>
        /// <remarks>You should never call this yourself.</remarks>
        public override void Draw()
        {
            PixColor drawColor;

            foreach (PixParticle particle in activeParticles)
            {
                // Compute the sprite offset.
                int spriteOffset = particle.Type.Frames == null ? 0 : particle.Type.Frames[particle.CurrentFrame] * spriteWidth;

                // Set the source rectangle.
                spriteSubRectangle.X = spriteOffset % spriteSheetImage.Width;
                spriteSubRectangle.Y = (spriteOffset / spriteSheetImage.Width) * spriteHeight;

                // Color the particle if required.
                drawColor = particle.Color;
                // Alpha scales the color's own alpha, so a color that is already partly
                // transparent fades from its own level.
                drawColor.A = (byte)(drawColor.A * particle.Alpha);

                // Draw the particle.
                PixGame.Instance.Scene.DrawImage(spriteSheetImage, particle.X, particle.Y, particle.Depth,
                    ref spriteSubRectangle, drawColor);
            }
        }
    }
}
