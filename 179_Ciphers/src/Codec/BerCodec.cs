using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Codec
{
	/// <summary> BER Encoder/Decoder Class. 
	/// 
	/// </summary>
    internal sealed class BerCodec
    {
        /// <summary>
        /// The buffer is shared with the caller and with any child decoders created by NestChild,
        /// so it is never written to, only replaced.
        /// </summary>
        protected internal byte[] data = SettingsStore.emptyBytes;
        protected internal int position = 0;
        private int itemIndex = 0;
        protected internal int limit = 0;
        protected internal int currentByte = 0;
        protected internal int segmentLength = 0;
        protected internal bool isLastChunk = false;
        protected internal bool isChild = false;
        protected internal bool isFlagged = false;
        private int tag = 0;
        private ResettableStream output = null;
        protected internal BerCodec parent = null;
        internal bool isWritable = true;
        internal int pendingLength = 0;
        /// <summary>
        /// Holds the read position at the start of entity number itemIndex, so SeekToItem can go
        /// forward from there instead of from the start.
        /// </summary>
        private QueueTraceListener.IndexHolder savedPosition = new QueueTraceListener.IndexHolder { Value = 0 };

        static BerCodec()
        {
            PacketCodec.RegisterResourceResolver();
        }

        /// <summary> Creates a decoder over a nested entity.
        /// 
        /// <P>The buffer is NOT copied.</p>
        /// 
        /// </summary>
        /// <param name="b">The buffer.
        /// </param>
        /// <param name="c">The tag of the entity.
        /// </param>
        /// <param name="e">Our parent.
        /// </param>
        internal BerCodec(byte[] b, int c, BerCodec e)
        {
            this.data = b;
            this.tag = c;
            // A child opened on an indefinite length entity has no limit of its own and must find
            // its end of contents octets; isChild records that.
            this.isChild = e.isLastChunk;
            // Limit is the whole buffer here; NestChild narrows it afterwards when the length is
            // definite.
            this.limit = b.Length;
            this.parent = e;
        }

        /// <summary> Creates a decoder over a buffer with a given tag.
        /// 
        /// <P>The buffer is NOT copied.</p>
        /// 
        /// </summary>
        /// <param name="b">The buffer.
        /// </param>
        /// <param name="c">The tag of the entity.
        /// </param>
        internal BerCodec(byte[] b, int c)
        {
            this.data = b;
            this.tag = c;
            this.limit = b.Length;
        }

        /// <summary> Creates a decoder over a buffer.
        /// 
        /// <P>The buffer is NOT copied.</p>
        /// 
        /// </summary>
        /// <param name="b">The buffer.
        /// </param>
        internal BerCodec(byte[] b)
        {
            this.data = b;
            this.limit = b.Length;
        }

        internal int ReadCurrentByte()
        {
            return this.currentByte;
        }

        /// <summary>*
        /// Returns true when no further entity can be read, either because
        /// the buffer is exhausted or because an end of contents octet
        /// sequence follows.
        /// *
        /// </summary>
        internal bool IsAtEnd()
        {
            // Any entity that can be parsed, or only the end of contents pair, decides the answer;
            // the position is left where it was.
            return !this.TryParse();
        }

        /// <summary>*
        /// Check whether another entity can be read. The read position is
        /// restored afterwards.
        /// *
        /// </summary>
        protected internal bool TryParse()
        {
            int b, c, e;
            bool result;

            // ReadTag moves the position and overwrites the length and identifier, so these three
            // are saved and put back afterwards. isLastChunk and isFlagged are not restored and
            // keep the values from this look ahead.
            b = this.position;
            c = this.segmentLength;
            e = this.currentByte;

            try
            {
                if (this.position >= this.limit)
                {
                    result = false;
                }
                else
                {
                    this.ReadTag();

                    // Two zero octets (bit 6 ignored) are the end of contents marker, which ends
                    // an indefinite length entity.
                    if (this.isFlagged)
                    {
                        result = false;
                    }
                    else if (this.isChild == false)
                    {
                        // For a definite length the whole value must lie inside the buffer, e.g.
                        // position 10 and length 5 needs at least 15 octets.
                        result = (this.position + this.segmentLength - 1 < this.data.Length);
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            catch (DecodeException ex)
            {
                // Only error 447, which is raised when the data runs out, counts as "nothing
                // more"; any other decode error still propagates.
                if (ex.ႰႠ() != 447)
                {
                    throw ex;
                }

                result = false;
            }

            this.position = b;
            this.segmentLength = c;
            this.currentByte = e;

            return result;
        }

        /// <summary> Replaces the buffer with the value octets of the current entity.
        /// 
        /// </summary>
        internal void Compact()
        {
            byte[] copy;

            // After this the decoder covers only the value octets, and entity indexes count from
            // zero inside it.
            this.ReadTag();

            if (this.position + this.segmentLength > this.data.Length)
            {
                throw new DecodeException(447, NumberHelper.Ⴅ(1, 8, 1108398070));
            }

            copy = new byte[this.segmentLength];
            SystemUtils.CopyArray(this.data, this.position, copy, 0, this.segmentLength);
            this.data = copy;
            this.limit = this.segmentLength;

            // The index cache pointed into the old buffer, so it is cleared with the position.
            this.itemIndex = 0;
            this.savedPosition.Value = 0;
            this.position = 0;
        }

        internal static string ToOidString(int[] b)
        {
            System.Text.StringBuilder c = new System.Text.StringBuilder();
            int e = b.Length, h = 0;

            while (h < e)
            {
                // Each component is masked with 4294967295 before formatting, so a negative int is
                // written as its unsigned value.
                StreamWriterHelper.Ⴄ<System.Text.StringBuilder>(c, 4294967295L & b[h], 414, 390);

                if (h < e - 1)
                {
                    MelmeTro.core.j2cs.DotNetInputStream.Ⴐ<System.Text.StringBuilder>(c, '.', 124, 117);
                }

                h++;
            }

            return c.ToString();
        }

        /// <summary>
        /// Helper to return a decoder over the value of the current entity.
        /// </summary>
        internal BerCodec Clone()
        {
            // The new decoder has the current identifier octet as its tag; its buffer is a copy of
            // the value octets.
            return new BerCodec(this.ReadAllBytes(), this.currentByte);
        }

        /// <summary>
        /// Helper to return a new instance of decoder based on the
        /// entity at the given index.
        /// </summary>
        internal BerCodec Slice(int b)
        {
            return new BerCodec(this.ReadBytes(b), this.currentByte);
        }

        /// <summary>
        /// Read up to four octets as a signed integer.
        /// </summary>
        internal int ReadInt()
        {
            int b, c;

            this.ReadTag();

            // At most four value octets fit an int. An empty value gives 0, but PeekByte still
            // needs one more octet in the buffer.
            if (this.segmentLength > 4)
            {
                throw new DecodeException(446, AssemblyLoader.DecodeString(127056514, 7, null));
            }

            // Sign extension: starting from -1 when the top bit of the first octet is set makes FF
            // 7F decode to -129, and 00 80 to 128.
            c = (this.PeekByte() & 128) != 0 ? -1 : 0;

            for (b = 0; b < this.segmentLength; b++)
            {
                c = (c << 8) | this.ReadRawByte();
            }

            return c;
        }

        /// <summary>*
        /// Helper method to decode octets into a byte array. This does
        /// exactly as you'd expect, taking the available length and allocating
        /// and copying out the octets.
        /// *
        /// </summary>
        internal byte[] ReadBytes(int b)
        {
            // SeekToItem skips by definite lengths only, so the entities before index b must not
            // use the indefinite form.
            this.SeekToItem(b);
            return this.ReadAllBytes();
        }

        /// <summary>*
        /// Helper method to decode the current entity into a new BerCodec,
        /// used internally to cope with context encodings.
        /// *
        /// </summary>
        protected internal BerCodec NestChild()
        {
            BerCodec b = null;

            this.ReadTag();

            // The child shares the buffer and starts just after this entity's header.
            b = new BerCodec(this.data, this.currentByte, this);

            b.position = this.position;

            // For an indefinite length the child keeps the whole buffer as its limit and stops at
            // the end of contents octets.
            if (this.isLastChunk == false)
            {
                b.limit = this.position + this.segmentLength;
            }

            return b;
        }

        /// <summary>
        /// Move forward over the end of the last decoded entity.
        /// </summary>
        protected internal void SkipValue()
        {
            // Only an entity that has reached its end may be skipped past.
            if (this.IsAtEnd() == false)
            {
                throw new DecodeException(446, AssemblyLoader.DecodeString(127056518, 3, null));
            }

            if (this.isChild)
            {
                // The two end of contents octets belong to an indefinite length entity and are
                // consumed here.
                this.position += 2;
            }

            if (this.parent != null)
            {
                // The parent continues after this child, because both read the same buffer.
                this.parent.position = this.position;
            }
        }

        /// <summary> Reads the value octets of the current entity, joining the
        /// segments of an indefinite length encoding.
        /// 
        /// </summary>
        internal byte[] ReadAllBytes()
        {
            byte[] jb;
            BerCodec b;
            ByteAccumulator accumulator;

            this.ReadTag();

            // Definite form: the value is copied straight out and the position moves past it.
            if (!this.isLastChunk)
            {
                if (this.position + this.segmentLength > this.data.Length)
                {
                    throw new DecodeException(447, NumberHelper.Ⴅ(14, 4, 1108398074));
                }

                jb = new byte[this.segmentLength];
                SystemUtils.CopyArray(this.data, this.position, jb, 0, this.segmentLength);

                this.position += this.segmentLength;

                return jb;
            }

            // An indefinite header is always the identifier octet followed by 80, so stepping back
            // two octets puts the position on the identifier again for NestChild.
            this.position -= 2;
            b = this.NestChild();
            accumulator = new ByteAccumulator();

            // Each segment may itself be indefinite, so this recursion joins nested segments in
            // order.
            while (!b.IsAtEnd())
            {
                accumulator.AppendBytes(b.ReadAllBytes());
            }

            b.SkipValue();
            return accumulator.ToArray();
        }

        /// <summary>*
        /// Return the value octets of the current entity, checking that the
        /// first octet is at most 7.
        /// *
        /// </summary>
        internal byte[] ReadBoolean()
        {
            byte[] bytes = this.ReadAllBytes();

            // The first value octet must be 0 to 7, the same rule WriteBitString applies when
            // writing.
            if (this.segmentLength != 0 && bytes[0] <= 7)
            {
                return bytes;
            }
            else
            {
                throw new DecodeException(446, AssemblyLoader.DecodeString(127056517, 0, null));
            }
        }

        /// <summary>*
        /// Decode the object identifier at the given index, returns its
        /// components as an array.
        /// *
        /// </summary>
        internal int[] ReadIntArray(int b)
        {
            this.SeekToItem(b);
            return this.ReadOidArray();
        }

        internal string ReadOid()
        {
            return ToOidString(this.ReadOidArray());
        }

        internal int[] ReadOidArray()
        {
            int b, c, h, i;
            int[] jb;
            int[] result;

            // Slot 0 is kept free: the first encoded subidentifier goes to slot 1 and is split
            // into two components at the end.
            c = 1;
            jb = new int[255];
            this.ReadTag();

            if (this.segmentLength == 0)
            {
                throw new DecodeException(446, ConstantLookup.Ⴍ(7, 824811129, 2));
            }

            h = this.segmentLength;

            while (h > 0)
            {
                b = 0;

                do
                {
                    i = this.ReadRawByte();

                    // The top seven bits must be clear before the next 7-bit shift, otherwise the
                    // component would not fit in 32 bits.
                    if ((b & 4261412864L) != 0L)
                    {
                        throw new DecodeException(446, ConstantLookup.Ⴍ(7, 824811129, 2));
                    }

                    // Each octet gives 7 bits; bit 8 set means another octet of the same component
                    // follows.
                    b = (b << 7) + (i & ~128);
                    h--;
                }
                while ((i & 128) != 0);

                // The array holds 255 entries, so a longer identifier is rejected rather than
                // overflowing it.
                if (c == 255)
                {
                    throw new DecodeException(446, Hash224Variant.JoinObjects<object, object, object>(StringResolver.Decode(3, typeof(CertificateHelper), 2007795174, null), (object)255, CollectionVisitor.DecodeString(1539194797, 8, 0, 'T'), 243, 228));
                }

                jb[c++] = b;
            }

            result = new int[c];
            SystemUtils.CopyArray(jb, 0, result, 0, c);

            // The first subidentifier packs two components as 40 * a + b, e.g. 42 gives 1 and 2;
            // any value of 80 or more gives a first component above 2 under this split.
            b = result[1];
            result[0] = b / 40;
            result[1] = b % 40;

            return result;
        }

        internal string ReadString(int b)
        {
            return ToOidString(ReadIntArray(b));
        }

        /// <summary> Reads a null value, which must have no value octets.
        /// </summary>
        internal void ReadNull()
        {
            this.ReadTag();

            if (this.segmentLength != 0)
            {
                throw new DecodeException(446, BlockTransformer.DecodeString(208580700, null, 15, 2));
            }
        }

        /// <summary>
        /// Read the identifier octet followed by the length octets.
        /// </summary>
        internal void ReadTag()
        {
            this.currentByte = this.ReadRawByte();

            // Only the single-octet identifier form is accepted; the multi-octet tag number form
            // is rejected.
            if ((this.currentByte & 0x1F) == 0x1F)
            {
                throw new DecodeException(305, AssemblyLoader.DecodeString(127056533, 7, null));
            }

            this.ReadLength();
        }

        /// <summary> Used internally.
        /// </summary>
        internal void ReadLength()
        {
            int b, c;

            b = this.ReadRawByte();
            // Identifier and length octets that are both zero apart from bit 6 mark end of
            // contents.
            this.isFlagged = (this.currentByte & ~32) == 0 && (b & ~32) == 0;

            if ((b & 128) > 0)
            {
                // Length octet 80 alone is the indefinite form; segmentLength then keeps its
                // previous value and must not be used.
                b = (byte)(b & ~128);
                this.isLastChunk = b == 0;

                if (this.isLastChunk)
                {
                    return;
                }

                // More than four length octets cannot fit an int and are rejected.
                if (b > 4)
                {
                    throw new DecodeException(446, AssemblyLoader.DecodeString(127056512, 5, null));
                }

                this.segmentLength = 0;

                for (c = 0; c < b; c++)
                {
                    this.segmentLength = (this.segmentLength << 8) | this.ReadRawByte();
                }
            }
            else
            {
                this.isLastChunk = false;
                this.segmentLength = b;
            }

            // Four length octets with the top bit set, e.g. 84 80 00 00 00, wrap to a negative int
            // and are rejected here.
            if (this.segmentLength < 0)
            {
                throw new DecodeException(446, AssemblyLoader.DecodeString(127056513, 4, null));
            }
        }

        /// <summary>*
        /// Return the octet at the read position without moving past it.
        /// *
        /// </summary>
        protected internal int PeekByte()
        {
            int b;

            if (this.position >= this.limit)
            {
                throw new DecodeException(447, NumberHelper.Ⴅ(10, 5, 1108398075));
            }

            b = this.data[this.position] & 0xFF;

            return b;
        }

        /// <summary>*
        /// Return the octet at the read position and move past it.
        /// *
        /// </summary>
        internal int ReadRawByte()
        {
            int b;

            if (this.position >= this.limit)
            {
                throw new DecodeException(447, NumberHelper.Ⴅ(15, 1, 1108398079));
            }

            b = 0xFF & this.data[this.position++];

            return b;
        }

        /// <summary>*
        /// Move the read position to the start of the entity with the given index.
        /// *
        /// </summary>
        internal void SeekToItem(int b)
        {
            // Going backwards cannot use the cached position, so the walk starts again from the
            // first entity.
            if (b < this.itemIndex)
            {
                this.itemIndex = 0;
                this.savedPosition.Value = 0;
            }

            this.position = this.savedPosition.Value;

            while (this.itemIndex < b)
            {
                this.ReadTag();

                this.position += this.segmentLength;

                this.itemIndex++;
            }

            this.savedPosition.Value = this.position;
        }

        /// <summary>* An empty constructor that just initializes the output buffer.
        ///
        /// </summary>
        internal BerCodec()
        {
            this.output = new ResettableStream();
        }

        /// <summary>
        /// Decode a sequence of integers expressed in string form
        /// </summary>
        internal static int[] ParseOid(string b)
        {
            int p, h, i, e;
            int[] c;
            int[] result;

            c = new int[255];
            e = 0;
            h = 0;
            i = 0;
            // Each run found between h and i is parsed as one number; at most 255 components fit
            // in c.
            p = Block120.Ⴄ<string>(b, 338, 321);

            while (i < p)
            {
                h = i;

                while (h < p && !RecordStore.ListHelper(RegexPattern.GetCharAt<string>(b, h, 9, 50), 188, '\u00CB'))
                {
                    h++;
                }

                i = h;

                while (i < p && RecordStore.ListHelper(RegexPattern.GetCharAt<string>(b, i, 38, 29), 834, '\u0335'))
                {
                    i++;
                }

                if (h != i)
                {
                    c[e++] = (int)ChunkEncoder2.ParseLong<string>(MelmeTro.core.j2cs.Converter.GetSubstring(b, h, i), 227, '\u00E5');
                }
            }

            result = new int[e];
            SystemUtils.CopyArray(c, 0, result, 0, e);
            return result;
        }

        /// <summary>
        /// Set the tag on the encoded entity.
        /// </summary>
        internal void SetTag(int b)
        {
            this.tag = b;
        }

        /// <summary> Append an encoded entity to the output.
        /// 
        /// </summary>
        internal void WriteEncoded(EncodingHelper b)
        {
            // A non-zero Position marks an entity that needs an indefinite length header, and its
            // end offset is recorded relative to this output.
            if (b.Position > 0)
            {
                pendingLength = b.Position + ((int)output.GetStreamLength());
            }

            try
            {
                output.Write(b.Data);
            }
            catch (IOException ex)
            {
                throw new DecodeException((Exception)ex);
            }
        }

        /// <summary>*
        /// Append raw octets to the output.
        /// *
        /// </summary>
        internal void WriteRaw(byte[] b)
        {
            try
            {
                output.Write(b);
            }
            catch (IOException ex)
            {
                throw new DecodeException((Exception)ex);
            }
        }

        /// <summary>
        /// Encode an integer with the INTEGER tag.
        /// </summary>
        internal void WriteInteger(int b)
        {
            this.WriteTaggedInteger(b, 2);
        }

        /// <summary>
        /// Encode a null value with BER.
        /// </summary>
        internal void WriteNull()
        {
            this.WriteEmpty(5);
        }

        /// <summary>* Encode an object identifier given in string form.
        /// *
        /// </summary>
        internal void WriteOid(string b, int c)
        {
            this.WriteOidComponents(ParseOid(b), c);
        }

        internal void WriteOid(string b)
        {
            this.WriteOidComponents(ParseOid(b), 6);
        }

        /// <summary>* Use the SEQUENCE tag for this entity.
        /// *
        /// </summary>				
        internal void SetSequenceTag()
        {
            this.tag = 0x30;
        }

        /// <summary>* Encodes an integer in the fewest octets, with 'tag'.
        /// *
        /// </summary>
        internal void WriteTaggedInteger(int b, int c)
        {
            // A leading octet can be dropped when it is all zeros or all ones and the next bit
            // agrees with it, since the sign is kept. For example 127 gives 7F, 128 gives 00 80,
            // and -1 gives FF.
            uint e = 0xFF800000u;
            int h = 4;

            while (((b & e) == 0 || (b & e) == e) && h > 1)
            {
                h--;
                b <<= 8;
            }

            try
            {
                WriteHeader(output, c, h);
            }
            catch (IOException ex)
            {
                throw new DecodeException((Exception)ex);
            }

            // The value octets are written most significant first from the top byte of the shifted
            // value.
            while (h > 0)
            {
                output.Write((int)(byte)((uint)b >> 24));
                b <<= 8;
                h--;
            }
        }

        /// <summary>*
        /// Encodes the data with 'tag'.
        /// *
        /// </summary>
        internal void WriteOctets(byte[] b, int c)
        {
            if (b == null)
            {
                throw new DecodeException(445, NumberHelper.Ⴅ(13, 0, 1108397591));
            }

            try
            {
                WriteHeader(output, c, b.Length);
                output.Write(b);
            }
            catch (IOException ex)
            {
                throw new DecodeException((Exception)ex);
            }
        }

        /// <summary>*
        /// Encodes the data with 'tag'; the first octet must be at most 7.
        /// *
        /// </summary>
        internal void WriteBitString(byte[] b, int c)
        {
            // An empty array or a first octet above 7 is rejected before anything is written.
            if (b == null ||
                b.Length == 0 ||
                b[0] > 7)
            {
                throw new DecodeException(445, NumberHelper.Ⴅ(7, 7, 1108397584));
            }

            WriteOctets(b, c);
        }

        /// <summary>
        /// Encode a value with 'tag' and nothing else (i.e. encode a
        /// null value)
        /// </summary>
        internal void WriteEmpty(int b)
        {
            try
            {
                WriteHeader(output, b, 0);
            }
            catch (IOException ex)
            {
                throw new DecodeException(ex);
            }
        }

        /// <summary> Encode the components of an object identifier with 'tag'.
        /// 
        /// <p>Each component is written as a sequence of 7 bit groups, all
        /// but the last with bit 8 set.
        /// 
        /// </summary>
        private void WriteOidComponents(int[] b, int c)
        {
            int e, h, x, @as;
            uint i, p, s;
            ResettableStream by;
            byte[] b2;

            e = b.Length;
            h = 0;

            by = new ResettableStream();

            // The first two components share one subidentifier, 40 * first + second, e.g. 1.2
            // becomes 42. With a single component, 0 is written first.
            if (e >= 2)
            {
                by.Write(40 * b[0] + b[1]);
                h += 2;
            }
            else
            {
                by.Write(0);
                h++;
            }

            while (h < e)
            {
                i = (uint)b[h++];

                // Values below 127 fit one octet with bit 8 clear.
                if (i < 127u)
                {
                    by.Write((long)i);
                    continue;
                }

                p = 127u;
                x = 0;
                s = 127u;
                @as = 0;

                // Finds the highest 7-bit group that holds a set bit, and its shift, so that
                // leading empty groups are not written.
                while (s != 0u)
                {
                    if ((i & s) != 0u)
                    {
                        p = s;
                        x = @as;
                    }

                    s <<= 7;
                    @as += 7;
                }

                // Every group except the last is written with bit 8 set, highest group first.
                while (p != 127u)
                {
                    if (p == 31457280u)
                    {
                        p = 266338304u;
                    }

                    by.Write((long)((i & p) >> x | 128u));
                    p >>= 7;
                    x -= 7;
                }

                by.Write((long)(i & p));
            }

            b2 = by.ToByteArray();

            try
            {
                WriteHeader(output, c, b2.Length);
                output.Write(b2);
            }
            catch (IOException ex)
            {
                throw new DecodeException((Exception)ex);
            }
        }

        private static void WriteHeader(MelmeTro.core.j2cs.CoreStream b, int c, int e)
        {
            b.Write(c);
            WriteLength(b, e);
        }

        /// <summary> Write an indefinite length entity header to the buffer.
        /// </summary>
        private static void WriteIndefiniteHeader(MelmeTro.core.j2cs.CoreStream b, int c)
        {
            b.Write(c);
            b.Write(128);
        }

        private static void WriteLength(MelmeTro.core.j2cs.CoreStream b, int c)
        {
            int e, h, i;

            // Short form below 128; otherwise the octet count has bit 8 set and is followed by
            // big-endian octets, e.g. 300 becomes 82 01 2C.
            if (c < 0x80)
            {
                b.Write(c);

                return;
            }

            e = 0;

            for (h = 0; h < 4; h++)
            {
                if (c >> (8 * h) != 0)
                {
                    e = h + 1;
                }
            }

            b.Write(e | 0x80);

            for (i = e; i > 0; i--)
            {
                b.Write((long)(uint)((c >> (8 * i - 8)) & 0xff));
            }
        }

        internal void SetWritable(bool b)
        {
            isWritable = b;
        }

        /// <summary>* Returns the encoded octets of this entity.
        /// *
        /// </summary>
        internal byte[] EncodeToBytes()
        {
            EncodingHelper b = this.ReadHeader();
            return b.Data;
        }

        /// <summary> Wraps the output buffer with the tag and length of this
        /// entity, using the indefinite form when required.
        /// 
        /// </summary>
        internal EncodingHelper ReadHeader()
        {
            EncodingHelper b = new EncodingHelper();
            ResettableStream object1;

            // Without a tag the output is returned as it is, and any pending indefinite offset is
            // passed to the enclosing entity.
            if (tag == 0)
            {
                b.Data = output.ToByteArray();
                b.Position = pendingLength;

                return b;
            }

            object1 = new ResettableStream();

            try
            {
                // The definite form needs the whole content length, so a nested indefinite entity
                // or a non-writable setting forces the indefinite form.
                if (pendingLength <= 0 && isWritable)
                {
                    WriteHeader(object1, tag, (int)output.GetStreamLength());
                }
                else
                {
                    WriteIndefiniteHeader(object1, tag);

                    // The two extra octets allow for the identifier and the 80 length octet
                    // written before the content.
                    b.Position = pendingLength + 2;
                }

                object1.Write(output.ToByteArray());

                if (b.Position != 0)
                {
                    //n *
                    //n * Write NULL length to the end,
                    //n *
                    object1.Write(new byte[2]);
                }

                // The result is the header, the content, and two zero end of contents octets when
                // the indefinite form was used.
                b.Data = object1.ToByteArray();
            }
            catch (IOException ex)
            {
                throw new DecodeException((Exception)ex);
            }

            return b;
        }

        public static bool IsValidEncoding(byte[] b)
        {
            MelmeTro.core.j2cs.JavaVector h = new MelmeTro.core.j2cs.JavaVector();

            // Works through a list of byte ranges, each of which must start with a whole entity,
            // instead of recursing.
            SignatureRequest.Ⴃ<ArrayList, object>(h, b, 1005, '\u03B5');

            while (h.Size() > 0)
            {
                byte[] s = (byte[])h.Get(0);

                h.ႷႰ(0);

                try
                {
                    var decoder = new BerCodec(s);
                    decoder.ReadTag();
                    var length = decoder.segmentLength;
                    byte[] o1 = null;
                    byte[] s2 = null;
                    bool constructed = (decoder.currentByte & 0x20) == 0x20;

                    // Definite form: the value must fit the range; constructed contents and
                    // whatever follows the entity are both checked in later rounds.
                    if (!decoder.isLastChunk)
                    {
                        if (decoder.position + length > decoder.limit)
                        {
                            return false;
                        }

                        if (constructed)
                        {
                            o1 = DataConverter.ReadRange(decoder.data, decoder.position, length);
                        }

                        if (decoder.position + length < decoder.limit)
                        {
                            s2 = DataConverter.ReadRange(decoder.data, decoder.position + length, decoder.limit - decoder.position - length);
                        }
                    }
                    else
                    {
                        // Indefinite form: the first pair of zero octets (bit 6 ignored) at this
                        // nesting level is taken as the end of contents.
                        bool found = false;
                        int begin = decoder.position;
                        var walker = new BerCodec(s);
                        int depth = 0;

                        while (begin < decoder.limit - 1)
                        {
                            var b1 = decoder.data[begin];
                            var b2 = decoder.data[begin + 1];

                            if ((b1 & ~32) == 0 && (b2 & ~32) == 0)
                            {
                                if (depth == 0)
                                {
                                    found = true;
                                    break;
                                }

                                depth--;
                                begin += 2;
                                continue;
                            }

                            if (constructed)
                            {
                                walker.position = begin;
                                walker.ReadTag();

                                if (walker.isLastChunk)
                                {
                                    depth++;
                                }
                                else
                                {
                                    walker.position += walker.segmentLength;
                                }

                                begin = walker.position;
                                continue;
                            }

                            begin++;
                        }

                        if (!found)
                        {
                            return false;
                        }

                        // For a primitive indefinite entity nothing after the end marker is queued
                        // for checking.
                        if (constructed)
                        {
                            o1 = DataConverter.ReadRange(decoder.data, decoder.position, begin - decoder.position);

                            if (begin + 2 < decoder.limit)
                            {
                                s2 = DataConverter.ReadRange(decoder.data, begin + 2, decoder.limit - begin - 2);
                            }
                        }
                    }

                    if (o1 != null && o1.Length > 0)
                    {
                        SignatureRequest.Ⴃ<ArrayList, object>(h, o1, 166, '\u00FE');
                    }

                    if (s2 != null)
                    {
                        SignatureRequest.Ⴃ<ArrayList, object>(h, s2, 53, 'm');
                    }
                }
                catch (System.Exception)
                {
                    // Any decode failure, including running out of data, makes the whole array
                    // invalid.
                    return false;
                }
            }

            return true;
        }
    }
}
