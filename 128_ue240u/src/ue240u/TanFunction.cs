/*
 * Returns Math.Tan of the argument, taken in radians, passed through t; the result is null when X
 * holds. TAN(PI()/4) comes out close to 1.0, not exactly 1.
 */
using System;
using ue240u;

namespace ue240u
{
    internal class TanFunction : Clr
    {
        // TAN(float_or_int_expression)
        public TanFunction() : base("TAN", 8, 1, 1)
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
                value = t(Math.Tan(a2));
            }

            return value;
        }
    }
}
