/*
 * Combines the forwarding of CrF and CrY: the Dx and DH calls go to bqk when it implements the
 * matching interface. tX differs from CrF, because after bqk.tX returns true it also calls bqk.tM
 * and sends the R.P(r, 3, 1) report when that is true too. CE and EO report before forwarding, as
 * in CrY.
 */
namespace ljo230d
{
    internal sealed class Crl : CrS, Dx, DH
    {
        protected internal Crl(DJ c, GI d, CaW e): base(c, d, e)
        {
        }
        public bool tX()
        {
            // bqk.tX runs first and tM only after it returned true, so tM sees the state left by
            // tX; when tX is false, no report is sent and false is returned.
            if (bqk is Dx && ((Dx)bqk).tX())
            {
                if (((Dx)bqk).tM())
                {
                    bool d = R == null || b;
                    if (!d)
                    {
                        R.P(r, 3, 1);
                    }
                }
                // True is returned whenever bqk.tX succeeded, whether or not tM was true.
                return true;
            }
            return false;
        }

        public bool tM()
        {
            bool c;
            bool d = !(bqk is Dx);
            if (!d)
            {
                c = ((Dx)bqk).tM();
            }
            else
            {
                c = false;
            }
            return c;
        }
        public uCS[] th()
        {
            uCS[] c;
            bool d = !(bqk is DH);
            if (!d)
            {
                c = ((DH)bqk).th();
            }
            else
            {
                // An empty array rather than null, so callers can iterate without a null check.
                c = new uCS[0];
            }
            return c;
        }
        public object CE(string c, int d)
        {
            object e;
            bool f = !(bqk is DH);
            if (!f)
            {
                f = R == null || b;
                if (!f)
                {
                    R.P(r, 3, 1);
                }
                e = ((DH)bqk).CE(c, d);
            }
            else
            {
                e = null;
            }
            return e;
        }
        public object EO(int c)
        {
            object d;
            bool e = !(bqk is DH);
            if (!e)
            {
                e = R == null || b;
                if (!e)
                {
                    R.P(r, 3, 1);
                }
                d = ((DH)bqk).EO(c);
            }
            else
            {
                d = null;
            }
            return d;
        }
    }
}
