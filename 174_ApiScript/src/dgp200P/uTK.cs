/*
 * Sends the command uSN builds from statement b, reads one reply and returns an empty result with
 * no columns.
 */
using EvdeFen.Ykb3;
using EvdeFen.Ykb3.IO;

namespace dgp200P
{
    internal sealed class uTK : uNM
    {
        protected internal uTK(IE e, uha f, lNM g, lXQ h) : base(e, f, g, h)
        {
        }

        protected internal override Io ES()
        {
            this.C = new uSN(I, this.E);
            C.Ah(b);
            urv e = new urv(k, uNN.O, this.E.czg);
            e.U = -1;
            e.W = C.AV();
            e.e = C.AK();
            urM f = new urP(this.E, urI.j("ok, n", "ok, n"));
            uro g = new uro(X, e, f);
            // AX's return value is ignored, so the empty result comes back whether or not a reply
            // was read.
            g.AX();
            g.EI();
            uIE h = new uIE(new laK[0]);
            Io i = new uII(h);
            Io j = i;
            return j;
        }
    }
}
