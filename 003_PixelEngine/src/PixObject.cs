using System;

namespace PixelEngine
{
    /// <summary>
    /// Anything a scene holds: updated each frame and drawn in order of depth.
    /// </summary>
    public class PixObject : IComparable
    {
        public float Depth { get; set; }

        public virtual void Update(float secondsElapsed)
        {
        }

        public virtual void Draw()
        {
        }

        /// <summary>
        /// Orders by depth, so the scene's ordered list keeps the deepest object first.
        /// </summary>
        public int CompareTo(object obj)
        {
            return Depth.CompareTo(((PixObject)obj).Depth);
        }
    }

    /// <summary>
    /// A sprite that a scene can find by collision group and distance.
    /// </summary>
    public class PixCollidableObject : PixSprite
    {
        public string CollisionGroup { get; set; }
    }
}
