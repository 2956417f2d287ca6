/*
 * Reads binary values sequentially from a byte array through one WIY reader. It handles single
 * bytes, little-endian integers of 2, 3, 4 and 8 bytes, floats, doubles, and length-prefixed,
 * zero-terminated or trailing strings decoded by WzR.H. The prefix-coded length read by S drives
 * the length-prefixed string reader. Every call consumes the bytes it reads, so calls must follow
 * the layout of the data. Running out of bytes or failing to decode raises an IOException.
 */
using System;
using System.IO;

namespace reo150R
{
    internal sealed class GWU
    {
        private WIY reader;

        public GWU(byte[] data)
        {
            this.reader = new WIY(data);
        }

        /// <summary>
        /// True while reader.uh() reports more than zero bytes.
        /// </summary>
        public bool A()
        {
            return this.reader.uh() > 0;
        }

        /// <summary>
        /// The first byte selects the form. Below 251 it is the value itself, and 251 yields -1.
        /// 252, 253 and 254 read 2, 3 and 8 more bytes little-endian, and 255 raises an
        /// IOException. Example: FC 10 27 reads 0x2710 = 10000.
        /// </summary>
        public long S()
        {
            int sh = b();
            long res;
            if (sh < 251)
            {
                res = (long)sh;
            }
            else if (sh == 251)
            {
                res = -1L;
            }
            else if (sh == 252)
            {
                res = (long)J();
            }
            else if (sh == 253)
            {
                res = (long)x();
            }
            else if (sh == 254)
            {
                res = H();
            }
            else
            {
                ThrowReadError();
                res = 0L;
            }
            return res;
        }

        public string A(int encoding)
        {
            int length = (int)S();
            string result = null;
            // A length of -1 returns null without reading any further bytes.
            if (length >= 0)
            {
                byte[] bytes = this.e(length);
                try
                {
                    result = WzR.H(bytes, encoding);
                }
                catch (Exception ex)
                {
                    this.ThrowReadError(ex);
                    result = null;
                }
            }
            return result;
        }

        public string J(int encoding)
        {
            WIj output = new WIj();

            // We need to determine the number of bytes to look at based on the encoding.
            // The encoding could require 2 bytes for each character, including a null.
            // If we just check a null single byte in a Unicode string, the first character will be null.
            int maxNullBytes = WzR.k(encoding).Length;

            while (true)
            {
                int sh = b();

                // A zero byte is tested against the encoding's width: all following width-1 bytes
                // being zero marks the terminator, which is not stored. Otherwise the j zeros read
                // so far are written and the non-zero byte falls through to be written. Width 2
                // with 00 41 00 00 yields 00 41.
                if (sh == 0)
                {
                    bool trueNull = true;
                    // For a width of 1 this loop does not run, so a single zero byte ends the
                    // string. Data that ends before a terminator makes b throw.
                    for (int j = 1; j < maxNullBytes; j++)
                    {
                        int next = b();
                        if (next != 0)
                        {
                            trueNull = false;
                            for (int z = 0; z < j; z++)
                            {
                                output.ps(sh);
                            }
                            sh = next;
                            break;
                        }
                    }

                    if (trueNull)
                    {
                        break;
                    }
                }

                output.ps(sh);
            }

            string result;
            try
            {
                result = WzR.H(output.e(), encoding);
            }
            catch (Exception ex)
            {
                this.ThrowReadError(ex);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Consumes every remaining byte up to the point where reader.us returns -1, then decodes
        /// them.
        /// </summary>
        public string q(int encoding)
        {
            WIj output = new WIj();
            while (true)
            {
                int value = this.reader.us();
                if (value == -1)
                {
                    break;
                }
                output.ps((byte)value);
            }
            string result;
            try
            {
                result = WzR.H(output.e(), encoding);
            }
            catch (Exception ex)
            {
                this.ThrowReadError(ex);
                result = "";
            }
            return result;
        }

        public float e()
        {
            // BitConverter uses the host byte order, whereas the integer readers below assemble
            // bytes little-endian explicitly.
            float value = System.BitConverter.ToSingle(this.e(4), 0);
            return value;
        }

        public double O()
        {
            double result = System.BitConverter.ToDouble(this.e(8), 0);
            return result;
        }

        /// <summary>
        /// Returns whatever reader.us gives and raises an IOException when it reports -1 at the end
        /// of the data.
        /// </summary>
        public int b()
        {
            int value = this.reader.us();
            if (value == -1)
            {
                this.ThrowReadError();
            }
            int result = value;
            return result;
        }

        public int J()
        {
            int sh = b();
            int sh2 = b();
            // Little-endian: bytes 34 12 give 0x1234.
            int result = sh2 << 8 | sh;
            return result;
        }

        public int x()
        {
            int sh = b();
            int sh2 = b();
            int sh3 = b();
            int result = sh3 << 16 | sh2 << 8 | sh;
            return result;
        }

        /// <summary>
        /// A high byte of 0x80 or more makes the int negative. FF FF FF FF gives -1 here, while G
        /// reads the same bytes as 4294967295.
        /// </summary>
        public int U()
        {
            int sh = b();
            int sh2 = b();
            int sh3 = b();
            int sh4 = b();
            int result = sh4 << 24 | sh3 << 16 | sh2 << 8 | sh;
            return result;
        }

        public long G()
        {
            long sh = (long)b();
            long sh2 = (long)b();
            long sh3 = (long)b();
            long sh4 = (long)b();
            long value = sh4 << 24 | sh3 << 16 | sh2 << 8 | sh;
            return value;
        }

        /// <summary>
        /// Little-endian over count bytes, where a count of 0 returns 0. Only up to four bytes fit
        /// the int result.
        /// </summary>
        public int d(int count)
        {
            int value = 0;
            int position = 0;
            while (count-- > 0)
            {
                value |= b() << 8 * position++;
            }
            int result = value;
            return result;
        }

        /// <summary>
        /// The eighth byte lands in the sign bit, so values with its high bit set come back
        /// negative.
        /// </summary>
        public long H()
        {
            long sh = (long)b();
            long sh2 = (long)b();
            long sh3 = (long)b();
            long sh4 = (long)b();
            long sh5 = (long)b();
            long sh6 = (long)b();
            long sh7 = (long)b();
            long sh8 = (long)b();
            long result = sh8 << 56 | sh7 << 48 | sh6 << 40 | sh5 << 32 | sh4 << 24 | sh3 << 16 | sh2 << 8 | sh;
            return result;
        }

        public byte[] e(int count)
        {
            byte[] array = new byte[count];
            this.reader.hW(array, 0, count);
            byte[] result = array;
            return result;
        }

        /// <summary>
        /// Reads as many bytes as reader.uh() reports, which is everything left.
        /// </summary>
        public byte[] c()
        {
            var result = this.e(this.reader.uh());
            return result;
        }

        private void ThrowReadError()
        {
            ThrowReadError(null);
        }

        private void ThrowReadError(Exception error)
        {
            if (error != null)
            {
                // Only the message of the original exception is carried into the IOException.
                throw new IOException(error.Message);
            }
            throw new IOException(GFY.L("Cannot read bytes from the stream."));
        }
    }
}
