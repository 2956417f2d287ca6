/*
 * Serves as the base for packets and subpackets, keeping the body bytes in one TextBuilder and
 * using a three-value state to decide when they are rebuilt or parsed. State 1, set by SetTag,
 * SetSubpacket or BeginWrite, makes the next BuildBytes call WriteBody to regenerate the body.
 * State 2, set by AppendBytes, makes the next CompletePacket reset ReadOffset and call
 * OnBodyComplete, which reads fields with the Read helpers. Both paths then return to 0. Static
 * helpers encode and decode lengths, numbers and multiprecision integers, and the Describe and
 * list methods build text descriptions.
 */
using System;

namespace DataProvider
{
    /// <remarks>
    /// base class for an RFC 4880 Packet.
    /// </remarks>
    internal class PacketBase : BaseComponent
    {
        /// <summary>
        /// Reused by Describe and subclass ToString methods; Describe clears it first.
        /// </summary>
        protected internal TextBuilder descriptionBuffer = new TextBuilder();
        /// <summary>
        /// Position of the next unread body byte; each Read helper checks it with EnsureAvailable
        /// and advances it.
        /// </summary>
        protected internal int ReadOffset;
        private bool newFormat; // Backsight is true. Packet data format is newest one, while false is old one.
        private int tag;
        private int state; // 0, 1 ,2
        private bool subpacket; // subpacket
        private bool critical; // critical
        private TextBuilder body = new TextBuilder();

        public PacketBase()
        {
            newFormat = true;
            tag = 0;
            body.Clear();
            state = 0;
            ReadOffset = 0;
            subpacket = false;
            critical = false;
        }

        /// <summary>
        /// Sets the packet tag and marks the packet for writing.
        /// </summary>
        /// <param name="a"></param>
        public void SetTag(int a)
        {
            this.tag = a;
            this.state = 1;
        }

        public void SetSubpacket(int a, bool c)
        {
            this.critical = c;
            this.subpacket = true;
            this.SetTag(a);
        }

        /// <summary>
        /// Regenerates the body only in write state; otherwise the stored bytes are returned as
        /// they are, so repeated calls don't rebuild.
        /// </summary>
        public byte[] BuildBytes()
        {
            byte[] a;
            bool c = !this.IsWriting();

            if (!c)
            {
                this.body.Clear();
                this.WriteBody(this.body);
                this.ResetState();
            }
            a = this.body.GetBuffer();
            return a;
        }

        /// <summary>
        /// Length of the body after any pending rebuild.
        /// </summary>
        public int GetPath() { this.BuildBytes(); int a = this.body.GetLength(); return a; }

        // called by subclasses to resume body

        public void AppendBytes(byte[] a, int c) { this.body.SetBytes(a, c); this.BeginRead(); }

        /// <summary>
        /// Returns the new-format flag, true unless SetComplete changed it.
        /// </summary>
        public bool IsComplete() { bool a = this.newFormat; return a; }

        public void SetComplete(bool a) { this.newFormat = a; }

        public int GetText() { int a = this.tag; return a; }

        public bool IsSubpacket() { bool a = this.subpacket; return a; }

        public bool IsCritical() { bool a = this.critical; return a; }

        // Back Compatible Support Items ////////////////////
        public virtual bool IsPartialLength() { bool a = false; return a; }

        /// <summary>Reset the temporary pacakge data buffer.</summary>
        public void Reset()
        {
            this.body.Clear();
            this.ResetState();
            ResetOffset();
        }

        protected internal virtual void OnBodyComplete() { }

        protected internal virtual void WriteBody(TextBuilder a) { }

        // Copy buffer to tbodyput for body parsing
        protected internal void CompletePacket()
        {
            // Parses once per AppendBytes; the offset is reset first so OnBodyComplete reads from
            // the start.
            bool a = !this.IsReading();
            if (!a) {
                ResetOffset();
                OnBodyComplete();
                this.ResetState();
            }
        }

        protected internal void BeginWrite() { this.body.Clear(); this.state = 1; }

        protected internal void BeginRead() { this.state = 2; }

        protected internal void ResetState() { this.state = 0; }

        protected internal bool IsWriting() { bool a = this.state == 1; return a; }

        protected internal bool IsReading() { bool a = this.state == 2; return a; }

        protected internal int GetIsDirectory() { int a = this.ReadOffset; return a; }

        protected internal void ResetOffset() { this.ReadOffset = 0; }

        protected internal bool HasMoreData() { bool a = this.ReadOffset < this.body.GetLength(); return a; }

