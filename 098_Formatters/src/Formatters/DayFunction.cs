/*
 * Implements DAY by checking for exactly one argument and forwarding it, with an empty parameter
 * array, to a DayOfMonthFormatter held in a static field and shared by all instances.
 */
namespace Formatters
{
	internal class DayFunction : IFunction, IFormatter
	{
		public string GetInfo()
		{
			string info = "<rsb:info title='DAY(date)' desc='Returns the integer that specifies the day component of the specified date.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='date' desc='The datetime string that specifies the date.' req=true/><output desc='The integer that specifies the day of the specified date.' xs:type='int'/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			if (args.Length != 1)
			{
				// The error source here is the fixed name "DAY" rather than a value derived from
				// the instance.
				throw ErrorFactory.L("DAY", "You must set one parameter.");
			}
			return dayFormatter.Evaluate(args[0], new string[0]);
		}

		private static DayOfMonthFormatter dayFormatter = new DayOfMonthFormatter();
	}
}
