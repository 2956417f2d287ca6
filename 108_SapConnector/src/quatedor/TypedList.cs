namespace quatedor {
    using System;
    using System.Text;
    using System.Collections;
    internal class TypedList<Tij> : System.Collections.ArrayList {
        public TypedList() {
        }
        public TypedList(System.Collections.ICollection c) : base(c) {
        }
        public TypedList(int c) : base(c) {
        }
        internal int a() {
            int count = base.Count;
            return count;
        }
        internal virtual void w(Tij value, int index) {
            base.Insert(index, value);
        }
        internal virtual void w(Tij value) {
            base.Add(value);
        }
        internal virtual void D(System.Collections.ICollection values) {
            base.AddRange(values);
        }
        internal virtual void D(int index, Tij value) {
            this.w(value, index);
        }
        internal virtual void j(Tij value, int index) {
            base[index] = value;
        }
        internal Tij j(int index) {
            Tij value = (Tij) base[index];
            return value;
        }
        internal Tij x(int index) {
            Tij value = (Tij) base[index];
            return value;
        }
        internal virtual bool y(Tij value) {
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
            string result = builder.ToString();
            return result;
        }
        public override object Clone() {
            object copy = new TypedList<Tij>(this);
            return copy;
        }

        public Tij l(int index) {
            Tij value = this.x(index);
            this.V(index);
            Tij result = value;
            return result;
        }
    }
}
