/*
 * Handles one case branch of an rsb:select. The constructor requires an rsb:select parent and
 * reads a required value expression and an optional match mode: exact, glob or regex. Matches
 * tests a selected string against the evaluated value in that mode. Hl, which the select runs once
 * Matches succeeds, calls a.i() and a.Va with the node's cbd value and then runs each child's
 * handler in order.
 */
using EvdeFen.ADO;
using System;
namespace dxo150O
{
    using dxo15620;
    internal sealed class LCi : Lxs
    {
        /// <summary>
        /// Compiled pattern for regex mode. It is built once in the constructor when M() is false;
        /// otherwise Matches rebuilds it on each call.
        /// </summary>
        private System.Text.RegularExpressions.Regex pattern;
        private LfN valueExpr;
        /// <summary>
        /// 0 exact, 1 glob, 2 regex. Exact unless the match attribute says otherwise.
        /// </summary>
        private int matchMode;
        private Lkm node;
        public LCi(Lkm a)
        {
            this.node = a;
            this.matchMode = 0;
            LOq.R(this.node.w());
            LGU attributes;
            Lkk attribute;
            string name;
            string value;
            bool valid = this.node.w().b().Equals("rsb:select");
            if (!valid)
            {
                throw new LVE("rsb:case", "rsb:case cannot be within " + this.node.w().b() + ".", this.node);
            }
            attributes = this.node.cbb.b();
            while (attributes.He())
            {
                attribute = (Lkk)attributes.HX();
                name = attribute.O();
                value = attribute.g();
                // Attribute names and match values are compared with case-sensitive Equals.
                bool skip = !name.Equals("value");
                if (!skip)
                {
                    this.valueExpr = new LfN(value, this.node);
                }
                else
                {
                    skip = !name.Equals("match");
                    if (!skip)
                    {
                        skip = !value.Equals("exact");
                        if (!skip)
                        {
                            this.matchMode = 0;
                        }
                        else
                        {
                            skip = !value.Equals("glob");
                            if (!skip)
                            {
                                this.matchMode = 1;
                            }
                            else
                            {
                                skip = !value.Equals("regex");
                                if (!skip)
                                {
                                    this.matchMode = 2;
                                }
                                else
                                {
                                    throw new LVE("rsb:case", "The attribute match can only take the values exact, glob and regex.", this.node);
                                }
                            }
                        }
                    }
                    else
                    {
                        throw new LVE("rsb:case", "Unknown attribute " + name + ".", this.node);
                    }
                }
            }
            valid = !(this.valueExpr == null);
            if (!valid)
            {
                throw new LVE("rsb:case", "Attribute value must be specified.", this.node);
            }
            // When M() is false, the value is evaluated without a context and compiled now, so a
            // value that fails to evaluate is reported when the element is built. A CodedException
            // from evaluation becomes an LVE that points at this node.
            valid = this.matchMode != 2 || this.valueExpr.M();
            if (!valid)
            {
                try
                {
                    this.pattern = new System.Text.RegularExpressions.Regex(this.valueExpr.d((LOW)null));
                }
                catch (CodedException ex)
                {
                    throw new LVE("rsb:case", ex.N(), this.node);
                }
            }
        }
        public void Hl(LOW a)
        {
            a.i();
            a.Va(this.node.cbd);
            LGY children = this.node.Y();
            LGU enumerator = children.b();
            while (enumerator.He())
            {
                Lkm child = (Lkm)enumerator.HX();
                Lxs handler = (Lxs)child.u;
                bool skip = handler == null;
                if (!skip)
                {
                    handler.Hl(a);
                }
            }
        }
        /// <summary>
        /// Tests the selected string a against this case's value, evaluated in context b.
        /// </summary>
        public bool Matches(string a, LOW b)
        {
            System.Text.RegularExpressions.Match match;
            bool matched;
            switch (this.matchMode)
            {
                case 0:
                {
                    // Exact mode uses string Equals, so "Red" does not match "red".
                    bool differs = !a.Equals(this.valueExpr.d(b));
                    if (!differs)
                    {
                        matched = true;
                    }
                    else
                    {
                        matched = false;
                    }
                    break;
                }
                case 1:
                {
                    // Glob matching is done by Lmm.V, with the string first and the pattern
                    // second.
                    matched = Lmm.V(a, this.valueExpr.d(b));
                    break;
                }
                case 2:
                {
                    // The cached pattern is reused only when M() is false. Otherwise the value is
                    // evaluated in b and compiled again.
                    bool reuse = !this.valueExpr.M() && this.pattern != null;
                    if (!reuse)
                    {
                        this.pattern = new System.Text.RegularExpressions.Regex(this.valueExpr.d(b));
                    }
                    // Regex.Match finds a match anywhere in a, so pattern "ab" accepts "xaby"; a
                    // whole-string match needs anchors in the pattern.
                    match = this.pattern.Match(a);
                    matched = match.Success;
                    break;
                }
                default:
                {
                    matched = false;
                    break;
                }
            }
            return matched;
        }
    }
}
