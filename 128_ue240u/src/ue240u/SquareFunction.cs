/*
 * Squares the argument after converting it to double, so SQUARE(3) gives 9.0 as a double, not an
 * int; the result is null when X holds.
 */
using ue240u;

namespace ue240u
{
    internal class SquareFunction : Clr
    {
        // SQUARE(float_or_int_expression)
        public SquareFunction() : base("SQUARE", 8, 1, 1)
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
                double num = Clr.K.SZ(b[0], 0.0);
                value = num * num;
            }

            return value;
        }
    }
}
