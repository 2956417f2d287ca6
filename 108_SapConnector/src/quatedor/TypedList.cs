/*
 * ArrayList subclass whose accessors take and return T, casting on reads. Elements added through
 * the base ArrayList methods are not type-checked, so reading a non-T element throws
 * InvalidCastException.
 */
namespace quatedor {
    using System;
    using System.Text;
    using System.Collections;
    internal class TypedList<T> : System.Collections.ArrayList {
        public TypedList() {
        }
        public TypedList(System.Collections.ICollection c) : base(c) {
        }
        public TypedList(int c) : base(c) {
        }
        internal int a() {
            return base.Count;
        }
        internal virtual void w(T value, int index) {
            base.Insert(index, value);
        }
        internal virtual void w(T value) {
            base.Add(value);
        }
        internal virtual void D(System.Collections.ICollection values) {
            base.AddRange(values);
        }
        /// <summary>
        /// Inserts, like w(value, index), with the arguments in the other order. j(value, index)
        /// overwrites instead.
        /// </summary>
        internal virtual void D(int index, T value) {
            this.w(value, index);
        }
        internal virtual void j(T value, int index) {
            base[index] = value;
        }
        internal T j(int index) {
            return (T) base[index];
        }
        internal T x(int index) {
            return (T) base[index];
        }
        /// <summary>
        /// Removes only the first element equal to value and returns whether one was found.
        /// </summary>
        internal virtual bool y(T value) {
            int index = base.IndexOf(value);
            bool found = index != -1;
            bool result;
            if (found) {
                base.RemoveAt(base.IndexOf(value));
            }
            result = found;
            return result;
        }
        internal virtual void V(int index) {
            base.RemoveAt(index);
        }
        /// <summary>
        /// Uses each element's ToString, so the output looks like [a, b, c].
        /// </summary>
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
        /// <summary>
        /// Shallow: the new list holds the same element references.
        /// </summary>
        public override object Clone() {
            object copy = new TypedList<T>(this);
            return copy;
        }

        /// <summary>
        /// Removes and returns the element at index, and later elements shift down by one.
        /// </summary>
        public T l(int index) {
            T value = this.x(index);
            this.V(index);
            return value;
        }
    }
}
