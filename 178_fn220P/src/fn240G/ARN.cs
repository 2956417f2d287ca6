/*
 * Passes almost every call straight through to X and adds its own steps in only two places: zI
 * runs the base class step before X's, and LTX first settles a nonzero pending jzr value before
 * passing the item on.
 */
namespace fn240G
{
    internal sealed class ARN : Agc, Agz
    {
        public void LTa(bool enabled)
        {
            this.X.LTa(enabled);
        }

        public void LTn(bool enabled)
        {
            this.X.LTn(enabled);
        }

        public override void zI()
        {
            base.zI();
            this.X.zI();
        }


        public void LTX(AgL item)
        {
            // A jzr of zero means nothing is pending. Otherwise the value goes to jzp, a and X,
            // X.o runs, and jzr is reset to zero so the same value is settled only once before X
            // receives the item.
            bool noPending = this.jzr == 0L;
            if (!noPending)
            {
                this.jzp.o(this.jzr);
                this.a.Lhv(this.jzr);
                this.X.LTd(this.jzr);
                this.X.o();
                this.jzr = 0L;
            }
            this.X.LTX(item);
        }

        public void CL(byte[] buffer, int offset, int count)
        {
            this.X.CL(buffer, offset, count);
        }

        public void kG(int value)
        {
            this.X.kG(value);
        }

        public void LTG(int value)
        {
            this.X.LTG(value);
        }

        public void LjE()
        {
            this.X.LjE();
        }

        public void LjO()
        {
            this.X.LjO();
        }

        public void LTQ(string text)
        {
            this.X.LTQ(text);
        }

        public void LTd(long position)
        {
            this.X.LTd(position);
        }
    }
}
