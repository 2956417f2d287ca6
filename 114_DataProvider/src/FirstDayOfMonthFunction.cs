/*
 * Implements FDMONTH: converts the argument to a DateFormatter with DateFormatter.A() as the
 * fallback. When a second argument is passed, T is applied with it as the offset. The result is a
 * new DateFormatter built from W(), q() and day 1.
 */
using System;

namespace DataProvider
{
    class FirstDayOfMonthFunction : FunctionBase
    {
        public FirstDayOfMonthFunction()
            : base("FDMONTH", 6, 1, 2)
        {
        }

        public override object Evaluate(object[] b) {
            ValidateParameters(b);

            DateFormatter date = Converter.Y(b[0], DateFormatter.A());
            if (b.Length >= 2) {
                int offset = Converter.X(b[1], 0);
                date.T(offset);
            }

            DateFormatter firstDay = new DateFormatter(date.W(), date.q(), 1);

            return firstDay;
        }
    }
}
