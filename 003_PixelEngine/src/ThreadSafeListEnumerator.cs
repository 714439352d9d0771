using System.Collections.Generic;
using System.Collections;

namespace PixelEngine
{
    /// <summary>
    /// Enumerator for thread safe list that can be used by
    /// a single thread. Ocassionally you might get incorrect
    /// results if the nodes of the list are removed after the
    /// enumerator has started.
    /// </summary>
    public struct ThreadSafeListEnumerator<T> : IEnumerator<T>
        where T : class
    {
        /// <summary>
        /// List being enumerated.
        /// </summary>
        private ThreadSafeList<T> list;

        /// <summary>
        /// Current node.
        /// </summary>
        private ThreadSafeListNode<T> current;

        /// <summary>
        /// Did we start the enumeration
        /// </summary>
        private bool started;

        /// <summary>
        /// Simple constructor
        /// </summary>
        /// <param name="list"></param>
        public ThreadSafeListEnumerator(ThreadSafeList<T> list)
        {
            this.list = list;
            current = null;
            started = false;
        }

        /// <summary>
        /// Current value.
        /// </summary>
        public T Current
        {
            // Before the first MoveNext or after the end, the node is null and this throws
            // NullReferenceException.
            get { return current.Value; }
        }

        /// <summary>
        /// Do nothing for dispose
        /// </summary>
        public void Dispose()
        {

        }

        /// <summary>
        /// IEnumerate boxed version.
        /// </summary>
        object IEnumerator.Current
        {
            get { return this.Current; }
        }

        /// <summary>
        /// Next node.
        /// </summary>
        /// <returns></returns>
        public bool MoveNext()
        {
            if (!started)
            {
                // The head is read on the first MoveNext, not at construction, so items added in
                // between are seen.
                current = list.First;
                started = true;
            }
            else
            {
                // got to the end?
                if (current == null)
                    return false;

                // The link is read without taking the list's lock.
                current = current.Next;
            }

            // On an empty list the first call already returns false.
            return current != null;
        }

        /// <summary>
        /// Start over.
        /// </summary>
        public void Reset()
        {
            current = null;
            started = false;
        }
    }
}
