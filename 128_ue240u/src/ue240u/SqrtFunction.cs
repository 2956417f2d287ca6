/*
 * Takes the square root of the argument as a double and passes it through t before returning; the
 * result is null when X holds.
 */
using System;
using ue240u;

namespace ue240u
{
    internal class SqrtFunction : Clr
    {
        // SQRT(float_or_int_expression)
        public SqrtFunction() : base("SQRT", 8, 1, 1)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value;
            if (X(b[0]))
            {
                value = null;
            }
            else
            {
                double a2 = Clr.K.SZ(b[0], 0.0);
                // Math.Sqrt returns NaN for a negative input, and that NaN is what t receives.
                value = t(Math.Sqrt(a2));
            }

            return value;
        }
    }
}
