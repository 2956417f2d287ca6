/*
 * Sends the command uuM builds for statement b and returns a one-column, one-row result that holds
 * the reply's n as text.
 */
using EvdeFen.Ul59;
using EvdeFen.Wuu1;
using EvdeFen.Ykb3;

namespace dgp200P
{
    internal sealed class uTY : uNM
    {
        public uTY(IE e, uha f, lNM g, lXQ h) : base(e, f, g, h)
        {
        }

        protected internal override Io ES()
        {
            C = new uuM(I, this.E);
            this.G = new urv(k, uNN.O, this.E.czg);
            this.G.U = -1;
            C.Ah(b);
            this.G.W = C.AV();
            this.G.e = C.AK();
            urI e = urI.j("ok, code, errmsg,n", "ok, code, errmsg,n");
            urM f = new urP(this.E, e);
            uro g = new uro(X, this.G, f);
            g.AX();
            // n is found by name in the field list rather than by position.
            string h = string.Concat(g.Ar(e.G("n")));
            g.EI();
            lTE i = b.UK().u(0);
            // The column copies the name and label of the first select item, so b must have at
            // least one; 11 is passed both as the column code and to fr.y.
            lXN j = new lXN(-1, "", k, U.v(), U.p(), i.s(), i.a(), 11, 0, fr.y(11), 0, 0, false, false, false, true, true, false, false, null, null, null);
            uIE l = new uIE(new lXN[]
            {
                j
            });
            YQB m = lud.M();
            m.rP(j.t(), h);
            l.n.Add(m);
            Io n = new uII(l, true);
            return n;
        }
    }
}
