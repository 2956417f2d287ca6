/*
 * Implements each URR member by forwarding the call and its arguments to N; only ze and CWW add
 * steps of their own.
 */
using fu230w;

namespace fu230w
{
    internal sealed class URw : Uho, URR
    {
        #region URR Members

        public void CWi(bool value)
        {
            N.CWi(value);
        }

        public void CWD(bool value)
        {
            N.CWD(value);
        }

        public override void ze()
        {
            base.ze();
            N.ze();
        }        

        public void CWW(Uhl handler)
        {
            // When L is nonzero it is first passed to f.T, B.N and N.CWq, and N.G is called, all
            // before the handler reaches N.CWW.
            if (L != 0)
            {
                f.T(L);
                this.B.N(L);
                this.N.CWq(L);
                this.N.G();
                // Clearing L means a later CWW call skips this block unless L is set to a nonzero
                // value again.
                L = 0;
            }
            N.CWW(handler);
        }

        public void Yp(byte[] buffer, int offset, int count)
        {
            N.Yp(buffer, offset, count);
        }

        public void pf(int value)
        {
            N.pf(value);
        }

        public void CWf(int value)
        {
            N.CWf(value);
        }

        public void CWf()
        {
            N.CWf();
        }

        public void CWi()
        {
            N.CWi();
        }

        public void CWt(string value)
        {
            N.CWt(value);
        }

        public void CWq(long value)
        {
            N.CWq(value);
        }

        #endregion
    }
}
