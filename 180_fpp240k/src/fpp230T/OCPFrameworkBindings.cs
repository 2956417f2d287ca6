/*
 * Builds the byte content of outgoing protocol messages and supplies big-endian conversions for
 * writing and reading fields. s(bytes, a) first resolves the encoding name through Sz and only
 * then calls Du. In eWv, Du collects body parts from the subclass's Dr, puts in front a 4-byte
 * length that counts itself and the body, and may add a leading type byte. Subclasses differ in
 * the body: eWu yields no content, eWW and eWh write integer fields, eWL writes zero-terminated
 * name and value pairs, and eWQ and eWi send password bytes or bytes computed from a server token.
 */
using System;
using System.Text;

namespace fpp230T
{
	/* Protocol message */
    internal abstract class eWD
    {
        /* The content of a message */
        private byte[] content;

        /* Name of the encoding */
        private string encoding;

        /// <summary>
        /// The message type is used by ToString and, in eWv, to decide on the leading type byte and
        /// its value.
        /// </summary>
        public abstract ehJ ae();

        /// <summary>
        /// In eWv the name comes from a.G(); it must be a name that Encoding.GetEncoding accepts,
        /// or every later string conversion throws.
        /// </summary>
        protected internal abstract string Sz(eAy a);

        /* Encode the message */
        protected internal abstract byte[] Du(byte[] bytes, eAy a);

        private string ResolveEncoding(eAy a)
        {
            // Called only by s(bytes, a), before the content is built.
            string b = Sz(a);
            return b;
        }

        /*
         * Get content of a message
         */
        public byte[] V()
        {
            byte[] a = this.content;
            return a;
        }

        /*
         * Get encoding
         */
        public string s()
        {
            string a = encoding;
            return a;
        }

        /*
         * Encode and store the message
         */
        public void s(byte[] bytes, eAy a)
        {
            // The order matters: Du builds string fields with J, which reads encoding, so the
            // encoding has to be set first.
            encoding = ResolveEncoding(a);
            this.content = this.Du(bytes, a);

        }

        /*
         * Read a big-endian int
         */
        internal static int E(byte[] bytes, int n)
        {
            // Reads four bytes from n, most significant first. Example: 00 00 01 02 gives 258, and
            // a first byte of 0x80 or more gives a negative value.
            int i = (bytes[n] & 0xff) << 24
                | (bytes[n + 1] & 0xff) << 16
                | (bytes[n + 2] & 0xff) << 8
                | bytes[n + 3] & 0xff;
            int ret = i;

            return ret;
        }

        /*
         * Read a big-endian unsigned int as long
         */
        internal static long X(byte[] bytes, int n)
        {
            // Same bytes as E, but each is widened to long before shifting, so FF FF FF FF gives
            // 4294967295 rather than -1.
            long l = (long)(bytes[n] & 0xff) << 24
                | (long)(bytes[n + 1] & 0xff) << 16
                | (long)(bytes[n + 2] & 0xff) << 8
                | bytes[n + 3] & 0xff;
            long ret = l;
            return ret;
        }

        /*
         * Append bytes
         */
        protected internal static int U(pKJ<byte[]> list, byte[] bytes)
        {
            // Returns the length so that callers can add up the body size as they append.
            list.Add(bytes);
            int len = bytes.Length;
            return len;
        }

        /*
         * Prepend bytes
         */
        protected internal static int H(pKJ<byte[]> list, byte[] bytes)
        {
            // Inserting at index 0 puts these bytes before every part already in the list.
            list.A(0, bytes);
            int len = bytes.Length;
			return len;
        }

        /*
         * Convert a GUID into network byte order
         */
        protected internal static byte[] k(System.Guid sv)
        {
            // Guid.ToByteArray stores the first 4-byte field and the next two 2-byte fields least
            // significant first; each is reversed here, while the last 8 bytes keep their order.
            byte[] a = sv.ToByteArray();
            byte[] orig;
            byte[] b = new byte[16];
            b[0] = a[3];
            b[1] = a[2];
            b[2] = a[1];
            b[3] = a[0];
            b[4] = a[5];
            b[5] = a[4];
            b[6] = a[7];
            b[7] = a[6];
            b[8] = a[8];
            b[9] = a[9];
            b[10] = a[10];
            b[11] = a[11];
            b[12] = a[12];
            b[13] = a[13];
            b[14] = a[14];
            b[15] = a[15];
            orig = b;
            byte[] ret = orig;
            return ret;
        }

