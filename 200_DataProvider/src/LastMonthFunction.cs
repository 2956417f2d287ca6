/*
 * Takes no arguments. It copies p(), l() and d() of DateTimeParser.E() into a new DateTimeParser
 * and applies p(-1) to that copy.
 */
namespace DataProvider
{
	internal class LastMonthFunction : ScalarFunction
	{
		public LastMonthFunction() : base("LAST_MONTH", 6, 0, 0) {}

		public override object Evaluate(FormulaContext executionContext, object[] arg)
		{
			ValidateArguments(arg);
			DateTimeParser now = DateTimeParser.E();
			DateTimeParser d = new DateTimeParser(now.p(), now.l(), now.d());
			d.p(-1);
			object result = d;
			return result;
		}
	}
}
