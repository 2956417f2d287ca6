/*
 * Converts the argument to a double, with 0 as the fallback, and multiplies it by a fixed factor,
 * so 1 gives 57.29577951308232; an argument for which IsValidArgument is true gives null.
 */
namespace QueryRewriting {
    class DegreesFunction : ScalarFunctionBase {
        public DegreesFunction() : base("DEGREES", 8, 1, 1) { }
        public override object Invoke(EvaluationContext context, object[] args) {
            ValidateArgumentCount(args);
            if (this.IsValidArgument(args[0]))
                return null;
            double radians = ScalarFunctionBase.ValueConverter.ToDouble(args[0], 0d);
            return radians * 57.29577951308232;
        }
    }
}
