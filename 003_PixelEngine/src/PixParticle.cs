using System;
using System.Linq;
using Microsoft.Xna.Framework;
using PixelEngine;

namespace PixelEngine
{
    /// <summary>
    /// A class representing a particle.
    /// </summary>
    public class PixParticle : IInitializable
    {
        
        /// <summary>
        /// The current frame of the particle as computed by elapsed time.
        /// </summary>
        private int currentFrame = 0;
        
        /// <summary>
        /// The X position of the particle.
        /// </summary>
        public float X;

        /// <summary>
        /// The Y position of the particle.
        /// </summary>
        public float Y;
        
        /// <summary>
        /// The movement velocity of the particle on the X axis.
        /// </summary>
        public float DX;

        /// <summary>
        /// The movement velocity of the particle on the Y axis.
        /// </summary>
        public float DY;

        /// <summary>
        /// The depth of the particle.
        /// </summary>
        public float Depth;
        
        /// <summary>
        /// The color of the particle.
        /// </summary>
        public PixColor Color;
        
        /// <summary>
        /// The type of this particle.
        /// </summary>
        public PixParticleType Type;
        
        /// <summary>
        /// The amount of time elapsed since this particle spawned in seconds.
        /// </summary>
        private float elapsed;

        /// <summary>
        /// The length of time before this particle expires.
        /// </summary>
        public float Duration;


        /// <summary>
        /// Gets the current alpha of the particle (values 0.0 to 1.0) computed from remaining life.
        /// </summary>
        /// <value>The alpha.</value>
        public float Alpha
        {
            get
            {
                // Fades using the type's Duration, not the particle's own Duration field. For
                // example, type duration 2s and 0.5s elapsed gives alpha 0.75. A duration of zero
                // or less means always fully opaque.
                return Type.Duration > 0f ? Math.Max(1f - (elapsed / Type.Duration), 0f) : 1f;
            }
        }


        public int CurrentFrame
        {
            get
            {
                return currentFrame;
            }
        }

        /// <summary>
        /// The amount of time elapsed since this particle spawned in seconds.
        /// </summary>
        public float Elapsed
        {
            get {
                return elapsed;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PixelEngine.PixParticle"/> class.
        /// </summary>
        public PixParticle() { }


        /// <summary>
        /// Initialize something in the system. Since pooled objects are recycled, they need to be initialized before use.
        /// </summary>
        public void Initialize()
        {
            // Resets only the timing. Position, velocity and color are set by Emit.
            elapsed = 0f;
            currentFrame = 0;
        }

        /// <summary>
        /// Update the properties of the particle and determine if it should be destroyed or not.
        /// </summary>
        /// <param name="secondsElapsed">The number of seconds elapsed since the last call to this function.</param>
        public bool Update(float secondsElapsed)
        {
            // Update the particle with the custom type update.
            if (!Type.UpdateParticle(this, secondsElapsed)) return false;

            // Update the amount of time elapsed since spawn.
            elapsed += secondsElapsed;
            
            // If the particle has expired, kill it!
            if (Duration > 0f && elapsed >= Duration) return false;

            // If it has frames, compute the right frame. A particle that never expires has no
            // fraction of life used and keeps its first frame.
            if (Type.Frames != null && Duration > 0f)
            {
                // Frame index is the fraction of life used times the frame count. For example,
                // 0.6s of 1s with 4 frames gives frame 2. Because elapsed < Duration here, the
                // index stays below Frames.Length.
                currentFrame = (int)Math.Floor(elapsed / Duration * Type.Frames.Length);
            }

            return true;
        }

    }
}