        /*
         * Convert a long integer into bytes in network byte order
         */
        protected internal static byte[] U(long l)
        {
            byte[] ret;
            byte[] bytes = new byte[8];

            // Most significant byte first; for example, 1 gives seven zero bytes followed by 01.
            bytes[0] = (byte)(l >> 56);
            bytes[1] = (byte)(l >> 48);
            bytes[2] = (byte)(l >> 40);
            bytes[3] = (byte)(l >> 32);
            bytes[4] = (byte)(l >> 24);
            bytes[5] = (byte)(l >> 16);
            bytes[6] = (byte)(l >> 8);
            bytes[7] = (byte)l;
            ret = bytes;
            return ret;
        }

        /*
         * Convert an integer into bytes in network byte order
         */
        protected internal static byte[] c(int n)
        {
            byte[] ret;
            byte[] bytes = new byte[4];

            // Example: 258 gives 00 00 01 02, and -1 gives FF FF FF FF.
            bytes[0] = (byte)(n >> 24);
            bytes[1] = (byte)(n >> 16);
            bytes[2] = (byte)(n >> 8);
            bytes[3] = (byte)n;
            ret = bytes;
            return ret;
        }

        /*
         * Convert a short integer into bytes in network byte order
         */
        protected internal static byte[] N(short n)
        {
            byte[] ret;
            byte[] bytes = new byte[2];

            // Example: 258 gives 01 02.
            bytes[0] = (byte)((short)n >> 8);
            bytes[1] = (byte)n;
            ret = bytes;
            return ret;
        }

        /*
         * Convert bytes in network byte order into a short integer
         */
        protected internal static short i(byte[] bytes, int n)
        {
            // The cast keeps the sign: FF FF gives -1 and 01 00 gives 256.
            int i = ((bytes[n] & 0xff) << 8
                | bytes[n + 1] & 0xff);
            short ret = (short)i;
            return ret;
        }

        /*
         * Convert bytes in network byte order into a long integer
         */
        internal static long c(byte[] bytes, int n)
        {
            // Reads eight bytes from n, most significant first; the inverse of U(long).
            long l = ((long)(bytes[n] & 0xff) << 56
                | (long)(bytes[n + 1] & 0xff) << 48
                | (long)(bytes[n + 2] & 0xff) << 40
                | (long)(bytes[n + 3] & 0xff) << 32
                | (long)(bytes[n + 4] & 0xff) << 24
                | (long)(bytes[n + 5] & 0xff) << 16
                | (long)(bytes[n + 6] & 0xff) << 8
                | bytes[n + 7] & 0xff);
            long ret = l;
            return ret;
        }

