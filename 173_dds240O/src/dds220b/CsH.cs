/*
 * List type that keeps its items in a private List<Csv> and forwards each list operation except
 * enumeration to it, through both the generic and non-generic interfaces. It adds short aliases
 * for count, insert, get, set and add-range. kd copies the list, cloning each element that
 * implements CGU through that element's own kd and adding other elements as they are. Both
 * GetEnumerator forms return a CsR, which walks the list by index. Csk, declared here too, is an
 * abstract CGU base.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace dds220b {
    public class CsH<Csv> : System.Collections.Generic.IList<Csv>, System.Collections.Generic.ICollection<Csv>, System.Collections.Generic.IEnumerable<Csv>, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable, CGU {
        private System.Collections.Generic.List<Csv> items;
        public CsH() {
            items = new System.Collections.Generic.List<Csv>();
        }
        /// <summary>
        /// capacity only presizes the inner list, so Q() is still 0 afterwards.
        /// </summary>
        public CsH(int capacity) {
            items = new System.Collections.Generic.List<Csv>(capacity);
        }
        public void Add(Csv item) {
            items.Add(item);
        }
        public void e(int index, Csv item) {
            items.Insert(index, item);
        }
        /// <summary>
        /// Items are appended in the collection's enumeration order. A null collection makes
        /// AddRange throw ArgumentNullException.
        /// </summary>
        public void V(ICollection<Csv> collection) {
            items.AddRange((System.Collections.Generic.IEnumerable<Csv>) collection);
        }
        public Csv D(int index) {
            Csv item = this[index];
            return item;
        }
        public void o(int index, Csv item) {
            this[index] = item;
        }
        public virtual object kd() {
            // The copy is presized to the current count. For a list [a, b] where a implements CGU
            // and b does not, the copy holds a.kd() cast back to Csv and the same b. A kd result
            // of another type makes the cast throw.
            CsH<Csv> copy = new CsH<Csv>(this.Q());
            foreach (Csv item in this) {
                object value = item;
                // The test is made on the runtime value, so null elements fail it and are copied
                // as null.
                if (value is CGU) {
                    copy.Add((Csv) ((CGU) value).kd());
                } else {
                    copy.Add(item);
                }
            }
            object result = copy; return result;
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            System.Collections.IEnumerator enumerator = t(); return enumerator;
        }
        System.Collections.Generic.IEnumerator<Csv> System.Collections.Generic.IEnumerable<Csv>.GetEnumerator() {
            System.Collections.Generic.IEnumerator<Csv> enumerator = t();
            return enumerator;
        }
        public CsR<Csv> t() {
            CsR<Csv> enumerator = new CsR<Csv>(this);
            return enumerator;
        }
        public Csv this[int index] {
            get {
                Csv item = items[index];
                return item;
            }
            set {
                items[index] = value;
            }
        }
        public int Q() {
            int count = items.Count;
            return count;
        }
        /// <summary>
        /// Items are copied one by one through D, in index order, into an array sized by Q(). Three
        /// items give an array of length 3 with item 0 first.
        /// </summary>
        public Csv[] M(Type elementType) {
            Csv[] array = new Csv[this.Q()]; int index;
            for (index = 0; index < this.Q(); index++) {
                array[index] = D(index);
            }
            Csv[] result;
            result = array; return result;
        }
        public bool Contains(Csv item) {
            bool result = items.Contains(item);
            return result;
        }
        public virtual void Clear() {
            items.Clear();
        }
        public int IndexOf(Csv item) {
            int result = items.IndexOf(item);
            return result;
        }
        public int Count {
            get {
                int count = Q();
                return count;
            }
        }
        public void RemoveAt(int index) {
            items.RemoveAt(index);
        }
        public void CopyTo(Csv[] array, int arrayIndex) {
            items.CopyTo(array, arrayIndex);
        }
        /// <summary>
        /// The non-generic IList members below use the inner List's own IList implementation, so
        /// adding or setting an object of the wrong type throws just as it would on List&lt;T&gt;.
        /// </summary>
        bool System.Collections.IList.IsReadOnly {
            get{
                bool result = ((System.Collections.IList) items).IsReadOnly; return result;
            }
        }
        bool System.Collections.IList.IsFixedSize {
            get {
                bool result = ((System.Collections.IList) items).IsFixedSize; return result;
            }
        }
        object System.Collections.IList.this[int index] {
            get {
                object item = ((System.Collections.IList) items)[index];
                return item;
            }
            set {
                ((System.Collections.IList) items)[index] = value;
            }
        }
        void System.Collections.IList.Remove(object item) {
            ((System.Collections.IList) items).Remove(item);
        }
        void System.Collections.IList.Insert(int index, object item) {
            ((System.Collections.IList) items).Insert(index, item);
        }
        int System.Collections.IList.IndexOf(object item) {
            int result = ((System.Collections.IList) items).IndexOf(item);
            return result;
        }
        bool System.Collections.IList.Contains(object item) {
            bool result = ((System.Collections.IList) items).Contains(item);
            return result;
        }
        int System.Collections.IList.Add(object item) {
            int result = ((System.Collections.IList) items).Add(item);
            return result;
        }
        void System.Collections.ICollection.CopyTo(System.Array array, int index) {
            ((System.Collections.ICollection) items).CopyTo(array, index);
        }
        bool System.Collections.ICollection.IsSynchronized {
            get {
                bool result = ((System.Collections.ICollection) items).IsSynchronized; return result;
            }
        }
        object System.Collections.ICollection.SyncRoot {
            get {
                object result = ((System.Collections.ICollection) items).SyncRoot; return result;
            }
        }
        bool System.Collections.Generic.ICollection<Csv>.IsReadOnly {
            get {
                bool result = ((System.Collections.Generic.ICollection<Csv>) items).IsReadOnly; return result;
            }
        }
        public void Insert(int index, Csv item) {
            items.Insert(index, item);
        }
        public bool Remove(Csv item) {
            bool result = items.Remove(item);
            return result;
        }
    }
    /// <summary>
    /// Enumerator over a CsH that reads list[index] on each MoveNext instead of using
    /// List&lt;T&gt;'s enumerator. Changes made to the list during enumeration therefore raise no
    /// error. An item added past the current index is reached, and removing an item at or before it
    /// shifts the rest so one is skipped.
    /// </summary>
    public class CsR<CsE> : System.Collections.Generic.IEnumerator<CsE>, System.IDisposable, System.Collections.IEnumerator {
        private CsH<CsE> list; private int index; private CsE current;
        public CsR(CsH<CsE> list) {
            this.list = list;
            // index starts at -1 so the first MoveNext lands on 0. Current is default(CsE) until
            // then.
            index = -1;
            this.current = default(CsE);
        }
        public bool MoveNext() {
            bool result;
            // index advances even past the end, and current keeps the last item read. On an empty
            // list the first call sets index to 0, the test 0 < 0 fails, and the call returns
            // false with current still default.
            int next; index = next = index + 1;
            bool inRange = next < list.Q();
            if (!inRange) {
                result = false;
            } else {
                this.current = list[index]; result = true;
            }
            return result;
        }
        /// <summary>
        /// Reset rewinds index only. current keeps the last item until the next successful
        /// MoveNext.
        /// </summary>
        public void Reset() {
            index = -1;
        }
        void System.IDisposable.Dispose() {
            
        }
        public CsE Current {
            get {
                CsE result = this.current; return result;
            }
        }
        object System.Collections.IEnumerator.Current {
            get {
                object result = (object) this.Current; return result;
            }
        }
    }
    /// <summary>
    /// Abstract CGU base: each subclass must supply kd, which meets the CGU contract, rr, which
    /// takes another Csk, and nG and nq.
    /// </summary>
    public abstract class Csk : CGU {
        public abstract bool nG();
        public abstract Cfk nq();
        public abstract object kd();
        protected abstract void rr(Csk source);
        protected Csk() {
            
        }
    }
}
