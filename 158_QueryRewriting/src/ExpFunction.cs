using System;

namespace QueryRewriting {
    /*Function EXP(numeric_expr)

Returns e raised to the power specified by numeric_expr.
		*/
    class ExpFunction : ScalarFunctionBase {
        public ExpFunction() : base("EXP", 8, 1, 1) { }
        public override object Invoke(EvaluationContext context, object[] args) {
            ValidateArgumentCount(args);
            // Get the value.
            if (this.IsValidArgument(args[0]))
                return null;
            // Attempt to convert the value to a float.
            float exponent = ScalarFunctionBase.ValueConverter.ToSingle(args[0], 1);
            // Compute the exp.
            return Math.Pow(Math.E, exponent);
        }
    }
}
