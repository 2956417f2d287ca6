/*
 * Implements LAST_MONTH with no arguments: it takes DateTimeParameterValue.s(), builds a new value
 * from that result's u(), v() and o(), applies W(-1) to the new value and returns it.
 */
namespace QueryRewriting
{
    /// <summary>Expression LAST_MONTH implementation.</summary>
    internal class LastMonthFunction : ScalarFunctionBase
    {
        public LastMonthFunction()
            : base("LAST_MONTH", 6, 0, 0)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            DateTimeParameterValue date;
            DateTimeParameterValue clearTime;

            this.ValidateArgumentCount(args);
            date = DateTimeParameterValue.s();
            clearTime = new DateTimeParameterValue(date.u(), date.v(), date.o());
            clearTime.W(-1);

            return clearTime;
        }
    }
}
