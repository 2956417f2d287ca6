/*
 * Turns the column values of statement b into one document and sends it through uSS as the only
 * row, then returns an empty result with no columns.
 */
using System;
using EvdeFen.Ykb3;

namespace dgp200P
{
    internal sealed class uTT : uNM
    {
        private readonly uIE t = new uIE(new laK[0]);

        protected internal uTT(IE e, uha f, lNM g, lXQ h) : base(e, f, g, h)
        {
        }

        protected internal override Io ES()
        {
            YQB e = lud.M();
            lTT<lTE> o = b.UK().u();
            try
            {
                while (o.MoveNext())
                {
                    lTE f = o.get_Current();
                    // Keys go through NJ.iZ, and each value comes from the column's x() expression
                    // via u("").
                    string g = NJ.iZ(f.s());
                    lEh h = f.x();
                    e.rP(g, h.u(""));
                }
            }
            finally
            {
                if (o != null)
                {
                    ((System.IDisposable)o).Dispose();
                }
            }
            // The document is built before C exists, because uSS takes its rows in the
            // constructor.
            this.C = new uSS(I, this.E, new YQB[]
            {
                e
            });
            C.Ah(b);
            urv i = new urv(k, uNN.O, this.E.czg);
            i.U = -1;
            i.W = C.AV();
            i.e = C.AK();
            urM j = new urP(this.E, urI.j("ok, n", "ok, n"));
            uro l = new uro(X, i, j);
            l.AX();
            // ok and n are not inspected; the reply is only read with AX before EI runs.
            l.EI();
            Io m = new uII(t);
            Io n = m;
            return n;
        }
    }
}
