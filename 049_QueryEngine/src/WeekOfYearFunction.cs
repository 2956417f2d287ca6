/*
 * Gives the week of the year of the first argument, read as a DateTimeValue, by the current
 * culture's calendar.
 */
namespace QueryEngine
{
	internal class WeekOfYearFunction : FunctionBase
	{
		public WeekOfYearFunction() : base("WEEK", 11, 1, 1)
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
				// Week 1 holds January 1, and weeks start Sunday, so after a Saturday January 1
				// the next day begins week 2.
				result = System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.FO(), System.Globalization.CalendarWeekRule.FirstDay, System.DayOfWeek.Sunday);
			}
			return result;
		}
	}
}
