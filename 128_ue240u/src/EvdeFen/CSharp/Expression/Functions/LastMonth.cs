/*
 * Returns the date one month before today for LAST_MONTH. It builds a new DateValue from today's
 * year, month and day, then applies MonthsAdd(-1).
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;

namespace Evdefen.CSharp.Expression.Functions
{
    class LastMonth : RSqlFunction
    {
        public LastMonth() : base("LAST_MONTH", 6, 0, 0) { }

        public override object Evaluate(QueryContext context, object[] args)
        {
            CheckNulls(args);
            DateValue lDefaultDate = DateValue.Today();
            DateValue lNewDate = new DateValue(lDefaultDate.Year(), lDefaultDate.Month(), lDefaultDate.Day());
            lNewDate.MonthsAdd(-1);
            return lNewDate;
        }
    }
}
