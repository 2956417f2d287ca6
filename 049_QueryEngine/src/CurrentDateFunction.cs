/*
 * Returns today's date by rebuilding the current moment from its year, month and day, which drops
 * the time of day.
 */
namespace QueryEngine
{
	internal class CurrentDateFunction : FunctionBase
	{
		public CurrentDateFunction() : base("CURRENT_DATE", 5, 0, 0)
		{
		}

		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			CheckArguments(args);
			DateTimeValue now = DateTimeValue.Now();
			return new DateTimeValue(now.GetYear(), now.GetMonth(), now.GetDay());
		}
	}
}
