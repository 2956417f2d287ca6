/*
 * Sorted keyed map ordered by KeyComparer, which holds an execution context and delegates to each
 * key's own nO comparison. The wrapper methods expose keys, values, emptiness, insertion and
 * lookup of the base map.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
    /// Keyed map sorted by the keys' own comparison
    class KeyedSortedMap<TKey,TValue> : KeyMapBase<TKey,TValue>, IKeyedCollection<TKey,TValue> where TKey : IValueList
    {


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="comparer">context passed to the key comparison</param>
        public KeyedSortedMap(IExecutionContext comparer) : base( (IComparer<TKey>) new KeyComparer(comparer) )
        {
        }

        public ICollection<TKey> GetKeys()
        {
            return this.Keys;
        }
        public ICollection<TValue> GetValues()
        {
            return this.Values;
        }
        public bool IsEmpty()
        {
            return this.Count == 0;
        }
        public void Put222(TKey key, TValue value)
        {
            this.N(key,value);
        }
        public TValue GetByKey222(TKey key)
        {
            return this.k(key);
        }
        /// <summary>
        /// new hides the inherited Clear and only forwards to the base version.
        /// </summary>
        public new void Clear()
        {
            base.Clear();
        }

        public sealed class KeyComparer : IComparer<TKey>
        {
            private IExecutionContext context;

            public KeyComparer(IExecutionContext t)
            {
                this.context = t;
            }
            public int Compare(TKey x, TKey y)
            {
                // A null x gives 0 against a null y and a large negative value against a non-null
                // y, so null keys sort first. A non-null x always delegates to nO, even when y is
                // null.
                int result = x == null ? ( y == null ? 0 : -2147483647 ) : x.nO(y,this.context);
                return result;
            }
        } // class KeyComparer

    }

}
