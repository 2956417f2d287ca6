/*
 * Implements ISALPHANUMERIC. It returns 1 when the text is non-empty and every character passes
 * char.IsLetterOrDigit, and 0 for null, empty text, or text with any space or punctuation.
 */
namespace DataProvider {
    internal class IsAlphanumericFunction : ScalarFunction {
        public IsAlphanumericFunction() : base("ISALPHANUMERIC", 11, 1, 1) { }

        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            string s = Functions.VN(args[0], null);

            if (s == null || s.Length == 0) {
                return 0;
            }

            for (int i = 0; i < s.Length; i++) {
                if (!char.IsLetterOrDigit(s[i])) {
                    return 0;
                }
            }

            return 1;
        }
    }
}
