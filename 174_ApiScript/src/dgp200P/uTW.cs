/*
 * Applies statement b, cast to lIz, through uSu to the rows that the Wo store holds for its target
 * name, then reports those rows to uTP.H with an empty error list. The reply's ok and n are read
 * but not checked, and the result is empty.
 */
using EvdeFen.Wuu1;
using EvdeFen.Ykb3;
using EvdeFen.Ykb3.Ast;
using EvdeFen.Ykb3.IO;

namespace dgp200P
{
    internal sealed class uTW : uNM
    {
        private readonly Wo v;
        private readonly uIE dad = new uIE(new laK[0]);

        protected internal uTW(IE e, uha f, lNM g) : base(e, f, g, new lXQ())
        {
            v = ((Ql)I).bh();
        }

        protected internal override Io ES()
        {
            v.R("LastResultInfo");
            lIz e = (lIz)b;
            YQB[] f = v.o(e.G().s());
            C = new uSu(I, this.E, f);
            C.Ah(b);
            urv g = new urv(k, uNN.O, this.E.czg);
            g.U = -1;
            g.W = C.AV();
            g.e = C.AK();
            urM h = new urP(this.E, urI.j("ok, n", "ok, n"));
            uro i = new uro(X, g, h);
            i.AX();
            i.EI();
            uTP.H(v, f, new lST<YQB>());
            Io j = new uII(dad);
            Io l = j;
            return l;
        }
    }
}
