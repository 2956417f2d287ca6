/*
 * Forwards each call to the object held in c, adding work in two places: uY runs the base uY
 * before c.uY, and piY first settles a pending nonzero kgw.
 */
using ue230D;

namespace ue230D
{
    internal sealed class WMy : WOv, WMr
    {
        public void pik(bool enabled)
        {
            this.c.pik(enabled);
        }

        public void piX(bool enabled)
        {
            this.c.piX(enabled);
        }

        public override void uY()
        {
            base.uY();
            this.c.uY();
        }

        public void piY(WOx item)
        {
            bool noPending = kgw == 0L;
            // A nonzero kgw goes to d.w, I.U and c.piu, then c.R runs and kgw returns to zero, so
            // that value is handled only once before item reaches c.piY.
            if(!noPending)
            {
                d.w(kgw);
                this.I.U(kgw);
                this.c.piu(kgw);
                this.c.R();
                kgw = 0L;
            }
            this.c.piY(item);
        }

        public void dH(byte[] buffer, int offset, int count)
        {
            this.c.dH(buffer, offset, count);
        }

        public void XW(int value)
        {
            this.c.XW(value);
        }

        public void piW(int value)
        {
            this.c.piW(value);
        }

        public void pii()
        {
            this.c.pii();
        }

        public void piq()
        {
            this.c.piq();
        }

        public void piJ(string text)
        {
            this.c.piJ(text);
        }

        public void piu(long value)
        {
            this.c.piu(value);
        }
    }
}
