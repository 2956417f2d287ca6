/*
 * Implements FROM_UNIXTIME, which turns a count since 1970-01-01 UTC into a DateTimeParser. The
 * optional second argument, true by default, marks the count as seconds rather than milliseconds.
 */
using System;

namespace DataProvider {
    internal class FromUnixTimeFunction : ScalarFunction {
        public FromUnixTimeFunction()
        : base("FROM_UNIXTIME", 6, 1, 2) { }

        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            long timestamp = Functions.VO(args[0], (long)-1);
            bool inSeconds = true;
            if (args.Length > 1) {
                inSeconds = Functions.Vf(args[1], true);
            }

            if (inSeconds) {
                // Seconds become milliseconds here. For example, 86400 becomes 86400000, which
                // ToDateTime adds to the epoch to reach 1970-01-02.
                timestamp *= 1000;
            }

            DateTimeParser time = ToDateTime(timestamp);
            return time;
        }

        private DateTimeParser ToDateTime(long milliseconds) {
            try {
                DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                return new DateTimeParser(epoch.AddMilliseconds(milliseconds));
            }
            catch (Exception ex) {
                throw ErrorMessages2.CreateException("Function", ex.Message);
            }
        }
    }
}
