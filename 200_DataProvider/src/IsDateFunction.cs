/*
 * Implements ISDATE, which returns 1 when DateTimeParser accepts the text without throwing and 0
 * otherwise. With a non-empty format the text goes to DateTimeParser.T, otherwise to
 * DateTimeParser.q. An argument for which IsTrueValue holds, empty text, or any exception gives 0.
 */
using System;
namespace DataProvider {
    internal class IsDateFunction : ScalarFunction {
        public IsDateFunction() : base("ISDATE", 11, 1, 2) { }

        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            if (IsTrueValue(args[0])) return 0;

            string s = Functions.VN(args[0], null);
            string fmt = "";
            if (args.Length > 1) fmt = Functions.VN(args[1], null);
            if (s == null || s.Length <= 0) return 0;
            try {
                if (fmt != null && fmt.Length > 0) {
                    DateTimeParser.T(s, fmt);
                }
                else {
                    DateTimeParser.q(s);
                }
                return 1;
            }
            catch (Exception) {
                return 0;
            }
        }
    }
}
