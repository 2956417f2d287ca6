/*
 * Most calls pass straight through to t. fvI first settles any nonzero lmn by handing it to y and
 * t, then forwards to t. Zp runs the base Zp before t's Zp.
 */
using System.Data.Common;
using System.Data.Odbc;

using EvdeFen.ODBCm;

namespace ljo230d
{
    internal sealed class Yma: Ymv, Ymr
    {
        public void fvu(bool value)
        {
            this.t.fvu(value);
        }

        public void fvZ(bool value)
        {
            this.t.fvZ(value);
        }

        public override void Zp()
        {
            base.Zp();
            this.t.Zp();
        }

        public void fvI(Yml value)
        {
            // A zero lmn means nothing is pending, so the settling block is skipped and only the
            // forward to t runs.
            bool nothingPending = this.lmn == 0L;
            if (!nothingPending)
            {
                base.y.i(this.lmn);
                this.y.B(this.lmn);

                this.t.fqf(this.lmn);
                this.t.N();

                // Clearing lmn after settling keeps a later fvI call from passing the same value
                // to y and t again.
                this.lmn = 0L;
            }
            this.t.fvI(value);
        }

        public void tu(byte[] buffer, int offset, int count)
        {
            this.t.tu(buffer, offset, count);
        }

        public void jj(int value)
        {
            this.t.jj(value);
        }

        public void fvj(int value)
        {
            this.t.fvj(value);
        }

        public void fvh()
        {
            this.t.fvh();
        }

        public void fvS()
        {
            this.t.fvS();
        }

        public void fqy(string text)
        {
            this.t.fqy(text);
        }
        public void fqf(long value)
        {
            this.t.fqf(value);
        }
    }
}
