/*
 * Base for the delegating result classes here. It reads the DisableTelemetry flag from r at
 * construction, and each El that succeeds in the base triggers R.P(r, 3, 1) unless R is null or
 * the flag is set. EO and O forward to bqk through CSx.
 */
namespace ljo230d
{
    internal class CrS : BB, CSx
    {
        protected internal DJ r;
        protected internal CaW R;
        protected internal bool b;
        protected internal CrS(DJ c, GI d, CaW e): base(d)
        {
            r = c;
            R = e;
            b = c.pu("DisableTelemetry", false);
        }
        public override bool El()
        {
            bool c;
            bool d = !base.El();
            if (!d)
            {
                // The report comes only after base.El returned true, so an El that returns false
                // is never reported.
                d = R == null || b;
                if (!d)
                {
                    R.P(r, 3, 1);
                }
                c = true;
            }
            else
            {
                c = false;
            }
            return c;
        }
        public override void Ek()
        {
            base.Ek();
            // Clearing r and R after base.Ek means any later El skips the R.P report, because R is
            // then null.
            r = null;
            R = null;
        }
        public bool EO(int c, int d)
        {
            bool e;
            bool f = !(bqk is CSx);
            if (!f)
            {
                e = ((CSx)bqk).EO(c, d);
            }
            else
            {
                e = false;
            }
            return e;
        }
        public bool O(int c, out byte[] d, out int e, out int f, out System.Text.Encoding g)
        {
            // Unlike EO, O casts without a type check and throws InvalidCastException when bqk is
            // not a CSx.
            bool h = ((CSx)bqk).O(c, out d, out e, out f, out g);
            return h;
        }
    }
}
