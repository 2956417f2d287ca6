/*
 * Encodes and decodes header field sections in the QPACK format, using a fixed static table, an
 * encoder-side dynamic table and a decoder-side dynamic table. Header lists travel as flat
 * ExtensionLists that alternate name and value. EncodeHeaders writes encoder-stream instructions
 * to one cursor and the section prefix plus field lines to another. DecodeFieldSection reverses
 * the prefix and field lines against decoderTable, whose entries arrive through
 * ProcessEncoderInstructions. SetLimits must run first: both limits start at zero, and a zero
 * local capacity makes any nonzero Required Insert Count fail to parse and any capacity
 * instruction above zero fail.
 */
using System;

namespace QueryEngine
{
    internal sealed class FieldSectionCodec
    {
        private Http3Connection connection = null;
        private bool useHuffman = false;
        private HeaderTable staticTable = new HeaderTable(false);
        private HeaderTable encoderTable = new HeaderTable(true);
        private HeaderTable decoderTable = new HeaderTable(true);
        /// <summary>
        /// The capacity the local side allows; it bounds Set Dynamic Table Capacity and feeds
        /// Required Insert Count decoding.
        /// </summary>
        private long localMaxTableCapacity = 0L;
        private long localBlockedStreams = 0L;
        /// <summary>
        /// Peer limits, used when encoding the section prefix.
        /// </summary>
        private long peerMaxTableCapacity = 0L;
        private long peerBlockedStreams = 0L;

        public FieldSectionCodec(Http3Connection elconx)
        {
            this.connection = elconx;
        }

        /// <summary>
        /// elj holds names at even positions and values at odd ones, and names are lowercased with
        /// the invariant culture before lookup. elni receives encoder-stream instructions and elni2
        /// the finished section. Field lines are collected in elni4 first because the prefix, which
        /// must come before them, depends on rirc, and rirc is known only after every line is
        /// chosen.
        /// </summary>
        public void EncodeHeaders(ExtensionList elj, IBufferCursor elni, IBufferCursor elni2)
        {
            IBufferCursor elni3 = new IBufferCursor();
            IBufferCursor elni4 = new IBufferCursor();
            IBufferCursor elni5 = new IBufferCursor();
            // sz is the insert count at the start and serves as this section's base: dynamic
            // indices at or above it are written as post-base references.
            long sz = this.encoderTable.GetInsertCount();
            long rirc = 0L;
            for (int n = 0; n < elj.Count; n += 2)
            {
                string elhn = ((string)(elj[n])).ToLower(System.Globalization.CultureInfo.InvariantCulture);
                string elh = (string)(elj[n + 1]);
                int sni = -1;
                int sai = -1;
                int sdi = -1;
                int sdn = -1;

                // A static exact match is preferred. Otherwise the dynamic table is tried, then a
                // name-only match in the static table and, failing that, one in the dynamic table.
                if ((sni = this.staticTable.FindExactMatch(elhn, elh)) >= 0)
                {
                    WriteIndexedField(elni4, true, sni, -1L);
                }
                else
                {
                    if ((sdi = this.encoderTable.FindExactMatch(elhn, elh)) < 0)
                    {
                        sai = this.staticTable.FindNameMatch(elhn);
                        if (sai < 0) sdn = this.encoderTable.FindNameMatch(elhn);
                        if (ShouldIndex(elhn, elh) && this.encoderTable.HasExactMatch(elhn, elh))
                        {
                            WriteInsertInstruction(elni3, sai, sdn, elhn, elh, this.useHuffman);
                            sdi = this.encoderTable.AddEntry(elhn, elh);
                        }
                    }

                    // Representation chosen in this order: indexed dynamic entry, literal with
                    // dynamic name reference, literal with static name reference, literal with
                    // literal name.
                    if (sdi >= 0)
                    {
                        if (sdi > rirc) rirc = sdi;
                        WriteIndexedField(elni4, false, sdi, sz);
                    }
                    else
                    {
                        if (sdn >= 0)
                        {
                            WriteLiteralWithNameReference(elni4, false, sdn, sz, elh, this.useHuffman);
                            if (sdn > rirc) rirc = sdn;
                        }
                        else
                        {
                            if (sai >= 0)
                            {
                                WriteLiteralWithNameReference(elni4, true, sai, -1L, elh, this.useHuffman);
                            }
                            else
                            {
                                WriteLiteralWithLiteralName(elni4, elhn, elh, this.useHuffman);
                            }
                        }
                    }
                }
            }

            // Encoded Header Block Prefix 
            if (rirc == 0L)
            {
                // With no dynamic reference the prefix is two zero bytes: Required Insert Count 0,
                // and a delta base of 0 with a clear sign bit.
                WritePrefixedInteger(elni5, 0x00, 0L, 8);
                WritePrefixedInteger(elni5, 0x00, 0L, 7);
            }
            else
            {
                long emexl = rirc / (2L * (this.peerMaxTableCapacity / 32L)) + 1L;
                WritePrefixedInteger(elni5, 0, emexl, 8);

                // Delta base examples: base sz 5 with rirc 3 gives the byte 0x02; sz 3 with rirc 5
                // sets the sign bit and gives 0x80 | 1 = 0x81.
                if (sz >= rirc)
                {
                    WritePrefixedInteger(elni5, 0x00, sz - rirc, 7);
                }
                else
                {
                    WritePrefixedInteger(elni5, 0x80, rirc - sz - 1L, 7);
                }
            }

            // Encoder instructions go out separately. In elni2 the prefix must precede the field
            // lines.
            elni.x(elni3.Q());
            elni2.x(elni5.Q());
            elni2.x(elni4.Q());
        }

