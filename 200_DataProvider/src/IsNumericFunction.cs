/*
 * Implements ISNUMERIC with a character scan instead of number parsing: an optional leading minus
 * followed by digits with at most one dot gives 1, and anything else gives 0.
 */
using System;
namespace DataProvider {
    internal class IsNumericFunction : ScalarFunction {
        public IsNumericFunction() : base("ISNUMERIC", 11, 1, 1) { }

        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            string s = Functions.VN(args[0], null);

            // Null or empty text gives 0. Leading zeros are allowed, so "0", "0.5" and "-0"
            // give 1.
            if (s == null || s.Length == 0) {
                return 0;
            }

            bool decimalFlag = false;

            // Only a leading minus is skipped, so "-" or "." alone gives 1, while "+5", "1e5",
            // "1,000" or a second dot gives 0.
            for (int i = s.StartsWith("-") ? 1 : 0; i < s.Length; i++) {
                if (s[i] == '.') {
                    if (!decimalFlag) {
                        decimalFlag = true;
                    }
                    else {
                        return 0;
                    }
                }
                else if (!char.IsDigit(s[i])) {
                    return 0;
                }
            }

            return 1;
        }
    }
}