        protected internal int ReadNumber(int a)
        {
            bool Q;
            bool u;
            int value;
            int size;
            // Accepts widths 1 to 4; one byte is read directly, wider values through
            // PgpUtility.ReadUInt32, and the offset then moves past them.
            Q = a >= 1 && a <= 4;
            if (!Q)
            {
                throw new ArchiveException(105, PgpUtility.GetErrorMessage(105));
            }

            this.EnsureAvailable(a);
            u = a == 1;
            if (u)
            {
                value = this.body.GetBuffer()[this.ReadOffset] & 0xff;
            }
            else
            {
                value = PgpUtility.ReadUInt32(this.body.GetBuffer(), this.ReadOffset, a);
            }

            size = a;
            this.ReadOffset += size;
            return value;
        }
        protected internal static void WriteNumber(TextBuilder a, int c, int n)
        {
            bool Q;
            bool u;
            Q = n >= 1 && n <= 4;
            if (!Q)
            {
                throw new ArchiveException(106, PgpUtility.GetErrorMessage(106));
            }

            u = n == 1;
            if (u)
            {
                a.AppendByte((byte)(c & 0xff));
            }
            else
            {
                PgpUtility.AppendNumber(a, c, n);
            }
        }

        /// <summary>
        /// A four-byte value times 1000; WriteTime divides by 1000, so e.g. 1500 is written as 1
        /// and read back as 1000.
        /// </summary>
        protected internal long ReadTime() { long value; value = this.ReadNumber(4) * 1000L; return value; }

        protected internal static void WriteTime(TextBuilder a, long c) { WriteNumber(a, (int)(c / 1000), 4); }

        protected internal void ReadSizedBytes(TextBuilder a)
        {
            int size;

            this.EnsureAvailable(1);

            // Layout is one length byte then that many bytes, e.g. a length of 3 copies three
            // bytes and moves the offset four in all.
            size = this.ReadNumber(1);

            this.EnsureAvailable(size);

            a.AppendBytes(this.body.GetBytesFrom(this.ReadOffset), size);
            this.ReadOffset += size;
        }

        protected internal static void WriteSizedBytes(TextBuilder a, byte[] c)
        {
            int n;
            bool Q;

            // Lengths 1 to 255 only, since the length must fit in one byte.
            Q = c != null && c.Length != 0 && c.Length <= 255;
            if (!Q)
            {
                throw new ArchiveException(106, PgpUtility.GetErrorMessage(106));
            }
            n = c.Length;
            WriteNumber(a, n, 1);
            a.AppendBytes(c, n);
        }

        protected internal void ReadMpi(TextBuilder a) { this.ReadMpiInto(a, true); }

        protected internal void ReadMpiInto(TextBuilder a, bool c)
        {
            this.EnsureAvailable(2);

            int n;
            // The two-byte field is a bit count rounded up to whole bytes, e.g. 1023 gives 128
            // bytes, 1 gives 1 and 0 gives none.
            n = (this.ReadNumber(2) + 7) / 8;
            this.EnsureAvailable(n);

            TextBuilder p;
            p = new TextBuilder();
            p.SetBytes(this.body.GetBytesFrom(this.ReadOffset), n);

            // With c true, leading zero bytes are dropped from the copy, but the offset still
            // moves past all n bytes.
            while (c && p.GetLength() > 0 && p.GetBuffer()[0] == 0)
            {
                p.RemoveFirst(1);
            }

            a.AppendBytes(p.GetBuffer(), p.GetLength());

            this.ReadOffset += n;
        }

        protected internal static void WriteBitLength(TextBuilder a, byte[] c, int n)
        {
            int p;
            int t;
            int w;
            bool aa;

            aa = !(c == null);
            if (!aa)
            {
                throw new ArchiveException(106, PgpUtility.GetErrorMessage(106));
            }

            // Starts from n * 8 and subtracts one for each bit, tested with IsBitSet from index 7
            // down to 0 in each byte, until the first set bit; e.g. n = 2 with a zero first byte
            // and a second byte whose first set bit is at index 4 gives 16 - 8 - 3 = 5. All-zero
            // input gives 0.
            p = n * 8;
            t = 0;
            w = -1;

            while (w < 0 && t < n)
            {
                w = 7;

                while (w >= 0)
                {
                    aa = !PgpUtility.IsBitSet(c[t], w);
                    if (!aa)
                    {
                        break;
                    }

                    w--;
                    p--;
                }

                t++;
            }

            WriteNumber(a, p, 2);
        }

