/*
 * Describes a test on one family and qualifier column, made of an operator, a comparator type and
 * a value, plus FilterIfMissing and LatestVersionOnly flags. It writes this as a JSON object of
 * type SingleColumnValueFilter. The filter is built either by Parse, from a four- or six-entry
 * parameter list, or with the empty constructor followed by the setters. On the setter path,
 * ComparatorType and CompareOp must be set before Rz, because Rz writes the operator as is and
 * calls Equals on the comparator type. Output quotes the family, qualifier and value, and writes
 * both flags as bare lowercase booleans.
 */
using System;

namespace rho230R
{
    internal sealed class SingleColumnValueFilter : WAM
    {
        internal String Family;
        internal String Qualifier;
        internal String CompareOp;
        internal String ComparatorType;
        /// <summary>
        /// These defaults, false and true, are what the empty constructor leaves and what the
        /// four-entry form of Parse passes explicitly.
        /// </summary>
        internal bool FilterIfMissing = false;
        internal bool LatestVersionOnly = true;

        /// <summary>
        /// Leaves every string field null and the flags at their defaults, for use with SetColumn
        /// and the other setters.
        /// </summary>
        public SingleColumnValueFilter()
        {

        }

        public SingleColumnValueFilter(String family, String qualifier, String compareOp, String comparatorType, String value, bool filterIfMissing, bool latestVersionOnly)
        {
            this.Family = family;
            Qualifier = qualifier;
            CompareOp = compareOp;
            this.ComparatorType = comparatorType;
            base.N = value;
            FilterIfMissing = filterIfMissing;
            this.LatestVersionOnly = latestVersionOnly;
        }

        public static SingleColumnValueFilter Parse(LAQ<String> parameters)
        {
            String comparator;
            int separatorIndex;

            // Two list sizes are accepted, four and six. In both, entry 3 is the type:value
            // comparator and must contain a colon, otherwise control ends at the throw.
            if (parameters != null)
            {
                if (parameters.Wa() == 4)
                {
                    comparator = parameters.UO(3);
                    separatorIndex = comparator.IndexOf(':');

                    if (separatorIndex != -1)
                    {
                        // For family "cf", qualifier "q", operator "EQUAL" and comparator
                        // "binary:5", the colon is at index 6. The type call uses (0, 6) and is
                        // uppercased for WAM.g.o, and the value call starts at 7.
                        return new SingleColumnValueFilter(parameters.UO(0), parameters.UO(1), WAM.J.o(parameters.UO(2)), WAM.g.o(WWx.x(comparator, 0, separatorIndex).ToUpper()), WWx.x(comparator, separatorIndex + 1), false, true);
                    }
                }
                else if (parameters.Wa() == 6)
                {
                    comparator = parameters.UO(3);
                    separatorIndex = comparator.IndexOf(':');

                    if (separatorIndex != -1)
                    {
                        // Entries 4 and 5 go through KO.Rd, with false and true as the second
                        // arguments, to give FilterIfMissing and LatestVersionOnly.
                        return new SingleColumnValueFilter(parameters.UO(0), parameters.UO(1), WAM.J.o(parameters.UO(2)), WAM.g.o(WWx.x(comparator, 0, separatorIndex).ToUpper()), WWx.x(comparator, separatorIndex + 1), KO.Rd(parameters.UO(4), false), KO.Rd(parameters.UO(5), true));
                    }
                }    
            }

            throw new pA("HbaseFilter", "SingleColumnValueFilter expected four or six parameters, such as SingleColumnValueFilter(family, qualifier, compareOp, comparator:value)" +
                    "or SingleColumnValueFilter(family, qualifier, compareOp, comparator:value, filterIfMissing, getLatestVersionOnly)");
        } 

        /// <summary>
        /// Splits a "family:qualifier" column with KO.KG and takes entry 0 as the family. Qualifier
        /// changes only when a second entry exists, so "cf" alone keeps the earlier qualifier.
        /// Entries after the second are ignored.
        /// </summary>
        public void SetColumn(String column)
        {
            String[] parts = KO.KG(column, ":");
            this.Family = parts[0];

            if (parts.Length > 1)
            {
                Qualifier = parts[1];
            }
        }

        public void SetCompareOp(String compareOp)
        {
            CompareOp = compareOp;
        }

        public void SetComparatorType(String comparatorType)
        {
            this.ComparatorType = comparatorType;
        }

        public void SetFilterIfMissing(bool filterIfMissing)
        {
            FilterIfMissing = filterIfMissing;
        }

        public override String Rz()
        {
            WWM builder = new WWM();
            // The family and qualifier go through KO.ju and then KO.jo. The flags are written
            // lowercased and unquoted, so a default filter shows "ifMissing":false and
            // "latestVersion":true.
            builder.kW("{\"type\":\"SingleColumnValueFilter\",\"op\":\"")
               .kW(CompareOp)
               .kW("\",\"family\":\"")
               .kW(KO.jo(KO.ju(this.Family)))
               .kW("\",\"qualifier\":\"")
               .kW(KO.jo(KO.ju(Qualifier)))
               .kW("\",\"ifMissing\":")
               .kW(KO.Av(FilterIfMissing).ToLower())
               .kW(",\"latestVersion\":")
               .kW(KO.Av(this.LatestVersionOnly).ToLower())
               .kW(",\"comparator\":{\"type\":\"")
               .kW(this.ComparatorType)
               .kW("\",\"value\":\"")
               .kW(this.ComparatorType.Equals("SubstringComparator") ? base.N : KO.jo(KO.ju(base.N)))
               .kW("\"}}");

            String result = builder.ToString();
            return result;
        }
    }
}
