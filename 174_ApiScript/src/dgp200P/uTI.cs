/*
 * Applies statement b, cast to lrr, through uSS to the rows that the Wo store returns for the
 * statement's target name. It then collects the reply's write errors and passes them, with those
 * rows, to uTP.H. The caller gets an empty result with no columns.
 */
using EvdeFen.N5H71;
using EvdeFen.Ul59;
using EvdeFen.Ykb3;
using EvdeFen.Ykb3.Ast;
using EvdeFen.Ykb3.IO;

namespace dgp200P
{
    internal sealed class uTI : uNM
    {
        private readonly Wo n;
        private readonly uIE dab = new uIE(new laK[0]);

        protected internal uTI(IE e, uha f, lNM g) : base(e, f, g, new lXQ())
        {
            this.n = ((Ql)I).bh();
        }

        protected internal override Io ES()
        {
            this.n.R("LastResultInfo");
            lrr e = (lrr)b;
            string f = e.k().s();
            YQB[] g = this.n.o(f);
            this.C = new uSS(I, this.E, g);
            C.Ah(b);
            urv h = new urv(k, uNN.O, this.E.czg);
            h.U = -1;
            h.W = this.C.AV();
            h.e = this.C.AK();
            string i = "SELECT index, code, errmsg FROM [$cmd.writeErrors]";
            // The reply's writeErrors array is read like a table, taking index, code and errmsg
            // from each entry.
            uIG j = uIG.i(lIr.i(i, new lJX[0]).e());
            uIK l = uIK.o(new lId("$cmd.writeErrors"));
            urM m = new urz(this.E, l.dbb, j.e, j.v);
            uro o = new uro(X, h, m);
            lST<YQB> p = new lST<YQB>();
            uTP.o(X, o, p);
            o.EI();
            uTP.H(this.n, g, p);
            Io r = new uII(dab);
            Io s = r;
            return s;
        }
    }
}
