/*
 * Wraps another filter and writes it as a JSON object of type WhileMatchFilter, with the inner
 * filter's own Rz output nested unchanged under "filters".
 */
using System;


namespace rho230R
{
    internal sealed class WhileMatchFilter : WAM
    {
        public WhileMatchFilter(WAM filter)
        {
            this.filter = filter;
        }

        public static WhileMatchFilter Create(WAM filter)
        {
            WhileMatchFilter result = new WhileMatchFilter(filter);
            return result;
        }

        private WAM filter;

        public override String Rz()
        {
            WWM builder = new WWM();
            // The inner output is inserted unquoted, so it stays a nested JSON object. The wrapped
            // filter must not be null, because its Rz is called here.
            builder.kW("{\"type\":\"WhileMatchFilter\",\"filters\":")
                .kW(filter.Rz())
                .kW("}");

            String result = builder.ToString();
            return result;
        }
    }
}
