/*
 * Sends the command that uSY builds from statement b and returns a result with no columns and one
 * empty row per unit of the reply's n field. C.Ah(b) runs before C.AV() and C.AK() are read into
 * the request.
 */
using EvdeFen.N5H71;
using EvdeFen.Ul59;
using EvdeFen.Ykb3;
using EvdeFen.Ykb3.IO;

namespace dgp200P
{
    internal sealed class uTE : uNM
    {
        private readonly uIE e = new uIE(new laK[0]);

        protected internal uTE(IE f, uha g, lNM h, lXQ i) : base(f, g, h, i)
        {
        }

        protected internal override Io ES()
        {
            C = new uSY(I, this.E, new YQB[0]);
            C.Ah(b);
            urv f = new urv(k, uNN.O, this.E.czg);
            f.U = -1;
            f.W = C.AV();
            f.e = C.AK();
            urM g = new urP(this.E, urI.j("ok, n", "ok, n"));
            uro h = new uro(X, f, g);
            if (h.AX())
            {
                // Ar(1) is n, the second field of "ok, n"; with n = 3 the loop adds three empty
                // rows, and with zero or a negative n it adds none.
                int i = (int)h.Ar(1);
                while (i > 0)
                {
                    this.e.n.Add(lud.M());
                    i--;
                }
            }
            h.EI();
            Io j = new uII(e);
            Io l = j;
            return l;
        }
    }
}
