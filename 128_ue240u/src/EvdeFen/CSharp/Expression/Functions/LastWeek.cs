/*
 * Returns the date seven days before today for LAST_WEEK. It builds a new DateValue from today's
 * year, month and day, then applies DaysAdd(-7).
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;

namespace Evdefen.CSharp.Expression.Functions
{
    class LastWeek : RSqlFunction
    {
        public LastWeek() : base("LAST_WEEK", 6, 0, 0) { }

        public override object Evaluate(QueryContext context, object[] args)
        {
            CheckNulls(args);
            DateValue lDefaultDate = DateValue.Today();
            DateValue lNewDate = new DateValue(lDefaultDate.Year(), lDefaultDate.Month(), lDefaultDate.Day());
            lNewDate.DaysAdd(-7);
            return lNewDate;
        }
    }
}
