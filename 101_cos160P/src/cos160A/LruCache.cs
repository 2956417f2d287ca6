namespace cos160A
{
    using System;

    /// <summary>
    /// A simple LRU cache that keeps its keys and values in two parallel lists.
    /// </summary>
    internal class LruCache<TKey, TValue>
    {
        private int capacity;
        private Myl<TKey> keys;
        private Myl<TValue> values;

        /// <summary>
        /// Defaults to holding 20 entries.
        /// </summary>
        public LruCache() : this(20)
        {
        }

        /// <summary>
        /// Initializes a new instance of the LruCache class.
        /// </summary>
        /// <param name="cacheSize">Cache size.</param>
        public LruCache(int cacheSize)
        {
            capacity = cacheSize;
            keys = new Myl<TKey>(cacheSize);
            values = new Myl<TValue>(cacheSize);
        }

        /// <summary>
        /// Determines whether the cache contains a specific key.
        /// </summary>
        /// <remarks>
        /// This method does not update the position of the entry.
        /// </remarks>
        /// <param name="key">Cache key.</param>
        /// <returns>true if the cache contains an element with the specified key; otherwise, false. </returns>
        public bool ContainsKey(TKey key)
        {
            // Only keys is used as the lock, and every member takes it, so the two lists change
            // together and stay index-aligned.
            lock (keys)
            {
                return keys.Contains((object)key);
            }
        }

        /// <summary>
        /// Gets an object of the key.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <returns>Value.</returns>
        public TValue Get(TKey key)
        {
            lock (keys)
            {
                int index = keys.IndexOf((object)key);

                if (index < 0)
                {
                    // A missing key throws rather than returning a default; callers check
                    // ContainsKey first.
                    throw new MKl("LRUCache", "Invalid key.");
                }

                TValue value = values.T(index);

                keys.U(index);
                values.U(index);
                // The hit moves to index 0, so the front always holds the most recently used entry
                // and the back the least.
                keys.w(key, 0);
                values.w(value, 0);

                return value;
            }
        }

        public void Put(TKey key, TValue value)
        {
            lock (keys)
            {
                int index = keys.IndexOf((object)key);

                // An existing key is removed before reinsertion, so a key appears at most once.
                if (index >= 0)
                {
                    keys.U(index);
                    values.U(index);
                }
                else if (keys.E() == capacity)
                {
                    // When full, the last entry is the least recently used and is evicted before
                    // the new one goes to the front.
                    keys.U(keys.E() - 1);
                    values.U(values.E() - 1);
                }

                keys.w(key, 0);
                values.w(value, 0);
            }
        }
    }
}
