/*
 * Wraps a JST that must be non-null and whose w() returns exactly 1, checked once in the
 * constructor. eR and j then read the stored value, and Equals and GetHashCode delegate to it.
 */
using System;
namespace rto200H {
    internal sealed class JYA: JYv {
        private JST value = null;
        public JYA(JST source) {
            bool valid = source != null;
            if (!valid) {
                throw new System.NullReferenceException("P is null");
            }
            // Any w() result other than 1, such as 0 or 2, is rejected.
            valid = source.w() == 1;
            if (!valid) {
                throw new System.ArgumentException("P is not positive");
            }
            value = source;
        }
        public int eR() {
            int result = value.h();
            return result;
        }
        public JST j() {
            JST result = value;
            return result;
        }
        public override bool Equals(object obj) {
            bool result;
            bool flag = !object.ReferenceEquals(null, obj);
            if (!flag) {
                result = false;
            } else {
                flag = !object.ReferenceEquals(this, obj);
                if (!flag) {
                    result = true;
                } else {
                    // Runtime types must match exactly, so the cast below cannot fail.
                    flag = obj.GetType() == GetType();
                    if (!flag) {
                        result = false;
                    } else {
                        result = value.Equals(((JYA)obj).value);
                    }
                }
            }
            return result;
        }
        public override int GetHashCode() {
            // Delegating to the wrapped value keeps hashing consistent with Equals.
            int result = value.GetHashCode();
            return result;
        }
    }
}
