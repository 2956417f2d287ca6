/*
 * Builds the rsb:notequals statement. 'attr' and 'value' are parsed into V and O, 'item' into f,
 * and 'action' is kept as text; m is set to "notequals". There is no 'case' attribute, so m never
 * takes a case-insensitive form.
 */
using System;

namespace dlo150p
{
    /*
     * <rsb:notequals>
     *   <statements>
     * </rsb:notequals>
     */
    internal sealed class ChS : CJm
    {
        public ChS(Cxe b)
        {
            this.bxi = b;
            this.B = null;
            //Process attributes
            ListEnumerator cyrEnum = this.bxi.cpf.L();
            // Attributes are taken in element order, and a repeated name keeps its last value.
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
                else if (Cuo.S(sName, "value"))
                {
                    this.O = new CJa(sValue, this.bxi);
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
                // Any other name, including 'case', stops construction.
                throw new Cad("rsb:notequals",
                                "Unknown attribute " + sName + ".", this.bxi);
            }

            //This statement is "notequals"
            this.m = "notequals";

            //"attr" and "value" MUST both be specified
            if (this.V == null || this.O == null)
            {
                // Both 'attr' and 'value' are needed. If either one is missing, construction
                // throws, whatever else was given.
                throw new Cad("rsb:notequals",
                                "Attribute 'attr' and 'value' must be specified for rsb:notequal.", this.bxi);
            }
        }
    }
}
