/*
 * Implements HOUR: the single argument is converted with ValueConverter.pb, defaulting to a fresh
 * DateTimeParameterValue, and that value's sr() result is returned, while a true IsValidArgument
 * yields null.
 */
namespace QueryRewriting
{
    /// <summary>Expression HOUR implementation.</summary>
    internal class HourFunction : ScalarFunctionBase
    {
        public HourFunction()
            : base("HOUR", 11, 1, 1)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            this.ValidateArgumentCount(args);

            if (this.IsValidArgument(args[0]))
            {
                return null;
            }

            DateTimeParameterValue dt = ValueConverter.pb(args[0], new DateTimeParameterValue());

            return dt.sr();
        }
    }
}
