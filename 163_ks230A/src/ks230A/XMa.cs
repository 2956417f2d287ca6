/*
 * Abstract binary node over a left and a right XMy operand, combined by the subclass's Mx in Ae
 * and by Mr in Ar after each operand is evaluated against the same row. E and H replace an operand
 * and drop the cached operand list, so wV rebuilds it on its next call; rB swaps operands by
 * reference identity. wJ and AS walk only the operands that are present.
 */
namespace ks230A {
    internal abstract class XMa : XMk {
        private XMy left;
        private XMy right;
        /// <summary>
        /// Cached result of wV; null means it is stale or that both operands are missing.
        /// </summary>
        private PjN<XMy> operands;
        protected abstract XMP Mx(XMP p0, XMP p1);
        protected abstract XMP Mr(XMP p0, XMP p1);
        protected XMa(string name, XMi parent)
            : base(name, parent) {
        }
        internal void E(XMy operand) {
            this.left = operand;
            operands = null;
        }
        internal void H(XMy operand) {
            this.right = operand;
            operands = null;
        }
        internal XMy t() {
            XMy result = left;
            return result;
        }
        internal XMy H() {
            XMy result = right;
            return result;
        }
        public override void rB(XMy oldOperand, XMy newOperand) {
            // Both checks run, so when left and right are the same object both are replaced.
            bool matches = (object)left == (object)oldOperand;
            if (matches) {
                E(newOperand);
            }
            matches = (object)right == (object)oldOperand;
            if (matches) {
                H(newOperand);
            }
        }
        public override bool wJ() {
            // A missing operand counts as true; either operand's false makes the result false.
            bool result = (left == null || left.wJ()) && (right == null || right.wJ());
            return result;
        }
        public override void AS(Xoe context) {
            bool missing = left == null;
            if (!missing) {
                left.AS(context);
            }
            missing = right == null;
            if (!missing) {
                right.AS(context);
            }
        }
        public override PjN<XMy> wV() {
            PjN<XMy> result;
            if (operands != null) {
                result = operands;
            }
            else {
                // With neither operand set the cache stays null and wV returns null rather than an
                // empty list.
                bool missing = left == null && right == null;
                if (!missing) {
                    operands = new PjN<XMy>();
                    missing = left == null;
                    if (!missing) {
                        operands.Add(left);
                    }
                    missing = right == null;
                    if (!missing) {
                        operands.Add(right);
                    }
                }
                result = operands;
            }
            return result;
        }
        protected override XMP Ae(XMM row) {
            XaS.E(left != null && right != null);
            XMP result = Mx(left.Ax(row), right.Ax(row));
            return result;
        }
        public override XMP Ar(XMM row) {
            XaS.E(left != null && right != null);
            XMP result = Mr(left.Ar(row), right.Ar(row));
            return result;
        }
    }
}
