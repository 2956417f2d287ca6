/*
 * Applies statement b, cast to lTz, through uSY to the rows that the Wo store holds for its a()
 * name. It then reports those rows to uTP.H with an empty error list and returns an empty result.
 * ok and n are read but not checked.
 */
using EvdeFen.Wuu1;
using EvdeFen.Ykb3;
using EvdeFen.Ykb3.IO;

namespace dgp200P
{
    internal sealed class uTf : uNM
    {
        private readonly Wo n;
        private readonly uIE dac = new uIE(new laK[0]);

        protected internal uTf(IE e, uha f, lNM g) : base(e, f, g, new lXQ())
        {
            this.n = ((Ql)I).bh();
        }

        protected internal override Io ES()
        {
            this.n.R("LastResultInfo");
            lTz e = (lTz)b;
            YQB[] f = this.n.o(e.a().s());
            C = new uSY(I, this.E, f);
            C.Ah(b);
            urv g = new urv(k, uNN.O, this.E.czg);
            g.U = -1;
            g.W = C.AV();
            g.e = C.AK();
            urM h = new urP(this.E, urI.j("ok, n", "ok, n"));
            uro i = new uro(X, g, h);
            i.AX();
            i.EI();
            uTP.H(this.n, f, new lST<YQB>());
            Io j = new uII(dac);
            Io l = j;
            return l;
        }
    }
}
