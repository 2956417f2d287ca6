/*
 * Takes no arguments. It copies p(), l() and d() of DateTimeParser.E() into a new DateTimeParser
 * and applies j(-7) to that copy.
 */
namespace DataProvider
{
	internal class LastWeekFunction : ScalarFunction
	{
		public LastWeekFunction() : base("LAST_WEEK", 6, 0, 0) {}

		public override object Evaluate(FormulaContext executionContext, object[] arg)
		{
			ValidateArguments(arg);
			DateTimeParser now = DateTimeParser.E();
			DateTimeParser d = new DateTimeParser(now.p(), now.l(), now.d());
			d.j(-7);
			object result = d;
			return result;
		}
	}
}
