/*
 * Gives ArrayList a Java Vector-style method set, with each method delegating to the matching
 * ArrayList member. Elements hands the list to JavaVectorEnumeration, and Clone copies it into a
 * new JavaVector.
 */
namespace MelmeTro.core.j2cs {
    public class JavaVector : System.Collections.ArrayList {
        public JavaVector() {
        }

        public JavaVector(System.Collections.ICollection c) : base(c) {
        }

        public JavaVector(int capacity) : base(capacity) {
        }

        public int Size() {
            int b = Count;
            return b;
        }

        /// <summary>
        /// Trims from the end or pads with nulls. For example, with Count 5, size 3 removes indices
        /// 3 and 4, and size 7 appends two nulls. A negative size makes RemoveRange throw.
        /// </summary>
        public void SetSize(int size) {
            if (size < Count) {
                RemoveRange(size, Count - size);
            }
            while (size > Count) {
                Add(null);
            }
        }

        public virtual void InsertElementAt(object obj, int index) {
            Insert(index, obj);
        }

        public virtual void AddElement(object obj) {
            Add(obj);
        }

        public virtual void AddAll(System.Collections.ICollection c) {
            AddRange(c);
        }

        /// <summary>
        /// Takes the index first, matching Java's order. It goes through the virtual
        /// InsertElementAt so a subclass override still applies.
        /// </summary>
        public virtual void Add(int index, object obj) {
            InsertElementAt(obj, index);
        }

        /// <summary>
        /// Only replaces an existing slot and never grows the list, so the index must be below
        /// Count.
        /// </summary>
        public virtual void Set(int index, object obj) {
            SetElementAt(obj, index);
        }

        public virtual void SetElementAt(object obj, int index) {
            this[index] = obj;
        }

        /// <summary>
        /// An empty list throws rather than returning null.
        /// </summary>
        public object LastElement() {
            if (Count == 0) {
                throw new System.Exception();
            }
            object b = this[Count - 1];
            return b;
        }

        public bool IsEmpty() {
            bool b = Count == 0;
            return b;
        }

        public object ElementAt(int index) {
            object b = this[index];
            return b;
        }

        public object Get(int index) {
            object b;
            b = this[index];
            return b;
        }

        /// <summary>
        /// Removes only the first element that IndexOf matches by Equals, and returns whether one
        /// was found.
        /// </summary>
        public virtual bool RemoveElement(object obj) {
            bool found = IndexOf(obj) != -1;
            if (found) {
                RemoveAt(IndexOf(obj));
            }
            return found;
        }

        internal virtual void RemoveFrom(int b) {
            RemoveAt(b);
        }

        public JavaEnumeration Elements() {
            return new JavaVectorEnumeration(this) as JavaEnumeration;
        }

        /// <summary>
        /// Builds the text as bracketed, comma-separated elements, for example "[1,a]" for 1 and
        /// "a", or "[]" for an empty list. A null element adds nothing between its commas.
        /// </summary>
        public override string ToString() {
            System.Text.StringBuilder b = new System.Text.StringBuilder();
            b.Append('[');
            for (int c = 0; c < Count; c++) {
                if (c > 0) {
                    b.Append(',', 1);
                }
                b.Append(ElementAt(c));
            }
            b.Append(']');
            return b.ToString();
        }

        /// <summary>
        /// Shallow copy: the new list holds the same element references, so changing an element
        /// object shows in both lists.
        /// </summary>
        public override object Clone() {
            object b;
            b = new JavaVector(this);
            return b;
        }
    }
}
