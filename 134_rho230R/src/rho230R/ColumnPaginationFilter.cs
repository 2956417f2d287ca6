/*
 * Holds a limit and an offset and writes them as a JSON object of type ColumnPaginationFilter.
 * Parse takes them from a parameter list by position, and Rz emits both as quoted strings.
 */
using System;

namespace rho230R
{
    internal sealed class ColumnPaginationFilter : WAM
    {
        private String limit;
        private String offset;

        public ColumnPaginationFilter(String limit, String offset)
        {
            this.limit = limit;
            this.offset = offset;
        }

        public static ColumnPaginationFilter Parse(LAQ<String> parameters)
        {
            ColumnPaginationFilter filter;

            // The list must hold exactly two entries. Entry 0 becomes the limit and entry 1 the
            // offset, and swapping them swaps the meaning in the output.
            if (parameters != null && parameters.Wa() == 2)
            {
                filter = new ColumnPaginationFilter(parameters.UO(0), parameters.UO(1));
            }
            else
            {
                throw new pA("HbaseFilter", "ColumnPaginationFilter excepted two parameters, such as ColumnPaginationFilter(limit, offset)");
            }

            return filter;
        }

        public override String Rz()
        {
            WWM builder = new WWM();
            // Both values go through KO.ju only, not KO.jo, unlike the prefix and range filters.
            builder.kW("{\"type\":\"ColumnPaginationFilter\",\"limit\":\"")
               .kW(KO.ju(this.limit))
               .kW("\" ,\"offset\":\"")
               .kW(KO.ju(offset))
               .kW("\"}");

            String result = builder.ToString();
            return result;
        }
    }
} 
