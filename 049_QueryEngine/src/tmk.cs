/*
 * Sorted-dictionary helpers for the filter code. OrderedMap adds overwrite and lookup helpers.
 * ColumnKeyMap orders Record keys case-insensitively by cD() and then cw().R(). ExpressionSet
 * holds the IRelation operands that FilterExpressionBuilder inlines as constants.
 */
namespace QueryEngine {
    internal class OrderedMap<TKey, TValue> : System.Collections.Generic.SortedDictionary<TKey, TValue>
    {
        public OrderedMap()
        {
        }

        public OrderedMap(System.Collections.Generic.IComparer<TKey> comparer) : base(comparer)
        {
        }

        /// <summary>
        /// Remove ignores a missing key, so this either inserts or overwrites.
        /// </summary>
        public void SetValue(TKey key, TValue value)
        {
            Remove(key);
            Add(key, value);
        }

        public TValue GetValue(TKey key)
        {
            // Throws KeyNotFoundException when the key is absent.
            TValue value = this[key];
            return value;
        }

        public int GetCount()
        {
            int count = Keys.Count;
            return count;
        }
    }

    internal class ComparableOrderedMap<TKey, TValue> : OrderedMap<TKey, TValue>
    {
        public ComparableOrderedMap()
        {
        }

        public ComparableOrderedMap(System.Collections.Generic.IComparer<TKey> comparer) : base(comparer)
        {
        }
    }

    internal class ColumnKeyMap : ComparableOrderedMap<Record, Record>
    {
        public ColumnKeyMap() : base(comparer)
        {
        }

        private static ColumnComparer comparer = new ColumnComparer();
        public sealed class ColumnComparer : System.Collections.Generic.IComparer<Record>
        {
            public int Compare(Record left, Record right)
            {
                int nameOrder, result;
                // A Record with DV() on either side compares as -1 and never as 0, so it never
                // matches any key in lookups.
                if (left.DV() || right.DV())
                {
                    result = -1;
                }
                else
                {
                    nameOrder = IdentifierComparer.CompareIgnoreCase(left.cD(), right.cD());
                    if (nameOrder != 0)
                    {
                        result = nameOrder;
                    }
                    else
                    {
                        result = IdentifierComparer.CompareIgnoreCase(left.cw().R(), right.cw().R());
                    }
                }

                return result;
            }
        }
    }

    internal class ExpressionSet : System.Collections.Generic.HashSet<IRelation>
    {
        public ExpressionSet()
        {
        }
    }
}
