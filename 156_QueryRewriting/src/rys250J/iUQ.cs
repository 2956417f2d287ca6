/*
 * Collects capability flags and a decimal-format code from a property set when CI is called. Each
 * field keeps its default unless its property is present, and iSU.LoadSystemInfo reads the fields
 * afterwards.
 */
using System;

namespace rys250J
{
    internal sealed class iUQ : QiX
    {
        public void CI(iXU props)
        {
            string mandtFilter = props.pf("SUPPORT_MANDT_FILTER");
            if (!tQ.nd(mandtFilter))
            {
                B = tQ.ES(mandtFilter, true);
            }
            string etData = props.pf("SUPPORT_USE_ET_DATA_4_RETURN");
            if (!tQ.nd(etData))
            {
                A = tQ.ES(etData, false);
            }
            //The value of the Decimal Format Style Property
            string decimalFormat = props.pf("SapDecimalFormat");
            // Unlike the flags, this value is taken whenever it is non-null, so even an empty
            // value replaces the default and reaches LoadSystemInfo's choice of notation.
            if (decimalFormat != null)
            {
                S = decimalFormat;
            }
            //Supporting Sort
            string orderBy = props.pf("SupportOrderBy");
            if (!tQ.nd(orderBy))
            {
                k = tQ.ES(orderBy, false);
            }
            //Is there any support for sorting?
            string getSorted = props.pf("SUPPORT_GET_SORTED");
            if (!tQ.nd(getSorted))
            {
                this.d = tQ.ES(getSorted, false);
            }
        }

        public bool B = true;
        public bool A = false;
        public bool k = false;
        public bool d = false;
        public string S = "default";
    }
}
