/*
 * Extends ArrayList with short-named wrappers for add, insert, set, get, remove and resize, plus a
 * ListEnumerator factory and a bracketed ToString. Every operation goes straight to the base list,
 * so no state is kept beyond it.
 */
namespace quatedor {
    using System;
    using System.Text;
    using System.Collections;
    internal class ObjectList : System.Collections.ArrayList {
        public ObjectList() {
        }
        public ObjectList(System.Collections.ICollection c) : base(c) {
        }
        public ObjectList(int c) : base(c) {
        }
        internal int x() {
            return base.Count;
        }
        /// <summary>
        /// Truncates or pads with nulls to exactly size elements. For example, with count 3, size 5
        /// adds two nulls and size 1 removes the last two.
        /// </summary>
        internal void e(int size) {
            if (size < base.Count) {
                base.RemoveRange(size, base.Count - size);
            } else {
                while (size > base.Count) {
                    base.Add(null);
                }
            }
        }
        internal virtual void e(object value, int index) {
            base.Insert(index, value);
        }
        internal virtual void j(object value) {
            base.Add(value);
        }
        internal virtual void D(System.Collections.ICollection values) {
            base.AddRange(values);
        }
        /// <summary>
        /// Same insert as e(value, index), with the arguments in the other order.
        /// </summary>
        internal virtual void j(int index, object value) {
            this.e(value, index);
        }
        /// <summary>
        /// Overwrites the element at index through T(value, index), so this is a set, not an insert
        /// like j(int, object).
        /// </summary>
        internal virtual void D(int index, object value) {
            this.T(value, index);
        }
        internal virtual void T(object value, int index) {
            base[index] = value;
        }
        /// <summary>
        /// Returns the last element without removing it. An empty list raises a plain Exception.
        /// </summary>
        internal object T() {
            object last;
            if (base.Count == 0) {
                throw new System.Exception();
            } else {
                last = base[base.Count - 1];
            }
            return last;
        }
        internal bool C() {
            return base.Count == 0;
        }
        internal object T(int index) {
            return base[index];
        }
        internal object S(int index) {
            return base[index];
        }
        /// <summary>
        /// Removes only the first element equal to value and reports whether one was found.
        /// </summary>
        internal virtual bool C(object value) {
            int index = base.IndexOf(value);
            bool found = index != -1;
            bool result;
            if (found) {
                base.RemoveAt(base.IndexOf(value));
            }
            result = found;
            return result;
        }
        internal virtual void r(int index) {
            base.RemoveAt(index);
        }
        /// <summary>
        /// The enumerator keeps a reference to this list, so changes made while enumerating affect
        /// what it returns.
        /// </summary>
        public ListEnumerator q() {
            return new ListEnumerator(this);
        }
        public override string ToString() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append('[');
            int index = 0;
            for (; index < base.Count; index++) {
                if (index > 0) {
                    builder.Append(", ");
                }
                builder.Append(base[index].ToString());
            }
            builder.Append(']');
            return builder.ToString();
        }
        public override object Clone() {
            object copy = new ObjectList(this);
            return copy;
        }
    }
}
