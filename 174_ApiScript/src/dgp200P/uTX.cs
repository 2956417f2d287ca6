/*
 * Issues two commands for the same target U. The first is an insert built by uSB from one row, in
 * which every column taken from g.v() gets the value lEh.f(). The second is the command uSY builds
 * for an lTz on U. Both reuse the urv j and the reply mapping l, and the shared static urW is
 * returned.
 */
using System;
using EvdeFen.N5H71;
using EvdeFen.Ykb3;
using EvdeFen.Ykb3.IO;

namespace dgp200P
{
    internal sealed class uTX : uNM
    {
        public uTX(IE e, uha f, lNM g) : base(e, f, g, new lXQ())
        {
        }

        protected internal override Io ES()
        {
            C = new uSB(I, this.E, new YQB[0], new YaP());
            lrr e = new lrr(null);
            lTh<lTE> f = new lTh<lTE>();
            lTM g = (lTM)b;
            lTT<lTf> r = g.v().u();
            try
            {
                while (r.MoveNext())
                {
                    lTf h = r.get_Current();
                    // Every column named by g.v() gets the same lEh.f() value; no values are taken
                    // from b itself.
                    lTE i = new lrh(h.u, new lEN(lEh.f()));
                    f.Add(i);
                }
            }
            finally
            {
                if (r != null)
                {
                    ((System.IDisposable)r).Dispose();
                }
            }
            e.cw(f);
            e.cQ(U);
            C.Ah(e);
            urv j = new urv(k, uNN.O, this.E.czg);
            j.U = -1;
            j.W = C.AV();
            j.e = C.AK();
            urM l = new urP(this.E, urI.j("ok, n", "ok, n"));
            uro m = new uro(X, j, l);
            m.AX();
            m.EI();
            this.C = new uSY(I, this.E, new YQB[0]);
            lTz n = new lTz(null);
            n.cQ(U);
            C.Ah(n);
            // Only W and e are refreshed for the second command; k, U and the other urv settings
            // carry over from the first.
            j.W = C.AV();
            j.e = C.AK();
            uro o = new uro(X, j, l);
            o.AX();
            o.EI();
            Io p = v;
            return p;
        }

        private static readonly Io v = new urW();

        private static readonly laK V = new laK("_id", "_id", 16, 24);
    }
}
