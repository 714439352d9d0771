using System;
using Microsoft.Xna.Framework;
using PixelEngine;

namespace PixelEngine
{
    /// <summary>
    /// A simple particle that has a target position and such.
    /// </summary>
    public class SimplePhysicsParticle : PixParticleType
    {
        /// <summary>
        /// The horizontal velocity of the particle.
        /// </summary>
        private float dx;
        
        /// <summary>
        /// The vertical velocity of the particle.
        /// </summary>
        private float dy;
        
        /// <summary>
        /// The random velocity of the particle.
        /// </summary>
        private float velocityRand;
        
        /// <summary>
        /// The gravity strength.
        /// </summary>
        private float gravity;
        

        /// <summary>
        /// The horizonal velocity of the particle.
        /// </summary>
        public float DX
        {
            get { return dx; }
            set { dx = value; }
        }

        /// <summary>
        /// The vertical velocity of the particle.
        /// </summary>
        public float DY
        {
            get { return dy; }
            set { dy = value; }
        }

        /// <summary>
        /// The random velocity of the particle.
        /// </summary>
        public float VelocityRand
        {
            get { return velocityRand; }
            set { velocityRand = value; }
        }

        /// <summary>
        /// The gravity strength.
        /// </summary>
        public float Gravity
        {
            get { return gravity; }
            set { gravity = value; }
        }
        

        /// <summary>
        /// The Y position of the "ground", below which the particle should not fall.
        /// </summary>
        private float baseY = float.MaxValue;

        /// <summary>
        /// The Y position of the "ground", below which the particle should not fall.
        /// </summary>
        public float BaseY
        {
            get
            {
                return baseY;
            }
            set
            {
                baseY = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PixelEngine.SimplePhysicsParticle"/> class.
        /// </summary>
        public SimplePhysicsParticle() { }

        
        /// <summary>
        /// Initializes a given particle.
        /// </summary>
        public override void InitParticle(PixParticle particle)
        {
            base.InitParticle(particle);
            // The type's velocity is added to the Emit velocity, plus a uniform spread around it.
            // For example, dx 10 with VelocityRand 4 adds a value between 8 and 12.
            particle.DX += dx - velocityRand / 2 + PixGameBase.Random.Next() * velocityRand;
            particle.DY += dy - velocityRand / 2 + PixGameBase.Random.Next() * velocityRand;
        }

        /// <summary>
        /// Updates a given particle.
        /// </summary>
        /// <param name="particle">The particle.</param>
        /// <param name="secondsElapsed">The seconds that elapsed since the last call.</param>
        public override bool UpdateParticle(PixParticle particle, float secondsElapsed)
        {
            // Velocity is updated before position (semi-implicit Euler), so gravity affects
            // movement in the same frame.
            particle.DY += gravity * secondsElapsed;
            particle.X += particle.DX * secondsElapsed;
            particle.Y += particle.DY * secondsElapsed;

            // Y grows downward, so greater than baseY means below the ground.
            if (particle.Y > baseY)
            {
                particle.Y = baseY;
                // The bounce flips vertical speed and halves it. Horizontal speed is kept, so
                // particles slide along the ground.
                particle.DY = -particle.DY * 0.5f;
            }

            return true;
        }
        
    }


    /// <summary>
    /// A floating particle.
    /// </summary>
    public class DriftParticle : PixParticleType
    {
        /// <summary>
        /// The horizontal drift velocity of the particle.
        /// </summary>
        private float driftDX;

        /// <summary>
        /// The vertical drift velocity of the particle.
        /// </summary>
        private float driftDY;

        /// <summary>
        /// The random offset of the drift.
        /// </summary>
        private float driftDelta;

        /// <summary>
        /// The Y position that the particle should not fall below.
        /// </summary>
        private float baseY = float.MaxValue;


        /// <summary>
        /// The horizontal drift velocity of the particle.
        /// </summary>
        public float DriftDX
        {
            get { return driftDX; }
            set { driftDX = value; }
        }

        /// <summary>
        /// The vertical drift velocity of the particle.
        /// </summary>
        public float DriftDY
        {
            get { return driftDY; }
            set { driftDY = value; }
        }

        /// <summary>
        /// The random offset of the drift.
        /// </summary>
        public float DriftDelta
        {
            get { return driftDelta; }
            set { driftDelta = value; }
        }


        /// <summary>
        /// The Y position that the particle should not fall below.
        /// </summary>
        public float BaseY
        {
            get { return baseY; }
            set { baseY = value; }
        }


        public override void InitParticle(PixParticle particle)
        {
            base.InitParticle(particle);
        }

        /// <summary>
        /// Updates the particle.
        /// </summary>
        /// <param name="particle">The particle to update.</param>
        /// <param name="secondsElapsed">The seconds that elapsed since the last call.</param>
        public override bool UpdateParticle(PixParticle particle, float secondsElapsed)
        {
            particle.X += particle.DX * secondsElapsed;
            particle.Y += particle.DY * secondsElapsed;

            // On reaching baseY the particle stops and stays there. It still moves with whatever
            // velocity it has, which is zero once grounded.
            if (particle.Y >= baseY)
            {
                particle.Y = baseY;
                particle.DX = particle.DY = 0f;
            }
            else
            {
                // A uniform value in driftDX ± driftDelta/2 for this frame, so driftDelta is the
                // full width of the range.
                particle.DX = driftDX - driftDelta / 2 + driftDelta * PixGameBase.Random.Next();
                particle.DY = driftDY - driftDelta / 2 + driftDelta * PixGameBase.Random.Next();
            }

            return true;
        }
    }

}
