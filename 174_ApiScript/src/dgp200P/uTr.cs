/*
 * Inserts the rows that the Wo store holds for the target of statement b, cast to lrr. It then
 * reads the reply's write errors and passes them, with the rows, to uTP.e. When E.czh is set and b
 * has no _id column, each row gets a generated _id and an _id column is added to b. The statics
 * czz and daa describe the $cmd.writeErrors table once for all calls.
 */
using System;
using EvdeFen.N5H71;
using EvdeFen.Ul59;
using EvdeFen.Ykb3;
using EvdeFen.Ykb3.IO;

namespace dgp200P
{
    internal sealed class uTr : uNM
    {
        private readonly Wo r;
        private readonly uIE n = new uIE(new lXN[0]);

        public uTr(IE e, uha f, lNM g) : base(e, f, g, new lXQ())
        {
            r = ((Ql)I).bh();
        }

        protected internal override Io ES()
        {
            r.R("LastResultInfo");
            lrr e = (lrr)b;
            string f = e.k().s();
            YQB[] g = r.o(f);
            if (this.E.czh)
            {
                bool h = false;
                lTh<lTE> d = b.UK();
                lTT<lTE> ae = d.u();
                try
                {
                    while (ae.MoveNext())
                    {
                        lTE i = ae.get_Current();
                        if (NJ.wP("_id", i.s()))
                        {
                            h = true;
                            break;
                        }
                    }
                }
                finally
                {
                    if (ae != null)
                    {
                        ((System.IDisposable)ae).Dispose();
                    }
                }
                if (!h)
                {
                    for (int j = 0; j < g.Length; j++)
                    {
                        YQB l = g[j];
                        // Each row gets its own uru.t() value, and the rows from r.o are changed
                        // in place before uSl receives them.
                        l.rP("_id", uru.t());
                    }
                    lrh m = new lrh("_id");
                    b.UK().Add(m);
                }
            }
            // b is given an urr built from I, k and U.v() before the command is built from it.
            b.cS(new urr(I, k, U.v()));
            uuh o = new uuh(null);
            C = new uSl(I, this.E, g, new YaP(), o);
            C.Ah(b);
            C.AV();
            urv p = new urv(k, uNN.O, this.E.czg);
            p.U = -1;
            // The request takes o through g instead of a W from AV. o is the same uuh that was
            // passed to uSl, and AV is still called before AK.
            p.g = o;
            p.e = C.AK();
            urM s = new urz(this.E, daa.dbb, czz.e, czz.v);
            uro t = new uro(X, p, s);
            lST<YQB> w = new lST<YQB>();
            uTP.o(X, t, w);
            t.EI();
            uTP.e(r, g, w);
            Io x = new uII(n);
            Io y = x;
            return y;
        }

        private static readonly uIG czz = uIG.i(lIr.i("SELECT index, code, errmsg FROM [$cmd.writeErrors]", new lJX[0]).e());

        private static readonly uIK daa = uIK.o(new lId("$cmd.writeErrors"));
    }
}
