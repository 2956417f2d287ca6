/*
 * Collects update statements into one command document and sends it as a single request. nb is
 * called once per statement. On first use it writes the header: R from uru.k, the "update" name
 * and an "updates" field. Each call then appends an entry keyed by the counter I, holding the
 * criteria from cr and a "$set" part with every column that has a value. nl finishes the document
 * and sends it through a uro built with a urP factory. It then fills per-statement count and
 * exception arrays of length I.
 */
using System;
using dgp200P;

namespace dgp200P
{
    internal sealed class uIW : uSQ, Tf
    {
        /// <summary>
        /// Static, so all instances share one urI; it is given the same text for both of its
        /// arguments.
        /// </summary>
        private static readonly urI okCountUrl = urI.j("ok, n", "ok, n");

        public uIW(IE e, uha sess) : base(e, sess)
        {
        }

        public void nX(lIr criteria)
        {
            // Same as nb with no project.
            this.nb(criteria, null);
        }

        public void nb(lIr criteria, lXQ project)
        {
            bool check;
            // B is null only before the first statement, so the header is written once per batch
            // and later calls only append.
            check = null == this.B;
            if (check)
            {
                this.R = uru.k(criteria.eK().UV(), this.g);
                this.B = new uuh(null);
                this.B.M();
                this.B.D("update", 2);
                this.B.H(criteria.eK().UV().v());
                this.B.a();
                this.B.D("updates", 4);
                criteria.eK().cS(new urr(this.l, this.g.Y, criteria.eK().s()));
            }
            // The entry key is the statement index as text, so the first two calls write "0" and
            // "1".
            this.B.D("" + this.I, 3);
            this.cr(criteria.eK(), project);
            this.B.D("u", 3);
            this.B.D("$set", 3);
            lTT<lTE> enumerator = criteria.eK().UK().u();
            try
            {
                while (enumerator.MoveNext())
                {
                    lTE updcol = enumerator.get_Current();
                    // The data type is worked out per column from l, R, the UV().v() name, the
                    // column's s() and its q().L().o().
                    int coldataty = uIa.e(this.l, this.R, criteria.eK().UV().v(), updcol.s(), updcol.q().L().o());
                    lEh upddata = null;
                    // A value for which YF() is true is used directly. Otherwise the value is
                    // looked up in project by the column's i(). Columns with no value found are
                    // skipped, so they are left out of "$set".
                    check = updcol.YJ().YF();
                    if (check)
                    {
                        upddata = updcol.YJ().Yh();
                    }
                    else
                    {
                        check = null != project;
                        if (check)
                        {
                            lXf ld = WN.C(project, ((lEN)updcol.YJ()).i());
                            check = null != ld && null != ld.s();
                            if (check)
                            {
                                upddata = new lEh(lET.Nm, ld.s().ToString());
                            }
                        }
                    }
                    check = null == upddata;
                    if (check)
                    {
                        continue;
                    }
                    uIa.W(updcol.s(), upddata, coldataty, false, this.B);
                }
            }
            finally
            {
                // The enumerator is disposed even when writing a column throws.
                check = null != enumerator;
                if (check)
                {
                    enumerator.Dispose();
                }
            }

            this.B.a();
            this.B.a();
            this.B.D("multi", 8);
            // The multi and upsert values are written as text taken from g.P and g.czj.
            this.B.H("" + this.g.P);
            this.B.a();
            this.B.D("upsert", 8);
            this.B.H("" + this.g.czj);
            this.B.a();
            this.B.a();
            this.I++;
        }

        public int[] nl()
        {
            try
            {
                // Any hT thrown by T.k(R) is reported as a missing database named R.
                this.T.k(this.R);
            }
            catch (hT)
            {
                throw uNS.u("executeQuery", "The database '{0}' doesn't exist.", new object[]
                {
                    this.R
                });
            }
            this.B.a();
            this.B.x();
            urv view = new urv(this.R, uNN.O, this.g.czg);
            view.U = -1;
            view.g = this.B;
            view.e = new byte[0];
            urM factory = new urP(this.g, uIW.okCountUrl);
            uro rslt = new uro(this.T, view, factory);
            rslt.AX();
            rslt.EI();
            // Both arrays have one slot per statement and are filled by uTP.f; the count array
            // base.n is returned.
            base.n = new int[this.I];
            this.o = new System.Exception[this.I];
            uTP.f(base.n, this.o, null);
            int[] result = base.n;
            return result;
        }
    }
}
