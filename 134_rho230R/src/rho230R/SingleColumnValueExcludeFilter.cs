/*
 * Describes a test on one family and qualifier column, made of an operator, a comparator and a
 * value, plus two flags. It writes this as a JSON object of type SingleColumnValueExcludeFilter.
 * Parse accepts a four-entry list, which takes the flag defaults, or a six-entry list that sets
 * both flags. Rz quotes the family, qualifier and value, and writes the flags as bare lowercase
 * booleans.
 */
using System;

namespace rho230R
{
    internal sealed class SingleColumnValueExcludeFilter : WAM
    {
        internal String Family;
        internal String Qualifier;
        internal String CompareOp;
        internal String ComparatorType;
        /// <summary>
        /// These defaults, false and true, match what the four-parameter form of Parse passes.
        /// </summary>
        internal bool FilterIfMissing = false;
        internal bool LatestVersionOnly = true;

        public SingleColumnValueExcludeFilter(String family, String qualifier, String compareOp, String comparatorType, String value, bool filterIfMissing, bool latestVersionOnly)
        {
            this.Family = family;
            Qualifier = qualifier;
            CompareOp = compareOp;
            ComparatorType = comparatorType;
            this.N = value;
            FilterIfMissing = filterIfMissing;
            LatestVersionOnly = latestVersionOnly;
        }

        public static SingleColumnValueExcludeFilter Parse(LAQ<String> parameters)
        {
            String comparator;
            int separatorIndex;

            // Entry 3 carries the comparator in both forms, as type:value. With no colon in it, or
            // with a count other than four or six, control reaches the throw.
            if (parameters != null)
            {
                if (parameters.Wa() == 4)
                {
                    comparator = parameters.UO(3);
                    separatorIndex = comparator.IndexOf(':');

                    if (separatorIndex != -1)
                    {
                        // Order: family, qualifier, operator, then comparator. The operator goes
                        // through WAM.J.o, and the uppercased text before the first colon goes
                        // through WAM.g.o. FilterIfMissing is false and LatestVersionOnly is true.
                        return new SingleColumnValueExcludeFilter(parameters.UO(0), parameters.UO(1), WAM.J.o(parameters.UO(2)), WAM.g.o(WWx.x(comparator, 0, separatorIndex).ToUpper()), WWx.x(comparator, separatorIndex + 1), false, true);
                    }
                }
                else if (parameters.Wa() == 6)
                {
                    comparator = parameters.UO(3);
                    separatorIndex = comparator.IndexOf(':');

                    if (separatorIndex != -1)
                    {
                        // Entries 4 and 5 become FilterIfMissing and LatestVersionOnly through
                        // KO.Rd, with false and true as the second arguments, matching the
                        // four-parameter defaults.
                        return new SingleColumnValueExcludeFilter(parameters.UO(0), parameters.UO(1), WAM.J.o(parameters.UO(2)), WAM.g.o(WWx.x(comparator, 0, separatorIndex).ToUpper()), WWx.x(comparator, separatorIndex + 1), KO.Rd(parameters.UO(4), false), KO.Rd(parameters.UO(5), true));
                    }
                }
            }

            throw new pA("HbaseFilter", "SingleColumnValueExcludeFilter expected four or six parameters, such as SingleColumnValueExcludeFilter(family, qualifier, compareOp, comparator:value)" +
                        "or SingleColumnValueExcludeFilter(family, qualifier, compareOp, comparator:value, filterIfMissing, getLatestVersionOnly)");
        }

        public override String Rz()
        {
            WWM builder = new WWM();
            // The operator and comparator type are written unmodified. The family and qualifier go
            // through KO.ju and then KO.jo. The flags come from KO.Av, lowercased and unquoted,
            // under the keys ifMissing and latestVersion.
            builder.kW("{\"type\":\"SingleColumnValueExcludeFilter\",\"op\":\"")
               .kW(CompareOp)
               .kW("\",\"family\":\"")
               .kW(KO.jo(KO.ju(this.Family)))
               .kW("\",\"qualifier\":\"")
               .kW(KO.jo(KO.ju(Qualifier)))
               .kW("\",\"ifMissing\":")
               .kW(KO.Av(FilterIfMissing).ToLower())
               .kW(",\"latestVersion\":")
               .kW(KO.Av(LatestVersionOnly).ToLower())
               .kW(",\"comparator\":{\"type\":\"")
               .kW(ComparatorType)
               .kW("\",\"value\":\"")
               .kW(ComparatorType.Equals("SubstringComparator") ? this.N : KO.jo(KO.ju(this.N)))
               .kW("\"}}");

            String result = builder.ToString();
            return result;
        }
    }
}
