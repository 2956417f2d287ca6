/*
 * Most public calls pass straight through to S with their arguments unchanged. Be and cGT add
 * steps of their own before reaching S.
 */
using System.Data.OleDb;
using System.Resources;
using System.Windows.Forms;

namespace ks230A
{
    internal sealed class vrk : vri, vrH
    {
        public void cGA(bool value)
        {
            S.cGA(value);
        }

        public void cGw(bool value)
        {
            S.cGw(value);
        }

        public override void Be()
        {
            base.Be();
            S.Be();
        }

        public void cGT(vrv target)
        {
            // A zero n means no value is held. A nonzero n is handed to kfe, r and S in that
            // order, and then S.v runs.
            bool hasHandle = n != 0L;
            if (hasHandle)
            {
                kfe.l(n);
                r.C(n);
                S.cGQ(n);
                S.v();
                // Resetting n to zero stops a later cGT from passing the same value again.
                n = 0L;
            }
            // The target reaches S whether or not n was set.
            S.cGT(target);
        }

        public void rQ(byte[] buffer, int offset, int count)
        {
            S.rQ(buffer, offset, count);
        }

        public void pI(int value)
        {
            S.pI(value);
        }

        public void cGI(int value)
        {
            S.cGI(value);
        }

        public void cGL()
        {
            S.cGL();
        }

        public void cGc()
        {
            S.cGc();
        }

        public void cGe(string value)
        {
            S.cGe(value);
        }

        public void cGQ(long value)
        {
            S.cGQ(value);
        }
    }
}
