/*
 * Builds the rsb:null statement with the same attributes as rsb:notnull (attr, action, item), but
 * sets m to "null". There is no jO override here, so evaluation belongs to CJm.
 */
using System;

namespace dlo150p
{
    /*
     * <rsb:null>
     *   <statements>
     * </rsb:null>
     */
    internal sealed class ChC : CJm
    {
        public ChC(Cxe b)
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
                    // A second 'attr' replaces the first, since each match overwrites V.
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
                // Construction stops at the first name that matches none of the three above.
                throw new Cad("rsb:notexist",
                                "Unknown attribute " + sName + ".", this.bxi);
            }

            //"null" is evaluation and control statement here
            this.m = "null";

            //"attr" or "item" MUST be specified here
            if (this.V == null && this.f == null)
            {
                // 'attr' or 'item' is needed. An element with only 'action', or with no
                // attributes, is rejected.
                throw new Cad("rsb:null",
                                "Attribute 'attr' must be specified for rsb:null.", this.bxi);
            }
        }
    }
}
