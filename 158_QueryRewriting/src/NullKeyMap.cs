/*
 * Sorted keyed map from row lists to row collections that stores null keys under one shared
 * marker, so AddIfAbsent and TryGet treat null as an ordinary key. AddIfAbsent keeps the first
 * value for a key and ignores later ones. TryGet returns null when the key is absent.
 */
using System;

namespace QueryRewriting
{
    class NullKeyMap : KeyedSortedMap<IRowList, IRowCollection>, IRecordCollection, IKeyedCollection<IRowList, IRowCollection>    {

        private static IRowPair nullKey = new NullKeyMarker();
        private sealed class NullKeyMarker : IRowPair
        {
            public NullKeyMarker() : base("pseudonull", null) {}
            public override Int32 GetHashCode()
            {
                return 0;
            }
        } // class NullKeyMarker

        public NullKeyMap(IExecutionContext comparer) : base(comparer)
        {
        }
        public void AddIfAbsent(IRowList key, IRowCollection value)
        {
            if( key == null )
            {
                // null keys are stored under a shared marker
                key = NullKeyMap.nullKey;
            }
            if( !ContainsKey(key) )
            {
                Add(key,value);
            }
        }
        public IRowCollection TryGet(IRowList key)
        {
            if( key == null )
            {
                // null keys are stored under a shared marker
                key = NullKeyMap.nullKey;
            }
            // ContainsKey is checked first, so a missing key gives null without calling
            // GetByKey222.
            IRowCollection r = this.ContainsKey(key) ? (IRowCollection) GetByKey222(key) : null;
            return r;
        }
        public void RemoveRange(ValueList<IRowList> keys)
        {
            // A null list clears the whole map rather than removing nothing.
            if( keys == null )
            {
                this.Clear();
                return;
            }
            foreach (IRowList key in keys)
            {
                Remove(key);
            }
        }
        // Checks if this tuple set is 'empty?'
        public bool IsEmpty()
        {
            return this.Count == 0;
        }

    } // class NullKeyMap



}
