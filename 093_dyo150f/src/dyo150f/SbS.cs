/*
 * Implements rsb:select: the constructor requires exactly one of the value and attr attributes. qI
 * computes the selected string and runs, in document order, every rsb:case child whose D accepts
 * it. If no case ran, the rsb:default branch registered through qm runs instead.
 */
namespace dyo150f {
    internal sealed class SbS : Srr, SrD {
        private Sbe defaultBranch;
        private SFv node;
        private SPw valueExpr;
        private SPw attrExpr;

        public SbS(SFv element) {
            this.defaultBranch = null;
            this.node = null;
            this.valueExpr = null;
            this.attrExpr = null;
            this.node = element;
            Sue attrs = this.node.X.B();
            bool skip;
            while (attrs.qf()) {
                SFA attr = (SFA)attrs.qV();
                string name = attr.K();
                string value = attr.E();
                skip = !Sun.R(name, "value");
                if (!skip) {
                    this.valueExpr = new SPw(value, this.node);
                } else {
                    skip = !Sun.R(name, "attr");
                    if (!skip) {
                        this.attrExpr = new SPw(value, this.node);
                    } else {
                        throw new SrY("rsb:select", "Unknown attribute " + name + ".", this.node);
                    }
                }
            }
            skip = this.valueExpr != null || this.attrExpr != null;
            if (!skip) {
                throw new SrY("rsb:select", "The parameter value OR attr must be specified for rsb:select.", this.node);
            }
            skip = this.valueExpr == null || this.attrExpr == null;
            if (!skip) {
                throw new SrY("rsb:select", "Both value OR attr cannot be specified for rsb:select.", this.node);
            }
        }

        public void qI(SiM context) {
            bool handled = false;
            context.R();
            context.id(this.node.cho);
            string selected = null;
            string attrName;
            int dot;
            SPr item;
            SbO children;
            Sue items;
            SFv child;
            SHZ caseNode;
            bool skip = this.valueExpr == null;
            if (!skip) {
                selected = this.valueExpr.H(context);
            } else {
                // attr names an item and an attribute joined at the first dot, and the item is
                // read through context.F: in.name reads attribute name of item in. Without a dot,
                // the whole text names an attribute of context.v()'s item, since dot+1 is then 0.
                attrName = this.attrExpr.H(context);
                dot = attrName.IndexOf('.');
                skip = dot == -1;
                if (!skip) {
                    item = context.F(Sun.n(attrName, 0, dot));
                    selected = item.R(Sun.E(attrName, dot + 1));
                } else {
                    item = context.v();
                    selected = item.R(Sun.E(attrName, dot + 1));
                }
            }
            try {
                // A null selected value runs no case, so the default branch handles it.
                skip = selected == null;
                if (!skip) {
                    children = this.node.v();
                    items = children.B();
                    while (items.qf()) {
                        child = (SFv)items.qV();
                        skip = !(child.chr is SHZ);
                        if (!skip) {
                            caseNode = (SHZ)child.chr;
                            // The loop has no break, so every matching case runs. An SPe thrown
                            // inside a case ends only that case, and handled is set in finally
                            // even when another exception escapes.
                            skip = !caseNode.D(selected, context);
                            if (!skip) {
                                try {
                                    try {
                                        caseNode.qI(context);
                                    } catch (SPe) {
                                    }
                                } finally {
                                    handled = true;
                                }
                            }
                        }
                    }
                }
                skip = handled;
                if (!skip) {
                    skip = this.defaultBranch != null;
                    if (!skip) {
                    } else {
                        this.defaultBranch.qI(context);
                    }
                }
            } catch (SrZ) {
            }
        }

        /// <summary>
        /// Only an Sbe child becomes the default branch; a later one replaces an earlier one.
        /// </summary>
        public void qm(SFv child) {
            bool skip = !(child.chr is Sbe);
            if (!skip) {
                this.node.F(child);
                this.defaultBranch = (Sbe)child.chr;
            }
        }
    }
}
