/*
 * Returns DateTimeValue.Now() unchanged, so the result carries both the current date and the
 * current time.
 */
namespace QueryEngine
{
	internal class CurrentTimestampFunction : FunctionBase
	{
		public CurrentTimestampFunction() : base("CURRENT_TIMESTAMP", 6, 0, 0)
		{
		}

		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			CheckArguments(args);
			return DateTimeValue.Now();
		}
	}
}
