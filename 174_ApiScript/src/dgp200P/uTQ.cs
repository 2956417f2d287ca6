/*
 * Sends the command uSu builds from statement b. It returns a result with no columns and one empty
 * row per unit of n, but only when the reply's ok comes out as 1 after normalising.
 */
using EvdeFen.Ykb3;

namespace dgp200P
{
    internal sealed class uTQ : uNM
    {
        private readonly uIE v = new uIE(new laK[0]);

        protected internal uTQ(IE e, uha f, lNM g, lXQ h) : base(e, f, g, h)
        {
        }

        protected internal override Io ES()
        {
            C = new uSu(I, this.E, new YQB[0]);
            C.Ah(b);
            urv e = new urv(k, uNN.O, this.E.czg);
            e.U = -1;
            e.W = C.AV();
            e.e = C.AK();
            urM f = new urP(this.E, urI.j("ok, n", "ok, n"));
            uro g = new uro(X, e, f);
            g.AX();
            int h = 0;
            // ok may be an int or a double. A double of 0 gives 0 and any other double gives 1, so
            // ok 1.0 with n 2 yields two rows, while ok 0.0 yields none.
            if (g.Ar(0) is int)
            {
                h = (int)g.Ar(0);
            }
            else
            {
                double i = (double)g.Ar(0);
                if (i == 0d)
                {
                    h = 0;
                }
                else
                {
                    h = 1;
                }
            }
            // n is unboxed as int whatever type ok had.
            int j = (int)g.Ar(1);
            if (1 == h)
            {
                for (int l = 0; l < j; l++)
                {
                    this.v.n.Add(lud.M());
                }
            }
            g.EI();
            Io m = new uII(this.v);
            Io n = m;
            return n;
        }
    }
}
