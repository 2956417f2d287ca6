/*
 * Returns the last day of a month for LDMONTH. The first argument is read as a date, and today is
 * used when it cannot be converted.
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;

namespace Evdefen.CSharp.Expression.Functions
{
    class Ldmonth : RSqlFunction
    {
        public Ldmonth() : base("LDMONTH", 5, 1, 2) { }

        public override object Evaluate(QueryContext context, object[] args)
        {
            CheckNulls(args);
            DateValue lTempDate = ValueConverter.ToDate(args[0], DateValue.Today());
            if (args.Length >= 2)
            {
                int lMonth = ValueConverter.ToInt(args[1], 0);
                // The optional offset moves the month first; the day is then set to DaysInMonth of
                // the resulting month. Example: offset -1 from any day of month 4 gives the last
                // day of month 3.
                lTempDate.MonthsAdd(lMonth);
            }
            DateValue lNewDate = new DateValue(lTempDate.Year(), lTempDate.Month(), lTempDate.DaysInMonth());
            return lNewDate;
        }
    }
}
