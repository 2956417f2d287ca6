/*
 * Returns 1 if the first argument's text ends with the second's and 0 otherwise, comparing with
 * current-culture rules and ignoring case unless the context is case-sensitive. Returns null when
 * AllArgumentsValid(args, true) is false.
 */
using System;

namespace QueryRewriting {
    class EndsWithFunction : ScalarFunctionBase {
        public EndsWithFunction() : base("ENDSWITH", 11, 2, 2) { }
        public override object Invoke(EvaluationContext context, object[] args) {
            if (!this.AllArgumentsValid(args, true))
                return null;
            String text = ScalarFunctionBase.ValueConverter.ToStringValue(args[0], "");
            String suffix = ScalarFunctionBase.ValueConverter.ToStringValue(args[1], "");
            // An empty suffix always matches, giving 1.
            if (context.IsCaseSensitive()) {
                return text.EndsWith(suffix, StringComparison.CurrentCulture) ? 1 : 0;
            }
            return text.EndsWith(suffix, StringComparison.CurrentCultureIgnoreCase) ? 1 : 0;
        }
    }
}
