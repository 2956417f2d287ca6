/*
 * Returns aO() from the FH that Clr.K.Yp makes of the argument, with a new FH passed as Yp's
 * second argument. The result is null when X holds.
 */
using ue240u;

namespace ue240u
{
    internal class SecondFunction : Clr
    {
        // SECOND(datetime2)
        public SecondFunction() : base("SECOND", 11, 1, 1)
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
                FH fh = Clr.K.Yp(b[0], new FH());
                value = fh.aO();
            }

            return value;
        }
    }
}
