/*
 * Base for OpenPGP packets and subpackets. It keeps the serialized body in data and a three-way
 * state that decides when the body and the fields are brought into line. State 1, set by SetTag
 * and StartWriting, means fields changed and GetBytes must rebuild data through WriteBody. State
 * 2, set by AppendBytes, means data came from outside and Parse must run ParseBody before fields
 * are read. State 0 means the two agree. Subclasses read fields with the Read helpers, which
 * consume data from readPosition and throw 105 past its end, and write them with the static Write
 * helpers.
 */
#region Using


#endregion

namespace QueryRewriting
{
    /// <summary>
    /// A base class for an OpenPGP packet.
    /// </summary>
    internal class Packet : Asn1Base
    {
        /// <summary>
        /// Offset of the next byte the Read helpers take from data.
        /// </summary>
        protected internal int readPosition;
        /// <summary>
        /// Reused by Describe and by subclass ToString methods; Describe clears it first.
        /// </summary>
        protected internal TextBuilder2 descriptionBuffer = new TextBuilder2();
        private TextBuilder2 data = new TextBuilder2();
        /// <summary>
        /// Selects new-format headers and lengths (true, the default) or old-format ones.
        /// </summary>
        private bool newPacket;
        private int tag;
        private int state;
        /// <summary>
        /// Set only through Initialize; changes what Describe prints.
        /// </summary>
        private bool subpacket;
        private bool critical;
		
		public Packet()
			{
			newPacket = true;
			tag = 0;
			data.Clear();
			state = 0;
			readPosition = 0;
			subpacket = false;
			critical = false;
			}
		
        /// <summary>
        /// Also marks the body for rebuilding, so a new packet serializes on its first GetBytes.
        /// </summary>
        public void SetTag(int value)
        {
            tag = value;
            state = 1;
        }

        public void Initialize(int value, bool isCritical)
        {
            critical = isCritical;
            subpacket = true;

            SetTag(value);
        }

        /// <summary>
        /// Rebuilds data only in state 1 and then returns to state 0. Callers take the body length
        /// from GetLength.
        /// </summary>
        public byte[] GetBytes()
        {
            byte[] result;

            bool writing = IsWriting();
            if (writing == true)
            {
                data.Clear();
                WriteBody(data);

                ResetState();
            }

            result = data.GetBuffer();

            return result;
        }

        /// <summary>
        /// Calls GetBytes first so that a pending rebuild is included in the length.
        /// </summary>
        public int GetLength()
        {
            GetBytes();

            int length = data.GetLength();

            return length;
        }

        /// <summary>
        /// Replaces the body with received bytes and defers parsing to the next Parse.
        /// </summary>
        public void AppendBytes(byte[] bytes, int length)
        {
            data.SetData(bytes, length);

            StartReading();
        }

        public bool IsNewPacket()
        {
            bool result = newPacket;

            return result;
        }

        public void SetNewPacket(bool value)
        {
            newPacket = value;
        }

        public int GetTag()
        {
            int result = tag;

            return result;
        }

        public bool IsSubpacket()
        {
            bool result = subpacket;

            return result;
        }

        public bool IsCritical()
        {
            bool result = critical;

            return result;
        }

        public virtual bool IsPartial()
        {
            bool result = false;

            return result;
        }

        /// <summary>
        /// Empties the body, marks it in line and rewinds reading; the fields keep their values.
        /// </summary>
        public void Reset()
        {
            data.Clear();

            ResetState();

            ResetReadPosition();
        }

        protected internal virtual void ParseBody()
        {
        }

        protected internal virtual void WriteBody(TextBuilder2 output)
        {
        }

        /// <summary>
        /// Runs ParseBody only in state 2, starting from offset 0, then marks the body in line, so
        /// repeated calls parse only once.
        /// </summary>
        protected internal void Parse()
        {
            bool notReading = IsReading() == false;
            if (notReading == false)
            {
                ResetReadPosition();

                ParseBody();

                ResetState();
            }
        }

