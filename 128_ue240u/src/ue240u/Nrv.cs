/*
 * Implements HOUR. The argument is converted to an FH by K.Yp, with a new FH as the fallback, and
 * its aa() result is returned.
 */
namespace ue240u
{
    internal class Nrv : Clr
    {
        public Nrv()
            : base("HOUR", 11, 1, 1)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);
            if (X(args[0]))
            {
                return null;
            }

            FH timeValue = K.Yp(args[0], new FH());
            return timeValue.aa();

        }

    }
}
