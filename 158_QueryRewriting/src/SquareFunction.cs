/*
 * Returns the argument times itself as a raw double, without the ToNullableDouble step that SQRT
 * and TAN use; a large enough magnitude overflows to positive infinity.
 */
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class SquareFunction : ScalarFunctionBase
    {
        public SquareFunction() : base("SQUARE", 8, 1, 1)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if(IsValidArgument(args[0]))
                return null;
            double d = ValueConverter.pR(args[0], 0.0);
            return d * d;
        }
    }
}