        protected internal static void WriteMpiBytes(TextBuilder a, byte[] c, int n)
        {
            int p;
            int t;
            int w;
            bool aa;

            aa = !(c == null);
            if (!aa)
            {
                throw new ArchiveException(106, PgpUtility.GetErrorMessage(106));
            }

            // Counts the bit length the same way as WriteBitLength before appending the bytes.
            p = n * 8;
            t = 0;
            w = -1;

            while (w < 0 && t < n)
            {
                w = 7;

                while (w >= 0)
                {
                    aa = !PgpUtility.IsBitSet(c[t], w);
                    if (!aa)
                    {
                        break;
                    }

                    w--;
                    p--;
                }

                t++;
            }

            WriteNumber(a, p, 2);

            /* make shown MPI to read data conveniently. */
            t--;
            // The loop left t one past the byte holding the first set bit, so after t-- the n - t
            // bytes from there are passed to StringHelper.BytesToHex.
            a.Append(StringHelper.BytesToHex(c, t, n - t));
        }

        protected internal void CopyBytesTo(TextBuilder a, int c)
        {
            bool n;
            // A negative count means everything from the offset to the body's end; a non-negative
            // one must fit or error 105 is thrown.
            n = c < 0;
            if (!n)
            {
                EnsureAvailable(c);
            }
            else
            {
                c = this.body.GetLength() - this.ReadOffset;
            }
            a.AppendBytes(this.body.GetBytesFrom(this.ReadOffset), c);
            this.ReadOffset += c;
        }

        protected internal void CopyBytesInto(TextBuilder a, int c)
        {
            bool n;
            n = c < 0;
            if (!n)
            {
                EnsureAvailable(c);
            }
            else
            {
                c = this.body.GetLength() - this.ReadOffset;
            }
            // Same as CopyBytesTo but appends through PgpUtility.AppendSlice from the body buffer.
            PgpUtility.AppendSlice(a, this.body.GetBuffer(), this.ReadOffset, c);
            this.ReadOffset += c;
        }

        protected internal static void WriteString(TextBuilder a, String c) { PgpUtility.AppendStringBytes(a, c); }

        protected internal void ReadEightBytes(TextBuilder a)
        {
            CopyBytesTo(a, 8);
        }

        protected internal static void WriteEightBytes(TextBuilder a, byte[] c, int n)
        {
            bool Q;

            // Exactly eight bytes are required.
            Q = c != null && n == 8;
            if (!Q)
            {
                throw new ArchiveException(106, PgpUtility.GetErrorMessage(106));
            }

            a.AppendBytes(c, n);
        }

        protected internal void ReadFrom(S2kKeyDeriver a)
        {
            EnsureAvailable(2);
            // Only two bytes are checked up front; the offset moves by the count that Parse
            // returns.
            ReadOffset += a.Parse(body.GetBuffer(), ReadOffset);
        }

        protected internal static void WriteTo(TextBuilder a, S2kKeyDeriver c)
        {
            bool Q;

            Q = !(c == null);
            if (!Q)
            {
                throw new ArchiveException(106, PgpUtility.GetErrorMessage(106));
            }

            c.WriteTo(a);
        }

        protected internal void EnsureAvailable(int a)
        {
            bool Q;

            // Guards every Read helper: reading a bytes must not pass the body's end.
            Q = (ReadOffset + a <= body.GetLength());
            if (!Q)
            {
                throw new ArchiveException(105, PgpUtility.GetErrorMessage(105));
            }
        }

        //////////////////////////////////////////////////////////////////

        public static void WritePacketList(TextBuilder a, ItemList c, bool n)
        {
            int p;

            p = 0;

            while (c != null && p < c.Count)
            {
                PacketBase t = (PacketBase)c[p];

                // n picks ToString, which subclasses extend, over the plain Describe line; a null
                // list writes nothing.
                a.AppendText(n ? t.ToString() : t.Describe());
                a.AppendText("\r\n");

                p++;
            }
        }

        /// <summary>
        /// True for first bytes 224 to 254.
        /// </summary>
        public static bool IsPartialLengthHeader(byte a) { int c = a & 0xff; bool n = (c > 223) && (c < 255); return n; }

        /// <summary>
        /// With n true it returns how many length bytes follow a[0]; with n false it returns the
        /// length itself; c picks new format when true, old format when false.
        /// </summary>
        public static int DecodeLength(byte[] a, bool c, bool n)
        {
            int p = a[0] & 0xff;
            int t, w;
            bool aa;

            aa = !c;
            if (!aa)
            {
                aa = !IsPartialLengthHeader(a[0]);
                if (!aa)
                {
                    // Partial length is 1 << (low five bits), e.g. 241 gives 1 << 17 = 131072.
                    w = n ? 0 : 1 << (p & 0x1f);
                }
                else
                {
                    aa = p < 192 || p > 223;
                    if (!aa)
                    {
                        // Two-byte form, e.g. 195 then 40 gives (3 << 8) + 40 + 192 = 1000; the
                        // largest, 223 then 255, gives 8383.
                        w = n ? 1 : ((p - 192) << 8) + (a[1] & 0xff) + 192;
                    }
                    else
                    {
                        aa = !(p == 255);
                        if (!aa)
                        {
                            // 255 is followed by a four-byte length.
                            w = n ? 4 : PgpUtility.ReadUInt32(a, 1, 4);
                        }
                        else
                        {
                            // Below 192 the byte is the length.
                            w = n ? 0 : p;
                        }
                    }
                }
            }
            else
            {
                // Old format: the low two bits pick 1, 2 or 4 length bytes for values 0, 1 and 2;
                // value 3 gives -1, which BufferedPacketStream treats as no limit.
                t = a[0] & 0xff & 0x3;
                aa = t >= 3;
                if (!aa)
                {
                    t += t == 2 ? 2 : 1;
                    w = n ? t : PgpUtility.ReadUInt32(a, 1, t);
                }
                else
                {
                    w = -1;
                }
            }

            return w;
        }

