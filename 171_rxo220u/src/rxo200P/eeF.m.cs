/*
 * Splits a byte buffer into pieces that each end with '>' (byte 62), keeping a read position
 * across calls. l() advances to the next '>'. Q() decodes the latest piece to a string through
 * eAg.lj. A() returns the raw piece only when the buffer does not end with '>'.
 */
namespace rxo200P
{
    /// <summary>
    /// 從緩衝區中逐一讀取以'>'結尾的標記.<br></br>
    /// </summary>
    internal sealed class eeF
    {
        private eRN buffer;
        //目前讀取的位置
        private int position = 0;
        //目前標記的起點
        private int tagStart = 0;

        public eeF(eRN buffer)
        {
            this.buffer = buffer;
        }

        /// 
        /// 讀取至下一個'>'為止,判斷是否讀到標記結尾.
        /// 
        public bool l()
        {
            int length = buffer.o();
            if (this.position >= length)
            {
                return false;
            }
            // tagStart marks the first byte of this piece so that Q and A can slice it after the
            // loop.
            this.tagStart = this.position;
            byte current = 0;
            while (this.position < length)
            {
                current = buffer.fr(this.position);
                this.position++;
                if (current == 62)
                {
                    break;
                }
            }
            // Returns false both at the end of the buffer and when the remaining bytes contain no
            // '>'; in the latter case position is left at the buffer's end.
            return current == 62;
        }

        /// 
        /// 取得目前標記的字串內容.
        /// 
        public string Q()
        {
            string result = eAg.lj(buffer.k(this.tagStart, this.position));
            return result;
        }

        public byte[] A()
        {
            byte[] result;
            // When the buffer ends in '>' every piece is complete and null is returned; otherwise
            // the bytes from tagStart to position are the last piece read, which after a false l()
            // is the unterminated tail.
            if (buffer.o() <= 0 || buffer.fr(buffer.o() - 1) == 62)
            {
                result = null;
            }
            else
            {
                result = buffer.k(this.tagStart, this.position);
            }
            return result;
        }
    }
}
