/*
 * Returns the date one year before today for LAST_YEAR. It builds a new DateValue from today's
 * year, month and day, then applies YearsAdd(-1).
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;

namespace Evdefen.CSharp.Expression.Functions
{
    class LastYear : RSqlFunction
    {
        public LastYear() : base("LAST_YEAR", 6, 0, 0) { }

        public override object Evaluate(QueryContext context, object[] args)
        {
            CheckNulls(args);
            DateValue lDefaultDate = DateValue.Today();
            DateValue lNewDate = new DateValue(lDefaultDate.Year(), lDefaultDate.Month(), lDefaultDate.Day());
            lNewDate.YearsAdd(-1);
            return lNewDate;
        }
    }
}
