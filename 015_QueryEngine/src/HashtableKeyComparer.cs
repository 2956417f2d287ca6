/*
 * Orders string keys by the integer each one maps to in a Hashtable, so keys sort by their stored
 * values. The key list is filled from the table's keys.
 */
namespace QueryEngine
{
    using System;
    using System.Collections;

    internal sealed class HashtableKeyComparer : ColumnCollectionBase<String>
    {
        private Hashtable hashtable = null;

        public HashtableKeyComparer(Hashtable idx) : base(new String[0])
        {
            foreach (object obj in idx.Keys)
                this.list.Add((String)obj);
            this.hashtable = idx;
        }

        public override int Compare(String key1, String key2)
        {
            // Both keys must be in the table with int values. For values 2 and 7 the result is -1.
            int i1 = (int)this.hashtable[key1];
            int i2 = (int)this.hashtable[key2];
            if (i1 > i2)
            {
                return 1;
            }
            else if (i1 < i2)
            {
                return -1;
            }
            return 0;
        }

        protected internal override String ResolveKey(String key1)
        {
            return null;
        }
    }
}
