/*
 * Holds one limit string and turns it into a JSON object of type ColumnCountGetFilter. Parse
 * builds the filter from a parsed parameter list, and Rz writes it back out as text.
 */
using System;

namespace rho230R
{
    internal sealed class ColumnCountGetFilter : WAM
    {
        private String limit;

        public ColumnCountGetFilter(String limit)
        {
            this.limit = limit;
        }

        public static ColumnCountGetFilter Parse(LAQ<String> parameters)
        {
            ColumnCountGetFilter filter;

            // Exactly one parameter is accepted. A null list, or any other Wa() result, throws pA
            // and no filter is built.
            if (parameters != null && parameters.Wa() == 1)
            {
                filter = new ColumnCountGetFilter(parameters.UO(0));
            }
            else
            {
                throw new pA("HbaseFilter", "ColumnCountGetFilter excepted one parameter, such as ColumnCountGetFilter(limit)");
            }

            return filter;
        }

        public override String Rz()
        {
            WWM builder = new WWM();
            // The limit is written inside quotes after it passes through KO.ju, so the output has
            // the form {"type":"ColumnCountGetFilter","limit":"…"}.
            builder.kW("{\"type\":\"ColumnCountGetFilter\",\"limit\":\"")
               .kW(KO.ju(this.limit))
               .kW("\"}");

            String result = builder.ToString();
            return result;
        }
    }
}
