/*
 * Runs a lookup by _id. It builds a select of the DOCUMENT function over the table named by b's
 * first argument, filtered by _id equal to the second argument, and executes it through uNP.
 */
using EvdeFen.Ykb3;
using EvdeFen.Ykb3.Ast;

namespace dgp200P
{
    internal sealed class uTo : uNM
    {
        protected internal uTo(IE e, uha f, lNM g, lXQ h) : base(e, f, g, h)
        {
        }

        protected internal override Io ES()
        {
            lIX e = new lIX(null);
            lEN f = b.t().u(0);
            e.cQ(new lId(f.Yh().u("")));
            lTh<lTI> g = new lTh<lTI>();
            g.Add(new lEr());
            lru h = new lru("DOCUMENT", "DOCUMENT", g);
            lTh<lTE> i = new lTh<lTE>();
            i.Add(h);
            e.cw(i);
            lEN j = b.t().u(1);
            lTX l = new lTo(new lrh("_id"), lhz.Equal, j);
            e.cP(l);
            uNM m = new uNP(I, X, e, new lXQ());
            Io n = m.ES();
            return n;
        }
    }
}
