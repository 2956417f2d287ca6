/*
 * Runs request b as a lazy query on the target named by the first entry of b.M(). When b's k() is
 * true, the result is a single DOCUMENT column read by uIB. Otherwise the columns come from uIN,
 * and the reply is mapped through a select built by uTS.v with "." as the path separator.
 */
using EvdeFen.Ul59;
using EvdeFen.Wuu1;
using EvdeFen.Ykb3;
using EvdeFen.Ykb3.Ast;

namespace dgp200P
{
    internal sealed class uTu : uNM
    {
        private readonly uIS b;

        public uTu(IE e, uha f, uIS g) : base(e, f, null, null)
        {
            b = g;
        }

        protected internal override Io ES()
        {
            C = new uuc(I, this.E, X, b);
            uuG e = new uIN(X, I.hr(), b);
            lId g = new lId(b.M().cF(0));
            urv f = new urv(k, g.v(), this.E.czg);
            laK[] h = null;
            // b must be a uIh here, or the cast throws.
            if (((uIh)b).k())
            {
                h = new laK[]
                {
                    new lXN(-1, null, null, null, null, "DOCUMENT", "DOCUMENT", 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null)
                };
                czx = new uIB(this.E);
            }
            else
            {
                h = e.cJ(k, b);
                lNM i = uTS.v(h, g);
                czx = new urP(this.E, urI.s(i.UK(), "."[0]));
            }
            f.W = C.AV();
            f.e = C.AK();
            Io j = new urQ(h, new uro(X, f, czx), T, this.E);
            Io l = j;
            return l;
        }
    }
}
