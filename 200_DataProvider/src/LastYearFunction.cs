/*
 * Takes no arguments. It copies p(), l() and d() of DateTimeParser.E() into a new DateTimeParser
 * and applies v(-1) to that copy.
 */
namespace DataProvider
{
	internal class LastYearFunction : ScalarFunction
	{
		public LastYearFunction() : base("LAST_YEAR", 6, 0, 0) {}

		public override object Evaluate(FormulaContext executionContext, object[] arg)
		{
			ValidateArguments(arg);
			DateTimeParser now = DateTimeParser.E();
			DateTimeParser d = new DateTimeParser(now.p(), now.l(), now.d());
			d.v(-1);
			object result = d;
			return result;
		}
	}
}
