/*
 * Raises the first argument to the power of the second; the result is null when X holds for
 * either.
 */
using System;
using ue240u;

namespace ue240u
{
    internal class PowerFunction : Clr
    {
        // POWER(expression_one, expression_two)
        public PowerFunction() : base("POWER", -99, 2, 2)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value;
            if (X(b[0]) || X(b[1]))
            {
                value = null;
            }
            else
            {
                double num = Clr.K.SZ(b[0], 0.0);
                double num2 = Clr.K.SZ(b[1], 0.0);
                // Both sides are converted to double first, so POWER(2, 10) returns 1024.0 as a
                // double even for integer inputs.
                value = Math.Pow(num, num2);
            }

            return value;
        }
    }
}
