/*
 * Reads and writes BER/DER-style tag-length-value data held in a byte array. A reading instance
 * walks Data from Offset up to EndOffset. Each Read method first calls ReadHeader, which sets Tag,
 * ContentLength and the indefinite and end-marker flags, and then consumes the content. Nested
 * constructed elements are read through CreateSubReader, which shares the buffer, and
 * CloseSequence, which hands the advanced offset back to the parent. A writing instance, made by
 * the parameterless constructor, appends encoded elements to an in-memory stream, and EncodeBlock
 * wraps them in writeTag with either a definite or an indefinite length.
 */
using System;
using System.IO;
using System.Text;

namespace QueryEngine
{
    internal sealed class DerCodec
    {
        protected internal byte[] Data = CryptoSettings.EmptyBytes;
        /// <summary>
        /// Next byte to read. ReadByte and PeekByte refuse to read at or past EndOffset, even when
        /// Data is longer.
        /// </summary>
        protected internal int Offset = 0;
        /// <summary>
        /// Position cache for SkipElements: cachedOffset is where top-level element number
        /// cachedIndex starts, so a later call with a larger index resumes from there instead of
        /// from the start.
        /// </summary>
        private int cachedOffset = 0;
        private int cachedIndex = 0;
        protected internal int EndOffset = 0;
        /// <summary>
        /// Tag, ContentLength, IsIndefinite and IsEndMarker describe the last header that
        /// ReadHeader read. ContentLength is left unchanged when that header is indefinite or an
        /// end marker.
        /// </summary>
        protected internal int Tag = 0;
        protected internal int ContentLength = 0;
        protected internal bool IsIndefinite = false;
        /// <summary>
        /// Copied from the parent's IsIndefinite when a sub-reader is made. Such a reader ends at a
        /// two-byte end marker rather than at EndOffset, and CloseSequence steps over that marker.
        /// </summary>
        protected internal bool InheritsIndefinite = false;
        protected internal bool IsEndMarker = false;
        /// <summary>
        /// Tag that EncodeBlock and WriteReader put around this writer's output; zero means the
        /// output is emitted with no header.
        /// </summary>
        private int writeTag = 0;
        /// <summary>
        /// Only the parameterless constructor creates this stream, so the write and encode methods
        /// work only on instances made that way.
        /// </summary>
        private MemoryByteStream output = null;
        /// <summary>
        /// Reader that CloseSequence updates with this reader's final offset.
        /// </summary>
        protected internal DerCodec Parent = null;
        /// <summary>
        /// When false, EncodeBlock uses the indefinite-length form even if no child needed it.
        /// </summary>
        internal bool UseDefiniteLength = true;
        /// <summary>
        /// Nonzero after WriteEncoded appends a block with positive ExtraBytes. It forces
        /// EncodeBlock into the indefinite-length form, so an indefinite child makes each enclosing
        /// tagged writer indefinite too.
        /// </summary>
        internal int ExtraLength = 0;

        /// <summary>
        /// Sub-reader over the parent's buffer. CreateSubReader sets its Offset and, for definite
        /// lengths, narrows EndOffset to the element's content.
        /// </summary>
        internal DerCodec(byte[] data, int tag, DerCodec parent)
        {
            Data = data;
            writeTag = tag;
            InheritsIndefinite = parent.IsIndefinite;
            EndOffset = data.Length;
            Parent = parent;
        }

        internal DerCodec(byte[] data, int tag)
        {
            Data = data;
            writeTag = tag;
            EndOffset = data.Length;
        }

        internal DerCodec(byte[] data)
        {
            Data = data;
            EndOffset = data.Length;
        }

        internal DerCodec()
        {
            output = new MemoryByteStream();
        }

        internal int GetWriteTag()
        {
            return writeTag;
        }

        internal int GetTag()
        {
            return Tag;
        }

        internal bool IsExhausted()
        {
            return !CanReadNext();
        }