        /// <summary>
        /// el is one encoded section, and decoded entries are appended to elj as name then value.
        /// el2 is written into the Section Acknowledgement under pattern 0x80 with a 7-bit prefix,
        /// and the acknowledgement goes to elni. Every referenced entry must already be in
        /// decoderTable; a missing one raises CertificateException through GetTableEntry.
        /// </summary>
        public void DecodeFieldSection(byte[] el, ExtensionList elj, long el2, IBufferCursor elni)
        {
            IBufferCursor elni2 = new IBufferCursor(el);
            long sai = 0L;
            long sdi = 0L;
            long s7 = ReadPrefixedInteger(elni2, 8);
            // flag is the top bit of the delta-base byte: 0 means the base is at or above the
            // Required Insert Count, 1 means it is below.
            byte flag = (byte)((elni2.W(elni2.W()) & 0x80) >> 7);
            long slo = ReadPrefixedInteger(elni2, 7);
            // s5 is the largest number of entries the local capacity allows at 32 bytes each, and
            // s1 is the wrap range of twice that.
            long s5 = this.localMaxTableCapacity / 32L;
            long s1 = 2L * s5;
            // Rebuilds the Required Insert Count from its wrapped form. Example: capacity 320
            // gives s5 10 and s1 20; with KnownReceivedCount 25, s9 is 35 and sf is 20. An encoded
            // 3 gives 22, which is within 35 and stands. An encoded 18 gives 37, above both 35 and
            // 20, so it wraps back to 17.
            if (s7 != 0)
            {
                if (s7 > s1)
                {
                    throw new CertificateException(512, "Failed to parse RequiredInsertCount");
                }
                long s9 = this.decoderTable.KnownReceivedCount + s5;
                long sf = s9 / s1 * s1;
                sai = sf + s7 - 1L;
                if (sai > s9)
                {
                    if (sai <= s1)
                    {
                        throw new CertificateException(512, "Failed to parse RequiredInsertCount");
                    }

                    sai -= s1;
                }

                if (sai == 0L)
                {
                    throw new CertificateException(512, "Failed to parse RequiredInsertCount");
                }
            }

            // Base examples: with sai 22 and slo 2, sign 0 gives 24 and sign 1 gives 19.
            sdi = flag == 0 ? (sai + slo) : (sai - slo - 1L);

            bool fhi = false;
            while (elni2.M() > 0)
            {
                string elhn = "";
                string elh = "";
                // The high bits of the first byte select the representation. The tested patterns
                // are disjoint, and a byte matching none of them is rejected.
                byte sf = elni2.W(elni2.W());

                // Indexed field line: bit 0x40 picks the static table and a 6-bit index follows. A
                // dynamic index counts back from the base, so with base 24 a relative 0 names
                // absolute entry 23.
                if ((sf & 0x80) == 0x80)
                {
                    bool sox = (sf & 0x40) == 0x40;
                    long scx = ReadPrefixedInteger(elni2, 6);
                    if (!sox) scx = sdi - 1L - scx;
                    HeaderField fli = GetTableEntry(sox ? this.staticTable : this.decoderTable, scx, 512);
                    elhn = fli.GetName();
                    elh = fli.GetValue();
                    fhi |= !sox;
                }
                else
                {
                    // Post-base indexed: the 4-bit value counts forward from the base, so base 24
                    // and value 1 name entry 25.
                    if ((sf & 0xf0) == 0x10)
                    {
                        long scx = sdi + ReadPrefixedInteger(elni2, 4);
                        HeaderField fli = GetTableEntry(this.decoderTable, scx, 512);
                        elhn = fli.GetName();
                        elh = fli.GetValue();
                        fhi = true;
                    }
                    else
                    {
                        // Literal with name reference: only the name comes from a table (bit 0x10
                        // selects static), and the value follows as a string with a 7-bit prefix.
                        if ((sf & 0xc0) == 0x40)
                        {
                            bool sox = (sf & 0x10) == 0x10;
                            long scx = ReadPrefixedInteger(elni2, 4);
                            if (!sox) scx = sdi - 1L - scx;
                            elhn = GetTableEntry(sox ? this.staticTable : this.decoderTable, scx, 512).GetName();
                            elh = DecodeString(elni2, 7);
                            fhi |= !sox;
                        }
                        else
                        {
                            // Literal with post-base name reference; the 3-bit index counts
                            // forward from the base.
                            if ((sf & 0xf0) == 0x00)
                            {
                                long scx = sdi + ReadPrefixedInteger(elni2, 3);
                                elhn = GetTableEntry(this.decoderTable, scx, 512).GetName();
                                elh = DecodeString(elni2, 7);
                                fhi = true;
                            }
                            else
                            {
                                // Literal name and value: the name string uses a 3-bit length
                                // prefix, with its Huffman flag at 0x08.
                                if ((sf & 0xe0) == 0x20)
                                {
                                    elhn = DecodeString(elni2, 3);
                                    elh = DecodeString(elni2, 7);
                                }
                                else
                                {
                                    throw new CertificateException(514, "Invalid field line representation: " + sf);
                                }
                            }
                        }
                    }
                }

                elj.Add(elhn);
                elj.Add(elh);
            }

            // The section is acknowledged only when the prefix claimed a nonzero Required Insert
            // Count.
            if (sai > 0L)
            {
                WritePrefixedInteger(elni, 0x80, el2, 7);
                connection.Log(3, "[Decoder Instruction]: Section Acknowledgement", "Info");
            }
        }

