/*
 * An ArrayList with wrappers whose parameters are typed as T, though the inherited ArrayList
 * members still accept any object. InsertItem and SetItem take the item before the index, while
 * InsertAt takes the index first. RemoveItem drops only the first equal element and returns false
 * when there is none, and Clone returns a new TypedList that holds the same element references.
 */
using System;
using System.Collections;
using System.Text;
namespace SqlCommandTranslation {
    internal class TypedList<T> : ArrayList {
        public TypedList() {
        }

        public TypedList(ICollection a) : base(a) {
        }

        public TypedList(int a) : base(a) {
        }

        public virtual void InsertItem(T a, int b) {
            Insert(b, a);
        }

        public virtual void AddItem(T a) {
            Add(a);
        }

        public virtual void AddItems(ICollection a) {
            AddRange(a);
        }

        public virtual void InsertAt(int a, T b) {
            InsertItem(b, a);
        }

        public virtual void SetItem(T a, int b) {
            base[b] = a;
        }

        public virtual bool RemoveItem(T a) {
            int i = this.IndexOf(a);
            bool r = (i != -1);
            if (r)
            this.RemoveAt(this.IndexOf(a));
            return r;
        }

        public virtual void RemoveIndex(int a) {
            RemoveAt(a);
        }

        public override string ToString() {
            StringBuilder a = new StringBuilder();
            a.Append('[');
            for (int i = 0; i < this.Count; i++) {
                if (i > 0) {
                    a.Append(", ");
                }

                // A null element makes this throw NullReferenceException.
                a.Append(this[i].ToString());
            }

            a.Append(']');
            return a.ToString();
        }

        public override object Clone() {
            object _ =  new TypedList<T>(this);
            return _;
        }
    }
}
