/*
 * Adapts Shu to a CSV source by passing the catalog, schema, table, procedure and key lookups (aE,
 * cc, iB, LO, id, LG, LB, Ld, cw, LE) and aR and aj straight to E. LQ goes instead to an SKP that
 * is built on first use and kept in F. The static constructor sets the static Q, T, a, v and W to
 * option key strings. NU lists CREATE, DROP, ALTER, INSERT and BULKINSERT. The connection string,
 * ShW, SvZ and value conversion hooks return null here.
 */
using System;

namespace rvp220H
{
    internal partial class SKS : Shu
    {
        static SKS()
        {
            Q = "preferreddateformats";
            T = "filename";
            a = "_connection";
            v = "delimiter";
            W = "outputbom";
        }

        public override SYa NU()
        {
            SYa k = new SYa();
            SYa ac = k;
            SYa p;
            String[] s = new String[5];
            s[0] = "CREATE";
            s[1] = "DROP";
            s[2] = "ALTER";
            s[3] = "INSERT";
            s[4] = "BULKINSERT";
            // Only u is set on the new SYa; its other members keep whatever SYa starts with.
            ac.u = s;
            p = k;
            return p;
        }

        public override CSS[] aE()
        {
            CSS[] k = E.aE();
            return k;
        }

        public override Cee[] cc(String k)
        {
            Cee[] p = E.cc(k);
            return p;
        }

        public override Ceb[] iB(String k, String p, String s, String[] ac)
        {
            Ceb[] af = E.iB(k, p, s, ac);
            return af;
        }

        public override CSe[] LO(String k, String p, String s)
        {
            CSe[] ac = E.LO(k, p, s);
            return ac;
        }

        public override CSM[] id(String k, String p, String s, int ac)
        {
            CSM[] af = E.id(k, p, s, ac);
            return af;
        }

        public override CSv[] LG(String k, String p, String s)
        {
            CSv[] ac = E.LG(k, p, s);
            return ac;
        }

        public override CeI[] LB(String k, String p, String s)
        {
            CeI[] ac = E.LB(k, p, s);
            return ac;
        }

        public override CeP[] Ld(String k, String p, String s)
        {
            CeP[] ac = E.Ld(k, p, s);
            return ac;
        }

        public override CSo cw(SYn k)
        {
            CSo p = E.cw(k);
            return p;
        }

        public override SdX LE(SYn k, Cel p, int s)
        {
            SdX ac = E.LE(k, p, s);
            return ac;
        }

        protected internal override String Na()
        {
            String k = "CSV";
            return k;
        }

        /// <summary>
        /// No connection string is produced for this source; LR, NN and Lj below likewise return
        /// null instead of a value.
        /// </summary>
        protected internal override String cE(Cdl<String, String> k)
        {
            String p = null;
            return p;
        }

        protected internal override ShW LR(String k, String p, Cdl<String, String> s)
        {
            ShW ac = null;
            return ac;
        }

        protected internal override SvZ NN()
        {
            SvZ k = null;
            return k;
        }

        protected internal override Object Lj(Object k, int p, int s)
        {
            Object ac = null;
            return ac;
        }

        public override void aR()
        {
            E.aR();
        }

        public override void aj()
        {
            E.aj();
        }

        public override Can LQ(SdX k, etK p, Cah s)
        {
            Can ac;
            // F is built once, with this instance as its owner, and every later LQ call reuses the
            // same SKP.
            bool af = !(this.F == null);
            if (!af)
            {
                this.F = new SKP(this);
            }
            ac = this.F.LQ(k, p, s);
            return ac;
        }
    }
}
