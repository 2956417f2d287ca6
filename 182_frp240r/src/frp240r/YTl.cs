/*
 * Adapts a YOJ source to the ONb reader interface by forwarding each operation; DT is true while
 * the source's x count is positive.
 */
namespace frp240r
{
    class YTl : ONb
    {
        private YOJ source;

        public override void Dp()
        {
            source.K();
        }

        public override void DZ()
        {
            source.N();
        }

        public override void Hm(int n)
        {
            source.W(n);
        }

        public override int vK()
        {
            var ret = source.x();
            return ret;
        }

        public override bool DT()
        {
            var ret = source.x() > 0;
            return ret;
        }

        public override void HU(int n)
        {
            // Skips n bytes by reading them into a scratch array that is then dropped; a negative
            // n throws when the array is allocated.
            byte[] data = new byte[n];
            source.d(data, n);
        }

        public override int FQ(byte[] data, int pos, int len)
        {
            var ret = source.Y(data, pos, len);
            return ret;
        }
    }
}
