/*
 * Keeps a growable byte buffer K that is written and read through one cursor, iko, while S counts
 * the valid bytes. Writes (x, I, WriteNumber, D) first call j to enlarge K, then store at iko and
 * advance both iko and S. Reads (o, u, ReadNumber) advance only iko, and g checks iko + n against
 * S before fixed-size reads. Text fields are fixed width: p pads strings with spaces and C pads
 * numbers with zeros, and both throw IUF 202 when the value is too long. Built with allocate true,
 * the buffer reserves four header bytes first, which B later fills and y() leaves out of its
 * count.
 */
namespace fi240Q
{
    using System;
    using System.Security.Cryptography;
    
    internal sealed class IAP 
    {
	    /// <summary>
	    /// Set once by the static constructor; it stays null if CPV.B() throws, because the
	    /// exception is swallowed.
	    /// </summary>
	    protected internal static System.Security.Cryptography.RandomNumberGenerator N;

        /// <summary>
        /// Joins two bytes big-endian: 0x01 and 0x2C give 300.
        /// </summary>
        public static int u(byte b1, byte b2)
        {
            int ret;
            ret = ((b1 & 0xff) << 8) | (b2 & 0xff);
            return ret;
        }
	
        static IAP()
        {
            N = null;
            try {
                N = CPV.B();
            } catch (Exception) {
            }
        }

        protected internal byte[] K = CtB.W;
        protected internal int S = 0;
        protected internal int iko = 0;
        internal IAP(bool allocate)
        {
            // Reserving four zero bytes leaves S and iko at 4, so y() reports only the payload
            // size and B has room to write its header.
            if (allocate) {
                y(new byte[4]);
            } else {
                K = CtB.W;
            }

        }

        public byte[] T()
        {
            return K;
        }

        public int y()
        {
            int retval = S - 4;
            return retval;
        }

        public byte[] F()
        {
            byte[] retval;
            // Returns K itself when it is exactly full; otherwise it passes KWe.B the first S
            // bytes.
            if ((S == K.Length))
            {
                retval = K;
            } 
            else
            {
                retval = KWe.B(K, 0, S);
            }
            return retval;
        }
        public void B()
        {
            // The header is 0x10 followed by the low 24 bits of K.Length, big-endian; a 300-byte K
            // gives 10 00 01 2C. It overwrites K[0..3], so K needs at least four bytes.
            byte[] blen = new byte[]
					{
						0x10,
						unchecked(((byte) ((K.Length & 16711680) >> 16))),
						unchecked(((byte) ((K.Length & 65280) >> 8))),
						unchecked(((byte) (K.Length & 255)))
					};
            for (int i = 0; i < blen.Length; i++)
            {
                K[i] = blen[i];
            }
            return ;
        }

        protected internal void j(int n)
        {
            // Grows only by the shortfall, so K.Length ends at exactly S + n: with S 10, n 6 and a
            // 12-byte K, K becomes 16 bytes. Growth is sized from S while writes land at iko, so
            // writing expects iko to equal S.
            int extra = S + n - K.Length;
            if ((extra > 0))
            {
                byte[] b = new byte[S + extra];
                KUK.w(K, 0, b, 0, S);
                K = b;
            }
            return ;
        }

        public void y(byte[] b)
        {
            this.x(b, 0, b.Length);
            return ;
        }
        public void x(byte[] b, int off, int n)
        {
            j(n);
            KUK.w(b, off, K, iko, n);
            iko = iko + n;
            S = S + n;
            return ;
        }
        public void h(string s)
        {
            byte[] b = KWe.FG(s);
            j(b.Length);
            y(b);
            return ;
        }
        public void p(string s, int n, string errmsg)
        {
            if ((s.Length > n))
            {
                throw new IUF(202, errmsg + " is too long.  Must be no larger than " + n + " characters.");
            }
            while (s.Length < n)
            {
                s += " ";
            }
            this.h(s);
            return ;
        }
        public void C(long i, int n, string errmsg)
        {
            string s = "" + i;
            if ((s.Length > n))
            {
                throw new IUF(202, errmsg + " value is too large.");
            }
            while (s.Length < n)
            {
                s = "0" + s;
            }
            this.h(s);
            return ;
        }

        public void T(int n)
        {
            // The cast keeps only the low 8 bits, so 300 is written as 44.
            I((byte) n);
            return ;
        }
    
        public void I(byte n)
        {
            j(1);
            K[iko++] = n;
            S++;
            return ;
        }

        public void w(int i)
        {
            WriteNumber(i, 4);
            return ;
        }
        private void WriteNumber(long i, int n)
        {
            j(n);
            IAP.n(i, K, iko, n);
            iko = iko + n;
            S = S + n;
            return ;
        }
        public static void n(long i, byte[] b, int off, int n)
        {
            // Writes the low n bytes of i big-endian: i 258 with n 4 gives 00 00 01 02. Any higher
            // bytes are dropped.
            for (int j = off + n - 1; j >= off; j--)
            {
                b[j] = unchecked(((byte) (i & 255)));
                i >>= 8;
            }
            return ;
        }

        public void r(byte[] b)
        {
            D(b, 0, b.Length);
            return ;
        }
        public void D(byte[] b, int off, int n)
        {
            // The layout is a 4-byte count followed by the bytes; growing by n + 4 up front avoids
            // a second resize.
            j(n + 4);
            w(n);
            this.x(b, off, n);
            return ;
        }
        protected internal void g(int n)
        {
            if (n < 0 || (iko + n > S))
            {
                throw new IUF(0, "Packet too short.");
            }
            return ;
        }
        
        public byte[] u(int n)
        {
            g(n);
            byte[] buf = new byte[n];
            o(buf, 0, n);
            byte[] retval = buf;
            return retval;
        }

        public int o(byte[] b, int off, int n)
        {
            // Clamps the count to what remains instead of throwing, and returns the number of
            // bytes actually read. u calls g first, so short input throws there instead.
            n = System.Math.Min(S - iko, n);
            KUK.w(K, iko, b, off, n);
            iko = iko + n;
            int retval = n;
            return retval;
        }

        private long ReadNumber(int n)
        {
            g(n);
            long retval = KWe.A(K, iko, n);
            iko = iko + n;
            long retval2 = retval;
            return retval2;
        }
        public int j()
        {
            int retval = (int) this.ReadNumber(4);
            return retval;
        }

        public byte[] k()
        {
            // Reads a 4-byte count with j() and then that many bytes with u(); a negative or
            // too-large count fails in g.
            byte[] retval = u(j());
            return retval;
        }
    }

}
