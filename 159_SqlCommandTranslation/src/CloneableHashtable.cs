/*
 * A Hashtable whose Clone adds every key and value pair to a new CloneableHashtable; the copy
 * shares the same key and value objects.
 */
using System.Collections;
namespace SqlCommandTranslation {
    internal class CloneableHashtable : Hashtable {
        public CloneableHashtable() {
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
