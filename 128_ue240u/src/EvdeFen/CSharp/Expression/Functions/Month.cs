/*
 * Returns the month number of a date value for MONTH. A null argument gives null, and a value that
 * cannot be converted becomes a default DateValue.
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;

namespace Evdefen.CSharp.Expression.Functions
{
    class Month : RSqlFunction
    {
        public Month() : base("MONTH", 11, 1, 1) { }

        public override object Evaluate(QueryContext context, object[] args) {
            CheckNulls(args);
            if (IsNull(args[0])) { return null; }
            DateValue lDate = ValueConverter.ToDate(args[0], new DateValue());
            return lDate.Month();
        }
    }
}
