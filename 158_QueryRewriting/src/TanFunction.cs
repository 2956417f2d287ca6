/*
 * Returns the tangent of the numeric argument, taken as radians by Math.Tan, through
 * ToNullableDouble; when IsValidArgument returns true, the result is null.
 */
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class TanFunction : ScalarFunctionBase
    {
        public TanFunction() : base("TAN", 8, 1, 1)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);
            if (IsValidArgument(args[0]))
                return null;
            double d = ValueConverter.pR(args[0], 0.0);
            return ToNullableDouble(System.Math.Tan(d));
        }
    }
}
