/*
 * Converts the first argument and applies j with 7 - (v() + 1), then applies j with seven times
 * the optional second argument, and rebuilds the result from p(), l() and d().
 */
namespace DataProvider
{
	internal class LastDayOfWeekFunction : ScalarFunction
	{
		public LastDayOfWeekFunction() : base("LDWEEK", 5, 1, 2) {}

		public override object Evaluate(FormulaContext ec, object[] arg)
		{
			ValidateArguments(arg);
			DateTimeParser now = Functions.wb(arg[0], DateTimeParser.E());
			// A v() of 0 gives j(6), and a v() of 6 gives j(0).
			now.j(7 - (now.v() + 1));
			if (arg.Length >= 2)
			{
				now.j(7 * Functions.Vi(arg[1], 0));
			}
			object result = new DateTimeParser(now.p(), now.l(), now.d());
			return result;
		}
	}
}
