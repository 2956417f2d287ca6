/*
 * Implements FDWEEK: converts the argument with DateFormatter.A() as the fallback and applies
 * W(-p()). With a second argument it also applies W(7 * offset), so an offset of -1 passes -7. The
 * result is then rebuilt from W(), q() and I().
 */
using System;

namespace DataProvider
{
    class FirstDayOfWeekFunction : FunctionBase
    {
        public FirstDayOfWeekFunction()
            : base("FDWEEK", 6, 1, 2)
        {
        }

        public override object Evaluate(object[] b) {
            ValidateParameters(b);

            DateFormatter date = Converter.Y(b[0], DateFormatter.A());
            date.W(-date.p());
            if (b.Length >= 2) {
                int offset = Converter.X(b[1], 0);
                date.W(7 * offset);
            }

            DateFormatter firstDay = new DateFormatter(date.W(), date.q(), date.I());

            return firstDay;
        }
    }
}
