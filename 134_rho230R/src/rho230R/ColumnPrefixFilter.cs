/*
 * Carries one column prefix and writes it as a JSON object of type ColumnPrefixFilter. The prefix
 * is kept in the inherited field N rather than in a field of its own.
 */
using System;

namespace rho230R
{
    internal sealed class ColumnPrefixFilter : WAM
    {
        /// <summary>
        /// The prefix goes into the base field N, which Rz reads back.
        /// </summary>
        public ColumnPrefixFilter(String columnPrefix)
        {
            this.N = columnPrefix;
        }

        public static ColumnPrefixFilter Parse(LAQ<String> parameters)
        {
            ColumnPrefixFilter filter;

            // Only a one-entry list is accepted. A null list or any other count throws pA.
            if (parameters != null && parameters.Wa() == 1)
            {
                filter = new ColumnPrefixFilter(parameters.UO(0));
            }
            else
            {
                throw new pA("HbaseFilter", "ColumnPrefixFilter excepted one parameter, such as ColumnPrefixFilter(columnPrefix)");
            }

            return filter;
        }

        public override String Rz()
        {
            WWM builder = new WWM();
            // The prefix is passed through KO.ju and then KO.jo before it is quoted, which is the
            // same treatment the range and stop-row filters give their column values.
            builder.kW("{\"type\":\"ColumnPrefixFilter\",\"value\":\"")
               .kW(KO.jo(KO.ju(this.N)))
               .kW("\"}");

            String result = builder.ToString();
            return result;
        }
    }
}
