/*
 * Row that can hold XQP placeholders and produce one concrete row per variant through AO. AQ
 * records the largest fw() seen as the variant count. AO walks the variant indexes, skipping any
 * variant where a placeholder's fe() is true afterwards, and Ap applies the same fe() test to the
 * rows of a context.
 */
namespace ks230A {
    internal class XjF : XMw, XMz {
        private bool hasPlaceholders;
        private int variantCount = 0;
        private int variantIndex = 0;
        public XjF(bool unordered, string name, XMi parent, int[] weights, int[] nullWeights)
            : base(name, parent, unordered, weights, nullWeights) {
        }
        protected XjF(string name, XMi parent)
            : base(name, parent) {
        }
        public override void AQ(XMP item) {
            base.AQ(item);
            if (item is XQP) {
                hasPlaceholders = true;
                XQP placeholder = (XQP)item;
                int count = placeholder.fw();
                // Keeps the largest count, so placeholders with 2 and 3 variants give a count of
                // 3.
                if (this.variantCount < count) {
                    this.variantCount = count;
                }
            }
        }
        public override void rB(XMy oldChild, XMy newChild) {
            base.rB(oldChild, newChild);
            // An Xwe swapped in marks placeholders as present but leaves variantCount unchanged.
            hasPlaceholders = hasPlaceholders || (newChild is Xwe);
        }
        public override bool wD() {
            bool result = hasPlaceholders;
            return result;
        }
        public override bool wf() {
            return false;
        }
        public XMz AO(bool restart) {
            if (!wD()) {
                // Without placeholders, a restart yields this row once and any later call yields
                // null.
                return restart ? this : null;
            }
            if (restart) {
                variantIndex = 0;
            }
            if (variantIndex >= variantCount) {
                return null;
            }
            // With more than one variant, a fresh template is filled and reused across attempts;
            // otherwise the row itself is returned unchanged.
            bool copy = variantCount > 1;
            XjF template = copy ? XMw.F(X(), wM(), wG(), k(), y()) : this;
            XjF result;
            do {
                result = template;
                if (copy) {
                    result.Clear();
                }
                using (lXr<XMP> iterator = n()) {
                    while (iterator.MoveNext()) {
                        XMP item = iterator.get_Current();
                        XMP value = item;
                        if (item is XQP) {
                            XQP placeholder = (XQP)item;
                            value = placeholder.ee(variantIndex);
                            // fe() is read after ee(variantIndex), and a true result discards this
                            // variant so the loop tries the next index.
                            if (placeholder.fe()) {
                                result = null;
                                break;
                            }
                        }
                        if (copy) {
                            result.AQ(value);
                        }
                    }
                }
                variantIndex++;
            } while (variantIndex < variantCount && result == null);
            return result;
        }
        public override void Ap(Xoj context) {
            if (context == null || !wD()) {
                return;
            }
            foreach (XMz row in context.DA()) {
                foreach (XMP item in row) {
                    if ((item is XQP) && ((XQP)item).fe()) {
                        context.TQ(row).De();
                        break;
                    }
                }
            }
        }
    }
}
