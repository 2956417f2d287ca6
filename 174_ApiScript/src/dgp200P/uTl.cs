/*
 * Supplies result column metadata for a select statement by looking up its items in the source
 * columns that czy reports for U and the statement's source name. Plain items copy the source
 * column's settings, while aggregate items get a type code chosen from the function name. Only cJ
 * is supported; cb always throws.
 */
using EvdeFen.Bdak1;
using EvdeFen.Evtd1;
using EvdeFen.Gzti1;
using EvdeFen.N5H71;
using EvdeFen.Nb91;
using EvdeFen.Ukg2;
using EvdeFen.Ul59;
using EvdeFen.Wuu1;
using EvdeFen.Ykb3;
using EvdeFen.Ykb3.Ast;
using EvdeFen.Ykb3.IO;

namespace dgp200P
{
    internal sealed class uTl : uuG
    {
        private IE czy;
        private string U;

        public uTl(uha b, IE e, string f) : base(b, null)
        {
            czy = e;
            U = f;
        }

        protected internal override laK[] cb(string b, string e)
        {
            throw new zW("No support.");
        }

        protected internal override laK[] cJ(string b, object e)
        {
            lIQ f = (lIQ)e;
            laK[] g = new laK[f.UK().G()];
            // h comes from the Ql when czy is one; otherwise a new fY is used. q uses it to fill
            // the bqi, s and a values of aggregate columns.
            fl h = null;
            if (czy is Ql)
            {
                h = ((Ql)czy).bE();
            }
            else
            {
                h = new fY(null);
            }
            Xd k = new Xd(czy.nc(null, U, f.UV().v()));
            lTh<lTE> l = f.UK();
            for (int p = 0; p < g.Length; p++)
            {
                lTE r = l.u(p);
                laK w = null;
                // Items of type lru are treated as function calls; all others are column
                // references resolved by name through k.
                if (r is lru)
                {
                    w = q((lru)r, p, h, k);
                }
                else
                {
                    w = s(r, p, k);
                }
                g[p] = w;
            }
            laK[] ab = g;
            return ab;
        }

        private laK q(lru b, int e, fl f, Xd g)
        {
            // -99 remains for any other function name and is still passed to f.M.
            int h = -99;
            if (NJ.wP("COUNT", b.s()) || NJ.wP("COUNT_DISTINCT", b.s()))
            {
                h = 11;
            }
            else if (NJ.wP("COUNT_BIG", b.s()))
            {
                h = 12;
            }
            else if (NJ.wP("SUM", b.s()))
            {
                // The first argument of SUM, MAX and MIN must be an lrh, or this cast throws; its
                // name selects the source column.
                lrh k = (lrh)b.D().u(0);
                laK l = g.t(k.s());
                h = l.o();
                // SUM widens code 11 to 12, so SUM over a column with code 11 gets 12, while any
                // other source code is kept.
                if (11 == l.o())
                {
                    h = 12;
                }
            }
            else if (NJ.wP("MAX", b.s()) || NJ.wP("MIN", b.s()))
            {
                lrh k = (lrh)b.D().u(0);
                laK l = g.t(k.s());
                h = l.o();
            }
            else if (NJ.wP("AVG", b.s()))
            {
                h = 8;
            }
            lNv p = f.M(h, -1, -1, -1);
            laK r = new lXN(e, null, U, null, null, b.s(), b.a(), h, 0, p.bqi, p.s, p.a, false, false, false, false, true, false, false, null, null, null);
            return r;
        }

        private laK s(lTE b, int e, Xd f)
        {
            laK g = f.t(b.s());
            // The label comes from the item's Yb() when present, otherwise from the source
            // column's s(); the remaining settings are copied from the source column.
            laK h = new lXN(e, null, U, null, b.Yb() != null ? b.Yb().p() : g.s(), b.s(), b.a(), g.o(), g.W(), g.In(), g.II(), g.IV(), false, false, false, g.Ib(), g.ID(), g.IP(), g.IQ(), g.Ia(), g.Ic(), null);
            return h;
        }
    }
}
