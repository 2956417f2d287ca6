/*
 * Implements DAYOFWEEK: converts the argument to a DateFormatter as DAY does and returns p() plus
 * one as an int, not as text.
 */
using System;

namespace DataProvider
{
    class DayOfWeekFunction : FunctionBase
    {
        public DayOfWeekFunction()
            : base("DAYOFWEEK", 12, 1, 1)
        {
        }

        public override object Evaluate(object[] b) {
            ValidateParameters(b);

            DateFormatter date = Converter.Y(b[0], new DateFormatter());
            return (date.p() + 1);
        }
    }
}
