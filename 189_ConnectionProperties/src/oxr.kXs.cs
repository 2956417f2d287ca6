/*
 * Provides an ordered map whose keys sort by their own CompareWith under a given binder.
 * OrderedBucketMap maps node sequences to node lists. A null key is swapped for one shared
 * sentinel key, so null can be stored, found and tested like any other key. Its extra methods add
 * without overwriting, look up with a null result for absent keys, remove in bulk, and test for
 * emptiness.
 */
using System.Collections;
using System.Collections.Generic;



namespace ConnectionProperties {
    internal class SortedMap<TKey, TValue> : OrderedMap<TKey, TValue>, IKeyedCollection<TKey, TValue> where TKey : IOrderedNode {

        public SortedMap(IBinder binder) : base(new KeyComparer(binder)) { }

        
        public ICollection<TKey> GetKeys()
        {
            return Keys;
        }


        public ICollection<TValue> GetValues()
        {
            return Values;
        }


        public sealed class KeyComparer : IComparer<TKey>
        {
            private IBinder binder;

            public KeyComparer(IBinder value) {
                binder = value;
            }

            public int Compare(TKey first, TKey second) {
                // A null first key sorts before any non-null key, and two nulls compare equal.
                // Otherwise the first key's CompareWith decides, including when only the second is
                // null.
                return first == null ? (second == null ? 0 : -2147483647) : first.CompareWith(second, binder);
            }
        }
    }


	internal class OrderedBucketMap : SortedMap<INodeSequence, INodeListWithFlags>, INodeMap, IKeyedCollection<INodeSequence, INodeListWithFlags>
	{
        /// <summary>
        /// Static, so every map shares the same sentinel instance for null keys.
        /// </summary>
        private static NamedNode nullKey = new NullKey();


        public OrderedBucketMap(IBinder binder) : base(binder) { }


        public void AddIfAbsent(INodeSequence key, INodeListWithFlags value)
        {
            if (key == null) { key = nullKey; }
            // An existing entry is never overwritten; the first value added for a key is kept.
            if (!ContainsKey(key)) { Add(key, value); }
        }


        public INodeListWithFlags FindValue(INodeSequence key)
        {
            if (key == null) { key = nullKey; }
            return !ContainsKey(key) ? null : Lookup(key);
        }


        public void RemoveAll(ElementList<INodeSequence> removed)
        {
            // A null list removes every entry, not none.
            if (removed == null) { Clear(); return; }
            foreach (INodeSequence key in removed.Iterate()) { Remove(key); }
        }


        public bool IsEmpty()
        {
            return Count == 0;
        }


        private sealed class NullKey : NamedNode
        {
            public NullKey() : base("pseudonull", null) { }

            public override int GetHashCode() {
                int hash = 0;
                return hash;
            }
        }
    }

}
