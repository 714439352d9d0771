using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace PixelEngine
{
    /// <summary>
    /// A node in a thread safe linked list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ThreadSafeListNode<T>
    {
        /// <summary>
        /// Pooled nodes are reused with their old links intact, so every insert must overwrite both
        /// Previous and Next.
        /// </summary>
        public ThreadSafeListNode<T> Previous = null;
        public ThreadSafeListNode<T> Next = null;
        public T Value;
    }

    /// <summary>
    /// A stack of reusable nodes. It has no lock of its own; ThreadSafeList only calls it while
    /// holding its list lock.
    /// </summary>
    public class ThreadSafeListNodePool<T>
    {
        /// <summary>
        /// The free nodes waiting to be reused.
        /// </summary>
        private Stack<ThreadSafeListNode<T>> pool = new Stack<ThreadSafeListNode<T>>();

        /// <summary>
        /// Preallocates 128 nodes.
        /// </summary>
        public ThreadSafeListNodePool()
            : this(128)
        {
        }

        /// <summary>
        /// Construct a pool with an initial size.
        /// </summary>
        public ThreadSafeListNodePool(int size)
        {
            // A size of zero or less preallocates nothing.
            for (int i = 0; i < size; i++)
            {
                pool.Push(new ThreadSafeListNode<T>());
            }
        }

        public ThreadSafeListNode<T> GetNode()
        {
            ThreadSafeListNode<T> obj = null;
            if (pool.Count > 0)
            {
                obj = pool.Pop();
            }
            else
            {
                // An empty pool grows by allocating. Released nodes are kept, so the pool holds as
                // many nodes as the largest list has ever had.
                obj = new ThreadSafeListNode<T>();
            }

            return obj;
        }

        /// <summary>
        /// Return a node to the pool.
        /// </summary>
        /// <param name="node"></param>
        public void ReleaseObject(ThreadSafeListNode<T> node)
        {
            // The node is kept as is. Its Value and links are not cleared, so it still references
            // its old value until reused.
            pool.Push(node);
        }
    }

    /// <summary>
    /// A thread safe linked list - reasonably fast for single threaded add & remove.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ThreadSafeList<T>
        where T : class
    {
        /// <summary>
        /// Protected so the ordered subclass takes the same lock for its inserts.
        /// </summary>
        protected object lockObject = new object();
        protected ThreadSafeListNode<T> first = null;
        protected ThreadSafeListNode<T> last = null;
        /// <summary>
        /// Changed only while the lock is held.
        /// </summary>
        protected int currentCount;
        protected ThreadSafeListNodePool<T> nodePool;

        /// <summary>
        /// Simple public accessor, used when stepping through items
        /// by the enumerator.
        /// </summary>
        public ThreadSafeListNode<T> First
        {
            // Read without the lock.
            get { return first; }
        }

        /// <summary>
        /// Last node in the list.
        /// </summary>
        public ThreadSafeListNode<T> Last
        {
            get { return last; }
        }

        /// <summary>
        /// Number of items currently in the list.
        /// </summary>
        public int CurrentCount
        {
            get
            {
                // Read without the lock.
                return currentCount;
            }
        }

        public ThreadSafeList()
        {
            nodePool = new ThreadSafeListNodePool<T>();
        }

        /// <summary>
        /// Construct with a predefined initial pool size. The pool
        /// allocates new nodes if more are needed.
        /// </summary>
        /// <param name="capacity"></param>
        public ThreadSafeList(int capacity)
        {
            nodePool = new ThreadSafeListNodePool<T>(capacity);
        }

        /// <summary>
        /// Adds a new value to the end of the list.
        /// </summary>
        /// <param name="value"></param>
        public void AddLast(T value)
        {
            ThreadSafeListNode<T> node;
            // Lock while we insert. This transaction is quick.
            lock (lockObject)
            {
                // First, get a node.
                node = nodePool.GetNode();
                node.Value = value;
                // Reused nodes can carry an old link, so Next is cleared here.
                node.Next = null;

                // Is the list empty?
                if (last != null)
                {
                    last.Next = node;
                    node.Previous = last;
                    last = node;
                }
                else
                {
                    first = last = node;
                    // Reused nodes can carry an old link, so Previous is cleared here.
                    node.Previous = null;
                }

                currentCount++;
            }
        }

        /// <summary>
        /// Adds an item to the beginning of the list.
        /// </summary>
        /// <param name="value"></param>
        public void AddFirst(T value)
        {
            ThreadSafeListNode<T> node;
            // Lock while we're inserting.
            lock (lockObject)
            {
                // First, get a node...
                node = nodePool.GetNode();
                node.Value = value;
                node.Previous = null;

                // Is the list empty?
                if (first != null)
                {
                    first.Previous = node;
                    node.Next = first;
                    first = node;
                }
                else
                {
                    first = last = node;
                    // Reused nodes can carry an old link, so Next is cleared here.
                    node.Next = null;
                }

                currentCount++;
            }
        }

        /// <summary>
        /// Remove an item by value.
        /// </summary>
        /// <param name="value"></param>
        public void Remove(T value)
        {
            // Lock while we're checking and removing.
            lock (lockObject)
            {
                // Values are matched by reference, and only the first match is removed. A value
                // added twice needs two Remove calls.
                ThreadSafeListNode<T> node = FindByValue(value);
                if (node == null)
                    return;

                // remove from the linked list
                if (node == first)
                {
                    first = node.Next;
                }
                else
                {
                    // A node that is not first always has a Previous.
                    node.Previous.Next = node.Next;
                }

                if (node == last)
                {
                    last = node.Previous;
                }
                else
                {
                    node.Next.Previous = node.Previous;
                }

                // The released node keeps its Next, so an enumerator standing on it can still move
                // on until the node is reused.
                nodePool.ReleaseObject(node);
                currentCount--;
            }
        }

        public void RemoveFirst()
        {
            // Lock while we're checking and removing.
            lock (lockObject)
            {
                // The count is checked under the lock, so two callers can't both take the last
                // item. An empty list does nothing.
                if (currentCount == 0)
                    return;

                // Releasing first is possible only because ReleaseObject leaves the node's links
                // untouched, and nothing takes a node while this lock is held.
                nodePool.ReleaseObject(first);

                if (last == first)
                {
                    last = first = null;
                }
                else
                {
                    first = first.Next;
                    first.Previous = null;
                }

                currentCount--;
            }
        }

        public void RemoveLast()
        {
            // Lock while we're checking and removing.
            lock (lockObject)
            {
                if (currentCount == 0)
                    return;

                nodePool.ReleaseObject(last);

                if (last == first)
                {
                    last = first = null;
                }
                else
                {
                    last = last.Previous;
                    last.Next = null;
                }

                currentCount--;
            }
        }


        /// <summary>
        /// Returns true if the object is in this data structure.
        /// Note: n operation that isn't suitable for iterating though lists!
        /// Common usage is for validity checking.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Contains(T value)
        {
            // Linear scan, under the lock so a node removed and reused meanwhile can't end it early.
            lock (lockObject)
            {
                return (FindByValue(value) != null);
            }
        }

        /// <summary>
        /// Clears the list.
        /// </summary>
        public void Clear()
        {
            lock (lockObject)
            {
                ThreadSafeListNode<T> node = first;
                while (node != null)
                {
                    // Next is still readable after release because releasing leaves the node
                    // unchanged.
                    nodePool.ReleaseObject(node);
                    node = node.Next;
                }

                first = last = null;
                currentCount = 0;
            }
        }

        /// <summary>
        /// Finds an item with the same value in the list and returns it.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private ThreadSafeListNode<T> FindByValue(T value)
        {
            // Start with the first node and loop through.
            for (ThreadSafeListNode<T> node = first; node != null; node = node.Next)
            {
                // For a class-constrained T this is a reference comparison, not Equals.
                if (node.Value == value)
                    return node;
            }

            // Just return null if we didn't find them.
            return null;
        }

        /// <summary>
        /// Gets an enumerator for the thread safe list.
        /// </summary>
        /// <returns></returns>
        public ThreadSafeListEnumerator<T> GetEnumerator()
        {
            // Returns a struct, so foreach over the list binds to this method directly.
            return new ThreadSafeListEnumerator<T>(this);
        }
    }
}
