/*
 * Maps entry-list keys to child buckets, ordered by the context-aware key comparer. Null keys are
 * stored under one shared pseudo-null key, so Add2 and Find treat null like any other key.
 */
namespace DataProvider {
    using System;

    internal class ExpressionMap
     : SortedKeyDictionary<IEntryList, IChildBucket>
     , IBucketMap
     , IMultiMap<IEntryList, IChildBucket>
     {
        private static RowSetExpr
        pseudoNull = new ExpressionMap.PseudoNullKey();
        public ExpressionMap(ICompilationContext context) : base(context)
        {
        }

        public void Add2(IEntryList key, IChildBucket bucket)
        {
            if (key == null)
            {
                key = ExpressionMap.pseudoNull;
            }
            // An existing key keeps its first bucket; a later Add2 for the same key, including
            // another null key, is ignored.
            if (!this.ContainsKey(key))
            {
                this.Add(key, bucket);
                return;
            }
        }

        public IChildBucket
        Find(IEntryList key)
        {
            IChildBucket bucket;
            if (key == null)
            {
                key = ExpressionMap.pseudoNull;
            }
            if (!this.ContainsKey(key))
            {
                bucket = null;
            }
            else
            {
                bucket = this.Get22(key);
            }
            return bucket;
        }

        public void Trim(RecordList2<IEntryList> keys)
        {
            // A null key list empties the whole map rather than removing nothing.
            if (keys == null)
            {
                this.Clear();
                return;
            }
            ItemEnumerator<IEntryList> items = keys.CreateEnumerator();
            try
            {
                while (items.MoveNext())
                {
                    IEntryList key = items.get_Current();
                    this.Remove(key);
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }
        }

        public bool IsEmptyBucket()
        {
            bool result = this.Count == 0;
            return result;
        }

        /// <summary>
        /// Key object substituted for null keys: it is named pseudonull, has no parent expression,
        /// and always hashes to 0.
        /// </summary>
        private sealed class PseudoNullKey
         : RowSetExpr
         {
            public PseudoNullKey() : base("pseudonull", (IExpression)null)
            {
            }

            public override int GetHashCode()
            {
                int result = 0;
                return result;
            }
        }
    }
}
