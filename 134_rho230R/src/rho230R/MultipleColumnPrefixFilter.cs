/*
 * Holds a list of column prefixes and writes them as a JSON array inside an object of type
 * MultipleColumnPrefixFilter. The list is stored as given, so later changes to it show up in Rz.
 */
using System;


namespace rho230R
{
    internal sealed class MultipleColumnPrefixFilter : WAM
    {
        public MultipleColumnPrefixFilter(LAQ<String> prefixes)
        {
            this.prefixes = prefixes;
        }

        public static MultipleColumnPrefixFilter Create(LAQ<String> prefixes)
        {
            MultipleColumnPrefixFilter filter = new MultipleColumnPrefixFilter(prefixes);
            return filter;
        }

        private LAQ<String> prefixes;

        public override String Rz()
        {
            WWM builder = new WWM();

            // The opening and closing parts are written only when the list is non-null and Wa() is
            // above 0. With no prefixes, nothing at all is passed to kW.
            if (prefixes != null && prefixes.Wa() > 0)
            {
                builder.kW("{\"type\":\"MultipleColumnPrefixFilter\",\"prefixes\":[");
            }

            for (int i = 0; prefixes != null && i < prefixes.Wa(); i++)
            {
                // Each prefix goes through KO.ju and then KO.jo and is quoted. A comma follows
                // every item except the last, so three prefixes give "a","b","c".
                builder.kW("\"").kW(KO.jo(KO.ju(prefixes.UO(i)))).kW("\"");

                if (i < prefixes.Wa() - 1)
                {
                    builder.kW(",");
                }
            }

            if (prefixes != null && prefixes.Wa() > 0)
            {
                builder.kW("]}");
            }

            String result = builder.ToString();
            return result;
        }
    }
} 
