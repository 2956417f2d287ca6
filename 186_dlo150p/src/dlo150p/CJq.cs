/*
 * Builds the rsb:equals statement. 'attr' and 'value' become CJa expressions in V and O, and
 * 'item' and 'action' are stored alongside. m is set to "equals" or "equalsignorecase" depending
 * on the 'case' attribute; no jO override is defined here.
 */
using System;
using System.Text.RegularExpressions;

namespace dlo150p
{
    /*
     * <rsb:equals>
     *   <statements>
     * </rsb:equals>
     */
    internal sealed class CJq : CJm
    {
        //Match attribute
        private string caseMode = null;

        public CJq(Cxe b)
        {
            this.bxi = b;
            this.B = null;
            //Process attributes
            ListEnumerator cyrEnum = this.bxi.cpf.L();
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
                else if (Cuo.S(sName, "action"))
                {
                    this.J = sValue;
                    continue;
                }
                else if (Cuo.S(sName, "item"))
                {
                    this.f = new CJa(sValue, this.bxi);
                    continue;
                }
                else if (Cuo.S(sName, "value"))
                {
                    this.O = new CJa(sValue, this.bxi);
                    continue;
                }
                else if (Cuo.S(sName, "case"))
                {
                    // Kept as raw text and read only after all attributes are in, so its position
                    // among them does not matter.
                    this.caseMode = sValue;
                    continue;
                }
                throw new Cad("rsb:equals",
                                "Unknown attribute " + sName + ".", this.bxi);
            }

            this.m = "equals";

            //Logic for "case" attribute to see if comparison should be case sensitive
            if (this.caseMode != null && !(!this.caseMode.ToLower().Equals("ignore") &&
                                    !this.caseMode.ToLower().Equals("insensitive")))
            {
                // Reached only when the lowercased 'case' text is "ignore" or "insensitive". For
                // example, case="Ignore" gives "equalsignorecase", while case="sensitive" or no
                // 'case' at all keeps "equals".
                this.m = "equalsignorecase";
            }

            //In this case, "attr" and "value" are required
            if (this.V == null || this.O == null)
            {
                // Unlike rsb:notnull, where 'item' alone is enough, both of these are required;
                // 'item' stays optional.
                throw new Cad("rsb:equals",
                                "Attribute 'attr' and 'value' must be specified for rsb:equal.", this.bxi);
            }
        }
    }
}