        /// <summary>
        /// Subclass setters call this after changing a field so the next GetBytes rebuilds the
        /// body.
        /// </summary>
        protected internal void StartWriting()
        {
            data.Clear();

            state = 1;
        }

        protected internal void StartReading()
        {
            state = 2;
        }

        protected internal void ResetState()
        {
            state = 0;
        }

        protected internal bool IsWriting()
        {
            bool result = state == 1;

            return result;
        }

        protected internal bool IsReading()
        {
            bool result = state == 2;

            return result;
        }

        protected internal int GetReadPosition()
        {
            int result = readPosition;

            return result;
        }

        protected internal void ResetReadPosition()
        {
            readPosition = 0;
        }

        protected internal bool HasMoreData()
        {
            bool result = readPosition < data.GetLength();

            return result;
        }

        /// <summary>
        /// Takes 1 to 4 bytes as an unsigned value and advances readPosition. Any other size, or
        /// too few bytes left, throws 105.
        /// </summary>
        protected internal int ReadUInt(int size)
        {
            int value;

            if ((size < 1) || (size > 4))
                throw new PgpException(105, PgpHelpers.GetErrorText(105));

            EnsureAvailable(size);

            value = (size == 1) ? data.GetBuffer()[readPosition] & 0xFF : PgpHelpers.ReadPackedInt(data.GetBuffer(), readPosition, size);
            readPosition += size;

            int result = value;

            return result;
        }

        /// <summary>
        /// Size 1 keeps only the low 8 bits, so 300 is written as 44. Sizes 2 to 4 go through
        /// PgpHelpers.AppendBigEndianBytes.
        /// </summary>
        protected internal static void WriteUInt(TextBuilder2 output, int value, int size)
        {
            if ((size < 1) || (size > 4))
                throw new PgpException(106, PgpHelpers.GetErrorText(106));

            if (size == 1)
            {
                output.AppendByte((byte) (value & 0xFF));
            }
            else
            {
                PgpHelpers.AppendBigEndianBytes(output, value, size);
            }
        }

        /// <summary>
        /// Overwrites bytes already in output. It throws 106 unless size is 1 to 4 and output holds
        /// size bytes from offset onward.
        /// </summary>
        protected internal static void WriteUIntAt(TextBuilder2 output, int offset, int value, int size)
        {
            if ((size < 1) || (size > 4) || ((output.GetLength() - offset) < size))
                throw new PgpException(106, PgpHelpers.GetErrorText(106));

            if (size == 1)
            {
                output.SetByteAt(offset, (byte) (value & 0xFF));
            }
            else
            {
                byte[] bytes = new byte[size];
                StringHelper2.IntToBytes(value, bytes, 0, size);

                for (int index = 0; index < size; index++)
                {
                    output.SetByteAt(offset + index, bytes[index]);
                }
            }
        }

        /// <summary>
        /// Reads 4 bytes of seconds and returns milliseconds, so 1000 becomes 1000000.
        /// </summary>
        protected internal long ReadTimestamp()
        {
            EnsureAvailable(4);

            long seconds = PgpHelpers.ReadPackedInt(data.GetBuffer(), readPosition, 4);
            readPosition += 4;

            long milliseconds = seconds * 1000L;

            return milliseconds;
        }

        /// <summary>
        /// Truncates to whole seconds, so 1999 ms is stored as 1.
        /// </summary>
        protected internal static void WriteTimestamp(TextBuilder2 output, long milliseconds)
        {
            WriteUInt(output, (int) (milliseconds / 1000L), 4);
        }

        /// <summary>
        /// Reads one length byte, then that many bytes, so at most 255.
        /// </summary>
        protected internal void ReadLengthPrefixed(TextBuilder2 output)
        {
            EnsureAvailable(1);

            int length = ReadUInt(1);
            EnsureAvailable(length);

            output.Append(data.GetBytesFrom(readPosition), length);

            readPosition += length;
        }