        /// <summary>
        /// el true stores the local limits, false the peer's.
        /// </summary>
        public void SetLimits(bool el, long el2, long el3)
        {
            if (el)
            {
                localMaxTableCapacity = el2;
                localBlockedStreams = el3;
            }
            else
            {
                peerMaxTableCapacity = el2;
                peerBlockedStreams = el3;
            }
        }

        /// <summary>
        /// Applies each encoder-stream instruction in elr to decoderTable in order, then reports
        /// how many entries were added. krc snapshots the insert count first, so the increment
        /// covers only this call.
        /// </summary>
        public void ProcessEncoderInstructions(QuicBuffer elr, IBufferCursor elni)
        {
            long krc = this.decoderTable.GetInsertCount();
            while (elr.M() > 0)
            {
                byte f = elr.W(((IBufferCursor)elr).W());

                // Set Dynamic Table Capacity with a 5-bit value; values above the local maximum
                // are rejected. Lowering it only changes the stored capacity and removes no
                // entries.
                if ((f & 0xe0) == 0x20)
                {
                    long scx = ReadPrefixedInteger(elr, 5);
                    if (scx < 0L || scx > localMaxTableCapacity)
                    {
                        throw new CertificateException(513, "Dynamic Table Capacity(" + scx + ") exceeds the Max Table Capacity(" + localMaxTableCapacity + ")");
                    }

                    this.connection.Log(3, "[Encoder Instruction]: Set Dynamic Table Capacity: " + this.decoderTable.GetCapacity() + " -> " + scx, "Info");
                    this.decoderTable.SetCapacity(scx);
                }
                else
                {
                    // Insert with name reference: bit 0x40 picks the static table. A dynamic index
                    // counts back from the current insert count, so with 7 inserts a relative 0 is
                    // entry 6.
                    if ((f & 0x80) == 0x80)
                    {
                        bool sox = (f & 0x40) == 0x40;
                        long scx = ReadPrefixedInteger(elr, 6);
                        if (!sox) scx = this.decoderTable.GetInsertCount() - 1L - scx;
                        string elhn = GetTableEntry(sox ? this.staticTable : this.decoderTable, scx, 513).GetName();
                        string elh = DecodeString(elr, 7);
                        InsertDecoderEntry(elhn, elh);
                        this.connection.Log(3, "[Encoder Instruction]: Insert With Name Reference: " + elhn + ":" + elh, "Info");
                    }
                    else
                    {
                        // Insert with literal name: the name's Huffman flag sits at 0x20, just
                        // above its 5-bit length prefix.
                        if ((f & 0xc0) == 0x40)
                        {
                            string elhn = DecodeString(elr, 5);
                            string elh = DecodeString(elr, 7);
                            InsertDecoderEntry(elhn, elh);
                            this.connection.Log(3, "[Encoder Instruction]: Insert With Literal Name: " + elhn + ":" + elh, "Info");
                        }
                        else
                        {
                            // Duplicate: re-inserts an existing dynamic entry, located by the same
                            // relative index scheme.
                            if ((f & 0xe0) == 0x00)
                            {
                                long scx = ReadPrefixedInteger(elr, 5);
                                HeaderField flo = GetTableEntry(this.decoderTable, this.decoderTable.GetInsertCount() - 1L - scx, 513);
                                InsertDecoderEntry(flo.GetName(), flo.GetValue());
                                this.connection.Log(3, "[Encoder Instruction]: Duplicate: " + flo.GetName() + ":" + flo.GetValue(), "Info");
                            }
                            else
                            {
                                throw new CertificateException(513, "Unknown Encoder instruction: " + f);
                            }
                        }
                    }
                }
            }

            elr.C(0, ((IBufferCursor)elr).W());
            elr.F();

            // Reply Insert Count Increment
            elni.lv();

            // Insert Count Increment: krc 4 with 7 inserts now gives 3, written as the single byte
            // 0x03. Nothing is written when no entry was inserted.
            if (this.decoderTable.GetInsertCount() > krc)
            {
                long isc = this.decoderTable.GetInsertCount() - krc;
                WritePrefixedInteger(elni, 0, isc, 6);
                this.connection.Log(3, "[Decoder Instruction]: Insert Count Increment: " + isc, "Info");
            }
        }

