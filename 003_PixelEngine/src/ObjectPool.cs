using System.Collections.Generic;

namespace PixelEngine
{
    /// <summary>
    /// Pooled objects are reused, so each is initialized again when it is taken.
    /// </summary>
    public interface IInitializable
    {
        void Initialize();
    }

    /// <summary>
    /// Keeps released objects for reuse; an empty pool makes new ones.
    /// </summary>
    public class ObjectPool<T> where T : class, IInitializable, new()
    {
        private Stack<T> pool = new Stack<T>();

        public ObjectPool(int initialSize)
        {
            for (int i = 0; i < initialSize; i++)
            {
                pool.Push(new T());
            }
        }

        public T ObtainObject()
        {
            T obj = pool.Count > 0 ? pool.Pop() : new T();
            obj.Initialize();
            return obj;
        }

        public void ReleaseObject(T obj)
        {
            pool.Push(obj);
        }
    }
}
