using System.Collections;
using System.Collections.Generic;

namespace dwo220T
{
    /** subclassable Hashtable that writes through
	* a synchronized wrapper of itself.
	*/
    class PoP<TKey, TValue>: System.Collections.Hashtable
    {
        /// <summary>
        /// Writes go through the synchronized wrapper, but reads use this table directly.
        /// </summary>
        private readonly System.Collections.Hashtable synchronizedTable;
        public PoP(){
            synchronizedTable = System.Collections.Hashtable.Synchronized(this);
        }
        /** get value by name.
	* @param name name
	* @return value for name
	*/
        public TValue H(TKey name){
            object r0 = this[name];
            TValue a0 = r0 == null ? default(TValue) : (TValue)r0;
            return a0;
        }
        /** add value with given key.
	* @param name name of item
	* @param v value to name
	* @return previous value for name
	*/
        public virtual TValue Rf(TKey name, TValue v){
            // The previous value is read before the write so it can be returned; missing or null
            // gives default.
            object r0 = this[name];
            synchronizedTable[name] = v;
            TValue a0;
            if (r0 != null) {
                a0 = (TValue)r0;
            } else {
                a0 = default(TValue);
            }
            return a0;
        }
        /** get and remove value.
	* @param name name
	* @return value for name
	*/
        public TValue e(TKey name){
            // Get and remove are two separate steps, so the pair is not atomic as a whole.
            object r0 = this[name];
            synchronizedTable.Remove(name);
            TValue a0;
            if (r0 != null) {
                a0 = (TValue)r0;
            } else {
                a0 = default(TValue);
            }
            return a0;
        }
        /** number of items.
	* @return shortcut for Count
	*/
        public int D(){
            int a0 = this.Count;
            return a0;
        }
        /** keys.
	* @return the keys
	*/
        public System.Collections.ICollection U(){
            System.Collections.ICollection a0 = this.Keys;
            return a0;
        }
        public Puz G(){
            // The keys are copied into a new list, so later changes to the table do not affect the
            // result.
            Pkg m0 = new Pkg(new System.Collections.ArrayList(this.Keys));
            Puz a0 = m0;
            return a0;
        }
        /** names. 
	*/
        public System.Collections.Generic.ICollection<TKey> p(){
            System.Collections.Generic.List<TKey> names = new System.Collections.Generic.List<TKey>();
            System.Collections.Generic.ICollection<TKey> a0;
            foreach (object item in this.Keys)
            {
                names.Add((TKey)item);
            }
            a0 = names;
            return a0;
        }
        /** values.
	*/
        public System.Collections.Generic.ICollection<TValue> r(){
            System.Collections.Generic.List<TValue> values = new System.Collections.Generic.List<TValue>();
            System.Collections.Generic.ICollection<TValue> a0;
            foreach (object item in this.Values)
            {
                values.Add((TValue)item);
            }
            a0 = values;
            return a0;
        }
        /** clone().
	* @return a new instance containing the same keys/values.
	*/
        public override object Clone(){
            PoP<TKey, TValue> a = new PoP<TKey, TValue>();
            System.Collections.IDictionaryEnumerator e = GetEnumerator();
            while (e.MoveNext())
            {
                // Entries are copied one by one into a new instance, keeping the subclass type and
                // its own synchronized wrapper.
                a.Add(e.Key, e.Value);
            }
            object copy = a;
            return copy;
        }
    }
}
