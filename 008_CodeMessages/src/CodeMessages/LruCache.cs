using System;
using System.Collections.Generic;
namespace CodeMessages
{
    ///
    /// <summary>
    /// LRU Cache to assist with statement retrieval
    /// </summary>
    ///
    internal class LruCache <TKey,TValue>
    {
        ///
        /// <summary>
        /// Maximum size of the cache
        /// </summary>
        ///
        private int maxSize;
        ///
        /// <summary>
        /// List of the cached keys
        /// </summary>
        ///
        private AggregationList<TKey> keys;
        ///
        /// <summary>
        /// List of the cached values
        /// </summary>
        ///
        private AggregationList<TValue> values;
        ///
        ///<summary>
        /// Default Constructor
        ///</summary>
        ///
        public LruCache():this(20)
        {}
        ///
        ///<summary>
        /// Constructor
        ///</summary>
        ///
        /// <param name="maxSize">
        /// Maximum size of the cache
        /// </param>
        ///
        public LruCache(int maxSize)
        {
            this.maxSize=maxSize;
            this.keys= new AggregationList<TKey>(maxSize);
            values= new AggregationList<TValue>(maxSize);
        }
        ///
        ///<summary>
        /// Check for the presence of a key
        ///</summary>
        ///
        /// <param name="key">
        /// Key to check
        /// </param>
        ///
        /// <returns>
        /// bool
        /// </returns>
        ///
        public bool Contains(TKey key)
        {
            // Both lists are guarded by the lock on keys, so every access to values must also hold
            // that lock to keep the two lists in step.
            lock (this.keys)
            {
                return this.keys.Contains(key);
            }
        }
        ///
        ///<summary>
        /// Get a value from the cache
        ///</summary>
        ///
        /// <param name="key">
        /// The key whose value we need
        /// </param>
        ///
        /// <returns>
        /// TValue
        /// </returns>
        ///
        /// <exception cref="CacheException">
        /// If we don't have the key in the cache
        /// </exception>
        ///
        public TValue Get(TKey key)
        {
            lock (this.keys)
            {
                // Lookup is a linear scan of keys, which is acceptable for the small default size
                // of 20.
                int index=this.keys.IndexOf(key);
                if(index<0)
                {
                    throw new CacheException ("LRUCache","Invalid key.");
                }
                // Keys and values are parallel lists; the same index must always be removed and
                // inserted in both.
                TValue value= values.R(index);
                keys.D(index);
                values.D(index);
                // Moving the entry to index 0 marks it as most recently used, so the least
                // recently used entry is always the last one.
                this.keys.C(key,0);
                values.C(value,0);
                return value;
            }
        }
        ///
        ///<summary>
        /// Insert a value into the cache with the specified key
        ///</summary>
        ///
        /// <param name="key">
        /// Key whose value to cache
        /// </param>
        /// <param name="value">
        /// Value to cache
        /// </param>
        ///
        public void Set(TKey key,TValue value)
        {
            lock (this.keys)
            {
                int index=this.keys.IndexOf(key);
                // An existing key is taken out first so the re-insert below never creates a
                // duplicate.
                if(index>=0)
                {
                    keys.D(index);
                    values.D(index);
                }
                else if(keys.U()==maxSize)
                {
                    keys.D(keys.U()-1);
                    values.D(values.U()-1);
                }	
                this.keys.C(key,0);						
                values.C(value,0);
            }
        }
    }
}
