/*
 * Writes integers, floating-point numbers and strings as bytes into an Fdu stream. Each numeric
 * writer builds a small array and passes it to Xs, which calls the virtual CE, so a subclass such
 * as WWW can collect the bytes itself. Xm reads the result and Xg resets it.
 */
using System;
using System.Data;
using System.IO;
using System.Text;

namespace ruo200u
{
    #region Type: ProviderTransmissionSteam
    internal class WWu : WWK
    {
        private Fdu stream;
        private static Encoding asciiEncoding = Encoding.ASCII;
        private static Encoding unicodeEncoding = Encoding.Unicode;

        public WWu()
        {
            stream = new Fdu();
        }

        #region Big-Endian Methods.
        /// <summary>
        /// Writes only the low 8 bits, so 0x1FF becomes 0xFF.
        /// </summary>
        public void dJ(int n)
        {
            var bs = new byte[1];
            bs[0] = (byte)(0xFF & n);
            Xs(bs);
        }

        /// <summary>
        /// High byte first: XI(0x1A) writes 00 1A.
        /// </summary>
        public void XI(int n)
        {
            var bs = new byte[2];
            bs[1] = (byte)(0xFF & n);
            bs[0] = (byte)(0xFF & (n >> 8));
            Xs(bs);
        }

        public void Xh(int n)
        {
            var bs = new byte[3];
            bs[2] = (byte)(0xFF & n);
            bs[1] = (byte)(0xFF & (n >> 8));
            bs[0] = (byte)(0xFF & (n >> 16));
            Xs(bs);
        }

        /// <summary>
        /// XV(0x10) writes 00 00 00 10.
        /// </summary>
        public void XV(int n)
        {
            var bs = new byte[4];
            bs[3] = (byte)(0xFF & n);
            bs[2] = (byte)(0xFF & (n >> 8));
            bs[1] = (byte)(0xFF & (n >> 16));
            bs[0] = (byte)(0xFF & (n >> 24));
            Xs(bs);
        }

        public void XC(long n)
        {
            var bs = new byte[8];
            bs[7] = (byte)(0xFFL & n);
            bs[6] = (byte)(0xFFL & (n >> 8));
            bs[5] = (byte)(0xFFL & (n >> 16));
            bs[4] = (byte)(0xFFL & (n >> 24));
            bs[3] = (byte)(0xFFL & (n >> 32));
            bs[2] = (byte)(0xFFL & (n >> 40));
            bs[1] = (byte)(0xFFL & (n >> 48));
            bs[0] = (byte)(0xFFL & (n >> 56));
            Xs(bs);
        }

        public void Xw(float n)
        {
        }

        public void XU(double n)
        {
        }
        #endregion

        #region Little-Endian Methods.
        /// <summary>
        /// Low byte first: dr(0x1A) writes 1A 00.
        /// </summary>
        public void dr(int n)
        {
            var bs = new byte[2];
            bs[0] = (byte)(0xFF & n);
            bs[1] = (byte)(0xFF & (n >> 8));
            Xs(bs);
        }

        public void dm(int n)
        {
            var bs = new byte[3];
            bs[0] = (byte)(0xFF & n);
            bs[1] = (byte)(0xFF & (n >> 8));
            bs[2] = (byte)(0xFF & (n >> 16));
            Xs(bs);
        }

        public void dg(int n)
        {
            var bs = new byte[4];
            bs[0] = (byte)(0xFF & n);
            bs[1] = (byte)(0xFF & (n >> 8));
            bs[2] = (byte)(0xFF & (n >> 16));
            bs[3] = (byte)(0xFF & (n >> 24));
            Xs(bs);
        }

        public void dQ(long n)
        {
            var bs = new byte[8];
            bs[0] = (byte)(0xFFL & n);
            bs[1] = (byte)(0xFFL & (n >> 8));
            bs[2] = (byte)(0xFFL & (n >> 16));
            bs[3] = (byte)(0xFFL & (n >> 24));
            bs[4] = (byte)(0xFFL & (n >> 32));
            bs[5] = (byte)(0xFFL & (n >> 40));
            bs[6] = (byte)(0xFFL & (n >> 48));
            bs[7] = (byte)(0xFFL & (n >> 56));
            Xs(bs);
        }

        /// <summary>
        /// Byte order here comes from BitConverter and so follows the machine's own; the result is
        /// little-endian only on little-endian hardware.
        /// </summary>
        public void dE(float n)
        {
            p(n);
        }

        public void dz(double n)
        {
            this.K(n);
        }
        #endregion
        #region Write Encoding Methods.
        public void Xs(byte[] bytes)
        {
            this.CE(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Returns the number of bytes written, which differs from the string's length when the
        /// encoding uses more than one byte per character: 3 characters in Encoding.Unicode give 6.
        /// </summary>
        public int Ph(string text, Encoding encoding)
        {
            var bs = K(text, encoding);
            Xs(bs);

            return bs.Length;
        }
        #endregion
        #region Virtual Methods.
        /// <summary>
        /// Any failure from the stream surfaces as an IOException carrying the original message.
        /// </summary>
        public virtual void CE(byte[] buffer, int offset, int count)
        {
            try
            {
                stream.Cn(buffer, offset, count);
            }
            catch (Exception e)
            {
                this.RaiseIOException(e);
            }
        }
        #endregion
        /// <summary>
        /// Uses Encoding.Unicode, which writes two bytes per character, low byte first.
        /// </summary>
        public void S(string s)
        {
            var v = K(s, unicodeEncoding);
            Xs(v);
        }

        public void p(float n)
        {
            byte[] bs = System.BitConverter.GetBytes(n);

            byte[] i = new byte[4];

            i[0] = bs[0];
            i[1] = bs[1];
            i[2] = bs[2];
            i[3] = bs[3];

            Xs(i);
        }

        public void K(double n)
        {
            byte[] bs = System.BitConverter.GetBytes(n);

            byte[] i = new byte[8];

            i[0] = bs[0];
            i[1] = bs[1];
            i[2] = bs[2];
            i[3] = bs[3];
            i[4] = bs[4];
            i[5] = bs[5];
            i[6] = bs[6];
            i[7] = bs[7];

            Xs(i);
        }

        public virtual byte[] Xm()
        {
            return stream.Y();
        }

        public virtual void Xg()
        {
            stream.L();
        }

        private void RaiseIOException(Exception e)
        {
            if (e is null)
                throw new IOException(ErrorMessages.pp);

            string msg = "";
            msg = e.Message;

            throw new IOException(msg);
        }

        /// <summary>
        /// Null text gives null instead of throwing; an encoding failure becomes an IOException
        /// with FgF.M's text.
        /// </summary>
        public static byte[] K(string a, Encoding encoding)
        {
            byte[] result = null;
            
            if (a is null)
            {
                return result;
            }
            try
            {
                result = encoding.GetBytes(a);
            }
            catch (Exception e)
            {
                throw new IOException(FgF.M(e));
            }
            return result;
        }

    }
    #endregion

}