        /// <summary>
        /// Looks ahead by reading one header, then restores Offset, ContentLength and Tag so that
        /// nothing is consumed. It reports false at EndOffset, at an end marker, or when the header
        /// runs out of bytes (code 447); other decoding errors propagate.
        /// </summary>
        protected internal bool CanReadNext()
        {
            int savedOffset = Offset;
            int savedLength = ContentLength;
            int savedTag = Tag;
            bool result;
            try
            {
                if (Offset >= EndOffset)
                {
                    result = false;
                }
                else
                {
                    ReadHeader();
                    if (IsEndMarker)
                    {
                        result = false;
                    }
                    else if (InheritsIndefinite)
                    {
                        result = true;
                    }
                    else
                    {
                        // For a definite element the content must fit in Data. With Offset 10
                        // after the header, ContentLength 5 and Data.Length 14, 10 + 5 - 1 = 14 is
                        // not below 14, so no next element is reported.
                        result = Offset + ContentLength - 1 < Data.Length;
                    }
                }
            }
            catch (CryptoException ex)
            {
                if (ex.GetCode() == 447)
                {
                    result = false;
                }
                else
                {
                    throw;
                }
            }
            Offset = savedOffset;
            ContentLength = savedLength;
            Tag = savedTag;
            return result;
        }

        /// <summary>
        /// Replaces Data with a new array holding only the current element's content, so later
        /// reads index that content from zero. The SkipElements cache is reset because its offsets
        /// refer to the old buffer.
        /// </summary>
        internal void TrimToContent()
        {
            ReadHeader();
            if (Offset + ContentLength > Data.Length)
            {
                throw new CryptoException(447, "No more data.");
            }
            byte[] content = new byte[ContentLength];
            Clock.Copy(Data, Offset, content, 0, ContentLength);
            Data = content;
            EndOffset = ContentLength;
            Offset = cachedOffset = cachedIndex = 0;
        }

