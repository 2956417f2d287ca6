/*
 * Returns the minute of a date value for MINUTE. A null argument gives null, and a value that
 * cannot be converted becomes a default DateValue.
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;

namespace Evdefen.CSharp.Expression.Functions
{
    class Minute : RSqlFunction
    {
        public Minute() : base("MINUTE", 11, 1, 1) { }

        public override object Evaluate(QueryContext context, object[] args) {
            CheckNulls(args);

            if (IsNull(args[0])) { return null; }

            DateValue lDate = ValueConverter.ToDate(args[0], new DateValue());
            return lDate.Minute();
        }
    }
}
