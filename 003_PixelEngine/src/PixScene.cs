/*
 * Keeps a scene's objects in one list ordered by depth, and its collidable sprites in named groups
 * that are separate from that list. Update and Draw walk the object list in its order, and
 * FindClosest scans one group from start to end. The world draw calls go through ToScreen, which
 * reads the game's camera and screen size on each call, and then through the Absolute forms, which
 * pass everything to the game host. Registering a sprite for collisions does not add it to the
 * object list, so it is not updated or drawn unless AddObject is also called.
 */
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;

namespace PixelEngine
{
    /// <summary>
    /// A set of objects updated and drawn together, deepest first, plus the draw calls they use:
    /// DrawImage and DrawText place things in the world under the game's camera, the Absolute
    /// forms in screen pixels.
    /// </summary>
    public class PixScene
    {
        /// <summary>
        /// AddSorted places each object by PixObject.CompareTo, which compares Depth.
        /// </summary>
        private OrderedThreadSafeList<PixObject> objects = new OrderedThreadSafeList<PixObject>();
        /// <summary>
        /// GetCollisionGroup creates a group the first time its name is asked for, and nothing here
        /// removes one, so a group left empty stays in the map.
        /// </summary>
        private Dictionary<string, OrderedThreadSafeList<PixObject>> collisionGroups = new Dictionary<string, OrderedThreadSafeList<PixObject>>();

        public void AddObject(PixObject obj)
        {
            objects.AddSorted(obj);
        }

        public void RemoveObject(PixObject obj)
        {
            objects.Remove(obj);
        }

        public void RemoveAllObjects()
        {
            objects.Clear();
        }

        public void RemoveAllObjectsExcept(PixObject keepObject)
        {
            foreach (PixObject obj in objects)
            {
                if (obj != keepObject) objects.Remove(obj);
            }
        }

        /// <summary>
        /// Objects are updated in list order, so an object sees the ones after it before their
        /// update for this frame.
        /// </summary>
        public virtual void Update(float secondsElapsed)
        {
            foreach (PixObject obj in objects)
            {
                obj.Update(secondsElapsed);
            }
        }

        public virtual void Draw()
        {
            foreach (PixObject obj in objects)
            {
                obj.Draw();
            }
        }

        /// <summary>
        /// An unknown name creates and stores an empty group. Lookups and FindClosest on a name
        /// that was never registered therefore get an empty list.
        /// </summary>
        public OrderedThreadSafeList<PixObject> GetCollisionGroup(string name)
        {
            OrderedThreadSafeList<PixObject> group;
            if (!collisionGroups.TryGetValue(name, out group))
            {
                group = new OrderedThreadSafeList<PixObject>();
                collisionGroups[name] = group;
            }
            return group;
        }

        /// <summary>
        /// The group is picked from the entity's CollisionGroup when it registers. If that property
        /// changes later, the entity stays in its old group, and UnregisterForCollisions looks in
        /// the new one.
        /// </summary>
        public void RegisterForCollisions(PixCollidableObject entity)
        {
            GetCollisionGroup(entity.CollisionGroup).AddSorted(entity);
        }

        public void UnregisterForCollisions(PixCollidableObject entity)
        {
            GetCollisionGroup(entity.CollisionGroup).Remove(entity);
        }

        /// <summary>
        /// The closest other member of the group within maxDistance of the entity, or null.
        /// </summary>
        public PixCollidableObject FindClosest(PixCollidableObject entity, string collisionGroup, float maxDistance)
        {
            return FindClosest(entity.X, entity.Y, collisionGroup, maxDistance, entity);
        }

        public PixCollidableObject FindClosest(float x, float y, string collisionGroup, float maxDistance)
        {
            return FindClosest(x, y, collisionGroup, maxDistance, null);
        }

