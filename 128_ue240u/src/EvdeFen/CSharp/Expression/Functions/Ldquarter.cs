/*
 * Returns the last day of a quarter for LDQUARTER. The first argument is read as a date, with
 * today used when it cannot be converted, and an optional second argument shifts it by whole
 * quarters.
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;

namespace Evdefen.CSharp.Expression.Functions
{
    class Ldquarter : RSqlFunction
    {
        public Ldquarter() : base("LDQUARTER", 5, 1, 2) { }

        public override object Evaluate(QueryContext context, object[] args)
        {
            CheckNulls(args);
            DateValue lTempDate = ValueConverter.ToDate(args[0], DateValue.Today());
            if (args.Length >= 2)
            {
                int lQuarter = ValueConverter.ToInt(args[1], 0);
                lTempDate.MonthsAdd(3 * lQuarter);
            }
            // (month - 1) % 3 is the position inside the quarter, so month 5 moves ahead by 1 to
            // month 6 and month 3 stays; the day is then set to DaysInMonth.
            lTempDate.MonthsAdd(2 - (lTempDate.Month() - 1) % 3);
            DateValue lNewDate =  new DateValue(lTempDate.Year(), lTempDate.Month(), lTempDate.DaysInMonth());
            return lNewDate;
        }
    }
}