        protected internal static void WriteLengthPrefixed(TextBuilder2 output, byte[] value)
        {
            if ((value == null) || (value.Length == 0))
                throw new PgpException(106, PgpHelpers.GetErrorText(106));

            int length = value.Length;
            WriteUInt(output, length, 1);
            output.Append(value, length);
        }

        protected internal void ReadMpi(TextBuilder2 output)
        {
            ReadMpiBits(output, true);
        }

        /// <summary>
        /// The 2-byte bit count is rounded up to whole bytes: 9 bits give (9 + 7) / 8 = 2. With
        /// trimZeros, leading zero bytes are left out of output, but readPosition still advances by
        /// the full byte count.
        /// </summary>
        protected internal void ReadMpiBits(TextBuilder2 output, bool trimZeros)
        {
            EnsureAvailable(2);

            int length = (ReadUInt(2) + 7) / 8;
            EnsureAvailable(length);

            TextBuilder2 value = new TextBuilder2();
            value.SetData(data.GetBytesFrom(readPosition), length);

            while ((trimZeros && value.GetLength() > 0) && (value.GetBuffer()[0] == 0))
            {
                value.RemoveFront(1);
            }

            output.Append(value.GetBuffer(), value.GetLength());

            readPosition += length;
        }

        /// <summary>
        /// Writes only the 2-byte bit count, counted from the highest set bit. For 0x01 0xFF, 16
        /// bits minus the 7 clear high bits of the first byte gives 9. The outer loop stops once
        /// the inner one breaks with bit &gt;= 0.
        /// </summary>
        protected internal static void WriteMpi(TextBuilder2 output, byte[] value, int length)
        {
            if (value == null)
                throw new PgpException(106, PgpHelpers.GetErrorText(106));

            int bits = length * 8;

            int index, bit;
            for (index = 0, bit = -1; bit < 0 && index < length; ++index)
            {
                for (bit = 7; bit >= 0; bit--)
                {
                    if (PgpHelpers.IsBitSet(value[index], bit))
                        break;

                    bits--;
                }
            }

            WriteUInt(output, bits, 2);
        }

        /// <summary>
        /// Writes the same bit count, then the bytes from the first nonzero one. The outer loop
        /// leaves index one past that byte, hence the decrement. For 0x00 0x01 0xFF the count is 24
        /// - 8 - 7 = 9, followed by 0x01 0xFF.
        /// </summary>
        protected internal static void WriteMpiValue(TextBuilder2 output, byte[] value, int length)
        {
            if (value == null)
                throw new PgpException(106, PgpHelpers.GetErrorText(106));

            int bits = length * 8;

            int index, bit;
            for (index = 0, bit = -1; bit < 0 && index < length; ++index)
            {
                for (bit = 7; bit >= 0; bit--)
                {
                    if (PgpHelpers.IsBitSet(value[index], bit))
                        break;

                    bits--;
                }
            }

            WriteUInt(output, bits, 2);

            index--;
            output.Append(StringHelper2.CopyOf(value, index, length - index));
        }

        protected internal void ReadFixedBytes(TextBuilder2 output, int length)
        {
            output.Append(ReadBytes(length));
        }

        protected internal void WriteBytesTo(ByteBuffer3 output, int length)
        {
            output.Append(ReadBytes(length));
        }

        /// <summary>
        /// A negative length takes the rest of data; asking for more than is left throws 105.
        /// </summary>
        protected internal byte[] ReadBytes(int length)
        {
            if (length < 0)
                length = data.GetLength() - readPosition;

            EnsureAvailable(length);

            byte[] bytes = StringHelper2.CopyOf(data.GetBytesFrom(readPosition), 0, length);
            readPosition += length;

            byte[] result = bytes;

            return result;
        }

        /// <summary>
        /// Same length rule as ReadBytes, but appends straight from the body buffer.
        /// </summary>
        protected internal void CopyBytes(TextBuilder2 output, int length)
        {
            if (length < 0)
                length = data.GetLength() - readPosition;

            EnsureAvailable(length);
            PgpHelpers.AppendSlice(output, data.GetBuffer(), readPosition, length);
            readPosition += length;
        }

