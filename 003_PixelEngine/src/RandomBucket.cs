using System;
using System.Collections.Generic;
using System.Linq;

namespace PixelEngine
{
    /// <summary>
    /// A randomly shuffling bucket. You fill it with stuff, and it
    /// removes items from itself randomly, without replacement. When the bucket
    /// is empty it resets. This is mostly used for card games, so it doesn't
    /// internally reset.
    /// 
    /// This solves the issue of random number generation creating unfair distributions.
    /// </summary>
    public class RandomBucket<T>
    {
        ///<summary>
        /// Underlying random object.
        ///</summary>
        private PixRandom random;

        /// <summary>
        /// The list from which we choose items right now.
        /// </summary>
        private List<T> chooseList = new List<T>();
        /// <summary>
        /// The list we put our items into when we "discard" them.
        /// </summary>
        private List<T> discardList = new List<T>();

        /// <summary>
        /// Simple wrapping constructor.
        /// </summary>
        public RandomBucket()
            : this(new PixRandom())
        {
            
        }

        /// <summary>
        /// Simple wrapping constructor.
        /// </summary>
        public RandomBucket(PixRandom random)
        {
            this.random = random;
        }

        /// <summary>
        /// Simple forwarder.
        /// </summary>
        public void SetSeed(uint seed)
        {
            random.SetSeed(seed);
        }

        /// <summary>
        /// Add a single item to the bucket.
        /// </summary>
        public RandomBucket<T> Add(T value)
        {
            return Add(value,1);
        }

        /// <summary>
        /// Add an item to the bucket a number of times.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="number"></param>
        public RandomBucket<T> Add(T value, Int32 number)
        {
            // A count of zero or less adds nothing. Duplicates weight the odds: "a" added three
            // times and "b" once gives "a" a 3 in 4 chance on the first draw.
            for(int i = 0 ; i < number ; i++)
            {
                chooseList.Add(value);
            }

            // builder pattern
            return this;
        }

        /// <summary>
        /// Chooses an item from the bucket, and removes it. Be sure that the bucket
        /// isn't empty before choosing, or you'll just get a default of type T.
        /// </summary>
        /// <returns></returns>
        public T Choose()
        {
            // Do a bucket switch
            if (chooseList.Count == 0)
            {
                // When the choose list runs dry, the discarded items become the pool for a new
                // cycle. The lists are swapped rather than copied.
                List<T> temp = chooseList;
                chooseList = discardList;
                discardList = temp;
            }

            // This only happens when both lists are empty. It yields default(T): null for
            // references, zero or false for values.
            if (chooseList.Count == 0)
                return default(T);

            int index = random.Next(chooseList.Count);
            T value = chooseList[index];
            chooseList.RemoveAt(index);
            // Drawn items go to the discard list, so each copy is drawn once per cycle. With N
            // items, draws N+1 to 2N form the next cycle.
            discardList.Add(value);

            return value;
        }

        /// <summary>
        /// Clears both chooseList and discardList.
        /// </summary>
        public void Clear()
        {
            chooseList.Clear();
            discardList.Clear();
        }

        /// <summary>
        /// Resets the bucket (moves all items in discardList), back into
        /// the chooselist.
        /// </summary>
        public void Reset()
        {
            // Undrawn items stay in place, so after Reset the bucket again holds every added copy.
            foreach(T i in discardList)
            {
                chooseList.Add(i);
            }

            discardList.Clear();
        }

        /// <summary>
        /// Returns the number of items in the choosing bucket.
        /// </summary>
        /// <returns></returns>
        public int ChooseCount()
        {
            // Counts only the undrawn items of the current cycle. It reads 0 just before the
            // automatic swap, even when the discard list is full.
            return chooseList.Count;
        }
    }


    /// <summary>
    /// This is just a fancy name for a randomnumber gen that only
    /// returns one or zero, except its guaranteed to always return an
    /// equal number of each (and your choose is only invalidated after you've
    /// passed both options). This is helpful in situations where you need to
    /// either choose one or another. If you need to choose randomly between
    /// more than two options, any larger ordered group of calls to this will
    /// have an even distribution.
    /// </summary>
    public class BoolBucket : RandomBucket<bool>
    {
        /// <summary>
        /// Constructor auto adds items.
        /// </summary>
        /// <param name="random"></param>
        public BoolBucket(PixRandom random)
            : base(random)
        {
            // One of each, so every two draws of a cycle give exactly one true and one false.
            Add(true, 1);
            Add(false, 1);
        }
    }
}
