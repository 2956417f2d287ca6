/*
 * Registers two option sets with P under the keys true and false, differing only in the value
 * stored for XEI 35. The other ten entries repeat the static defaults in CSH. CB returns lQ.mC
 * applied to the UsePagination value read through CA().mQ.
 */
using System;


namespace fx200S {
    internal class CSU: XXF {
        /// <summary>
        /// Both sets leave out the XEI 29 and 75 entries that CSH sets; keep the shared values here
        /// and in CSH matching when one changes.
        /// </summary>
        public override void pZ() {
            XKZ trueOptions = new XKZ();
            trueOptions.a((XEI)35, true);
            trueOptions.a((XEI)74, new String[] {"dd/MM/yyyy'T'hh:mm:sszzz"});
            trueOptions.a((XEI)64, Xlb.blu);
            trueOptions.a((XEI)140, "*");
            trueOptions.a((XEI)1, false);
            trueOptions.a((XEI)5, false);
            trueOptions.a((XEI)56, true);
            trueOptions.a((XEI)97, false);
            trueOptions.a((XEI)52, true);
            trueOptions.a((XEI)58, new String[] {"Workbook"});
            trueOptions.a((XEI)83, typeof(CSl));
            P("true", trueOptions);
            XKZ falseOptions = new XKZ();
            falseOptions.a((XEI)35, false);
            falseOptions.a((XEI)74, new String[] {"dd/MM/yyyy'T'hh:mm:sszzz"});
            falseOptions.a((XEI)64, Xlb.blu);
            falseOptions.a((XEI)140, "*");
            falseOptions.a((XEI)1, false);
            falseOptions.a((XEI)5, false);
            falseOptions.a((XEI)56, true);
            falseOptions.a((XEI)97, false);
            falseOptions.a((XEI)52, true);
            falseOptions.a((XEI)58, new String[] {"Workbook"});
            falseOptions.a((XEI)83, typeof(CSl));
            P("false", falseOptions);
        }

        protected internal override String CB() {
            String value = lQ.mC(CA().mQ("UsePagination"));
            return value;
        }
    }
}
