/*
 * An SOM subclass whose BX returns ",URL" and whose Bg returns an empty string. Row handling is
 * left entirely to SOM.BD.
 */
using cefs;

namespace rxo220u
{
    internal class SOR : SOM, fV
    {

        protected internal override string Bg()
        {
            string fields = "";

            return fields;
        }

        protected internal override string BX()
        {
            string fields = ",URL";

            return fields;
        }


        public override void BD(cef context)
        {
            base.BD(context);
        }
    }
}
