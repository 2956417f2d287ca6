/*
 * Implements LAST_YEAR with no arguments: it takes DateTimeParameterValue.s(), builds a new value
 * from that result's u(), v() and o(), applies NN(-1) to the new value and returns it.
 */
namespace QueryRewriting
{
    /// <summary>Expression LAST_YEAR implementation.</summary>
    internal class LastYearFunction : ScalarFunctionBase
    {
        public LastYearFunction()
            : base("LAST_YEAR", 6, 0, 0)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            DateTimeParameterValue date;
            DateTimeParameterValue clearTime;

            this.ValidateArgumentCount(args);
            date = DateTimeParameterValue.s();
            clearTime = new DateTimeParameterValue(date.u(), date.v(), date.o());
            clearTime.NN(-1);

            return clearTime;
        }
    }
}
