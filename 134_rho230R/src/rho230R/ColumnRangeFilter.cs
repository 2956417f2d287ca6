/*
 * Describes a column range by its two bounds, each with an inclusive flag, and writes it as a JSON
 * object of type ColumnRangeFilter. Parse reads the four values by position, and Rz writes the
 * column names as quoted strings and the flags as unquoted lowercase literals.
 */
using System;

namespace rho230R
{
    internal sealed class ColumnRangeFilter : WAM
    {
        private String minColumn;
        /// <summary>
        /// Both inclusive flags start as true, but the only constructor always overwrites them.
        /// </summary>
        private bool minColumnInclusive = true;
        private String maxColumn;
        private bool maxColumnInclusive = true;

        public ColumnRangeFilter(String minColumn, bool minColumnInclusive, String maxColumn, bool maxColumnInclusive)
        {
            this.minColumn = minColumn;
            this.minColumnInclusive = minColumnInclusive;
            this.maxColumn = maxColumn;
            this.maxColumnInclusive = maxColumnInclusive;
        }

        public static ColumnRangeFilter Parse(LAQ<String> parameters)
        {
            ColumnRangeFilter filter;

            // The order is fixed: minColumn, minColumnInclusive, maxColumn, maxColumnInclusive.
            // Entries 1 and 3 go through KO.Rd with true as the second argument. Any count other
            // than four throws pA.
            if (parameters != null && parameters.Wa() == 4)
            {
                filter = new ColumnRangeFilter(parameters.UO(0), KO.Rd(parameters.UO(1), true), parameters.UO(2), KO.Rd(parameters.UO(3), true));
            }
            else
            {
                throw new pA("HbaseFilter", "ColumnRangeFilter excepted four parameters, such as ColumnRangeFilter(minColumn, minColumnInclusive, maxColumn, maxColumnInclusive)");
            }

            return filter;
        }

        public override String Rz()
        {
            WWM builder = new WWM();
            // Column names go through KO.ju and then KO.jo and are quoted. The flags come from
            // KO.Av, are lowercased and are left unquoted, so they appear as bare JSON booleans.
            builder.kW("{\"type\": \"ColumnRangeFilter\",  " )
                .kW("\"minColumn\":\"")
                .kW(KO.jo(KO.ju(minColumn)))
                .kW("\",  \"minColumnInclusive\":")
                .kW(KO.Av(minColumnInclusive).ToLower())
                .kW(",  \"maxColumn\":\"")
                .kW(KO.jo(KO.ju(this.maxColumn)))
                .kW("\",  \"maxColumnInclusive\":")
                .kW(KO.Av(this.maxColumnInclusive).ToLower())
                .kW("}");

            String result = builder.ToString();
            return result;
        }
    }
} 
