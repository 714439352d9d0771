using System;
using Microsoft.Xna.Framework;

namespace PixelEngine
{
    public static class PixUtil
    {
        /// <summary>
        /// The unit vector at angle radians from the X axis.
        /// </summary>
        public static Vector2 GetAngleUnitVector(float angle)
        {
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }
    }
}
