/*
 * Read-only in-memory transport over a caller's byte array. e or n sets the window from offset to
 * offset plus len, keeping the array itself, so later changes to it show through. dE copies out
 * from the current position and advances it. Writes, open and close do nothing, and aY is always
 * true.
 */
using System;

namespace fi240Q
{
    internal sealed class Che : hYe
    {
        private byte[] buffer;
        private int position;
        private int limit;


        public Che()
        {
        }

        public void e(byte[] array)
        {
            n(array, 0, array.Length);
        }

        public void n(byte[] buf, int offset, int len)
        {
            buffer = buf;
            position = offset;
            limit = offset + len;
        }

        public override void aS()
        {
        }

        public override bool aY()
        {
            bool result = true;
            return result;
        }

        public override void aV()
        {
        }

        /// <summary>
        /// For example, with a 10-byte window and the position at 6, a request for 8 copies 4 and
        /// returns 4; the next call returns 0 without touching buf. Before any e or n, the
        /// remaining count is 0, so dE returns 0.
        /// </summary>
        public override int dE(byte[] buf, int off, int len)
        {
            int available = B();
            int length = ((len <= available) ? len : available);
            if (length > 0)
            {
                Array.Copy(buffer, position, buf, off, length);
                j(length);
            }
            int result = length;
            return result;
        }

        public override void dl(byte[] buf, int off, int len)
        {
        }

        /// <summary>
        /// Remaining bytes in the window; dE never copies more than this.
        /// </summary>
        public int B()
        {
            int result = limit - position;
            return result;
        }

        /// <summary>
        /// Callers must keep amt within B(), since the position is not compared with limit.
        /// </summary>
        public void j(int amt)
        {
            position += amt;
        }

        protected override void Kc(bool disposing)
        {
            Dispose();
        }
    }
}