        public void ProcessDecoderInstructions(QuicBuffer elr)
        {

        }

        /// <summary>
        /// List position equals absolute index here because dynamic entries are only ever appended.
        /// code is the error code the caller wants reported for a bad index.
        /// </summary>
        private static HeaderField GetTableEntry(HeaderTable table, long index, int code)
        {
            if (index < 0L || index >= table.GetCount())
            {
                throw new CertificateException(code, "Invalid table index: " + index);
            }
            return table.GetEntry((int)index);
        }

        /// <summary>
        /// Cost is name plus value characters plus 32, and an entry that would push ByteSize past
        /// capacity is refused. With capacity 100 and ByteSize 60, inserting "ab":"cd" adds 36 to
        /// reach 96; a second such insert would reach 132 and throws.
        /// </summary>
        private void InsertDecoderEntry(string elhn, string elh)
        {
            long esz = elhn.Length + elh.Length + 32L;
            if (this.decoderTable.ByteSize + esz > this.decoderTable.GetCapacity())
            {
                throw new CertificateException(513, "Dynamic table entry exceeds the Dynamic Table Capacity(" + this.decoderTable.GetCapacity() + ")");
            }
            this.decoderTable.AddEntry(elhn, elh);
        }

        private bool ShouldIndex(string lel, string lel2)
        {
            bool bret = false;
            return bret;
        }

