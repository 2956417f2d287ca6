/*
 * Builds an Ieu from the argument's text, calls t() on it and returns the resulting ToString().
 * When X holds for the argument the result is null.
 */
using ue240u;

namespace ue240u
{
    internal class ReverseFunction : Clr
    {
        // REVERSE(expression)
        public ReverseFunction() : base("REVERSE", 16, 1, 1)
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
                Ieu ieu = new Ieu(Clr.K.SM(b[0], null));
                value = ieu.t().ToString();
            }

            return value;
        }
    }
}
