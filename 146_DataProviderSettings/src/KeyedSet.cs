/*
 * Sorted set of leaf keys that is itself a leaf, storing one shared placeholder object as every
 * value. When built with value type 16, non-empty keys are replaced by a parameter entry holding
 * their formatted text before lookup and insertion, so such keys are compared by their formatted
 * form.
 */
using DataProviderSettings;
using System;
using System.Collections.Generic;
namespace DataProviderSettings {
    /// <summary>File: DataProviderSettings.KeyedSet.cs.</summary>
    internal class KeyedSet : SortedColumnGroups<ILeaf, object>, ILeaf {
        private int valueType;
        public KeyedSet(int type) : base (new KeyedSet.KeyComparer())

        {

            valueType = type;
        }


        public virtual bool ContainsKeyOf(ILeaf key)

        {

            bool found;
            if (valueType == 16 && !key.IsEmpty()) {

                // Converts the key the same way AddIfMissing does, so a lookup finds keys that
                // were stored in formatted form.
                key = new ParameterEntry(ValueFormatter.GetInstance(false).Format(key.GetValue()));
            }

            found = ContainsKey(key);
            return found;
        }


        public void AddIfMissing(ILeaf key)

        {

            if (!ContainsKeyOf(key)) {

                if (valueType == 16 && !key.IsEmpty()) {
                    key = new ParameterEntry(ValueFormatter.GetInstance(false).Format(key.GetValue()));
                }
                // Only the keys carry meaning; the shared placeholder fills the value slot.
                AddEntry(key, Placeholder);
            }
        }


        public object GetValue()

        {

            object value = null;
            return value;
        }


        public void SetKey(object key)

        {
        }


        public void SetItem(object item)

        {
        }


        public bool IsEmpty()

        {

            // The set counts as empty when it holds no keys.
            bool empty = GetCount() == 0;
            return empty;
        }


        public int CompareTo(ILeaf other)

        {

            int result = 0;
            return result;
        }


        public int GetCurrentVersion()

        {

            int version = VersionTracker.Instance.Counter.GetValue();
            return version;
        }


        public int GetNullRank()

        {

            int rank = -99;
            return rank;
        }


        private static object Placeholder = new System.Object();
        public sealed class KeyComparer : System.Collections.Generic.IComparer<ILeaf> {

            public int Compare(ILeaf x, ILeaf y)

            {

                // Empty keys sort before all non-empty ones and equal each other; an empty x
                // against a non-empty y gives -2147483647, so the empty one comes first.
                return
                    x.IsEmpty() ? ( y.IsEmpty() ? 0: -2147483647 ) : y.IsEmpty() ? 2147483647 : x.CompareTo(y);
            }
        }
    }
}