        protected internal static void WriteString(TextBuilder2 output, string value)
        {
            output.Append(PgpHelpers.GetStringBytes(value));
        }

        /// <summary>
        /// Reads 8 bytes of the body into output.
        /// </summary>
        protected internal void WriteEightOctets(TextBuilder2 output)
        {
            ReadFixedBytes(output, 8);
        }

        /// <summary>
        /// Accepts exactly 8 bytes and nothing else.
        /// </summary>
        protected internal static void WriteFixedEight(TextBuilder2 output, byte[] value, int length)
        {
            if (value == null || length != 8)
                throw new PgpException(106, PgpHelpers.GetErrorText(106));

            output.Append(value, length);
        }

        /// <summary>
        /// At least 2 bytes must be left. readPosition then advances by the count that
        /// ReadSpecifier returns.
        /// </summary>
        protected internal void ReadFrom(S2kSpecifier specifier)
        {
            EnsureAvailable(2);

            readPosition += specifier.ReadSpecifier(data.GetBuffer(), readPosition);
        }

        protected internal static void WriteSerialized(TextBuilder2 output, S2kSpecifier specifier)
        {
            if (specifier == null)
                throw new PgpException(106, PgpHelpers.GetErrorText(106));

            specifier.WriteTo(output);
        }

        /// <summary>
        /// The bounds check shared by the Read helpers; it throws 105 instead of reading past data.
        /// </summary>
        protected internal void EnsureAvailable(int length)
        {
            if ((readPosition + length) > data.GetLength())
                throw new PgpException(105, PgpHelpers.GetErrorText(105));
        }

        /// <summary>
        /// Parses each packet before describing it, one per CRLF-ended line. detailed selects the
        /// subclass ToString over Describe.
        /// </summary>
        public static void WritePacketDump(TextBuilder2 output, ObjectList2 packets, bool detailed)
        {
            if (packets != null)
            {
                for (int index = 0; index < packets.Count; ++index)
                {
                    Packet packet = (Packet) packets[index];
                    packet.Parse();

                    output.Append(detailed ? packet.ToString() : packet.Describe());
                    output.Append("\r\n");
                }
            }
        }

        /// <summary>
        /// New-format first length bytes from 224 to 254 mean a partial body length; 255 starts a
        /// 4-byte length instead.
        /// </summary>
        public static bool IsPartialLength(byte value)
        {
            int first = value & 0xFF;

            bool result = (first > 223) && (first < 255);

            return result;
        }

        /// <summary>
        /// With sizeOnly it returns how many length bytes follow the first; otherwise it returns
        /// the length itself. In new format, 224 to 254 give 1 &lt;&lt; (first &amp; 0x1F), so 0xE5
        /// gives 32. 192 to 223 start a two-byte length, 255 a 4-byte one, and a byte below 192 is
        /// the length.
        /// </summary>
        public static long ReadBodyLength(byte[] header, bool newFormat, bool sizeOnly)
        {
            int first = header[0] & 0xFF;

            long result;
            if (newFormat == true)
            {
                if (IsPartialLength(header[0]) == true)
                {
                    result = sizeOnly ? 0 : 1 << (first & 0x1F);
                }
                else if ((first >= 192) && (first <= 223))
                {
                    result = sizeOnly ? 1 : ((((first - 192) << 8) + (header[1] & 0xFF)) + 192);
                }
                else if (first == 0xFF)
                {
                    result = sizeOnly ? 4 : PgpHelpers.ReadPackedLong(header, 1, 4);
                }
                else
                {
                    result = sizeOnly ? 0 : first;
                }
            }
            else
            {
                // Old format keeps the length type in the low 2 bits. Types 0, 1 and 2 mean 1, 2
                // and 4 length bytes; 3 means no length and is returned as -1.
                int lengthType = (header[0] & 0xFF) & 3;
                if (lengthType < 3)
                {
                    lengthType += (lengthType == 2) ? 2 : 1;

                    result = sizeOnly ? lengthType : PgpHelpers.ReadPackedLong(header, 1, lengthType);
                }
                else
                {
                    result = -1L;
                }
            }

            return result;
        }