        /// <summary>
        /// sni receives the static name index and sdn the dynamic one. A static reference adds bit
        /// 0x40 under the 0x80 insert pattern. With no name reference, the name is written
        /// literally under 0x40, with its Huffman flag at 0x20 above a 5-bit prefix.
        /// </summary>
        private void WriteInsertInstruction(IBufferCursor elni, int sni, int sdn, string elhn, string elh, bool booo)
        {
            if (sni >= 0 || sdn >= 0)
            {
                byte frr = 0x80;
                if (sni >= 0)
                {
                    frr |= 0x40;
                }
                WritePrefixedInteger(elni, frr, sni >= 0 ? sni : sdn, 6);
                elni.x(EncodeString(elh, 7, booo));
            }
            else
            {
                byte frr = 0x40;
                byte[] bret = EncodeString(elhn, 5, booo);
                bret[0] |= frr;
                elni.x(bret);
                elni.x(EncodeString(elh, 7, booo));
            }
        }

        /// <summary>
        /// booo marks a static index. A dynamic index at or above the base sia is written post-base
        /// (pattern 0x10, 4-bit prefix, value sdi - sia). Otherwise the pattern is 0x80, plus 0x40
        /// when static, with a 6-bit prefix. Static calls pass sia -1 but are diverted by the booo
        /// test first.
        /// </summary>
        private void WriteIndexedField(IBufferCursor elni, bool booo, int sdi, long sia)
        {
            if (!booo && sdi >= sia)
            {
                byte frr = 0x10;
                WritePrefixedInteger(elni, frr, sdi - sia, 4);
            }
            else
            {
                byte frr = 0x80;
                if (booo)
                {
                    frr |= 0x40;
                }
                WritePrefixedInteger(elni, frr, sdi, 6);
            }
        }

        /// <summary>
        /// Same base split as WriteIndexedField: at or above sia the post-base form uses 0x08 with
        /// a 3-bit prefix; otherwise 0x40, plus 0x10 when static, with a 4-bit prefix. The value
        /// string always follows with a 7-bit prefix.
        /// </summary>
        private void WriteLiteralWithNameReference(IBufferCursor elni, bool booo, int sdn, long sia, string elh, bool booo2)
        {
            if (!booo && sdn >= sia)
            {
                byte frr = 0x08;
                WritePrefixedInteger(elni, frr, sdn - sia, 3);
            }
            else
            {
                byte frr = 0x40;
                if (booo)
                {
                    frr |= 0x10;
                }
                WritePrefixedInteger(elni, frr, sdn, 4);
            }
            elni.x(EncodeString(elh, 7, booo2));
        }

