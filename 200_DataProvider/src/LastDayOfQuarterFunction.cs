/*
 * Shifts the converted date with p by three times the optional second argument, then applies the
 * step below before building the result from p(), l() and EI().
 */
namespace DataProvider
{
	internal class LastDayOfQuarterFunction : ScalarFunction
	{
		public LastDayOfQuarterFunction() : base("LDQUARTER", 5, 1, 2) {}

		public override object Evaluate(FormulaContext ec, object[] arg)
		{
			ValidateArguments(arg);
			DateTimeParser now = Functions.wb(arg[0], DateTimeParser.E());
			if (arg.Length >= 2)
			{
				int relativeQuarter = Functions.Vi(arg[1], 0);
				now.p(relativeQuarter*3);
			}
			// When l() is 4, p receives 2, and when l() is 6, it receives 0.
			now.p(2-(now.l()-1)%3);
			object result = new DateTimeParser(now.p(), now.l(), now.EI());
			return result;
		}
	}
}
