/*
 * List of XMP items carrying two integer codes and a sequential id; AQ flattens nested XMM items
 * into it. baseCode is fixed at construction and later folded with another list's code by Af,
 * currentCode is set by AN, and copies made by eA keep both codes.
 */
namespace ks230A {
    internal class XMj : PjN<XMP>, XMM {
        private int baseCode;
        private int currentCode = 0;
        /// <summary>
        /// Drawn from a static counter, so ids follow construction order.
        /// </summary>
        private int instanceId = instanceCount++;
        public XMj(int code)
            : base() {
            this.baseCode = code;
            this.currentCode = code;
        }
        protected XMj(XMM source)
            : base() {
            foreach (XMP item in source) {
                AQ(item);
            }
            this.baseCode = source.eJ();
            this.currentCode = source.eT();
        }
        public int eJ() {
            int result = this.baseCode;
            return result;
        }
        public int eT() {
            int result = this.currentCode;
            return result;
        }
        public void AN(int code) {
            this.currentCode = code;
        }
        protected virtual XMj ew() {
            XMj copy = new XMj((XMM)this);
            return copy;
        }
        public XMM eA() {
            XMM copy = ew();
            return copy;
        }
        public virtual void AQ(XMP item) {
            if (item is XMM) {
                // Only one level is flattened: the nested list's elements are added, not the list
                // itself.
                foreach (XMP element in (XMM)item) {
                    this.Add(element);
                }
            }
            else {
                this.Add(item);
            }
        }
        public void AD(XMP item) {
            n(0, item);
        }
        public override int GetHashCode() {
            // Each element adds 31 times the running hash plus its own code, with null counting as
            // 0.
            int hash = 1;
            using (lXr<XMP> iterator = n()) {
                while (iterator.MoveNext()) {
                    object element = iterator.get_Current();
                    hash = 31 * hash + ((element == null) ? 0 : element.GetHashCode());
                }
            }
            int result = hash;
            return result;
        }
        private long Mix(long value) {
            long squared;
            if (value < Modulus) {
                squared = (value * value) % Modulus;
                // Values below the modulus are squared modulo it; values past half the modulus
                // yield the modulus minus the square, and values at or above it pass through
                // unchanged.
                return (value <= Modulus / 2) ? squared : (Modulus - squared);
            }
            else {
                return value;
            }
        }
        public void Af(XMM source) {
            foreach (XMP item in source) {
                this.AQ(item);
            }
            // For a source.eJ() of 2: Mix(2)=4, then Mix(1000004)=3575588504, which wraps to
            // -719378792 when cast to int in an unchecked context.
            this.baseCode += (int)this.Mix(this.Mix(source.eJ()) + 1000000L);
        }
        public object wL() {
            object result = GetHashCode();
            return result;
        }
        public int eI() {
            int result = this.instanceId;
            return result;
        }
        private static int instanceCount = 0;
        private static long Modulus = 4294967291L;
    }
}
