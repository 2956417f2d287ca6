/*
 * Returns the week of the year for one date argument, or null when IsTrueValue holds for it.
 */
using System;
using System.Globalization;

namespace DataProvider
{
  internal class WeekFunction : ScalarFunction
  {
    public WeekFunction() : base("WEEK", 11, 1, 1)
    {
    }

    public override object Evaluate(FormulaContext context, object[] args)
    {
      this.ValidateArguments(args);
      if (this.IsTrueValue(args[0]))
      {
        return null;
      }
      DateTimeParser date = Functions.ToDate(args[0], new DateTimeParser());
      // With FirstDay and Sunday, week 1 contains January 1 and each Sunday starts a new week; if
      // January 1 is a Saturday, January 2 is in week 2.
      return CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.Es(), CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
    }
  }
}