        /// <summary>
        /// To encode a length value to target counting type.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="n"></param>
        /// <param name="x"></param>
        public static void EncodeLength(TextBuilder a, int n, bool x)
        {
            int y;
            bool z;

            // With x true any length of 131072 or more becomes the single partial header 241,
            // which stands for exactly 131072 bytes, so the caller must send exactly that many.
            z = !x || n < 131072;
            if (!z)
            {
                // Partial length
                a.AppendByte(241);
            }
            else
            {
                // Above 8383 the two-byte form can't hold the value, so 255 and four bytes are
                // used.
                z = n <= 8383;
                if (!z)
                {
                    a.AppendByte(255);
                    PgpUtility.AppendNumber(a, n, 4);
                }
                else
                {
                    z = n < 192;
                    if (!z)
                    {
                        // E.g. 1000: y = 808, giving 195 and 40, which DecodeLength turns back
                        // into 1000.
                        y = n - 192;
                        a.AppendByte((byte)((y >> 8) + 192));
                        a.AppendByte((byte)(y & 0xff));
                    }
                    else
                    {
                        a.AppendByte((byte)(n & 0xff));
                    }
                }
            }
        }

        // Is static in order to share the same behavior for subpacket.

        protected internal static void WriteChildren(String a, ItemList c, TextBuilder n)
        {
            int p;
            PacketBase t;
            bool w;

            // A null or empty list adds nothing, not even the label.
            w = c == null || !(c.Count > 0);
            if (!w)
            {
                n.AppendText("\r\n\t");
                n.AppendText(a);
                n.AppendText(": ");

                p = 0;

                while (p < c.Count)
                {
                    t = (PacketBase)c[p];

                    n.AppendText("\r\n\t\t");
                    n.AppendText(t.ToString());

                    p++;
                }
            }
        }

        /// <summary>
        /// Builds the packet first so len is the current body length; the critical flag appears
        /// only for subpackets, and the text stays in descriptionBuffer for subclasses to extend.
        /// </summary>
        public String Describe() { TextBuilder a = new TextBuilder(); a.SetBytes(this.BuildBytes(), this.GetPath()); this.descriptionBuffer.Clear(); this.descriptionBuffer.SetText(this.subpacket ? "subpacket type:\t" : "packet tag:\t"); this.descriptionBuffer.AppendNumber(this.tag); this.descriptionBuffer.AppendText(",\t"); String c; bool n = !this.subpacket; if (!n) { this.descriptionBuffer.AppendText("critical:\t"); this.descriptionBuffer.AppendText(this.critical ? "True" : "False"); this.descriptionBuffer.AppendText(",\t"); } this.descriptionBuffer.AppendText(this.subpacket ? PgpUtility.GetSubpacketName(this.tag) : PgpUtility.GetPacketName(this.tag)); this.descriptionBuffer.AppendText(",\tlen: "); this.descriptionBuffer.AppendNumber(a.GetLength()); c = this.descriptionBuffer.ToText(); return c; }

        public override String ToString() { String a = this.Describe(); return a; }

        // Only copy packet header and move file point intelligently for later parsing.

        internal void CopyFrom(PacketBase a, int c) { bool n = c <= 0; if (!n) { this.body.Assign(a.body.ToText(), c); this.ReadOffset = c; } else { this.ReadOffset = a.ReadOffset; this.body.CopyFrom(a.body); } this.newFormat = a.newFormat; this.state = a.state; this.subpacket = a.subpacket; this.critical = a.critical; }

        /// <summary>
        /// Copies what CopyFrom copies plus the tag and description text; CopyFrom leaves the tag
        /// unchanged.
        /// </summary>
        public void CopyStateFrom(PacketBase a) { this.body.CopyFrom(a.body); this.descriptionBuffer.CopyFrom(a.descriptionBuffer); this.newFormat = a.newFormat; this.tag = a.tag; this.state = a.state; this.ReadOffset = a.ReadOffset; this.subpacket = a.subpacket; this.critical = a.critical; }
    }
}