        /// <summary>
        /// 0x20 marks the literal-name form. It is OR'd in afterwards because EncodeString sets
        /// only the length bits and the 0x08 Huffman flag.
        /// </summary>
        private void WriteLiteralWithLiteralName(IBufferCursor elni, string elhn, string elh, bool booo)
        {
            byte[] bret = EncodeString(elhn, 3, booo);
            bret[0] |= (byte)(1 << 5);
            elni.x(bret);
            elni.x(EncodeString(elh, 7, booo));
        }

        /*
         * str byte stream generator
        */
        private byte[] EncodeString(string elz, int elx, bool booo)
        {
            // The Huffman flag is the bit just above the elx-bit length prefix, e.g. 0x80 for a
            // 7-bit prefix. The length is the Huffman byte count or, for raw text, elz.Length in
            // characters.
            IBufferCursor elni = new IBufferCursor();
            if (booo)
            {
                byte[] truss = HuffmanCodec.R(elz);
                WritePrefixedInteger(elni, (byte)((1 << elx)), truss.Length, elx);
                elni.e(truss, 0, truss.Length);
            }
            else
            {
                WritePrefixedInteger(elni, 0x00, elz.Length, elx);
                elni.x(ByteStringHelper.AU(elz));
            }
            byte[] ret = elni.Q();
            return ret;
        }

        /*
         * Convert a str byte stream into string
        */
        private string DecodeString(IBufferCursor elni, int elx)
        {
            byte flo = elni.W(elni.W());

            // booo is true when the Huffman flag above the prefix is clear, which means the bytes
            // are raw. The length is checked against the remaining data before anything is read.
            bool booo = ((flo & (byte)(1 << elx)) == 0);
            long skl = ReadPrefixedInteger(elni, elx);
            if (skl > elni.M())
            {
                throw new CertificateException(512, "String length exceeds the remaining data: " + skl);
            }
            int sk = (int)skl;
            byte[] truss = elni.Wv(sk);

            string ret = booo ? ByteStringHelper.Ak(truss) : HuffmanCodec.V(truss);
            return ret;
        }

        /*
         * The prefix int generator
        */
        private static void WritePrefixedInteger(IBufferCursor elni, int flo, long elz, int elx)
        {
            // Writes a prefixed integer. Values below 2^elx - 1 fit in the first byte; larger ones
            // fill the prefix and continue in 7-bit groups, lowest first, with 0x80 on every byte
            // but the last. Example with elx 5: 10 becomes 0x0A, and 1337 becomes 0x1F, then 1306
            // % 128 = 26 as 0x9A, then 1306 / 128 = 10 as 0x0A. flo carries the pattern bits above
            // the prefix.
            int pos = elni.W();
            int i = (1 << elx) - 1;
            if (elz < i)
            {
                elni.I((byte)(elz & 0xff));
            }
            else
            {
                elni.I((byte)(i & 0xff));
                elz -= i;
                while (elz >= 128)
                {
                    elni.I((byte)(elz % 128 + 128 & 0xff));
                    elz /= 128;
                }
                elni.I((byte)(elz & 0xff));
            }
            elni.W(pos, (byte)(elni.W(pos) | flo));
        }

        /*
         * The prefix int extractor
        */
        private static long ReadPrefixedInteger(IBufferCursor elni, int elx)
        {
            // Reverses WritePrefixedInteger: 0x1F 0x9A 0x0A with elx 5 gives 31 + 26 + (10 << 7) =
            // 1337. The shift check allows at most nine continuation bytes, and a tenth throws.
            int i = (1 << elx) - 1;
            long sk = elni.B() & 0xff & i;
            if (sk < i)
            {
                return sk;
            }

            int m = 0;
            int b;
            do
            {
                b = elni.B() & 0xff;
                if (m > 56)
                {
                    throw new CertificateException(512, "Prefixed integer is too large");
                }
                sk += (long)(b & 127) << m;
                m += 7;
            }
            while ((b & 128) == 128);

            return sk;
        }
    }
}
