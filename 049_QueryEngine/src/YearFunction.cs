/*
 * Reads the first argument as a DateTimeValue and returns its p() value, or null when g flags that
 * argument.
 */
namespace QueryEngine
{
	internal class YearFunction : FunctionBase
	{
		public YearFunction() : base("YEAR", 11, 1, 1)
		{
		}
		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			this.L(args);
			object result;
			if (this.g(args[0]))
			{
				result = null;
			}
			else
			{
				DateTimeValue date = FunctionBase.ValueCast.ToDateTimeValue(args[0], new DateTimeValue());
				result = date.p();
			}
			return result;
		}
	}
}
