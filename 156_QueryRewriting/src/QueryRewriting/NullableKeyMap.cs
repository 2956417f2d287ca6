/*
 * Maps ISortedItemList keys to ISortedList values in a SortedMap2, storing a null key under one
 * shared PseudoNullKey so that null can act as a key. PutEntry keeps the first value for a key and
 * ignores later ones, and GetEntry returns null for a missing key. SetKeys clears the whole map
 * when given null and otherwise removes the listed keys.
 */
using QueryRewriting;

namespace QueryRewriting
{
    /// <summary>
    /// <p>Maps one key to one value; a null key is stored under a
    /// pseudo null key.</p>
    /// </summary>

    internal class NullableKeyMap: SortedMap2<ISortedItemList, ISortedList>, ITableNode
    {
        private static KeyBase pseudoNull = new PseudoNullKey();

        public NullableKeyMap(IWriterCursor cursor)
            : base(cursor)
        {

        }

        public void PutEntry(ISortedItemList key, ISortedList value)
        {
            if (key == null)
                key = pseudoNull;
            if (!ContainsKey(key))
                Add(key, value);
        }

        public ISortedList GetEntry(ISortedItemList key)
        {
            if (key == null)
                key = pseudoNull;
            return !ContainsKey(key) ? null : GetValue22(key);
        }

        public void SetKeys(ResultList<ISortedItemList> keys)
        {
            if (keys == null)
                Clear();
            else
                foreach (ISortedItemList key in keys)
                    Remove(key);
        }

        public bool HasEntries()
        {
            return Count == 0;
        }
        // A pseudo null object
        private sealed class PseudoNullKey : KeyBase
        {
            public PseudoNullKey() : base("pseudonull", (ITreeNode)null)
            {
            }

            public override int GetHashCode()
            {
                return 0;
            }
        }
    }
}
