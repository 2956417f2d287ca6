/*
 * Collects written bytes into an Hdr buffer. Both write methods pass their data to that buffer, Zb
 * calls T on it, and ToString returns its F result. Reads and the long query return -1, while the
 * seek, length and number setters do nothing. Of the five flags, only Zh reports true.
 */
namespace cl220T
{
    internal class Vba : Vbi, HOm
    {
        /// <summary>
        /// Receives every write and supplies the ToString text. It is created with the object and
        /// never replaced.
        /// </summary>
        private Hdr output = new Hdr();

        public bool ZD()
        {
            var flag = false;
            return flag;
        }

        public bool ZP()
        {
            var flag = false;
            return flag;
        }

        /// <summary>
        /// This is the only capability flag that returns true; the other four return false.
        /// </summary>
        public bool Zh()
        {
            var flag = true;
            return flag;
        }

        public bool Zu()
        {
            var flag = false;
            return flag;
        }

        public bool Zi()
        {
            var flag = false;
            return flag;
        }

        public void ub(long offset, VbP origin)
        {
        }

        public int XM(byte[] data)
        {
            // Returns -1 without touching data, so nothing is ever read back.
            var num2 = -1;
            return num2;
        }

        public int Oa(byte[] data, int offset, int count)
        {
            var num2 = -1;
            return num2;
        }

        public void Xt(byte[] data)
        {
            // Any Hkb thrown by the buffer is caught here, so the caller gets no exception from
            // this write.
            try
            {
                output.y(data);
            }
            catch (Hkb e)
            {
            }
        }

        public void Oe(byte[] data, int offset, int count)
        {
            try
            {
                output.J(data, offset, count);
            }
            catch (Hkb)
            {
            }
        }

        public void Xa(long value)
        {
        }

        public void Xe(long length)
        {
        }

        public void XN(int value)
        {
        }

        public void Zb()
        {
            output.T();
        }

        public void bO()
        {
        }

        public void Zk()
        {
        }

        /// <summary>
        /// No position or length is tracked, so this always returns -1.
        /// </summary>
        public long Zv()
        {
            var num = -1L;
            return num;
        }

        public override string ToString()
        {
            // The text comes from the buffer's F and reflects whatever the write methods passed
            // in.
            var text = output.F();
            return text;
        }
    }
}
