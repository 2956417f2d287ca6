/*
 * Builds the rsb:check statement, whose m is "hasvalue". With 'attr' or 'item', CJm's own jO
 * handles the run. With 'value', the override here evaluates the expression itself and chooses
 * between the child statements and the B branch.
 */
using System;

namespace dlo150p
{
    /*
     * <rsb:check>
     *   <statements>
     * </rsb:check>
     */
    internal sealed class CJl : CJm
    {
        //VALUE attribute (overloads attr)
        private CJa valueExpr = null;

        public CJl(Cxe b)
        {
            this.bxi = b;
            this.B = null;
            //Process attributes
            ListEnumerator cyrEnum = this.bxi.cpf.L();
            // Attribute order does not matter. A repeated name keeps only its last value, because
            // each match overwrites the field.
            while (cyrEnum.jW())
            {
                Cxh cxh = (Cxh)cyrEnum.ji();
                string sName = cxh.r();
                string sValue = cxh.X();
                if (Cuo.S(sName, "attr"))
                {
                    this.V = new CJa(sValue, this.bxi);
                    continue;
                }
                else if (Cuo.S(sName, "item"))
                {
                    this.f = new CJa(sValue, this.bxi);
                    continue;
                }
                else if (Cuo.S(sName, "action"))
                {
                    this.J = sValue;
                    continue;
                }
                else if (Cuo.S(sName, "value"))
                {
                    this.valueExpr = new CJa(sValue, this.bxi);
                    continue;
                }
                throw new Cad("rsb:check",
                                "Unknown attribute " + sName + ".", this.bxi);
            }

            //This element is an evaluation and control statement "hasvalue".
            this.m = "hasvalue";

            //"attr" OR "value" MUST be specified
            if (this.V == null && this.valueExpr == null)
            {
                throw new Cad("rsb:check",
                                "Attribute 'attr' or 'value' must be specified for rsb:check.", this.bxi);
            }

            //Either attr or value may be specified, but not both.
            if (this.valueExpr != null && !(this.V == null && this.G == null))
            {
                throw new Cad("rsb:check",
                                "If 'value' is specified 'attr' may not be specfied in rsb:check.", this.bxi);
            }
        }

        /// <summary>
        /// When no 'value' was given, CJm's jO decides. Otherwise the value expression is evaluated
        /// against b, and its text picks the branch.
        /// </summary>
        public override void jO(ChJ b)
        {
            if (this.valueExpr == null)
            {
                base.jO(b);
            }
            else
            {
                string setName = this.valueExpr.J(b);
                // An empty result, or one that Cuo.S matches with "false", takes the else branch;
                // any other text runs the children.
                if (!setName.Equals("") && !Cuo.S(setName, "false"))
                {
                    // Children come from bxi.w() in list order. Each one whose N is a Cot runs
                    // against the same b, and a child without one is skipped.
                    ObjectList m_dsc = this.bxi.w();
                    ListEnumerator stmtsEnum = m_dsc.L();

                    while (stmtsEnum.jW())
                    {
                        Cxe child = (Cxe)stmtsEnum.ji();
                        Cot element = (Cot)child.N;
                        if (element != null)
                            element.jO(b);
                    }
                }
                else
                {
                    // B runs only if it was set, since the constructor starts it as null.
                    if (B != null)
                        B.jO(b);
                }
            }
        }
    }
}
