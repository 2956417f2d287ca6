/*
 * Returns Math.Sin of the argument converted to double, so the input is taken in radians:
 * SIN(PI()/2) gives 1.0. The result is null when X holds.
 */
using System;
using ue240u;

namespace ue240u
{
    internal class SinFunction : Clr
    {
        // SIN(numeric_expression)
        public SinFunction() : base("SIN", 8, 1, 1)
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
                value = Math.Sin(a2);
            }

            return value;
        }
    }
}
