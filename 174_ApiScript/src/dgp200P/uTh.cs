/*
 * Runs request g as a lazy query: uuc builds the command, uIN supplies the columns, and the reply
 * is mapped through a select over those columns. The target is the name formed by joining g.M()
 * with E.D.
 */
using EvdeFen.Ykb3;
using EvdeFen.Ykb3.Ast;

namespace dgp200P
{
    internal sealed class uTh : uNM
    {
        private readonly uIS g;

        public uTh(IE e, uha f, uIS h) : base(e, f, null, null)
        {
            g = h;
        }

        protected internal override Io ES()
        {
            C = new uuc(I, this.E, X, g);
            uuG e = new uIN(X, I.hr(), g);
            laK[] f = e.cJ(k, g);
            // For example, names ["a", "b"] with separator "." give the target a.b.
            lId i = uTS.e(g.M(), this.E.D);
            uIK j = uIK.o(i);
            urv h = new urv(k, j.v, this.E.czg);
            uIG l = uIG.i(uTS.v(f, i));
            czx = new urz(this.E, j.dbb, l.e, l.v);
            h.W = C.AV();
            h.e = C.AK();
            Io m = new urQ(f, new uro(X, h, czx), T, this.E);
            Io n = m;
            return n;
        }
    }
}
