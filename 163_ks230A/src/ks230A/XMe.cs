/*
 * Row node that forwards positions to its parent and whose equality and hashing follow its Xoe
 * context; Equals holds when rO returns 0.
 */
using System;

namespace ks230A {
    internal class XMe : XMw {
        public static string u = "ROWVALUE";
        private Xoe context;
        public XMe(string name, XMi parent, Xoe context)
            : base(name, parent) {
            this.context = context;
        }
        public XMe(Xoe context)
            : this("", (XMi)null, context) {
        }
        public override void Au(int value) {
            // With a parent, the position is stored on the parent and not here.
            bool hasParent = wG() != null;
            if (!hasParent) {
                base.Au(value);
            }
            else {
                wG().Au(value);
            }
        }
        public override bool Equals(object other) {
            bool result = rO((XMP)other, context) == 0;
            return result;
        }
        public override int GetHashCode() {
            // When context.fr() is false this falls back to the element-wise hash of the base
            // list.
            if (!context.fr()) {
                return base.GetHashCode();
            }
            int hash = 1;
            using (lXr<XMP> iterator = n()) {
                while (iterator.MoveNext()) {
                    XMP item = iterator.get_Current();
                    // Null items are skipped without multiplying, while a null value adds 0;
                    // strings hash lowercased, so "A" and "a" hash alike.
                    if (item == null) {
                        continue;
                    }
                    object value = item.wL();
                    if (value is string) {
                        value = ((string)value).ToLower();
                    }
                    hash = 31 * hash + ((value == null) ? 0 : value.GetHashCode());
                }
            }
            int result = hash;
            return result;
        }
    }
}
