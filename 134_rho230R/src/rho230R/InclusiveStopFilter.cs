/*
 * Carries one stop-row value and writes it as a JSON object of type InclusiveStopFilter. The value
 * lives in the inherited field N.
 */
using System;


namespace rho230R
{
    internal sealed class InclusiveStopFilter : WAM
    {
        public InclusiveStopFilter(String stopRow)
        {
            this.N = stopRow;
        }

        public static InclusiveStopFilter Parse(LAQ<String> parameters)
        {
            InclusiveStopFilter filter;

            // Only a one-entry list is accepted. A null list or any other count throws pA.
            if (parameters != null && parameters.Wa() == 1)
            {
                filter = new InclusiveStopFilter(parameters.UO(0));
            }
            else
            {
                throw new pA("HbaseFilter", "InclusiveStopFilter excepted one parameter, such as InclusiveStopFilter(stopRow)");
            }

            return filter;
        }

        public override String Rz()
        {
            WWM builder = new WWM();
            // The stop row goes through KO.ju and then KO.jo before it is quoted.
            builder.kW("{\"type\":\"InclusiveStopFilter\",\"value\":\"")
               .kW(KO.jo(KO.ju(this.N)))
               .kW("\"}");

            String result = builder.ToString();
            return result;
        }
    }
}
