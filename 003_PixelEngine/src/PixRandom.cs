using System;
using System.Linq;

namespace PixelEngine
{
    /// <summary>
    /// A multiplicative congruential generator with multiplier 16807 and modulus uint.MaxValue. It
    /// is deterministic for a given seed.
    /// </summary>
    public class PixRandom
    {
        /// <summary>
        /// The seed used for random number generation.
        /// </summary>
        private uint seed;

        /// <summary>
        /// Creates a new random number generator with a seed based on the current time.
        /// </summary>
        public PixRandom()
        {
            RandomizeSeed();
        }

        /// <summary>
        /// Creates a new random number generator with the provided number seed.
        /// </summary>
        /// <param name="seed">The starting seed for this random number generator.</param>
        public PixRandom(uint seed)
        {
            SetSeed(seed);
        }

        /// <summary>
        /// Sets the RNG seed based on the current time.
        /// </summary>
        public void RandomizeSeed()
        {
            // The low part of the current tick count is used. Two generators created in the same
            // tick get the same sequence.
            seed = (uint)(System.DateTime.Now.Ticks % uint.MaxValue);
        }

        /// <summary>
        /// Sets the RNG seed to the specified number.
        /// </summary>
        /// <param name="newSeed">The new seed for this number generator.</param>
        public void SetSeed(uint newSeed)
        {
            seed = newSeed;
        }

        /// <summary>
        /// Gets the current seed for this random number generator.
        /// </summary>
        /// <returns>The seed.</returns>
        public uint GetSeed()
        {
            return seed;
        }

        /// <summary>
        /// Generates the next random number.
        /// </summary>
        public float Next()
        {
            // The product is taken in 64 bits, so the modulo is exact. A seed of 0 stays 0 and
            // every later Next() returns 0.
            seed = (uint)((ulong)seed * 16807u % uint.MaxValue);
            // The result is in [0, 1): the top 24 bits, which a float holds exactly, so values
            // near the top do not round up to 1.0.
            return (seed >> 8) / 16777216.0f;
        }


        /// <summary>
        /// Generates the next random number.
        /// </summary>
        public int Next(int maxValue)
        {
            // Truncates toward zero, giving 0 to maxValue - 1.
            return (int)(Next () * maxValue);
        }


        /// <summary>
        /// Generates a random number inside a range defined by a mid point and a maximum deviation from that mid point.
        /// </summary>
        /// <returns>The random number.</returns>
        /// <param name="midPoint">The mid point.</param>
        /// <param name="delta">The maximum deviation from the mid point.</param>
        public float RandomBracket(float midPoint, float delta)
        {
            // Uniform in midPoint ± delta. For example, (10, 3) gives a value in [7, 13).
            return midPoint - delta + Next() * delta * 2f;
        }

        /// <summary>
        /// Generates a random bracket in a similar way as RandomBracket() but also handles an isolated gap between the minimum and maximum values.
        /// </summary>
        /// <returns>The bracket.</returns>
        /// <param name="midPoint">Mid point.</param>
        /// <param name="minDelta">Minimum delta.</param>
        /// <param name="maxDelta">Max delta.</param>
        public float RandomBracket(float midPoint, float minDelta, float maxDelta)
        {
            float delta = minDelta + Next() * (maxDelta - minDelta);
            // Picks a side at random, so results fall in [mid+min, mid+max) or (mid-max, mid-min],
            // leaving a gap of width 2*minDelta around the midpoint.
            return Next() < 0.5f ? midPoint + delta : midPoint - delta;
        }

        /// <summary>
        /// Computes a random 2D vector.
        /// </summary>
        /// <returns>The vector.</returns>
        /// <param name="minLength">The minimum vector length.</param>
        /// <param name="maxLength">The maximum vector length.</param>
        public Microsoft.Xna.Framework.Vector2 RandomVector(float minLength, float maxLength)
        {
            float length = minLength + Next() * (maxLength - minLength);
            // The angle is uniform over a full circle of 2π radians. The length is uniform too, so
            // short vectors are denser per unit of area than long ones.
            return PixUtil.GetAngleUnitVector(Next() * Microsoft.Xna.Framework.MathHelper.TwoPi) * length;
        }
    }

}
