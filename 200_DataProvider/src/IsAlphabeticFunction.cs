/*
 * Implements ISALPHABETIC. It returns 1 when the text is non-empty and every character passes
 * char.IsLetter, and 0 for null, empty text, or text with any digit, space or symbol.
 */
namespace DataProvider {
    internal class IsAlphabeticFunction : ScalarFunction {
        public IsAlphabeticFunction() : base("ISALPHABETIC", 11, 1, 1) { }

        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            string s = Functions.VN(args[0], null);

            if (s == null || s.Length == 0) {
                return 0;
            }

            for (int i = 0; i < s.Length; i++) {
                if (!char.IsLetter(s[i])) {
                    return 0;
                }
            }

            return 1;
        }
    }
}
