/*
 * Returns Eg() of the argument converted by Functions.wb, which gets a new DateTimeParser as its
 * second argument, or null when IsTrueValue holds for it.
 */
namespace DataProvider
{
	internal class MinuteFunction : ScalarFunction
	{
		public MinuteFunction() : base("MINUTE", 11, 1, 1) {}

		public override object Evaluate(FormulaContext executionContext, object[] arg)
		{
			ValidateArguments(arg);
			object result;
			if (IsTrueValue(arg[0]))
			{
				result = null;
			}
			else
			{
				DateTimeParser value = Functions.wb(arg[0], new DateTimeParser());
				result = value.Eg();
			}

			return result;
		}
	}
}
