/*
 * Wraps another filter and writes it as a JSON object of type SkipFilter, embedding the inner
 * filter's own Rz text unchanged under "filters".
 */
using System;

namespace rho230R
{
    internal sealed class SkipFilter : WAM
    {
        public SkipFilter(WAM filter)
        {
            this.filter = filter;
        }

        public static SkipFilter Create(WAM filter)
        {
            SkipFilter result = new SkipFilter(filter);
            return result;
        }

        private WAM filter;

        public override String Rz()
        {
            WWM builder = new WWM();
            // The inner filter's text is inserted without quotes, so it stays a nested object. A
            // null inner filter makes this call throw.
            builder.kW("{\"type\":\"SkipFilter\",\"filters\":")
                .kW(filter.Rz())
                .kW("}");

            String result = builder.ToString();
            return result;
        }
    }
}
