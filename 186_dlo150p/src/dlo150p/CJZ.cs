/*
 * Configures a CJm for the rsb:notnull tag from the element's attributes. 'attr' and 'item' become
 * CJa expressions, 'action' is kept as raw text, and m holds the kind "notnull". There is no jO
 * override here, so running the statement is left to CJm.
 */
using System;

namespace dlo150p
{
    /*
     * <rsb:notnull>
     *   <statements>
     * </rsb:notnull>
     */
    internal sealed class CJZ : CJm
    {
        public CJZ(Cxe b)
        {
            this.bxi = b;
            this.B = null;
            //Process attributes
            ListEnumerator cyrEnum = this.bxi.cpf.L();
            // Each attribute must match one of the three names. The first name that matches none
            // of them stops construction with a Cad that names it.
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
                throw new Cad("rsb:notnull",
                                "Unknown attribute " + sName + ".", this.bxi);
            }

            this.m = "notnull";

            //"attr" or "item" MUST be specified
            if (this.V == null && this.f == null)
            {
                // Either 'attr' or 'item' is enough to pass, and both may be given together.
                throw new Cad("rsb:notnull",
                                "Attribute 'attr' must be specified for rsb:notnull.", this.bxi);
            }
        }
    }
}
