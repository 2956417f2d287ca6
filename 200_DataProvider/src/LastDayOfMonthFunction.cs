/*
 * Converts the first argument with Functions.wb, passing DateTimeParser.E() as its second
 * argument. It then applies p with the optional second argument and builds a new DateTimeParser
 * from p(), l() and EI().
 */
namespace DataProvider
{
	internal class LastDayOfMonthFunction : ScalarFunction
	{
		public LastDayOfMonthFunction() : base("LDMONTH", 5, 1, 2) {}

		public override object Evaluate(FormulaContext ec, object[] arg)
		{
			ValidateArguments(arg);
			DateTimeParser now = Functions.wb(arg[0], DateTimeParser.E());
			if (arg.Length >= 2)
			{
				int relativeMonth = Functions.Vi(arg[1], 0);
				now.p(relativeMonth);
			}
			object result = new DateTimeParser(now.p(), now.l(), now.EI());
			return result;
		}
	}
}
