/*
 * Reports the sign of a number as a boxed int of -1, 0 or 1, or null when X holds.
 */
using ue240u;

namespace ue240u
{
    internal class SignFunction : Clr
    {
        // SIGN(expression)
        public SignFunction() : base("SIGN", 11, 1, 1)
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
                // The comparison works on the value converted to double, so -0.5 gives -1 and 0.0
                // gives 0.
                double num = Clr.K.SZ(b[0], 1.0);
                if (num == 0.0)
                {
                    value = 0;
                }
                else if (num < 0.0)
                {
                    value = -1;
                }
                else
                {
                    value = 1;
                }
            }

            return value;
        }
    }
}
