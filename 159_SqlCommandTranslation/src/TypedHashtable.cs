/*
 * A Hashtable with typed Get and Replace methods. Replace stores the new value and returns the old
 * one, or default(TValue) when the key had no value. Clone returns a CloneableHashtable, so the
 * copy has no typed accessors.
 */
using System.Collections;
namespace SqlCommandTranslation {
    internal class TypedHashtable<TKey, TValue> : Hashtable {
        public TValue Get(TKey a) {
            return (TValue) base[a];
        }

        public TValue Replace(TKey a, TValue b) {
            object v = base[a];
            base[a] = b;
            return (v != null) ? (TValue) v : default(TValue);
        }

        public override object Clone() {
            CloneableHashtable o = new CloneableHashtable();
            IDictionaryEnumerator i = this.GetEnumerator();
            while (i.MoveNext()) {
                o.Add(i.Key, i.Value);
            }

            object _ =  o;
            return _;
        }
    }
}
