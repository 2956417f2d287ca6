/*
 * Sends the command uSh builds for statement b, reads one reply without checking ok or n, and
 * returns an empty result with no columns.
 */
using EvdeFen.Wuu1;
using EvdeFen.Ykb3;
using EvdeFen.Ykb3.IO;

namespace dgp200P
{
    internal sealed class uTa : uNM
    {
        private readonly uIE v = new uIE(new laK[0]);

        protected internal uTa(IE e, uha f, lNM g) : base(e, f, g, new lXQ())
        {
        }

        protected internal override Io ES()
        {
            C = new uSh(I, this.E);
            // Ah(b) must run before AV and AK, which are read into the request below.
            C.Ah(b);
            urv e = new urv(k, uNN.O, this.E.czg);
            e.U = -1;
            e.W = C.AV();
            e.e = C.AK();
            urM f = new urP(this.E, urI.j("ok, n", "ok, n"));
            uro g = new uro(X, e, f);
            g.AX();
            g.EI();
            Io h = new uII(v);
            Io i = h;
            return i;
        }
    }
}
