/*
 * Implements LAST_WEEK with no arguments: it takes DateTimeParameterValue.s(), builds a new value
 * from that result's u(), v() and o(), applies L(-7) to the new value and returns it.
 */
namespace QueryRewriting
{
    /// <summary>Expression LAST_WEEK implementation.</summary>
    internal class LastWeekFunction : ScalarFunctionBase
    {
        public LastWeekFunction()
            : base("LAST_WEEK", 6, 0, 0)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            DateTimeParameterValue date;
            DateTimeParameterValue clearTime;

            this.ValidateArgumentCount(args);
            date = DateTimeParameterValue.s();
            clearTime = new DateTimeParameterValue(date.u(), date.v(), date.o());
            clearTime.L(-7);

            return clearTime;
        }
    }
}
