/*
 * Implements DAYOFYEAR: converts the argument to a DateFormatter and returns its B() value, the
 * same value that DATEPART's dayofyear case turns into text.
 */
using System;

namespace DataProvider
{
    class DayOfYearFunction : FunctionBase
    {
        public DayOfYearFunction()
            : base("DAYOFYEAR", 12, 1, 1)
        {
        }

        public override object Evaluate(object[] b) {
            ValidateParameters(b);

            DateFormatter date = Converter.Y(b[0], new DateFormatter());
            return date.B();
        }
    }
}
