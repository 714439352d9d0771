namespace PixelEngine
{
    /// <summary>
    /// How a kind of particle starts and moves. Frames lists the sprite indices shown over a
    /// particle's life.
    /// </summary>
    public class PixParticleType
    {
        public float Duration { get; set; }
        public int[] Frames { get; set; }
        public PixParticleSystem ParticleSystem { get; set; }

        public virtual void InitParticle(PixParticle particle)
        {
            particle.Duration = Duration;
        }

        /// <summary>
        /// Returns false to remove the particle.
        /// </summary>
        public virtual bool UpdateParticle(PixParticle particle, float secondsElapsed)
        {
            return true;
        }
    }
}
