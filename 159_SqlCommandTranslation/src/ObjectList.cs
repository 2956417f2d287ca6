/*
 * An ArrayList with named wrappers for insert, add, set and remove. InsertItem and SetItem take
 * the object first and the index second, while InsertAt and SetAt take the index first; each pair
 * ends in the same ArrayList call. ToString renders the items as "[a, b]", and Clone returns a new
 * ObjectList that holds the same element references.
 */
using System;
using System.Collections;
using System.Text;
namespace SqlCommandTranslation {
    internal class ObjectList : ArrayList {
        public ObjectList() {
        }

        public ObjectList(ICollection b) : base(b) {
        }

        public virtual void InsertItem(object b, int c) {
            Insert(c, b);
        }

        public virtual void AddItem(object b) {
            Add(b);
        }

        public virtual void AddItems(ICollection b) {
            AddRange(b);
        }

        public virtual void InsertAt(int b, object c) {
            InsertItem(c, b);
        }

        public virtual void SetAt(int b, object c) {
            SetItem(c, b);
        }

        public virtual void SetItem(object b, int c) {
            base[c] = b;
        }

        public virtual bool RemoveItem(object b) {
            // Removes only the first equal element; when there is none, it returns false and
            // leaves the list unchanged.
            int i = this.IndexOf(b);
            bool r = (i != -1);
            if (r)
            this.RemoveAt(this.IndexOf(b));
            return r;
        }

        internal virtual void RemoveIndex(int v) {
            RemoveAt(v);
        }

        public override string ToString() {
            StringBuilder b = new StringBuilder();
            b.Append('[');
            for (int i = 0; i < this.Count; i++) {
                if (i > 0) {
                    b.Append(", ");
                }

                // A null element makes this throw NullReferenceException.
                b.Append(this[i].ToString());
            }

            b.Append(']');
            return b.ToString();
        }

        public override object Clone() {
            object _ =  new ObjectList(this);
            return _;
        }
    }
}
