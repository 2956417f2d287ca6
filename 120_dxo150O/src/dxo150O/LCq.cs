/*
 * Implements rsb:select. The value to test comes from exactly one of a value expression or an attr
 * expression that names an item attribute. Hl runs every LCi child whose Matches accepts that
 * value, in child order. If none matches, it runs the LCU default that He registered.
 */
using EvdeFen.ADO;
using System;
namespace dxo150O
{
    using dxo15620;
    internal sealed class LCq : Lxs, LVV
    {
        /// <summary>
        /// Default branch registered by He. Hl runs it only when no case matched.
        /// </summary>
        private LCU defaultCase;
        private Lkm node;
        private LfN valueExpr;
        private LfN attrExpr;
        public LCq(Lkm a)
        {
            this.node = a;
            LGU attributes = this.node.cbb.b();
            bool skip;
            while (attributes.He())
            {
                Lkk attribute = (Lkk)attributes.HX();
                string name = attribute.O();
                string value = attribute.g();
                skip = !LNG.b(name, "value");
                if (!skip)
                {
                    this.valueExpr = new LfN(value, this.node);
                }
                else
                {
                    skip = !LNG.b(name, "attr");
                    if (!skip)
                    {
                        this.attrExpr = new LfN(value, this.node);
                    }
                    else
                    {
                        throw new LVE("rsb:select", "Unknown attribute " + name + ".", this.node);
                    }
                }
            }
            // Exactly one of value or attr must be given; giving neither or both makes script
            // parsing fail.
            skip = this.valueExpr != null || this.attrExpr != null;
            if (!skip)
            {
                throw new LVE("rsb:select", "The parameter value OR attr must be specified for rsb:select.", this.node);
            }
            skip = this.valueExpr == null || this.attrExpr == null;
            if (!skip)
            {
                throw new LVE("rsb:select", "Both value OR attr cannot be specified for rsb:select.", this.node);
            }
        }
        public void Hl(LOW a)
        {
            bool handled = false;
            a.i();
            a.Va(this.node.cbd);
            string selected = null;
            string attrName;
            int dot;
            LVs item;
            LGY children;
            LGU enumerator;
            Lkm child;
            LCi caseHandler;
            bool skip = this.valueExpr == null;
            if (!skip)
            {
                selected = this.valueExpr.d(a);
            }
            else
            {
                // attr names an item attribute: "input.color" reads attribute color of item input,
                // found through a.M. Without a dot, dot+1 is 0, so the whole name is read from the
                // default item a.g().
                attrName = this.attrExpr.d(a);
                dot = attrName.IndexOf('.');
                skip = dot == -1;
                if (!skip)
                {
                    item = a.M(LNG.M(attrName, 0, dot));
                    selected = item.g(LNG.F(attrName, dot + 1));
                }
                else
                {
                    item = a.g();
                    selected = item.g(LNG.F(attrName, dot + 1));
                }
            }
            // An LVi thrown from any case or from the default ends the select quietly, and the
            // remaining cases do not run.
            try
            {
                // A null selection matches no case and goes straight to the default.
                skip = selected == null;
                if (!skip)
                {
                    children = this.node.Y();
                    enumerator = children.b();
                    // Every matching case runs, in child order; matching does not stop at the
                    // first hit. Children other than LCi are skipped.
                    while (enumerator.He())
                    {
                        child = (Lkm)enumerator.HX();
                        skip = !(child.u is LCi);
                        if (!skip)
                        {
                            caseHandler = (LCi)child.u;
                            skip = !caseHandler.Matches(selected, a);
                            if (!skip)
                            {
                                // An LVU from a case body is swallowed and the next case is still
                                // tried. handled is set in finally, so a case that throws still
                                // counts as taken.
                                try
                                {
                                    try
                                    {
                                        caseHandler.Hl(a);
                                    }
                                    catch (LVU)
                                    {
                                    }
                                }
                                finally
                                {
                                    handled = true;
                                }
                            }
                        }
                    }
                }
                skip = handled;
                if (!skip)
                {
                    skip = this.defaultCase == null;
                    if (!skip)
                    {
                        this.defaultCase.Hl(a);
                    }
                }
            }
            catch (LVi)
            {
            }
        }
        /// <summary>
        /// An LCU child is passed to node.V and kept as the default branch.
        /// </summary>
        public void He(Lkm a)
        {
            bool skip = !(a.u is LCU);
            if (!skip)
            {
                this.node.V(a);
                this.defaultCase = (LCU)a.u;
            }
        }
    }
}
