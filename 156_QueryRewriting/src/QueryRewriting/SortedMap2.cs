using System.Collections.Generic;

using QueryRewriting;

namespace QueryRewriting
{
    /// <summary>
    /// <p>Defines an extension to ComparerSortedMap which has keys forced to be of the
    /// interface type IOrderedItems</p>
    /// </summary>
    /// <typeparam name="TKey">The key type</typeparam>
    /// <typeparam name="TValue">The value type</typeparam>
    internal class SortedMap2<TKey, TValue> : ComparerSortedMap<TKey, TValue>, ITable<TKey, TValue> where TKey : IOrderedItems
    {
        // The one and only constructor - instantiates the base constructor
        public SortedMap2(IWriterCursor cursor)
            : base(new KeyComparer(cursor))
        {
        }

        public System.Collections.Generic.ICollection<TKey> GetKeys()
        {
            return Keys;
        }

        public System.Collections.Generic.ICollection<TValue> GetValues()
        {
            return Values;
        }
        public sealed class KeyComparer : System.Collections.Generic.IComparer<TKey>
        {
            private IWriterCursor cursor;

            public KeyComparer(IWriterCursor writerCursor)
            {
                cursor = writerCursor;
            }

            public int Compare(TKey x, TKey y)
            {
                // A null x sorts before any non-null y, and two nulls are equal; a null y with a
                // non-null x is passed on to CompareItems.
                return x == null ? y == null ? 0 : -2147483647 : x.CompareItems(y, cursor);
            }
        }
    }
}
