/*
 * Models a column-qualifier comparison made of an operator, a comparator type and a value, and
 * writes it as a JSON object of type QualifierFilter. Parsing and output follow the same rules as
 * the family and value filters.
 */
using System;

namespace rho230R
{
    internal sealed class QualifierFilter : WAM
    {
        private String compareOp;
        private String comparatorType;

        public QualifierFilter(String compareOp, String comparatorType, String value)
        {
            this.compareOp = compareOp;
            this.comparatorType = comparatorType;
            this.N = value;
        }

        public static QualifierFilter Parse(LAQ<String> parameters)
        {
            String comparator;
            int separatorIndex;

            // Needs exactly two entries, and entry 1 must contain a colon. Anything else reaches
            // the throw below.
            if (parameters != null && parameters.Wa() == 2)
            {
                comparator = parameters.UO(1);
                separatorIndex = comparator.IndexOf(':');

                if (separatorIndex != -1)
                {
                    // The comparator is split at its first colon only. For "regexstring:a:b" the
                    // colon index is 11, so the type call uses (0, 11) and is uppercased for
                    // WAM.g.o, and the value call starts at 12, keeping "a:b" intact.
                    return new QualifierFilter(WAM.J.o(parameters.UO(0)), WAM.g.o(WWx.x(comparator, 0, separatorIndex).ToUpper()), WWx.x(comparator, separatorIndex + 1));
                }
            }

            throw new pA("HbaseFilter", "QualifierFilter expected two parameters, such as QualifierFilter(compareOp, comparator:value)");
        }

        public override String Rz()
        {
            WWM builder = new WWM();
            builder.kW("{\"type\":\"QualifierFilter\",\"op\":\"")
               .kW(this.compareOp)
               .kW("\",\"comparator\":{\"type\":\"")
               .kW(comparatorType)
               .kW("\",\"value\":\"")
               .kW(comparatorType.Equals("SubstringComparator") ? this.N : KO.jo(KO.ju(this.N)))
               .kW("\"}}");

            String result = builder.ToString();
            return result;
        }
    }
} 