        /// <summary>
        /// The search starts with maxDistance as its bound, so nothing farther away can win.
        /// Because the test is &lt;=, a candidate exactly at maxDistance counts, and among
        /// candidates at equal distance the last in group order wins. Example: from (0,0) with
        /// maxDistance 10, candidates at (6,8) and (3,4) measure 10 and 5, so (3,4) is returned.
        /// </summary>
        private PixCollidableObject FindClosest(float x, float y, string collisionGroup, float maxDistance, PixCollidableObject except)
        {
            PixCollidableObject closest = null;
            float closestDistance = maxDistance;
            foreach (PixCollidableObject candidate in GetCollisionGroup(collisionGroup))
            {
                float distance = Vector2.Distance(new Vector2(x, y), new Vector2(candidate.X, candidate.Y));
                if (candidate != except && distance <= closestDistance)
                {
                    closest = candidate;
                    closestDistance = distance;
                }
            }
            return closest;
        }

        /// <summary>
        /// Draws at scale 1.
        /// </summary>
        public void DrawImage(PixImage image, float x, float y, float depth, ref Rectangle srcRect, PixColor color)
        {
            DrawImage(image, x, y, depth, ref srcRect, color, 1f);
        }

        public void DrawImage(PixImage image, float x, float y, float depth, ref Rectangle srcRect, PixColor color, float scale)
        {
            // Both position and scale are converted to screen terms, so zoom enlarges the image as
            // well as spreading positions apart.
            ToScreen(ref x, ref y, ref scale);
            DrawImageAbsolute(image, x, y, depth, ref srcRect, color, scale);
        }

        public void DrawText(StringBuilder text, PixFont font, float x, float y, float depth, PixColor color, float scale)
        {
            ToScreen(ref x, ref y, ref scale);
            DrawTextAbsolute(text, font, x, y, depth, color, scale);
        }

        public void DrawImageAbsolute(PixImage image, float x, float y, float depth, PixColor color)
        {
            PixGame.Instance.GameHost.DrawImage(image, x, y, depth, color);
        }

        public void DrawImageAbsolute(PixImage image, float x, float y, float depth, ref Rectangle srcRect, PixColor color, float scale)
        {
            PixGame.Instance.GameHost.DrawImage(image, x, y, depth, ref srcRect, color, scale);
        }

        public void DrawImageAbsolute(PixImage image, float depth, ref Rectangle destRect, PixColor color)
        {
            PixGame.Instance.GameHost.DrawImage(image, depth, ref destRect, color);
        }

        public void DrawImageAbsolute(PixImage image, float depth, ref Rectangle srcRect, ref Rectangle destRect, PixColor color)
        {
            PixGame.Instance.GameHost.DrawImage(image, depth, ref srcRect, ref destRect, color);
        }

        public void DrawTextAbsolute(StringBuilder text, PixFont font, float x, float y, float depth, PixColor color, float scale)
        {
            PixGame.Instance.GameHost.DrawText(text, font, x, y, depth, color, scale);
        }

        /// <summary>
        /// The camera's position is the world point at the screen centre, and its zoom scales
        /// everything around that point.
        /// </summary>
        private static void ToScreen(ref float x, ref float y, ref float scale)
        {
            // Example: a camera at (100,50) with zoom 2 on an 800 by 480 screen maps world point
            // (110,60) to (10*2+400, 10*2+240) = (420,260), and scale 1 becomes 2. A zoom of 0
            // sends every point to the screen centre at scale 0.
            PixCamera camera = PixGame.Instance.Camera;
            x = (x - camera.Position.X) * camera.Zoom + PixGame.Instance.ScreenWidth / 2f;
            y = (y - camera.Position.Y) * camera.Zoom + PixGame.Instance.ScreenHeight / 2f;
            scale *= camera.Zoom;
        }
    }

    /// <summary>
    /// A scene of sprites, such as the pages a reader scrolls through.
    /// </summary>
    public class PixSpriteScene : PixScene
    {
    }
}
