/*
 * Implements DAY: converts the single argument to a DateFormatter, with a new DateFormatter as the
 * fallback value, and returns its I() value unchanged.
 */
using System;

namespace DataProvider
{
    class DayFunction : FunctionBase
    {
        public DayFunction()
            : base("DAY", 12, 1, 1)
        {
        }

        public override object Evaluate(object[] b) {
            ValidateParameters(b);

            DateFormatter date = Converter.Y(b[0], new DateFormatter());
            return date.I();
        }
    }
}
