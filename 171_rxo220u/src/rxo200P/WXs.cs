/*
 * Scans a byte buffer into segments that end in byte 62. Call B until it returns false and read
 * each found segment with c. Then Q gives the unterminated tail to keep for the next buffer.
 */
namespace rxo200P
{
    internal sealed class WXs
    {
        private iRd buffer;
        private int position = 0;
        private int start = 0;

        public WXs(iRd source)
        {
            this.buffer = source;
        }

        /// <summary>
        /// Returns true only when the scan stopped on byte 62. For example, with the bytes x, 62,
        /// y, z, the first call spans 0 to 2 and returns true. The second spans 2 to 4, reaches the
        /// end and returns false.
        /// </summary>
        public bool B()
        {
            int length = this.buffer.d();
            byte current;
            bool found;
            if (this.position >= length)
            {
                found = false;
            }
            else
            {
                this.start = this.position;
                current = 0;
                while (this.position < length)
                {
                    current = this.buffer.l(this.position);
                    this.position++;
                    if (current == 62)
                    {
                        break;
                    }
                }

                found = current == 62;
            }

            return found;
        }

        public string c()
        {
            // Decodes the bytes between start and position with iRP.h.
            string text = iRP.h(this.buffer.c(this.start, this.position));
            return text;
        }

        /// <summary>
        /// Returns null when the buffer is empty or its last byte is 62. Otherwise it returns the
        /// range left by the last B call, which after a false B is the tail.
        /// </summary>
        public byte[] Q()
        {
            byte[] rest;
            bool complete = this.buffer.d() <= 0 || this.buffer.l(this.buffer.d() - 1) == 62;
            if (!complete)
            {
                rest = this.buffer.c(this.start, this.position);
            }
            else
            {
                rest = null;
            }

            return rest;
        }
    }
}
