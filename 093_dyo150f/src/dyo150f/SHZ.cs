/*
 * Handles an rsb:case element. The constructor checks that the parent is rsb:select, reads the
 * value expression and match mode, and compiles a fixed regex once. D tests a selected value
 * against the case and qI runs the case's children; the selecting element calls D and then qI for
 * each match.
 */
namespace dyo150f {
    internal sealed class SHZ : Srr {
        private System.Text.RegularExpressions.Regex pattern;
        private SPw valueExpr;
        /// <summary>
        /// 0 means exact (the default), 1 means glob and 2 means regex.
        /// </summary>
        private int matchMode;
        private SFv node;
        internal static byte[] w;

        /// <summary>
        /// Any attribute other than value and match throws, and so does a missing value. In regex
        /// mode, a value expression whose C() is false is evaluated here with a null context and
        /// compiled; an Srj from that evaluation becomes SrY with its message.
        /// </summary>
        public SHZ(SFv element) {
            this.pattern = null;
            this.valueExpr = null;
            this.node = null;
            this.node = element;
            this.matchMode = 0;
            SHS.S(this.node.D());
            Sue attrs;
            SFA attr;
            string name;
            string value;
            bool skip = this.node.D().x().Equals("rsb:select");
            if (!skip) {
                throw new SrY("rsb:case", "rsb:case cannot be within " + this.node.D().x() + ".", this.node);
            }
            attrs = this.node.X.B();
            while (attrs.qf()) {
                attr = (SFA)attrs.qV();
                name = attr.K();
                value = attr.E();
                skip = !name.Equals("value");
                if (!skip) {
                    this.valueExpr = new SPw(value, this.node);
                } else {
                    skip = !name.Equals("match");
                    if (!skip) {
                        skip = !value.Equals("exact");
                        if (!skip) {
                            this.matchMode = 0;
                        } else {
                            skip = !value.Equals("glob");
                            if (!skip) {
                                this.matchMode = 1;
                            } else {
                                skip = !value.Equals("regex");
                                if (!skip) {
                                    this.matchMode = 2;
                                } else {
                                    throw new SrY("rsb:case", "The attribute match can only take the values exact, glob and regex.", this.node);
                                }
                            }
                        }
                    } else {
                        throw new SrY("rsb:case", "Unknown attribute " + name + ".", this.node);
                    }
                }
            }
            skip = !(this.valueExpr == null);
            if (!skip) {
                throw new SrY("rsb:case", "Attribute value must be specified.", this.node);
            }
            skip = this.matchMode != 2 || this.valueExpr.C();
            if (!skip) {
                try {
                    this.pattern = new System.Text.RegularExpressions.Regex(this.valueExpr.H(null));
                } catch (Srj ex) {
                    throw new SrY("rsb:case", ex.S(), this.node);
                }
            }
        }

        /// <summary>
        /// R and then id with the node's cho are applied to the context before the children run in
        /// order; children with no runner attached are skipped.
        /// </summary>
        public void qI(SiM context) {
            context.R();
            context.id(this.node.cho);
            SbO children = this.node.v();
            Sue items = children.B();
            while (items.qf()) {
                SFv child = (SFv)items.qV();
                Srr runner = (Srr)child.chr;
                bool skip = runner == null;
                if (!skip) {
                    runner.qI(context);
                }
            }
        }

        /// <summary>
        /// Exact mode compares with String.Equals, so case matters, and glob mode delegates to
        /// Scv.i. Regex mode uses Regex.Match, which is unanchored, so pattern b matches abc. The
        /// pattern is rebuilt from the current context on every call when C() is true, or when none
        /// was compiled yet.
        /// </summary>
        public bool D(string value, SiM context) {
            System.Text.RegularExpressions.Match match;
            bool matched;
            int mode = this.matchMode;
            bool skip;
            switch (mode) {
                case 0:
                    skip = !value.Equals(this.valueExpr.H(context));
                    if (!skip) {
                        matched = true;
                    } else {
                        matched = false;
                    }
                    break;
                case 1:
                    matched = Scv.i(value, this.valueExpr.H(context));
                    break;
                case 2:
                    skip = !this.valueExpr.C() && this.pattern != null;
                    if (!skip) {
                        this.pattern = new System.Text.RegularExpressions.Regex(this.valueExpr.H(context));
                    }
                    match = this.pattern.Match(value);
                    matched = match.Success;
                    break;
                default:
                    matched = false;
                    break;
            }
            return matched;
        }
    }
}
