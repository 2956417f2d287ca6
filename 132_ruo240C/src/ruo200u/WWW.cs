/*
 * Growable byte buffer taken from a shared static pool. Writes append to a 4096-byte array that
 * grows in whole multiples of its current size, and Y and XQ take instances from the pool and
 * return them to it.
 */
using System;

namespace ruo200u
{
    #region Type: ProviderBuffer
    internal class WWW : WWu, WWF
    {
        private int length;
        private byte[] @localBytes;

        public WWW()
        {
            length = 0;
            @localBytes = new byte[4096];
        }

        static WEt<WWW> @localObjectPool = new WEt<WWW>(5);

        private void Grow(int required)
        {
            // Example: size 4096, length 4000 and count 200 give required 4200 and a new size of
            // (1 + 1) × 4096 = 8192.
            var grown = new byte[((required / @localBytes.Length) + 1) * @localBytes.Length];
            FCu.M(@localBytes, 0, grown, 0, length);
            @localBytes = grown;
        }

        public override void CE(byte[] buffer, int offset, int count)
        {
            if (count > @localBytes.Length - length)
            {
                this.Grow(length + count);
            }

            FCu.M(buffer, offset, @localBytes, length, count);
            length += count;
        }

        public override void Xg()
        {
            length = 0;
        }

        /// <summary>
        /// Returns the whole backing array, including unused bytes past q(); callers must use q()
        /// for the valid length.
        /// </summary>
        public override byte[] Xm()
        {
            return @localBytes;
        }

        public int q()
        {
            return length;
        }

        public static WWW Y()
        {
            var v = @localObjectPool.v();
            return v;
        }

        /// <summary>
        /// length is not reset here, so whoever next gets this instance from Y sees the old
        /// contents unless Xg is called.
        /// </summary>
        public void XQ()
        {
            @localObjectPool.G(this);
        }
    }
    #endregion
}
