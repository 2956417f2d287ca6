/*
 * Adds the DH calls to CrS by forwarding them to bqk when bqk implements DH. CE and EO first send
 * the R.P(r, 3, 1) report under the same null and DisableTelemetry check as CrS.El; th sends no
 * report. When bqk is not a DH, th gives an empty array rather than null.
 */
namespace ljo230d
{
    internal sealed class CrY : CrS, DH
    {
        protected internal CrY(DJ c, GI d, CaW e): base(c, d, e)
        {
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
                    // The report is sent before the forwarded call, so it is counted even when CE
                    // then throws.
                    R.P(r, 3, 1);
                }
                e = ((DH)bqk).CE(c, d);
            }
            else
            {
                // Without a DH inside, no report is sent and null is returned.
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
