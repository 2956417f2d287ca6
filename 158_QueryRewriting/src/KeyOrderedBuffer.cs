/*
 * Gathers key/value pairs unsorted and sorts them once, on the first request for keys or values,
 * using the IntroSorter Compare/Swap overrides. After that sort, adding more pairs throws until
 * Clear is called. Lookup by key is not supported, and both accessors return the live internal
 * lists.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;
namespace QueryRewriting
{
    internal sealed class KeyOrderedBuffer<TKey, TValue> : IntroSorter, IKeyedCollection<TKey, TValue> where TKey : IValueList
    {
        private readonly ValueList<TKey> keys;
        private readonly ValueList<TValue> values;
        private readonly IExecutionContext context;
        /// <summary>
        /// Set by the first GetKeys or GetValues call. While set, Put222 is rejected so the
        /// returned order stays valid.
        /// </summary>
        private bool sorted;
        /// <summary>
        /// Turned false by the first Put222 and not changed by Clear.
        /// </summary>
        private bool empty;
        public KeyOrderedBuffer(IExecutionContext context)
        {
            keys = new ValueList<TKey>();
            values = new ValueList<TValue>();
            this.context = context;
            this.sorted = false;
            this.empty = true;
        }
        private int CompareKeys(TKey first, TKey second)
        {
            // Nulls come first: two null keys are equal, and a null key before a non-null key
            // gives a large negative result. Other keys compare through CompareWith using the
            // execution context.
            return first == null ? second == null ? 0 : -2147483647 : first.CompareWith(second, context);
        }
        protected override int Compare(int first, int second)
        {
            return CompareKeys(keys.GetAt(first), keys.GetAt(second));
        }
        protected override void Swap(int first, int second)
        {
            TKey key = keys.GetAt(first);
            keys.SetAt(first, keys.GetAt(second));
            keys.SetAt(second, key);
            TValue value = values.GetAt(first);
            values.SetAt(first, values.GetAt(second));
            values.SetAt(second, value);
        }
        public void Put222(TKey key, TValue value)
        {
            if (this.sorted)
            {
                throw ExceptionFactory.Create(new EvdeFen.Sql.ErrorRecord("Sorted-list ordering: put after values is not supported."));
            }
            keys.Add(key);
            values.Add(value);
            this.empty = false;
        }
        /// <summary>
        /// Always throws; values can only be read in sorted order through GetValues.
        /// </summary>
        public TValue GetByKey222(TKey key)
        {
            throw ExceptionFactory.Create(new EvdeFen.Sql.ErrorRecord("Sorted-list ordering: random access by key is not supported."));
        }
        public ICollection<TValue> GetValues()
        {
            if (!this.sorted)
            {
                this.Sort(keys.Count);
                this.sorted = true;
            }
            // The internal list itself is returned, so callers see any later Clear.
            return values;
        }
        public ICollection<TKey> GetKeys()
        {
            if (!this.sorted)
            {
                this.Sort(keys.Count);
                this.sorted = true;
            }
            return keys;
        }
        public bool IsEmpty()
        {
            return this.empty;
        }
        public void Clear()
        {
            keys.Clear();
            values.Clear();
            // Clearing the sorted flag allows Put222 again for a new round of pairs.
            this.sorted = false;
        }
    }
}
