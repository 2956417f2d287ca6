/*
 * Models a cell-value comparison made of an operator, a comparator type and a value, and writes it
 * as a JSON object of type ValueFilter. Parse reads the operator from the first parameter and
 * splits the second at its first colon into type and value.
 */
using System;


namespace rho230R
{
    internal sealed class ValueFilter : WAM
    {
        private String compareOp;
        private String comparatorType;

        public ValueFilter(String compareOp, String comparatorType, String value)
        {
            this.compareOp = compareOp;
            this.comparatorType = comparatorType;
            this.N = value;
        }

        public static ValueFilter Parse(LAQ<String> parameters)
        {
            String comparator;
            int separatorIndex;

            // Needs exactly two entries, with a colon in entry 1. Otherwise control falls through
            // to the throw.
            if (parameters != null && parameters.Wa() == 2)
            {
                comparator = parameters.UO(1);
                separatorIndex = comparator.IndexOf(':');

                if (separatorIndex != -1)
                {
                    // With "substring:abc" the colon is at index 9. The type call uses (0, 9) and
                    // is uppercased before WAM.g.o, and the value call starts at 10. The operator
                    // goes through WAM.J.o.
                    return new ValueFilter(WAM.J.o(parameters.UO(0)), WAM.g.o(WWx.x(comparator, 0, separatorIndex).ToUpper()), WWx.x(comparator, separatorIndex + 1));
                }
            }

            throw new pA("HbaseFilter", "ValueFilter expected two parameters, such as ValueFilter(compareOp, comparator:value)");
        }

        public override String Rz()
        {
            WWM builder = new WWM();
            builder.kW("{\"type\":\"ValueFilter\",\"op\":\"")
               .kW(compareOp)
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
