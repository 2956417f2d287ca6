/*
 * Builds a date from year, month and day. Any null part gives null, and no range check is made
 * here.
 */
namespace QueryEngine
{
	internal class DateFromPartsFunction : FunctionBase
	{
		public DateFromPartsFunction() : base("DATEFROMPARTS", 5, 3, 3)
		{
		}

		public override object Evaluate(EvaluationContextBase context, object[] args)
		{
			CheckArguments(args);
			if (IsNull(args[0]) || IsNull(args[1]) || IsNull(args[2]))
			{
				return null;
			}
			int year = ValueCast.ToInt(args[0], 0);
			int month = ValueCast.ToInt(args[1], 0);
			int day = ValueCast.ToInt(args[2], 0);
			return new DateTimeValue(year, month, day);
		}
	}
}
