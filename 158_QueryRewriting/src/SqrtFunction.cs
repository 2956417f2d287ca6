/*
 * Returns the square root of the numeric argument through ToNullableDouble; Math.Sqrt gives NaN
 * for a negative input, and IsValidArgument returning true yields null.
 */
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class SqrtFunction : ScalarFunctionBase
    {
        public SqrtFunction() : base("SQRT", 8, 1, 1)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);
            if (IsValidArgument(args[0]))
                return null;
            double d = ValueConverter.pR(args[0], 0.0);
            return ToNullableDouble(System.Math.Sqrt(d));
        }
    }
}
