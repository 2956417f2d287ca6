/*
 * Reads and writes a binary request/response format. VVc decodes integers in both byte orders,
 * floats, doubles, strings and a two-word decimal form from an abstract byte source, and VVs
 * encodes the same shapes into an abstract sink. VVW registers a VVJ with its transport and then
 * sends the request. VVJ is fed reply chunks through OT, parses the 32-byte VVp header and checks
 * its message number against the request, then serves blocking reads until a deadline. VVB
 * subclasses build or parse parts made of a header, options or fields, and zero padding to an
 * 8-byte boundary. VVl turns a VVJ's bytes into column values one row at a time.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using sno200J;

namespace sno200J
{
    /// <summary>
    /// Every typed read goes through h, which reads through the abstract OI, so a subclass only
    /// supplies OI and the positioning members. lO, lr, lw and lU take the low byte first, while
    /// lp, le, lq and lJ take the high byte first.
    /// </summary>
    internal abstract class VVc : VVX
    {
        /// <summary>
        /// bufferSize's field initializer runs before this constructor body, so the array gets 128
        /// bytes.
        /// </summary>
        protected VVc()
        {
            this.buffer = new byte[bufferSize];
        }

        /// <summary>
        /// Always fills data from index 0. Callers in this class ignore the returned count and use
        /// all length bytes.
        /// </summary>
        public int W(byte[] data, int length)
        {
            int read = OI(data, 0, length);
            return read;
        }

        public virtual int lC()
        {
            // The result is in the range 0 to 255.
            byte[] por = h(1);
            int i = por[0] & 0xff;
            return i;
        }

        public int lO()
        {
            byte[] por = h(2);
            // Low byte first: bytes 34 12 give 0x1234.
            int i = (por[1] & 0xff) << 8 | por[0] & 0xff;
            return i;
        }

        public int lr()
        {
            byte[] por = h(3);
            // Low byte first: bytes 56 34 12 give 0x123456, and the result is never negative.
            int i = (por[2] & 0xff) << 16 | (por[1] & 0xff) << 8 | por[0] & 0xff;
            return i;
        }

        public int lw()
        {
            byte[] por = h(4);
            // A last byte of 0x80 or more lands in the sign bit, so the result is negative.
            int i = (por[3] & 0xff) << 24 | (por[2] & 0xff) << 16 | (por[1] & 0xff) << 8 | por[0] & 0xff;
            return i;
        }

        public long lU()
        {
            byte[] por = h(8);
            // The upper four bytes are shifted as ulong and the lower four are built as a uint
            // masked into a long, so the low word is not sign-extended before the OR. Bytes 01 00
            // 00 00 00 00 00 00 give 1.
            ulong his = (por[7] & 0xffUL) << 56 | (por[6] & 0xffUL) << 48 | (por[5] & 0xffUL) << 40 | (por[4] & 0xffUL) << 32;
            uint low = (uint) (por[3] & 0xff) << 24 | (uint) (por[2] & 0xff) << 16 | (uint) (por[1] & 0xff) << 8 | (uint) (por[0] & 0xff);
            return (long) his | 0xffffffffL & low;
        }

        public float lB()
        {
            byte[] bytes = h(4);
            // BitConverter uses the machine's byte order, and m reads straight from index 0 of
            // whatever array h returned.
            float value = m(bytes, 0);
            return value;
        }

        public double lg()
        {
            byte[] bytes = h(8);
            double value = E(bytes, 0);
            return value;
        }

        public int lp()
        {
            byte[] por = h(2);
            // High byte first: bytes 12 34 give 0x1234.
            int i = (por[0] & 0xff) << 8 | por[1] & 0xff;
            return i;
        }

        public int le()
        {
            byte[] por = h(3);
            // High byte first: bytes 12 34 56 give 0x123456.
            int i = (por[0] & 0xff) << 16 | (por[1] & 0xff) << 8 | por[2] & 0xff;
            return i;
        }

        public int lq()
        {
            byte[] por = h(4);
            // High byte first: bytes 01 02 03 04 give 0x01020304.
            int i = (por[0] & 0xff) << 24 | (por[1] & 0xff) << 16 | (por[2] & 0xff) << 8 | por[3] & 0xff;
            return i;
        }

        public long lJ()
        {
            byte[] por = h(8);
            // Byte 0 is the most significant. The two halves are joined as in lU.
            ulong his = (por[0] & 0xffUL) << 56 | (por[1] & 0xffUL) << 48 | (por[2] & 0xffUL) << 40 | (por[3] & 0xffUL) << 32;
            uint low = (uint) (por[4] & 0xff) << 24 | (uint) (por[5] & 0xff) << 16 | (uint) (por[6] & 0xff) << 8 | (uint) (por[7] & 0xff);
            return (long) his | 0xffffffffL & low;
        }

        public float lM()
        {
            byte[] bytes = h(4);
            // The bytes are copied into an exact-size array because YT reverses data.Length bytes,
            // and h can return its 128-byte shared buffer. After reversal, BitConverter sees the
            // opposite order to lB.
            float value = h(new byte[] { bytes[0], bytes[1], bytes[2], bytes[3] }, 0);
            return value;
        }

        public double lT()
        {
            byte[] bytes = h(8);
            // Same exact-size copy as lM, with eight bytes and a double.
            double value = u(new byte[] { bytes[0], bytes[1], bytes[2], bytes[3], bytes[4], bytes[5], bytes[6], bytes[7] }, 0);
            return value;
        }

        public byte[] IV(int length)
        {
            // Always allocates a fresh array of exactly length bytes, so the result stays valid
            // after later reads, unlike the shared buffer h returns.
            byte[] buf = new byte[length];
            W(buf, length);
            byte[] data = buf;
            return data;
        }

        public virtual String Bz(int length, Encoding encoding)
        {
            // h may return the 128-byte shared buffer, so the explicit count limits decoding to
            // the first length bytes.
            byte[] buf = h(length);
            String data = W(buf, 0, length, encoding);
            return data;
        }

        public static float m(byte[] data, int offset)
        {
            float f = BitConverter.ToSingle(data, offset);
            return f;
        }

        public static float h(byte[] data, int offset)
        {
            // YT returns a reversed copy, so the caller's array is left unchanged and the value is
            // read from index 0.
            data = YT(data, offset);
            float f = BitConverter.ToSingle(data, 0);
            return f;
        }

        public static double E(byte[] data, int offset)
        {
            double datum = BitConverter.ToDouble(data, offset);
            return datum;
        }

        public static double u(byte[] data, int offset)
        {
            data = YT(data, offset);
            double datum = BitConverter.ToDouble(data, 0);
            return datum;
        }

        /// <summary>
        /// These static helpers read values already held in an array. n, K, P and o take 1, 2, 4
        /// and 8 bytes low byte first from offset, and D takes 4 bytes high byte first. Reading
        /// past the array end throws IndexOutOfRangeException.
        /// </summary>
        public static int n(byte[] data, int offset)
        {
            int i = data[offset] & 0xff;
            return i;
        }

        public static int K(byte[] data, int offset)
        {
            int value = (data[1 + offset] & 0xff) << 8 | data[offset] & 0xff;
            return value;
        }

        public static int P(byte[] data, int offset)
        {
            int i = (data[3 + offset] & 0xff) << 24 | (data[2 + offset] & 0xff) << 16 | (data[1 + offset] & 0xff) << 8 | data[offset] & 0xff;
            return i;
        }

        /// <summary>
        /// The upper and lower words are joined as in lU.
        /// </summary>
        public static long o(byte[] buffer, int pos)
        {
            ulong his = (buffer[7 + pos] & 0xffUL) << 56 | (buffer[6 + pos] & 0xffUL) << 48 | (buffer[5 + pos] & 0xffUL) << 40 | (buffer[4 + pos] & 0xffUL) << 32;
            uint low = (uint) (buffer[3 + pos] & 0xff) << 24 | (uint) (buffer[2 + pos] & 0xff) << 16 | (uint) (buffer[1 + pos] & 0xff) << 8 | (uint) (buffer[pos] & 0xff);
            return (long) his | 0xffffffffL & low;
        }

        public static int D(byte[] buffer, int pos)
        {
            // Bytes 00 00 01 00 at pos give 256.
            int value = (buffer[pos] & 0xff) << 24 | (buffer[1 + pos] & 0xff) << 16 | (buffer[2 + pos] & 0xff) << 8 | buffer[3 + pos] & 0xff;
            return value;
        }

        /// <summary>
        /// Builds a decimal from two words. The sign is bit 63 of high. The exponent field sits in
        /// one of two bit ranges. The coefficient is the 64 bits of low plus bits 0 to 48 of high,
        /// laid into 15 bytes and turned into a digit string. The decimal point is then placed by
        /// editing that text before parsing.
        /// </summary>
        public static decimal j(long low, long high)
        {
            int type1 = 6176;
            long type2 = long.MinValue;
            int exp;
            bool sign;
            byte[] tmp;
            long mask = 255;
            // When bits 61 and 62 of high are both set, the exponent field is bits 47 to 60;
            // otherwise it is bits 49 to 62. 6176 is subtracted in both cases, so a field of 6174
            // gives -2.
            if ((high & 0x6000000000000000L) == 0x6000000000000000L)
            {
                exp = (int) ((high & 0x1fffe00000000000L) >> 47) - type1;
            }
            else
            {
                exp = (int) ((high & 0x7fff800000000000L) >> 49) - type1;
            }
            // After negation, exp is the number of digits after the point. A field of 6174 gives
            // exp 2.
            exp = -exp;
            // type2 has only bit 63 set.
            sign = (high & type2) == type2;
            tmp = new byte[15];
            // tmp is filled high byte first: tmp[14] gets low's least significant byte and tmp[7]
            // its most significant byte.
            for (int i = 14; i >= 7; i--)
            {
                tmp[i] = (byte) ((low & mask) >> ((14 - i) << 3));
                mask <<= 8;
            }
            mask = 255;
            // tmp[6] down to tmp[1] take high's bytes 0 to 5, which are bits 0 to 47.
            for (int i = 6; i >= 1; i--)
            {
                tmp[i] = (byte) ((high & mask) >> ((6 - i) << 3));
                mask <<= 8;
            }
            mask = 0x0001000000000000L;
            // Only bit 48 of high goes into tmp[0], as 0 or 1.
            tmp[0] = (byte) ((high & mask) >> 48);
            VeB b = new VeB(tmp);
            // From here val is treated as the coefficient's decimal digits.
            string val = b.ToString();
            int len = val.Length;
            if (exp < len)
            {
                // "12345" with exp 2 becomes "123.45".
                if (exp > 0)
                {
                    val = val.Insert(len - exp, ".");
                }
                else
                {
                    // exp of zero or less means a whole number: "12" with exp -3 becomes "12000".
                    for (int i = -exp; i > 0; i--)
                    {
                        val = val + "0";
                    }
                }
            }
            else if (exp == len)
            {
                // "12" with exp 2 becomes "0.12".
                val = val.Insert(0, "0.");
            }
            else
            {
                // "12" with exp 4 is padded to "0012" and then becomes "0.0012".
                for (int i = exp - len; i > 0; i--)
                {
                    val = val.Insert(0, "0");
                }
                val = val.Insert(0, "0.");
            }
            if (sign)
            {
                val = val.Insert(0, "-");
            }
            // The invariant culture keeps "." as the separator whatever the thread culture.
            // decimal.Parse throws OverflowException when the text is beyond decimal's range.
            decimal dec = decimal.Parse(val, CultureInfo.InvariantCulture);
            return dec;
        }

        /// <summary>
        /// Null data returns null without touching encoding. Any decoding exception is rethrown as
        /// an IOException that keeps the original as its inner exception.
        /// </summary>
        public static String W(byte[] data, int offset, int count, Encoding encoding)
        {
            if (data == null)
            {
                return null;
            }
            try
            {
                String str = encoding.GetString(data, offset, count);
                return str;
            }
            catch (Exception ioe)
            {
                throw new IOException(null, ioe);
            }
        }

        /// <summary>
        /// Returns a new array holding data's bytes in reverse, for example [1,2,3,4] becomes
        /// [4,3,2,1]. The count always comes from data.Length, which is why callers pass an
        /// exact-size array with offset 0.
        /// </summary>
        public static byte[] YT(byte[] data, int offset)
        {
            int length = data.Length;
            byte[] buf = new byte[length];
            for (int i = 0; i < length; i++)
            {
                buf[i] = data[length - i - 1 + offset];
            }
            byte[] result = buf;
            return result;
        }

        /// <summary>
        /// Reads of up to 128 bytes go into the shared buffer, and that same 128-byte array is
        /// returned. The next short read overwrites it, and bytes past length are left over from
        /// earlier reads. Longer reads get a fresh array from IV.
        /// </summary>
        protected byte[] h(int length)
        {
            byte[] ddd;
            if (length <= bufferSize)
            {
                W(buffer, length);
                ddd = buffer;
            }
            else
            {
                ddd = IV(length);
            }
            return ddd;
        }

        /// <summary>
        /// Reused by h for every read of up to bufferSize bytes.
        /// </summary>
        private byte[] buffer;

        public abstract void lI();

        public abstract void ld();

        public abstract void Ix(int p0);

        public abstract int ll();

        public abstract bool lk();

        public abstract void IH(int p0);

        /// <summary>
        /// Every read in this class reaches the source here, through W.
        /// </summary>
        public abstract int OI(byte[] p0, int p1, int p2);

        /// <summary>
        /// Sets the 128-byte limit h uses to choose between the shared buffer and a fresh array.
        /// </summary>
        private readonly int bufferSize = 0x80;
    }

    /// <summary>
    /// Reader for one request's reply. OT is fed chunks of any size, and OI waits until the
    /// requested bytes are present, an error is stored, or the deadline passes. Reads use absolute
    /// indices into the whole message, header included. syncRoot guards received and the storage
    /// writes shared by the two sides.
    /// </summary>
    internal sealed class VVJ : VVc, VVG, VVQ
    {
        /// <summary>
        /// Each reply header is checked against requestNumber, and OI adds timeout to RGl.f() to
        /// form its deadline.
        /// </summary>
        public VVJ(int messageNumber, int timeoutMillis)
        {
            requestNumber = messageNumber;
            timeout = timeoutMillis;
        }

        /// <summary>
        /// Only affects storage chosen after this call, since OT picks it once, when the header is
        /// parsed. A null factory leads to a plain byte array.
        /// </summary>
        public void W(Vep factory)
        {
            bufferFactory = factory;
        }

        public bool OT(byte[] data, int offset, int count)
        {
            bool done = false;
            try
            {
                if (header == null)
                {
                    // Chunks collect in headBuffer while headBuffer.W() plus count stays under 32,
                    // so a header split across chunks is parsed once it is whole. For example, 10
                    // bytes are held, then a 30-byte chunk brings the total to 40.
                    if (headBuffer.W() + count < 32)
                    {
                        headBuffer.Ok(data, offset, count);
                        done = true;
                        return done;
                    }
                    else
                    {
                        // When earlier bytes are waiting, the current chunk is joined to them and
                        // data, offset and count switch to the combined array. This keeps the
                        // header and any body bytes after it together. headBuffer is then cleared.
                        if (headBuffer.W() > 0)
                        {
                            headBuffer.Ok(data, offset, count);
                            data = headBuffer.m();
                            offset = 0;
                            count = data.Length;
                            headBuffer.h();
                        }
                    }
                    // VVp.R reads only the first 32 bytes. The whole chunk, header included, is
                    // still stored below, so storage holds the full message from index 0.
                    header = VVp.R(data, offset, count);
                    if (header.dfg != requestNumber)
                    {
                        throw VVe.R("", "The Request Message Number {0} doesn\'t match Response Message Number {1}.", requestNumber, header.dfg);
                    }
                    // Y is the body length after the 32-byte header. The upper bound keeps Y + 32
                    // within int: Y = int.MaxValue - 32 gives totalLength int.MaxValue.
                    if (header.Y < 0 || header.Y > int.MaxValue - 32)
                    {
                        throw VVe.R("", "Invalid HANA Response Message Length {0}.", header.Y);
                    }
                    totalLength = header.Y + 32;
                    if (bufferFactory != null)
                    {
                        replyBuffer = bufferFactory.W(totalLength);
                    }
                    else
                    {
                        replyData = new byte[totalLength];
                    }
                }
            }
            catch (Exception e_)
            {
                // The exception is kept in error before being rethrown. OI tests error on each
                // pass of its wait loop, so a pending read throws with it instead of waiting out
                // the timeout.
                lock (syncRoot)
                {
                    Nm.Bt(syncRoot);
                }
                error = e_;
                throw e_;
            }
            lock (syncRoot)
            {
                // Each chunk, including the one that completes the header, goes to storage at
                // offset received. received then counts all stored message bytes, header included.
                if (replyBuffer != null)
                {
                    replyBuffer.f(data, offset, count);
                }
                else
                {
                    RGl.f(data, offset, replyData, received, count);
                }
                received += count;
                Nm.Bt(syncRoot);
            }
            done = true;
            return done;
        }

        /// <summary>
        /// True when indices position+1 through position+count are all stored. With position -1 and
        /// count 32, received must be at least 32. The unlocked test is a fast path, and a false
        /// result is checked again under syncRoot.
        /// </summary>
        private bool IsAvailable(int count)
        {
            int sm = position + count;
            bool flag;
            if (sm < received)
            {
                flag = true;
                return flag;
            }
            lock (syncRoot)
            {
                flag = sm < received;
            }
            return flag;
        }

        /// <summary>
        /// Save, restore, remains and skip are not supported here; each throws IOException.
        /// </summary>
        public override void lI()
        {
            throw new IOException(VVe.A("It doesn\'t support {0}", "save"));
        }

        public override void ld()
        {
            throw new IOException(VVe.A("It doesn\'t support {0}", "restore"));
        }

        /// <summary>
        /// position is the index of the last byte consumed. -1 is allowed and makes the next read
        /// start at index 0, the first header byte.
        /// </summary>
        public override void Ix(int newPosition)
        {
            if (newPosition < -1)
            {
                throw new IOException("Invalid seek position:" + newPosition);
            }
            position = newPosition;
        }

        public override int ll()
        {
            throw new IOException(VVe.A("It doesn\'t support {0}", "remains"));
        }

        /// <summary>
        /// Before a header arrives totalLength is -1, so this returns false. With totalLength 100,
        /// position 98 gives true and position 99 gives false.
        /// </summary>
        public override bool lk()
        {
            bool hasMore = position + 1 < totalLength;
            return hasMore;
        }

        public override void IH(int count)
        {
            throw new IOException(VVe.A("It doesn\'t support {0}", "skip"));
        }

        /// <summary>
        /// Loops on syncRoot, calling Nm.ft with 100 and refreshing the time each pass, until data
        /// is available, an error is stored, or the time passes timeout beyond the start. Then it
        /// copies count bytes from position+1, advances position and returns count.
        /// </summary>
        public override int OI(byte[] data, int offset, int count)
        {
            long time = RGl.f();
            long timeOver = time + timeout;
            while ((error == null) && (!IsAvailable(count)) && time <= timeOver)
            {
                lock (syncRoot)
                {
                    Nm.ft(syncRoot, 100);
                    time = RGl.f();
                }
            }
            // A stored error is reported before the timeout check, so a failed reply never shows
            // up as a timeout.
            if (error != null)
            {
                throw new IOException(Nm.Bl(error), error);
            }
            if (!IsAvailable(count))
            {
                throw new IOException(VVe.A("Failed to parse the reply packet, {0}", "Timeout"));
            }
            if (replyBuffer != null)
            {
                RGl.f(replyBuffer.f(), position + 1, data, offset, count);
            }
            else
            {
                RGl.f(replyData, position + 1, data, offset, count);
            }
            position += count;
            int i = count;
            return i;
        }

        public void lV()
        {
            // Only factory-provided storage is passed to A; plain arrays need nothing here.
            if (replyBuffer != null)
            {
                replyBuffer.A();
            }
        }

        /// <summary>
        /// Returns the index of the last consumed byte, which is -1 before any read.
        /// </summary>
        public int W()
        {
            int i = position;
            return i;
        }

        /// <summary>
        /// Returns the backing array of the whole reply, header included; VVl passes it to VFl.i.
        /// </summary>
        public byte[] m()
        {
            byte[] data = replyBuffer == null ? replyData : replyBuffer.f();
            return data;
        }

        private readonly int requestNumber;

        private readonly int timeout;

        /// <summary>
        /// Set by OT's catch and read by OI.
        /// </summary>
        private Exception error = null;

        private readonly object syncRoot = new object();

        private VVp header;

        private Vep bufferFactory;

        private Vel replyBuffer;

        private byte[] replyData;

        /// <summary>
        /// Stays -1 until the header is parsed, then holds Y + 32.
        /// </summary>
        private int totalLength = -1;

        private int position = -1;

        /// <summary>
        /// Number of message bytes stored so far; written under syncRoot.
        /// </summary>
        private int received = 0;

        /// <summary>
        /// Holds header chunks until at least 32 bytes have arrived.
        /// </summary>
        private RJl headBuffer = new RJl();
    }

    /// <summary>
    /// Fields read from a reply's 32-byte head.
    /// </summary>
    internal sealed class VVp
    {
        private VVp()
        {
        }

        /// <summary>
        /// Throws when fewer than 32 bytes are given. Fields come from offsets 0, 8, 12, 16, 20 and
        /// 22 past offset, and bytes 24 to 31 are not read.
        /// </summary>
        public static VVp R(byte[] data, int offset, int length)
        {
            if (length < 32)
            {
                throw VVe.R("", "Invalid HANA Response Message Head Buffer Size.");
            }
            VVp me = new VVp();
            me.T = VFH.A(data, offset);
            me.dfg = VFH.y(data, offset + 8);
            me.Y = VFH.o(data, offset + 12);
            me.W = VFH.o(data, offset + 16);
            me.I = VFH.S(data, offset + 20);
            me.F = VFH.f(data, offset + 22);
            VVp result = me;
            return result;
        }

        public long T;

        /// <summary>
        /// VVJ compares this with the number VVW read at offset 8 of the request.
        /// </summary>
        public int dfg;

        /// <summary>
        /// Body length that follows the head; VVJ rejects negative values.
        /// </summary>
        public int Y;

        public int W;

        public int I;

        public int F;
    }

    /// <summary>
    /// Sends requests through a Vet and pairs each one with a VVJ that receives its reply.
    /// </summary>
    internal class VVW
    {
        public VVW(Vet channel, int timeoutMillis)
        {
            transport = channel;
            timeout = timeoutMillis;
        }

        public VVX Od(byte[] data, int offset, int length)
        {
            VVX reader = D(data, offset, length, null);
            return reader;
        }

        /// <summary>
        /// messageNumber is read from offset 8 of the outgoing request, the same offset VVp reads
        /// dfg from in the reply. The reader is registered through xx before Q sends the bytes, so
        /// it is in place before the request goes out.
        /// </summary>
        public VVX D(byte[] data, int offset, int length, Vep factory)
        {
            int messageNumber = VFH.y(data, offset + 8);
            VVJ reader = new VVJ(messageNumber, timeout);
            reader.W(factory);
            transport.xx(reader);
            transport.Q(data, offset, length);
            VVX result = reader;
            return result;
        }

        /// <summary>
        /// Sends data through xY without creating a reader.
        /// </summary>
        public void R(byte[] data)
        {
            transport.xY(data);
        }

        private readonly Vet transport;

        private readonly int timeout;
    }

    /// <summary>
    /// Every write ends in the abstract Od. Fixed-size values are staged in one shared scratch
    /// array, so Od must use or copy those bytes before the next write reuses it.
    /// </summary>
    internal abstract class VVs : VVm
    {
        public abstract void Od(byte[] p0, int p1, int p2);

        public abstract int lx();

        public abstract byte[] lH();

        public abstract void la();

        protected VVs()
        {
            this.scratch = new byte[255];
        }

        /// <summary>
        /// Keeps only the low 8 bits: 300 is written as 44.
        /// </summary>
        public void Ia(int value)
        {
            this.scratch[0] = (byte) (value & 0xff);
            Od(this.scratch, 0, 1);
        }

        /// <summary>
        /// dC, dO, dr and dw write high byte first: dC(0x1234) writes 12 34.
        /// </summary>
        public void dC(int value)
        {
            this.scratch[1] = (byte) (value & 0xff);
            this.scratch[0] = (byte) ((value >> 8) & 0xff);
            Od(this.scratch, 0, 2);
        }

        public void dO(int value)
        {
            this.scratch[2] = (byte) (value & 0xff);
            this.scratch[1] = (byte) ((value >> 8) & 0xff);
            this.scratch[0] = (byte) ((value >> 16) & 0xff);
            Od(this.scratch, 0, 3);
        }

        /// <summary>
        /// 0x01020304 is written as 01 02 03 04.
        /// </summary>
        public void dr(int value)
        {
            this.scratch[3] = (byte) (value & 0xff);
            this.scratch[2] = (byte) ((value >> 8) & 0xff);
            this.scratch[1] = (byte) ((value >> 16) & 0xff);
            this.scratch[0] = (byte) ((value >> 24) & 0xff);
            Od(this.scratch, 0, 4);
        }

        public void dw(long value)
        {
            this.scratch[7] = (byte) (value & 0x00ffL);
            this.scratch[6] = (byte) ((value >> 8) & 0x00ffL);
            this.scratch[5] = (byte) ((value >> 16) & 0x00ffL);
            this.scratch[4] = (byte) ((value >> 24) & 0x00ffL);
            this.scratch[3] = (byte) ((value >> 32) & 0x00ffL);
            this.scratch[2] = (byte) ((value >> 40) & 0x00ffL);
            this.scratch[1] = (byte) ((value >> 48) & 0x00ffL);
            this.scratch[0] = (byte) ((value >> 56) & 0x00ffL);
            Od(this.scratch, 0, 8);
        }

        /// <summary>
        /// IY, Is, IN and Iz write low byte first: IY(0x1234) writes 34 12.
        /// </summary>
        public void IY(int value)
        {
            this.scratch[0] = (byte) (value & 0xff);
            this.scratch[1] = (byte) ((value >> 8) & 0xff);
            Od(this.scratch, 0, 2);
        }

        public void Is(int value)
        {
            this.scratch[0] = (byte) (value & 0xff);
            this.scratch[1] = (byte) ((value >> 8) & 0xff);
            this.scratch[2] = (byte) ((value >> 16) & 0xff);
            Od(this.scratch, 0, 3);
        }

        /// <summary>
        /// 0x01020304 is written as 04 03 02 01.
        /// </summary>
        public void IN(int value)
        {
            this.scratch[0] = (byte) (value & 0xff);
            this.scratch[1] = (byte) ((value >> 8) & 0xff);
            this.scratch[2] = (byte) ((value >> 16) & 0xff);
            this.scratch[3] = (byte) ((value >> 24) & 0xff);
            Od(this.scratch, 0, 4);
        }

        public void Iz(long value)
        {
            this.scratch[0] = (byte) (value & 0x00ffL);
            this.scratch[1] = (byte) ((value >> 8) & 0x00ffL);
            this.scratch[2] = (byte) ((value >> 16) & 0x00ffL);
            this.scratch[3] = (byte) ((value >> 24) & 0x00ffL);
            this.scratch[4] = (byte) ((value >> 32) & 0x00ffL);
            this.scratch[5] = (byte) ((value >> 40) & 0x00ffL);
            this.scratch[6] = (byte) ((value >> 48) & 0x00ffL);
            this.scratch[7] = (byte) ((value >> 56) & 0x00ffL);
            Od(this.scratch, 0, 8);
        }

        public void dg(byte[] data)
        {
            Od(data, 0, data.Length);
        }

        /// <summary>
        /// Returns the number of encoded bytes, not characters: "é" in UTF-8 returns 2.
        /// </summary>
        public int gF(String text, Encoding encoding)
        {
            byte[] tmp = R(text, encoding);
            dg(tmp);
            int r = tmp.Length;
            return r;
        }

        /// <summary>
        /// dF writes the machine-order bytes reversed and dU writes them as they are, so the two
        /// give opposite orders. dk and dB do the same for doubles.
        /// </summary>
        public void dF(float value)
        {
            byte[] bytes = A(value);
            bytes = S(bytes);
            dg(bytes);
        }

        public void dU(float value)
        {
            byte[] bytes = A(value);
            dg(bytes);
        }

        public void dk(double value)
        {
            byte[] bytes = y(value);
            bytes = S(bytes);
            dg(bytes);
        }

        public void dB(double value)
        {
            byte[] bytes = y(value);
            dg(bytes);
        }

        public static byte[] A(float value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            byte[] result = bytes;
            return result;
        }

        public static byte[] y(double value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            byte[] result = bytes;
            return result;
        }

        /// <summary>
        /// Null text returns null. Encoding exceptions are wrapped in IOException with the original
        /// as inner exception.
        /// </summary>
        public static byte[] R(String text, Encoding encoding)
        {
            if (text == null)
            {
                return null;
            }
            try
            {
                byte[] r = encoding.GetBytes(text);
                return r;
            }
            catch (Exception ioe)
            {
                throw new IOException(null, ioe);
            }
        }

        /// <summary>
        /// Always throws. A null cause gives a fixed message; otherwise only cause.Message is
        /// carried, not the exception itself.
        /// </summary>
        protected void o(Exception cause)
        {
            if (cause == null)
            {
                throw new IOException("Cannot write bytes to the stream.");
            }
            String msg = "";
            msg = cause.Message;
            throw new IOException(msg);
        }

        /// <summary>
        /// Returns a reversed copy: [1,2,3] becomes [3,2,1], and an empty array gives an empty
        /// array.
        /// </summary>
        public static byte[] S(byte[] data)
        {
            byte[] buffer = new byte[data.Length];
            int total = data.Length - 1;
            foreach (byte elem in data)
            {
                byte tmp = elem;
                buffer[total--] = tmp;
            }
            byte[] result = buffer;
            return result;
        }

        /// <summary>
        /// The writes shown use at most its first 8 of 255 bytes.
        /// </summary>
        private byte[] scratch;
    }

    /// <summary>
    /// Writes into a caller-supplied array at a running position. lx is the number of bytes
    /// written, lH returns that same array, la rewinds to 0 without clearing, and D is the space
    /// left.
    /// </summary>
    internal sealed class VVH : VVs
    {
        public VVH(byte[] target)
        {
            buffer = target;
            position = 0;
        }

        public override void Od(byte[] data, int offset, int count)
        {
            // Copies, then advances position by count; capacity is not compared here.
            RGl.f(data, offset, buffer, position, count);
            position += count;
        }

        public override int lx()
        {
            int remains = position;
            return remains;
        }

        public override byte[] lH()
        {
            byte[] tmp = buffer;
            return tmp;
        }

        public override void la()
        {
            position = 0;
        }

        public int D()
        {
            int r = buffer.Length - position;
            return r;
        }

        private byte[] buffer;

        private int position;
    }

    /// <summary>
    /// Decodes rows of a reply. One slot per column holds the latest row's value for u to convert.
    /// </summary>
    internal class VVl
    {
        public VVl(VFc[] columnInfos)
        {
            columns = columnInfos;
            this.values = new VVN[columns.Length];
        }

        /// <summary>
        /// Must be set before Q() or u are used.
        /// </summary>
        public void Q(VVJ source)
        {
            reader = source;
        }

        /// <summary>
        /// Returns false when the reader has no bytes past its position. Columns with dfq 0x40 get
        /// a new value from VFl.A each row. Other columns reuse one VVO per column, which VFl.G
        /// refills, so u only sees the row read last.
        /// </summary>
        public bool Q()
        {
            if (!reader.lk())
            {
                return false;
            }
            int i;
            for (i = 0; i < columns.Length; i++)
            {
                if (columns[i].dfq == 0x40)
                {
                    this.values[i] = VFl.A(columns[i].dfn, reader);
                    continue;
                }
                VVN sets = this.values[i];
                if (sets == null)
                {
                    sets = new VVO();
                }
                VFl.G(columns[i].dfn, reader, (VVO) sets);
                this.values[i] = sets;
            }
            return true;
        }

        /// <summary>
        /// For 0x40 columns, returns an object[] with one element per item in the VVD. Each item is
        /// converted by VFl.i from the full reply array plus its f() and v(). Other columns give a
        /// single converted value.
        /// </summary>
        public object u(int index)
        {
            object mixed;
            if (columns[index].dfq == 0x40)
            {
                int type = columns[index].dfn;
                VVD arrayValue = (VVD) this.values[index];
                int count = arrayValue.i();
                object[] items = new object[count];
                mixed = items;
                for (int i = 0; i < count; i++)
                {
                    VVO item = arrayValue.h(i);
                    items[i] = VFl.i(type, reader.m(), item.f(), item.v());
                }
            }
            else
            {
                VVO aux = (VVO) this.values[index];
                mixed = VFl.i(columns[index].dfn, reader.m(), aux.f(), aux.v());
            }
            object result = mixed;
            return result;
        }

        private readonly VFc[] columns;

        private VVJ reader;

        private readonly VVN[] values;
    }

    /// <summary>
    /// A part with two modes. The writer constructor emits a header that h() later completes. The
    /// reader constructor reads the header, ls reads the body, and R() skips its padding. Body
    /// bytes written are tallied in f.
    /// </summary>
    internal abstract class VVB
    {
        /// <summary>
        /// Records dfk, the writer position where this header starts, then writes the kind, a zero
        /// flag byte and zero placeholders. h() later overwrites the slots at dfk+2 and dfk+8.
        /// </summary>
        protected internal VVB(int kind, VVs writer)
        {
            this.p = kind;
            B = 0;
            F = writer;
            dfk = writer.lx();
            VFs.R(F, this.p);
            VFs.R(F, B);
            VFs.u(F, 0);
            VFs.o(F, 0);
            VFs.o(F, 0);
            VFs.o(F, 0);
        }

        /// <summary>
        /// The kind comes from the caller, not the stream. The flags, count and three more fields
        /// are read in this order, and a is later used by R().
        /// </summary>
        protected internal VVB(int kind, VVc reader)
        {
            this.I = reader;
            this.p = kind;
            B = VFH.W(reader);
            w = VFH.h(reader);
            q = VFH.o((VVX) reader);
            a = VFH.o((VVX) reader);
            dfl = VFH.o((VVX) reader);
        }

        /// <summary>
        /// f counts body bytes only; 16 is added for the header.
        /// </summary>
        public int u()
        {
            int i = f + 16;
            return i;
        }

        public abstract void lY();

        public abstract void ls();

        /// <summary>
        /// Lengths up to 245 take one byte. Larger ones write 246, then the length through VFs.m,
        /// and f grows by 3. For example, 300 writes 246 followed by 300.
        /// </summary>
        protected internal void y(int length)
        {
            if (length <= 245)
            {
                VFs.R(F, length);
                f++;
                return;
            }
            VFs.R(F, 246);
            VFs.m(F, length);
            f += 3;
        }

        /// <summary>
        /// Skips the padding after a body of a bytes: a = 13 aligns to 16, so 3 bytes are read and
        /// discarded through IV.
        /// </summary>
        protected internal void R()
        {
            int length = Align(a);
            I.IV(length - a);
        }

        /// <summary>
        /// Reads an id byte, a type byte, then a value whose layout VFB.h picks from the type.
        /// </summary>
        protected internal VQ D()
        {
            VQ po = new VQ();
            po.T = I.lC();
            po.A = I.lC();
            po.D = VFB.h(po.A, I);
            VQ result = po;
            return result;
        }

        /// <summary>
        /// Adds 2 for the id and type bytes, plus the byte count VFB.t reports for the value.
        /// </summary>
        protected internal void X(VQ option)
        {
            f += 2;
            F.Ia(option.T);
            F.Ia(option.A);
            f += VFB.t(F, option.A, option.D);
        }

        /// <summary>
        /// Rows of options. Writers add to them with A, and readers fill them in ls.
        /// </summary>
        protected internal uFR<Vj> m = new uFR<Vj>();

        /// <summary>
        /// Appends to the last row, creating the first row when there is none. Duplicate ids are
        /// kept, but lookups return the first.
        /// </summary>
        protected internal void A(int id, int type, object value)
        {
            if (this.m.pM() == 0)
            {
                this.m.Add(new Vj());
            }
            Vj li = this.m.Ba(this.m.pM() - 1);
            VQ po = new VQ();
            po.T = id;
            po.A = type;
            po.D = value;
            li.T.Add(po);
        }

        /// <summary>
        /// Rounds up to a multiple of 8: 13 gives 16, and 16 and 0 stay as they are.
        /// </summary>
        private static int Align(int size)
        {
            int remainder = size % 8;
            int padded = remainder != 0 ? size + 8 - remainder : size;
            return padded;
        }

        /// <summary>
        /// Stores w at dfk+2 and f at dfk+8, then pads the writer with zeros to a multiple of 8 of
        /// its total position, not of the body length. f is stored before padding is added, so the
        /// header holds the unpadded length. A writer at 45 gets 3 zero bytes.
        /// </summary>
        public void h()
        {
            byte[] buffer = F.lH();
            VFs.h(buffer, dfk + 2, w);
            VFs.A(buffer, dfk + 8, f);
            int totals = F.lx();
            int newTotals = Align(totals);
            if (newTotals > totals)
            {
                for (int n = 0; n < (newTotals - totals); n++)
                {
                    F.Ia(0);
                }
                f += (newTotals - totals);
            }
        }

        /// <summary>
        /// Writes nothing; returns 6 plus the padding the writer's current position would need.
        /// With lx at 20 it returns 10.
        /// </summary>
        public int Q()
        {
            int length = 6;
            int size = F.lx();
            int end = Align(size);
            if (end > size)
            {
                for (int i = 0; i < (end - size); i++)
                {
                    length++;
                }
            }
            int result = length;
            return result;
        }

        public int i()
        {
            int kind = this.p;
            return kind;
        }

        /// <summary>
        /// Flag bit 0x1 of B; parts built for writing always have B = 0.
        /// </summary>
        public bool j()
        {
            bool bu = (B & 0x1) != 0;
            return bu;
        }

        public bool P()
        {
            // Flag bit 0x10 of B.
            bool di = (B & 0x10) != 0;
            return di;
        }

        /// <summary>
        /// Looks only in row 0.
        /// </summary>
        public object u(int id)
        {
            object s = W(0, id);
            return s;
        }

        /// <summary>
        /// A row past the end and an absent id both give null, as does a stored null value.
        /// </summary>
        public object W(int row, int id)
        {
            if (row >= this.m.pM())
            {
                return null;
            }
            Vj cur = this.m.Ba(row);
            object ch = cur.j(id);
            return ch;
        }

        /// <summary>
        /// One row of options.
        /// </summary>
        public sealed class Vj
        {
            public readonly uFR<VQ> T = new uFR<VQ>();

            /// <summary>
            /// Linear scan that returns the first option with a matching id. The finally block
            /// disposes the enumerator even on an early return.
            /// </summary>
            public object j(int id)
            {
                RJD<VQ> causeOfDeath = T.X();
                try
                {
                    while (causeOfDeath.MoveNext())
                    {
                        VQ po = causeOfDeath.Current;
                        if (po.T == id)
                        {
                            object result = po.D;
                            return result;
                        }
                    }
                }
                finally
                {
                    if (causeOfDeath != null)
                    {
                        ((System.IDisposable)causeOfDeath).Dispose();
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// T is the option id, A its type code and D its value.
        /// </summary>
        public sealed class VQ
        {
            public int T;

            public int A;

            public object D;
        }

        protected internal VVs F;

        /// <summary>
        /// Writer position of this part's header; h() patches relative to it.
        /// </summary>
        protected internal int dfk;

        protected internal int f;

        protected internal readonly int p;

        protected internal readonly int B;

        protected internal VVc I;

        /// <summary>
        /// Count written at dfk+2 by h(), or read from the header.
        /// </summary>
        protected internal int w;

        protected internal int q;

        /// <summary>
        /// Body length read from the header; R() aligns it to find the padding.
        /// </summary>
        protected internal int a;

        protected internal int dfl;
    }

    /// <summary>
    /// Part of kind 0x43 that carries a database name out and reads host, port and connected state
    /// back.
    /// </summary>
    internal sealed class VVY : VVB
    {
        public VVY(String database, VVs writer) : base(0x43, writer)
        {
            databaseName = database;
        }

        public VVY(VVc reader) : base(0x43, reader)
        {
        }

        public override void lY()
        {
            // Writes exactly one option: id 1, type 0x1d, then the name through VFl.h. f is set to
            // those bytes plus 2, replacing any earlier value.
            w = 1;
            VFs.R(F, 1);
            VFs.R(F, 0x1d);
            int r = VFl.h(F, databaseName);
            f = r + 2;
        }

        public override void ls()
        {
            // Reads w options. Ids 1 to 4 set name, host, port and connected, and other ids are
            // ignored. A value of another type throws InvalidCastException at the cast. R() then
            // skips padding.
            for (int i = 0; i < w; i++)
            {
                VQ option = D();
                if (1 == option.T)
                {
                    databaseName = (String) option.D;
                    continue;
                }
                if (2 == option.T)
                {
                    host = (String) option.D;
                    continue;
                }
                if (3 == option.T)
                {
                    port = (int) option.D;
                    continue;
                }
                if (4 == option.T)
                {
                    connected = (bool) option.D;
                    continue;
                }
            }
            R();
        }

        /// <summary>
        /// Stays false unless option 4 arrives as true.
        /// </summary>
        public bool c()
        {
            bool rz = connected;
            return rz;
        }

        public String m()
        {
            String ns = host;
            return ns;
        }

        public int v()
        {
            int ns = port;
            return ns;
        }

        private String databaseName;

        private String host;

        private int port;

        private bool connected;
    }

    /// <summary>
    /// Part of kind 0x21 that offers several authentication methods at once.
    /// </summary>
    internal sealed class VVt : VVB
    {
        public VVt(VVs writer, String user, String secret, RuO<String, VeG> authMethods) : base(0x21, writer)
        {
            userName = user;
            password = secret;
            methods = authMethods;
        }

        public VVt(VVc reader, RuO<String, VeG> authMethods) : base(0x21, reader)
        {
            methods = authMethods;
        }

        public override void lY()
        {
            w = 1;
            // The field count is two per method plus one for the user name, so 2 methods give 5.
            // Each field is a y length prefix followed by its bytes, and f counts both.
            VFs.u(F, methods.y() * 2 + 1);
            f += 2;
            int r = VFl.i(userName);
            y(r);
            r = VFl.o(F, userName);
            f += r;
            foreach (VeG dd in methods.Values)
            {
                WriteMethod(dd);
            }
        }

        /// <summary>
        /// Writes the method name, then the bytes method.dp makes from the password after Nm.fb
        /// with "utf-8".
        /// </summary>
        private void WriteMethod(VeG method)
        {
            int r = VFl.i(method.VC());
            y(r);
            r = VFl.o(F, method.VC());
            f += r;
            byte[] tmp = Nm.fb(password, "utf-8");
            byte[] tmp2 = method.dp(tmp);
            y(tmp2.Length);
            F.dg(tmp2);
            f += tmp2.Length;
        }

        public override void ls()
        {
            // Reads a field count and steps two fields per name/value pair, each length being one
            // byte from lC. de is called only when the value length is positive and the name is a
            // key in methods. R() then skips padding.
            int length = VFH.h(I);
            for (int i = 0; i < length; i += 2)
            {
                int kay = I.lC();
                byte[] val = I.IV(kay);
                String ikey = VFl.h(val, 0, kay);
                kay = I.lC();
                if (kay <= 0 || !methods.ContainsKey(ikey))
                {
                    continue;
                }
                VeG vale = methods.i(ikey);
                vale.de(I);
            }
            R();
        }

        private String userName;

        private String password;

        private RuO<String, VeG> methods;
    }

    /// <summary>
    /// Part of kind 0x21 that offers a single authentication method.
    /// </summary>
    internal sealed class VVa : VVB
    {
        public VVa(VVs writer, String user, String secret, VeG authMethod) : base(0x21, writer)
        {
            userName = user;
            password = secret;
            method = authMethod;
        }

        public VVa(VVc reader, VeG authMethod) : base(0x21, reader)
        {
            method = authMethod;
        }

        public override void lY()
        {
            w = 1;
            // Always three fields: user name, method name from VC(), then the bytes from
            // method.dq(password).
            VFs.u(F, 0x0003);
            f += 2;
            int r = VFl.i(userName);
            y(r);
            r = VFl.o(F, userName);
            f += r;
            r = VFl.i(method.VC());
            y(r);
            r = VFl.o(F, method.VC());
            f += r;
            byte[] tmp = method.dq(password);
            y(tmp.Length);
            F.dg(tmp);
            f += tmp.Length;
        }

        public override void ls()
        {
            // Reads count fields, each with a one-byte length. The first is decoded as the method
            // name, the second is kept raw in serverData, and any further fields are read and
            // dropped.
            int length = VFH.h(I);
            for (int i = 0; i < length; i++)
            {
                int kay = I.lC();
                byte[] val = I.IV(kay);
                if (i == 0)
                {
                    methodName = VFl.h(val, 0, kay);
                }
                if (i == 0x01)
                {
                    serverData = val;
                }
            }
            R();
        }

        private String userName;

        private String password;

        private readonly VeG method;

        private String methodName;

        private byte[] serverData;
    }

    /// <summary>
    /// Part of kind 0x2a that carries one row of options each way.
    /// </summary>
    internal sealed class VVZ : VVB
    {
        public VVZ(VVc reader) : base(0x2a, reader)
        {
        }

        public VVZ(VVs writer) : base(0x2a, writer)
        {
        }

        public override void lY()
        {
            // Writes the options of row 0 and sets w to their count, so A must have added a row
            // first.
            Vj cur = this.m.Ba(0x00);
            w = cur.T.pM();
            for (int i = 0; i < w; i++)
            {
                VQ po = cur.T.Ba(i);
                X(po);
            }
        }

        public override void ls()
        {
            // Reads w options into one new row, then skips padding.
            Vj cur = new Vj();
            this.m.Add(cur);
            for (int i = 0; i < w; i++)
            {
                VQ po = D();
                cur.T.Add(po);
            }
            R();
        }
    }

    /// <summary>
    /// Read-only part of kind 0x0f holding several rows of options; lY writes nothing.
    /// </summary>
    internal sealed class VFI : VVB
    {
        public VFI(VVc reader) : base(0x0f, reader)
        {
        }

        public override void lY()
        {
        }

        public override void ls()
        {
            int j;
            // Reads w rows; each starts with its own option count from VFH.h. Padding is skipped
            // once, after all rows.
            for (j = 0; j < w; j++)
            {
                Vj cur = new Vj();
                this.m.Add(cur);
                int length = VFH.h(I);
                for (int i = 0; i < length; i++)
                {
                    VQ po = D();
                    cur.T.Add(po);
                }
            }
            R();
        }
    }
}