        /// <summary>
        /// Inverse of the new-format branch of ReadBodyLength. Any partial length of 131072 or more
        /// is written as the one byte for 131072, so partial chunks must be exactly that size.
        /// Lengths 192 to 8383 take two bytes: 1000 gives 808, written as 195 then 40. Longer
        /// lengths take 0xFF followed by 4 bytes.
        /// </summary>
        public static void WriteBodyLength(TextBuilder2 output, int length, bool partial)
        {
            if (partial == true && length >= 131072)
            {
                output.AppendByte((byte)0xF1);
            }
            else if (length > 8383)
            {
                output.AppendByte((byte)0xFF);
                PgpHelpers.AppendBigEndianBytes(output, length, 4);
            }
            else if (length >= 192)
            {
                int value = length - 192;
                output.AppendByte((byte)((value >> 8) + 192));
                output.AppendByte((byte)(value & 0xFF));
            }
            else
            {
                output.AppendByte((byte)(length & 0xFF));
            }
        }

        /// <summary>
        /// Writes nothing for a null or empty list; otherwise the title, then each packet on its
        /// own tab-indented line.
        /// </summary>
        protected internal static void WriteListing(string title, ObjectList2 packets, TextBuilder2 output)
        {
            if ((packets != null) && (packets.Count > 0))
            {
                output.Append("\r\n\t");
                output.Append(title);
                output.Append(": ");

                for (int index = 0; index < packets.Count; index++)
                {
                    Packet packet = (Packet) packets[index];

                    output.Append("\r\n\t\t");
                    output.Append(packet.ToString());
                }
            }
        }

        /// <summary>
        /// Calls GetBytes first, so any pending rebuild runs and the printed len is the current
        /// body length. It clears descriptionBuffer, which subclass ToString methods then extend.
        /// </summary>
        public string Describe()
        {
            TextBuilder2 bytes = new TextBuilder2();
            bytes.SetData(this.GetBytes(), this.GetLength());

            descriptionBuffer.Clear();
            descriptionBuffer.AppendText(subpacket ? "subpacket type:\t" : "packet tag:\t");
            descriptionBuffer.AppendInt(tag);
            descriptionBuffer.Append(",\t");

            if (subpacket == true)
            {
                descriptionBuffer.Append("critical:\t");
                descriptionBuffer.Append(critical ? "True" : "False");
                descriptionBuffer.Append(",\t");
            }

            descriptionBuffer.Append(subpacket ? PgpHelpers.GetSubpacketTypeName(tag) : PgpHelpers.GetPacketTypeName(tag));
            descriptionBuffer.Append(",\tlen: ");
            descriptionBuffer.AppendInt(bytes.GetLength());

            string result = descriptionBuffer.GetText();

            return result;
        }

        public override string ToString()
        {
            string result = Describe();

            return result;
        }

        /// <summary>
        /// Copies the body and flags but not the tag. A positive offset takes the source body
        /// through SetText with that offset and starts reading at it; otherwise the whole body and
        /// the source's read position are copied.
        /// </summary>
        internal void CopyStateFrom(Packet source, int offset)
        {
            if (offset > 0)
            {
                data.SetText(source.data.GetText(), offset);
                readPosition = offset;
            }
            else
            {
                readPosition = source.readPosition;
                data.CopyFrom(source.data);
            }

            newPacket = source.newPacket;
            state = source.state;
            subpacket = source.subpacket;
            critical = source.critical;
        }

        /// <summary>
        /// Unlike CopyStateFrom, also copies the tag and the description buffer.
        /// </summary>
        public void CopyFrom(Packet source)
        {
            data.CopyFrom(source.data);
            descriptionBuffer.CopyFrom(source.descriptionBuffer);
            newPacket = source.newPacket;
            tag = source.tag;
            state = source.state;
            readPosition = source.readPosition;
            subpacket = source.subpacket;
            critical = source.critical;
        }
    }
}
