/*
 * Passes each call on to the object held in f, unchanged. The one exception is xji: it first
 * settles any nonzero value held in j, then forwards.
 */
namespace frp230P
{
    internal sealed class RKx : Ruv, RKy
    {
        public void xjv(bool value)
        {
            this.f.xjv(value);
        }
        public void xjE(bool value)
        {
            this.f.xjE(value);
        }
        public override void xxq()
        {
            base.xxq();
            this.f.xxq();
        }
        public void xji(RuJ value)
        {
            // A j of 0 means nothing needs settling. A value such as 5 is passed to jwh.X, K.B and
            // f.xRO, then f.c runs.
            bool noPending = j == 0L;
            if (!noPending)
            {
                jwh.X(j);
                this.K.B(j);
                this.f.xRO(j);
                this.f.c();
                // Zeroing j stops a later xji call from settling the same value twice.
                j = 0L;
            }
            // This runs whether or not settling happened, and always after it.
            this.f.xji(value);
        }
        public void Kx(byte[] buffer, int offset, int count)
        {
            this.f.Kx(buffer, offset, count);
        }
        public void Es(int value)
        {
            this.f.Es(value);
        }
        public void xjs(int value)
        {
            this.f.xjs(value);
        }
        public void xRD()
        {
            this.f.xRD();
        }
        public void xRf()
        {
            this.f.xRf();
        }
        public void xjZ(string text)
        {
            this.f.xjZ(text);
        }
        public void xRO(long value)
        {
            this.f.xRO(value);
        }
    }
}