        /*
         * Convert to bytes
         */
        protected internal byte[] J(string s)
        {
            try
            {
                // GetEncoding throws for an unknown name and for a null name, as before s(bytes,
                // a) has run; the catch passes the exception on unchanged.
                return Encoding.GetEncoding(encoding).GetBytes(s);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /*
         * Convert to bytes
         */
        protected internal byte[] t(string s)
        {
            try
            {
                return Encoding.GetEncoding(encoding).GetBytes(s);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /*
         *  Convert to string
         */
        protected internal string J(byte[] bytes, int n, int len)
        {
            // Decodes len bytes from offset n with the stored encoding, under the same failure
            // rules as J(string).
            string ret = Encoding.GetEncoding(encoding).GetString(bytes, n, len);

            return ret;
        }

        /*
         * Reverse a sequence of bytes in place
         */
        protected internal static void Q(byte[] bytes, int n, int len)
        {
            // Example: n = 2 and len = 3 swap bytes 2 and 4 and leave byte 3; a len of 0 or 1
            // changes nothing.
            int i = n;
            int j = n + len - 1;
            while (j > i)
            {
                byte temp = bytes[j];
                bytes[j] = bytes[i];
                bytes[i] = temp;
                j--;
                i++;
            }
        }

        public override String ToString()
        {
            // The text shown is the message type's own text.
            String result = ae().ToString();
            return result;
        }

        /*
         * Single zero byte
         */
        protected internal static byte[] l = new byte[1];
    }

    /*
     * Message sent to the server
     */
    internal abstract class eWv : eWD
    {
        /// <summary>
        /// Appends the body parts to list and returns their total byte count, without the length
        /// field.
        /// </summary>
        protected internal abstract int Dr(pKJ<byte[]> list, eAy a);

        /// <summary>
        /// The incoming bytes are ignored; the content always comes from Dr.
        /// </summary>
        protected internal override byte[] Du(byte[] a1, eAy a2)
        {
            byte[] a = BuildMessage(a2);
            return a;
        }

        /*
         * Whether the message starts with a type byte
         */
        private bool HasTypeByte()
        {
            // A type byte is written exactly when ae().R(0) is false.
            bool a = !ae().R(0);
            return a;
        }

        /*
         * Construct a message
         */
        private byte[] BuildMessage(eAy a)
        {
            pKJ<byte[]> bytes = new pKJ<byte[]>();

            // Dr fills the list first; the length can only be known after the whole body exists.
            int g = Dr(bytes, a);

            // The length field counts itself plus the body; a body of 5 bytes gives 9.
            g += 4;

            // The length goes in front of all body parts.
            eWD.H(bytes, eWD.c(g));
            int j = 0;

            byte[] b;
            if (HasTypeByte())
            {
                // The type byte lies outside the counted length, so the array is one byte longer:
                // 10 bytes for the example above.
                b = new byte[g + 1];
                b[0] = ae().d();
                j = 1;
            }
            else
            {
                b = new byte[g];
            }

            eee<byte[]> parts = bytes.E();
            try
            {
                while (parts.MoveNext())
                {
                    byte[] bytex = parts.Current;
                    // Parts go in list order through eGv.d at offset j, which then advances by
                    // each part's length.
                    eGv.d(bytex, 0, b, j, bytex.Length);
                    j += bytex.Length;
                }
            }
            finally
            {
                if (parts != null)
                {
                    ((IDisposable)parts).Dispose();
                }
            }
            byte[] ret = b;
            return ret;
        }

        /*
         * Append a zero-terminated string field
         */
        protected internal int k(pKJ<byte[]> list, string a)
        {
            int res = Ib(list, a, true);
            return res;
        }

        /*
         * Append a string field, optionally zero-terminated
         */
        protected internal int Ib(pKJ<byte[]> list, string a, bool b)
        {
            int index = 0;
            // When yW.LL(a) holds, only the optional terminator is appended.
            if ( !yW.LL(a) )
            {
                byte[] bytes = a == null ? eWD.l : this.J(a);
                index += eWD.U(list, bytes);
            }
            if (b)
            {
                index += eWD.U(list, eWD.l);
            }
            // Returns the bytes added; "ab" with a terminator in a one-byte-per-character encoding
            // gives 3.
            int c = index;
            return c;
        }

        protected internal override string Sz(eAy a)
        {
            // The encoding name comes from a.G(), so all string fields of one message share it.
            string r = a.G();
            return r;
        }

        protected eWv()
        {
        }

        /*
         * Empty message
         */
        public static eWv g = new eWu();
    }

    /*
     * Absence of a message
     */
    internal sealed class eWu : eWv
    {
        protected internal eWu()
        {
        }

        public override ehJ ae()
        {
            ehJ t = ehb.T;
            return t;
        }

        /// <summary>
        /// Returns null without calling Dr, so after s(bytes, a) the content of this message is
        /// null.
        /// </summary>
        protected internal override byte[] Du(byte[] bytes, eAy a)
        {
            byte[] res = null;
            return res;
        }

        protected internal override int Dr(pKJ<byte[]> list, eAy a)
        {
            int len = 0;
            return len;
        }
    }

    /// <summary>
    /// Request for negotiating SSL protocol
    /// </summary>
    internal sealed class eWW : eWv
    {
        public eWW()
        {
        }

        public override ehJ ae()
        {
            ehJ t = ehb.r;
            return t;
        }

        protected internal override int Dr(pKJ<byte[]> list, eAy a)
        {
            // The body is a single 4-byte code; with the length field in front, the result is 8
            // bytes plus any type byte.
            int len = eWD.H(list, eWD.c(80877103));
            return len;
        }
    }

    /*
     * Startup message
     */
    internal sealed class eWL : eWv
    {
        private int v;

        /// <summary>
        /// Without an argument a fixed value of v is used.
        /// </summary>
        public eWL() : this(196608)
        {
        }

        protected internal eWL(int v)
        {
            this.v = v;
        }

        public override ehJ ae()
        {
            ehJ t = ehb.D;
            return t;
        }

        protected internal override int Dr(pKJ<byte[]> list, eAy a)
        {

            int len = 0;

            // Each pair is written as the key and then the value, both zero-terminated; for
            // example, user "u" adds 7 bytes.
            len += AddPair("user", a.m().Fi(), list);

            String name = a.m().FN();
            String prefix = a.m().Fe();

            // With a non-empty prefix the database becomes prefix.name; for example, prefix p and
            // name d give p.d.
            len += AddPair("database", yW.LL(prefix) ? name : prefix + "." + name, list);

            len += AddPair("client_encoding", a.m().FP(), list);

            // idp_type is written only when evb.v is set and the scheme setting equals one of the
            // two listed values.
            if (evb.v)
            {
                String authScheme = a.m().QS().WD("");
                if ( yW.Ma(authScheme, "AzureAD") || yW.Ma(authScheme, "AzureADPKCE") )
                {
                    len += AddPair("idp_type", "AzureAD", list);
                }

            }

            // Extra pairs from FT are written in list order, using the first two entries of each
            // array.
            pKJ<string[]> key = a.m().FT();
            if (key != null)
            {
                eee<string[]> pairs = key.E();
                try
                {
                    while (pairs.MoveNext())
                    {
                        String[] pair = pairs.Current;
                        len += AddPair(pair[0], pair[1], list);
                    }
                }
                finally
                {
                    if (pairs != null)
                    {
                        ((IDisposable)pairs).Dispose();
                    }
                }
            }

            // One more zero byte ends the list of pairs.
            len += eWD.U(list, eWD.l);

            // v is put in front last, so it precedes every pair; BuildMessage then adds the length
            // in front of it.
            len += eWD.H(list, eWD.c(this.v));
            int res = len;
            return res;
        }

        private int AddPair(string a, string b, pKJ<byte[]> list)
        {
            // A null or empty value drops the whole pair, key included.
            if (b == null || string.IsNullOrEmpty(b))
                return 0;

            int res = 0;

            res += k(list, a);
            res += k(list, b);

            return res;
        }
    }

    /// <summary>
    /// Request for canceling the processing of dispatched statement
    /// </summary>
    internal sealed class eWh : eWv
    {
        private int processId;
        private int secretKey;

        public eWh(int processId, int secretKey)
        {
            this.processId = processId;
            this.secretKey = secretKey;
        }

        public override ehJ ae()
        {
            ehJ t = ehb.w;
            return t;
        }

        protected internal override int Dr(pKJ<byte[]> list, eAy a)
        {
            int len = 0;

            // The body is 12 bytes: the fixed code, then the process id and the secret key, each
            // big-endian.
            len += eWD.U(list, eWD.c(80877102));
            len += eWD.U(list, eWD.c(processId));
            len += eWD.U(list, eWD.c(secretKey));

            int res = len;
            return res;
        }
    }

    /*
     * Authentication message
     */
    internal class eWQ : eWv
    {
        /*
         * Get the password bytes
         */
        protected internal virtual byte[] Kx(eAy a)
        {
            // The password text is converted with the message's encoding.
            byte[] bytes = this.J(a.m().FU());
            return bytes;
        }

        public override ehJ ae()
        {
            ehJ x = ehb.U;
            return x;
        }

        protected internal override int Dr(pKJ<byte[]> list, eAy a)
        {
            // The body is the password bytes followed by one zero terminator.
            byte[] passwordBytes = Kx(a);
            int index = 0;
            index += eWD.U(list, passwordBytes);
            index += eWD.U(list, eWD.l);
            int len = index;
            return len;
        }
    }

    /*
     * Authentication message computed from the server's data
     */
    internal sealed class eWi : eWQ
    {
        private byte[] token;

        public eWi(byte[] b)
        {
            token = b;
        }

        protected internal override byte[] Kx(eAy b)
        {
            eLz provider = b.m().FZ();
            // The bytes come from the FZ() provider, given the user, the password, the token
            // received at construction and the encoding name; s() already holds that name because
            // s(bytes, a) resolves it before the body is built.
            byte[] bytes = provider.bS(b.m().Fi(), b.m().FU(), token, s());
            return bytes;
        }
    }
}
