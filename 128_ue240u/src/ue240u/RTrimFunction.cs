/*
 * Passes the first argument's text form from Clr.K.SM straight to jj.SQ and returns that result.
 */
using ue240u;

namespace ue240u
{
    internal class RTrimFunction : Clr
    {
        // RTRIM(character_expression)
        public RTrimFunction() : base("RTRIM", 16, 1, 1)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value = jj.SQ(Clr.K.SM(b[0], null));
            return value;
        }
    }
}
