/*
 * Passes the name SUM and works out its int like RhE.Lc, except that xP sources are read like xh
 * sources and their id is mapped: 2 becomes 11, 10 or 11 becomes 12, and other ids stay.
 */
namespace draleRex
{
    internal sealed class Rha : RhE
    {
        public Rha()
            : base(RhE.m)
        {
        }

        public override int Lc(xP fxa, oS src)
        {
            oy eox = fxa.g();
            int qw;

            bool tt16 = eox != null && eox.t() != null;
            if (tt16)
            {
                qw = eox.t().C();
                if (-99 != qw)
                {
                    return qw;
                }
            }
            if (src is Bi)
            {
                BC bcx = ((Bi)src).Ia();
                return bcx.V();
            }
            tt16 = (src is xh) || (src is xP);
            if (tt16)
            {
                eox = ((og)src).g();
                tt16 = eox != null && eox.t() != null;
                if (tt16)
                {
                    qw = eox.t().C();
                    // Only ids read from the source are mapped; a source id of 10 yields 12, while
                    // the argument's own id and Bi results return unchanged.
                    switch (qw)
                    {
                        case 2:
                            return 11;
                        case 10:
                        case 11:
                            return 12;
                        default:
                            return qw;
                    }
                }
            }
            return fB();
        }
    }
}