        /// <summary>
        /// Joins the arcs with dots and prints each int as unsigned by masking it into a long, so
        /// -1 prints as 4294967295 and arcs parsed above the int range print as they were written.
        /// </summary>
        internal static string OidToString(int[] parts)
        {
            StringBuilder builder = new StringBuilder();
            int count = parts.Length;
            for (int i = 0; i < count; i++)
            {
                builder.Append(4294967295L & parts[i]);
                if (i < count - 1)
                {
                    builder.Append('.');
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// New reader over the next element's content, carrying that element's tag as its write
        /// tag. This reader's Offset moves past the element.
        /// </summary>
        internal DerCodec OpenContent()
        {
            return new DerCodec(ReadContentBytes(), Tag);
        }

        /// <summary>
        /// Same as OpenContent, but for the top-level element at position index, which it locates
        /// through SkipElements.
        /// </summary>
        internal DerCodec OpenContentAt(int index)
        {
            return new DerCodec(ReadBytesAfter(index), Tag);
        }

        /// <summary>
        /// Decodes a two's-complement integer with up to four significant bytes. Any leading bytes
        /// beyond four must be zero, or decoding fails. The sign comes from the first remaining
        /// byte: content FF 7F starts at -1, then (-256 | 0xFF) gives -1, then (-256 | 0x7F) gives
        /// -129.
        /// </summary>
        internal int ReadInteger()
        {
            ReadHeader();
            if (ContentLength > 4)
            {
                for (int i = 0; i < ContentLength - 4; i++)
                {
                    if (ReadByte() != 0)
                    {
                        throw new CryptoException(446, "Error decoding.");
                    }
                }
            }
            int value = (PeekByte() & 128) != 0 ? -1 : 0;
            for (int i = 0; i < Math.Min(ContentLength, 4); i++)
            {
                value = value << 8 | ReadByte();
            }
            return value;
        }

        /// <summary>
        /// Positions the reader at top-level element number index, counting from zero at the start
        /// of the buffer, and returns that element's content.
        /// </summary>
        internal byte[] ReadBytesAfter(int index)
        {
            SkipElements(index);
            return ReadContentBytes();
        }

        /// <summary>
        /// Reads the next header and returns a reader over the same buffer that starts at its
        /// content. For a definite length the sub-reader stops at the end of the content; for an
        /// indefinite one it ends at the end marker instead. The caller reads the sub-reader's
        /// elements and then calls CloseSequence on it, which moves this reader past the whole
        /// element.
        /// </summary>
        protected internal DerCodec CreateSubReader()
        {
            ReadHeader();
            DerCodec sub = new DerCodec(Data, Tag, this);
            sub.Offset = Offset;
            if (!IsIndefinite)
            {
                sub.EndOffset = Offset + ContentLength;
            }
            return sub;
        }

        /// <summary>
        /// The sub-reader must be fully read, or decoding fails. For an indefinite element it steps
        /// over the two end-marker bytes, and the resulting offset is copied to the parent, which
        /// then resumes after the element.
        /// </summary>
        protected internal void CloseSequence()
        {
            if (!IsExhausted())
            {
                throw new CryptoException(446, "Error decoding.");
            }
            if (InheritsIndefinite)
            {
                Offset += 2;
            }
            if (Parent != null)
            {
                Parent.Offset = Offset;
            }
        }

        /// <summary>
        /// Returns the next element's content and advances past it. Definite content is taken
        /// directly. Indefinite content is treated as a constructed string: a sub-reader
        /// concatenates the content of each nested chunk, recursing into nested indefinite chunks,
        /// until the end marker is reached.
        /// </summary>
        internal byte[] ReadContentBytes()
        {
            ReadHeader();
            if (!IsIndefinite)
            {
                if (Offset + ContentLength > Data.Length)
                {
                    throw new CryptoException(447, "No more data.");
                }
                byte[] content = new byte[ContentLength];
                Clock.Copy(Data, Offset, content, 0, ContentLength);
                Offset += ContentLength;
                return content;
            }
            if ((Tag | 32) == 0)
            {
                throw new CryptoException(446, "Error decoding.");
            }
            // Steps back to the header. High tag numbers are rejected and the indefinite length is
            // the single byte 0x80, so this header is always exactly two bytes long.
            Offset -= 2;
            DerCodec sub = CreateSubReader();
            ByteBuilder builder = new ByteBuilder();
            while (!sub.IsExhausted())
            {
                builder.Append(sub.ReadContentBytes());
            }
            sub.CloseSequence();
            return builder.ToArray();
        }

        /// <summary>
        /// The first content byte gives the count of unused bits in the last byte, so it must be 0
        /// to 7 and the content cannot be empty.
        /// </summary>
        internal byte[] ReadBitString()
        {
            byte[] bits = ReadContentBytes();
            if (ContentLength == 0 || bits[0] > 7)
            {
                throw new CryptoException(446, "Error decoding.");
            }
            return bits;
        }

        internal int[] ReadOidAfter(int index)
        {
            SkipElements(index);
            return ReadOid();
        }

        internal string ReadOidText()
        {
            return OidToString(ReadOid());
        }

        /// <summary>
        /// Decodes base-128 subidentifiers, each ending at a byte whose top bit is clear. Filling
        /// parts from index 1 leaves slot 0 free, so the first subidentifier can be split into two
        /// arcs. For example, content 2A 86 48 yields 42, then (6 &lt;&lt; 7) + 0x48 = 840, and 42
        /// is split into 1 and 2, giving {1, 2, 840}. Empty content returns {0}.
        /// </summary>
        internal int[] ReadOid()
        {
            int count = 1;
            int[] parts = new int[255];
            ReadHeader();
            if (ContentLength == 0)
            {
                return new int[1];
            }
            int remaining = ContentLength;
            while (remaining > 0)
            {
                int value = 0;
                int current;
                do
                {
                    current = ReadByte();
                    // Refuses to continue once any of the top seven bits is set, because the next
                    // shift by 7 would push them out of the int.
                    if ((value & 4261412864L) != 0L)
                    {
                        throw new CryptoException(446, "Error decoding: subidentifier too long.");
                    }
                    // Masking with -129 clears bit 7, the continuation flag, and keeps the seven
                    // data bits.
                    value = (value << 7) + (current & -129);
                    remaining--;
                } while ((current & 128) != 0);
                // At most 254 subidentifiers fit, since storage starts at index 1.
                if (count == 255)
                {
                    throw new CryptoException(446, "Error decoding: MaxObjID value (" + 255 + ") has been reached.");
                }
                parts[count++] = value;
            }
            int[] result = new int[count];
            Clock.Copy(parts, 0, result, 0, count);
            int first = result[1];
            result[0] = first / 40;
            result[1] = first % 40;
            return result;
        }

        internal string ReadOidTextAt(int index)
        {
            return OidToString(ReadOidAfter(index));
        }

        internal void ReadNull()
        {
            ReadHeader();
            if (ContentLength != 0)
            {
                throw new CryptoException(446, "Error decoding: malformed NULL.");
            }
        }

        /// <summary>
        /// Reads a one-byte tag and then its length. A tag whose low five bits are all set
        /// announces a multi-byte tag number, which is rejected with code 305, so every accepted
        /// header has exactly one tag byte.
        /// </summary>
        internal void ReadHeader()
        {
            Tag = ReadByte();
            if ((Tag & 31) == 31)
            {
                throw new CryptoException(305, "Unsupported version.");
            }
            ReadLength();
        }

        /// <summary>
        /// Short form: a first byte below 128 is the length itself. Long form: the low seven bits
        /// give 1 to 4 following big-endian length bytes, so 82 01 2C means 300. The byte 80 alone
        /// means indefinite length. A zero tag followed by a zero length byte, ignoring bit 5 in
        /// each, is the end marker.
        /// </summary>
        internal void ReadLength()
        {
            int first = ReadByte();
            IsEndMarker = (Tag & -33) == 0 && (first & -33) == 0;
            if (IsEndMarker)
            {
                return;
            }
            if ((first & 128) > 0)
            {
                int byteCount = (byte)(first & -129);
                IsIndefinite = byteCount == 0;
                if (IsIndefinite)
                {
                    return;
                }
                if (byteCount > 4)
                {
                    throw new CryptoException(446, "Error decoding.");
                }
                ContentLength = 0;
                for (int i = 0; i < byteCount; i++)
                {
                    ContentLength = ContentLength << 8 | ReadByte();
                }
            }
            else
            {
                IsIndefinite = false;
                ContentLength = first;
            }
            // A four-byte length with its top bit set shifts into a negative int and is refused.
            if (ContentLength < 0)
            {
                throw new CryptoException(446, "Error decoding.");
            }
        }

        /// <summary>
        /// Returns the next byte as 0 to 255 without consuming it.
        /// </summary>
        protected internal int PeekByte()
        {
            if (Offset >= EndOffset)
            {
                throw new CryptoException(447, "No more data.");
            }
            return Data[Offset] & 255;
        }

        internal int ReadByte()
        {
            if (Offset >= EndOffset)
            {
                throw new CryptoException(447, "No more data.");
            }
            return Data[Offset++] & 255;
        }

        /// <summary>
        /// Moves to the start of top-level element number index by skipping whole elements one
        /// header at a time, each skip advancing by that header's ContentLength. Forward calls
        /// resume from the cache, so SkipElements(2) followed by SkipElements(3) reads only one
        /// more header. A smaller index restarts from the beginning of the buffer.
        /// </summary>
        internal void SkipElements(int index)
        {
            if (index < cachedIndex)
            {
                cachedIndex = cachedOffset = 0;
            }
            Offset = cachedOffset;
            while (cachedIndex < index)
            {
                ReadHeader();
                Offset += ContentLength;
                cachedIndex++;
            }
            cachedOffset = Offset;
        }

        /// <summary>
        /// Treats every run of digits as one arc, so any non-digit characters act as separators:
        /// "1.2.840" and "1 2 840" both give {1, 2, 840}. Each run is parsed as a long and cast to
        /// int, so values up to 4294967295 come back as negative ints that OidToString prints
        /// unsigned again.
        /// </summary>
        internal static int[] ParseOid(string text)
        {
            int[] parts = new int[255];
            int count = 0;
            int start = 0;
            int end = 0;
            int length = text.Length;
            while (end < length)
            {
                start = end;
                while (start < length && !char.IsDigit(text[start]))
                {
                    start++;
                }
                end = start;
                while (end < length && char.IsDigit(text[end]))
                {
                    end++;
                }
                if (start != end)
                {
                    parts[count++] = (int)long.Parse(TextUtil.Substring(text, start, end));
                }
            }
            int[] result = new int[count];
            Clock.Copy(parts, 0, result, 0, count);
            return result;
        }

        internal void SetWriteTag(int tag)
        {
            writeTag = tag;
        }

        /// <summary>
        /// A positive ExtraBytes, which EncodeBlock produces for indefinite-length output, is
        /// recorded in ExtraLength offset by the bytes already written. This makes this writer's
        /// own EncodeBlock indefinite as well.
        /// </summary>
        internal void WriteEncoded(EncodedBlock block)
        {
            if (block.ExtraBytes > 0)
            {
                ExtraLength = block.ExtraBytes + (int)output.GetLength();
            }
            try
            {
                output.Write(block.Content);
            }
            catch (IOException ex)
            {
                throw new CryptoException(ex);
            }
        }

        internal void WriteRaw(byte[] bytes)
        {
            try
            {
                output.Write(bytes);
            }
            catch (IOException ex)
            {
                throw new CryptoException(ex);
            }
        }

        /// <summary>
        /// Writes value as a minimal integer under tag 2, using WriteTagWithClass.
        /// </summary>
        internal void WriteContextTag(int value)
        {
            WriteTagWithClass(value, 2);
        }

        internal void WriteNull()
        {
            WriteTagHeader(5);
        }

        internal void WriteOidWithClass(string oid, int tagClass)
        {
            WriteOidComponents(ParseOid(oid), tagClass);
        }

        internal void WriteOid(string oid)
        {
            WriteOidComponents(ParseOid(oid), 6);
        }

        /// <summary>
        /// 48 is the constructed SEQUENCE tag, so EncodeBlock wraps the output as a sequence.
        /// </summary>
        internal void UseSequenceTag()
        {
            writeTag = 48;
        }

        /// <summary>
        /// Writes value under the given tag in the fewest two's-complement bytes. A leading byte is
        /// dropped while the top nine bits are all zero or all one, because the next byte's top bit
        /// then still carries the sign: 1 encodes as 01, 128 as 00 80, and -1 as FF. Bytes are
        /// written most significant first.
        /// </summary>
        internal void WriteTagWithClass(int value, int tag)
        {
            uint mask = 4286578688u;
            int size = 4;
            while (((value & (long)mask) == 0L || (value & (long)mask) == mask) && size > 1)
            {
                size--;
                value <<= 8;
            }
            try
            {
                WriteHeader(output, tag, size);
            }
            catch (IOException ex)
            {
                throw new CryptoException(ex);
            }
            while (size > 0)
            {
                output.Write((int)(byte)((uint)value >> 24));
                value <<= 8;
                size--;
            }
        }

        internal void WriteTaggedBytes(byte[] bytes, int tag)
        {
            if (bytes == null)
            {
                throw new CryptoException(445, "Error encoding.");
            }
            try
            {
                WriteHeader(output, tag, bytes.Length);
                output.Write(bytes);
            }
            catch (IOException ex)
            {
                throw new CryptoException(ex);
            }
        }

        /// <summary>
        /// Applies the same first-byte rule as ReadBitString before writing.
        /// </summary>
        internal void WriteBitString(byte[] bits, int tag)
        {
            if (bits == null || bits.Length == 0 || bits[0] > 7)
            {
                throw new CryptoException(445, "Error encoding.");
            }
            WriteTaggedBytes(bits, tag);
        }

        internal void WriteTagHeader(int tag)
        {
            try
            {
                WriteHeader(output, tag, 0);
            }
            catch (IOException ex)
            {
                throw new CryptoException(ex);
            }
        }

        /// <summary>
        /// Encodes arcs as identifier content. The first two arcs are combined into one value, 40 *
        /// first + second. Each later arc is written in base 128, most significant group first,
        /// with bit 7 set on every byte except the last, so 840 becomes 86 48. Fewer than two arcs
        /// produce the single byte 0.
        /// </summary>
        private void WriteOidComponents(int[] parts, int tag)
        {
            int count = parts.Length;
            int index = 0;
            MemoryByteStream encoded = new MemoryByteStream();
            if (count < 2)
            {
                encoded.Write(0);
                index++;
            }
            else
            {
                encoded.Write(40 * parts[0] + parts[1]);
                index += 2;
            }
            while (index < count)
            {
                uint value = (uint)parts[index++];
                if (value < 127u)
                {
                    encoded.Write((long)value);
                }
                else
                {
                    // The first loop finds the highest seven-bit group that holds a set bit,
                    // recording its mask and shift.
                    uint topMask = 127u;
                    int topShift = 0;
                    uint mask = 127u;
                    int shift = 0;
                    while (mask != 0u)
                    {
                        if ((value & mask) != 0u)
                        {
                            topMask = mask;
                            topShift = shift;
                        }
                        mask <<= 7;
                        shift += 7;
                    }
                    while (topMask != 127u)
                    {
                        // The group at shift 28 has only four bits inside a uint, so shifting its
                        // mask right by 7 gives an incomplete mask for the group at shift 21. It
                        // is replaced here by the full seven-bit mask for that group.
                        if (topMask == 31457280u)
                        {
                            topMask = 266338304u;
                        }
                        encoded.Write((long)((value & topMask) >> topShift | 128u));
                        topMask >>= 7;
                        topShift -= 7;
                    }
                    encoded.Write((long)(value & topMask));
                }
            }
            byte[] content = encoded.ToArray();
            try
            {
                WriteHeader(output, tag, content.Length);
                output.Write(content);
            }
            catch (IOException ex)
            {
                throw new CryptoException(ex);
            }
        }

        /// <summary>
        /// Appends another writer's output. It is prefixed with a definite-length header when that
        /// writer has a write tag, and left unwrapped otherwise.
        /// </summary>
        internal void WriteReader(DerCodec other)
        {
            try
            {
                if (other.writeTag != 0)
                {
                    WriteHeader(output, other.writeTag, (int)other.output.GetLength());
                }
                output.Write(other.output.ToArray());
            }
            catch (IOException ex)
            {
                throw new CryptoException(ex);
            }
        }

        private static void WriteHeader(ByteStreamBase stream, int tag, int length)
        {
            stream.Write(tag);
            WriteLength(stream, length);
        }

        /// <summary>
        /// Writes the tag followed by 0x80, the indefinite-length byte. The caller must append the
        /// two zero bytes of the end marker.
        /// </summary>
        private static void WriteIndefiniteHeader(ByteStreamBase stream, int tag)
        {
            stream.Write(tag);
            stream.Write(128);
        }

        /// <summary>
        /// Lengths below 128 take the short form. Otherwise a count byte with bit 7 set is followed
        /// by the minimal big-endian length bytes. For 300 the loop finds nonzero bytes at shifts 0
        /// and 8, so byteCount is 2 and the output is 82 01 2C.
        /// </summary>
        private static void WriteLength(ByteStreamBase stream, int length)
        {
            if (length < 128)
            {
                stream.Write(length);
                return;
            }
            int byteCount = 0;
            for (int i = 0; i < 4; i++)
            {
                if (length >> 8 * i != 0)
                {
                    byteCount = i + 1;
                }
            }
            stream.Write(byteCount | 128);
            for (int i = byteCount; i > 0; i--)
            {
                stream.Write((long)(((uint)length >> (8 * i - 8)) & 255));
            }
        }

        internal void SetUseDefiniteLength(bool value)
        {
            UseDefiniteLength = value;
        }

        /// <summary>
        /// Discards ExtraBytes and returns only the encoded bytes.
        /// </summary>
        internal byte[] EncodeBytes()
        {
            EncodedBlock block = EncodeBlock();
            return block.Content;
        }

        /// <summary>
        /// With a write tag, the output is wrapped in a header. The indefinite form (tag, 0x80,
        /// content, two zero bytes) is used when ExtraLength is set or definite length is turned
        /// off; otherwise a definite-length header is written. ExtraBytes then reports ExtraLength
        /// plus the two closing bytes, for an enclosing writer's WriteEncoded. Without a write tag,
        /// the output passes through and ExtraLength is reported unchanged.
        /// </summary>
        internal EncodedBlock EncodeBlock()
        {
            EncodedBlock block = new EncodedBlock();
            if (writeTag != 0)
            {
                MemoryByteStream stream = new MemoryByteStream();
                try
                {
                    if (ExtraLength > 0 || !UseDefiniteLength)
                    {
                        WriteIndefiniteHeader(stream, writeTag);
                        block.ExtraBytes = ExtraLength + 2;
                    }
                    else
                    {
                        WriteHeader(stream, writeTag, (int)output.GetLength());
                    }
                    stream.Write(output.ToArray());
                    if (block.ExtraBytes != 0)
                    {
                        stream.Write(new byte[2]);
                    }
                    block.Content = stream.ToArray();
                }
                catch (IOException ex)
                {
                    throw new CryptoException(ex);
                }
            }
            else
            {
                block.Content = output.ToArray();
                block.ExtraBytes = ExtraLength;
            }
            return block;
        }

        /// <summary>
        /// Checks that data parses as a chain of elements whose lengths fit, descending into
        /// constructed ones. A worklist holds byte ranges still to check. Each pass parses the
        /// first element of a range, queues its content if it is constructed and non-empty, and
        /// queues any bytes after it as a further range. Any exception, an overlong definite length
        /// or a missing end marker returns false; the method returns true once the list is empty.
        /// </summary>
        public static bool IsValidEncoding(byte[] data)
        {
            NodeList pending = new NodeList();
            pending.Add(data);
            while (pending.Size() > 0)
            {
                byte[] current = (byte[])pending.Get(0);
                pending.RemoveIndex(0);
                try
                {
                    DerCodec reader = new DerCodec(current);
                    reader.ReadHeader();
                    int length = reader.ContentLength;
                    byte[] inner = null;
                    byte[] rest = null;
                    // The end of an indefinite element is found by scanning. Inside constructed
                    // content, the walker jumps over nested headers and their contents, and counts
                    // nested indefinite elements in depth so that their end markers are passed
                    // over.
                    if (reader.IsIndefinite)
                    {
                        bool found = false;
                        DerCodec walker = new DerCodec(current);
                        int depth = 0;
                        // For indefinite length the first two zero bytes at this nesting level count
                        // as the end marker.
                        for (int i = reader.Offset; i < reader.EndOffset - 1; i++)
                        {
                            byte first = reader.Data[i];
                            byte second = reader.Data[i + 1];
                            found = (first & -33) == 0 && (second & -33) == 0;
                            // An end marker found while depth is positive closes a nested element.
                            // The i++ here plus the loop's own increment move past both of its
                            // bytes.
                            if (found && depth > 0)
                            {
                                found = false;
                                depth--;
                                i++;
                                continue;
                            }
                            if (found)
                            {
                                if ((reader.Tag & 32) == 32)
                                {
                                    inner = ByteConverter.Slice(reader.Data, reader.Offset, i - reader.Offset);
                                }
                                if (i + 2 < reader.EndOffset)
                                {
                                    rest = ByteConverter.Slice(reader.Data, i + 2, reader.EndOffset - i - 2);
                                }
                                break;
                            }
                            // Only constructed content is walked element by element and queued for
                            // checking; primitive content is left unexamined.
                            if ((reader.Tag & 32) == 32)
                            {
                                walker.Offset = i;
                                walker.ReadHeader();
                                if (walker.IsIndefinite)
                                {
                                    depth++;
                                }
                                else
                                {
                                    walker.Offset += walker.ContentLength;
                                }
                                // Minus one because the loop increments i, which then lands
                                // exactly on the next nested header.
                                i = walker.Offset - 1;
                            }
                        }
                        if (!found)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // A definite length that runs past the end of the range makes the whole
                        // check fail.
                        if (reader.Offset + length > reader.EndOffset)
                        {
                            return false;
                        }
                        if ((reader.Tag & 32) == 32)
                        {
                            inner = ByteConverter.Slice(reader.Data, reader.Offset, length);
                        }
                        if (reader.Offset + length < reader.EndOffset)
                        {
                            rest = ByteConverter.Slice(reader.Data, reader.Offset + length, reader.EndOffset - reader.Offset - length);
                        }
                    }
                    if (inner != null && inner.Length > 0)
                    {
                        pending.Add(inner);
                    }
                    if (rest != null)
                    {
                        pending.Add(rest);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
