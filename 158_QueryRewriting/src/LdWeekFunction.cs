/*
 * Implements LDWEEK: the resolved date is shifted with L by 7 - (k() + 1), then by 7 times the
 * optional second argument, and a new value is built from u(), v() and o().
 */
namespace QueryRewriting
{
    /// <summary>Expression LDWEEK implementation.</summary>
    internal class LdWeekFunction : ScalarFunctionBase
    {
        public LdWeekFunction()
            : base("LDWEEK", 5, 1, 2)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            this.ValidateArgumentCount(args);
            DateTimeParameterValue date = this.GetOrConvertNode(ctx, args[0], DateTimeParameterValue.s());
            // A k() of 0 shifts by 6 and a k() of 6 shifts by 0.
            date.L(7 - (date.k() + 1));

            if (args.Length >= 2)
            {
                date.L(7 * ValueConverter.py(args[1], 0));
            }

            DateTimeParameterValue result = new DateTimeParameterValue(date.u(), date.v(), date.o());

            return result;
        }
    }
}
