using System;

namespace PixelEngine
{
    /// <summary>
    /// This is a sorted linked list that can be safely iterated using one
    /// writer and multiple reader threads. Items are sorted by descending value -
    /// higher values are encountered first during iteration (useful for Z - buffer type
    /// rendering ops)
    /// </summary>
    public class OrderedThreadSafeList<T> : ThreadSafeList<T>
        where T : class, IComparable
    {
        /// <summary>
        /// Insert an item by value into the linked list, sorted descending. If the value is already in the list, it will be inserted
        /// before the identical item already present.
        /// </summary>
        /// <param name="value"></param>
        public void AddSorted(T value)
        {
            ThreadSafeListNode<T> node;
            // Lock while we insert. This transaction is quick.
            lock (lockObject)
            {
                // First, get a node.
                node = nodePool.GetNode();
                node.Value = value;
                node.Next = null;

                ThreadSafeListNode<T> iter = first;
                ThreadSafeListNode<T> lastIter = null;
                // The walk passes only strictly greater items, so a new value goes before existing
                // equal ones. Inserting 5 into 9,5,5,2 gives 9,5(new),5,5,2.
                while (iter != null && iter.Value.CompareTo(value) > 0)
                {
                    lastIter = iter;
                    iter = iter.Next;
                }

                // This node goes after lastIter, and before iter
                node.Next = iter;
                node.Previous = lastIter;
                // Nothing after the new node means it becomes the new last.
                if (node.Next != null)
                {
                    node.Next.Previous = node;
                }
                else
                {
                    last = node;
                }

                // node.Next is set before the predecessor points at it, so a reader following Next
                // from earlier nodes reaches a fully linked node.
                if (node.Previous != null)
                {
                    node.Previous.Next = node;
                }
                else
                {
                    // No predecessor means the new node becomes the new first.
                    first = node;
                }

                currentCount++;
            }
        }
    }
}
