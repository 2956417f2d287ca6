namespace fendavel {
    /// <summary>
    /// Hands almost every call straight to V; only ZI and uJc add steps of their own.
    /// </summary>
    internal sealed class GWZ : GWB, GWl {
        public void uJJ(bool enabled)
        {
            V.uJJ(enabled);
        }
        public void uJh(bool enabled)
        {
            V.uJh(enabled);
        }
        /// <summary>
        /// The base ZI runs before V's, so the base work always comes first.
        /// </summary>
        public override void ZI()
        {
            base.ZI();
            V.ZI();
        }
        /// <summary>
        /// If kxm is nonzero, it goes to kxg.p, t.R and V.uJo, then V.U runs, all before V.uJc
        /// receives target.
        /// </summary>
        public void uJc(GWo target)
        {
            // A kxm of zero means there is nothing to pass on, so the block is skipped.
            bool noPending = kxm == 0L;
            if (!noPending)
            {
                kxg.p(kxm);
                t.R(kxm);
                V.uJo(kxm);
                V.U();
                // Resetting kxm stops a later uJc call from repeating these calls with the same
                // value.
                kxm = 0L;
            }
            V.uJc(target);
        }
        public void XS(byte[] buffer, int offset, int count)
        {
            V.XS(buffer, offset, count);
        }
        public void bF(int value)
        {
            V.bF(value);
        }
        public void uJF(int value)
        {
            V.uJF(value);
        }
        public void uJN()
        {
            V.uJN();
        }
        public void uJy()
        {
            V.uJy();
        }
        public void uJE(string text)
        {
            V.uJE(text);
        }
        public void uJo(long value)
        {
            V.uJo(value);
        }
    }
}
