/*
 * Encodes and decodes QUIC frames: PacketBuffer3 adds the QUIC variable-length integer format to
 * the byte buffer, and each Frame subclass models one frame type with symmetric ReadFrom and
 * WriteTo methods built on those integer helpers. Incoming packet payloads go through
 * Frame.ParseFrames, which reads a one-byte type, lets CreateFromType pick the subclass and stamp
 * the exact type code, then calls ReadFrom so the frame consumes its own fields from the shared
 * buffer position. Outgoing frames write their type byte themselves in WriteTo, so any caller can
 * append frames one after another into a single PacketBuffer3. The order of reads inside each
 * ReadFrom must match the order of writes in the matching WriteTo.
 */
namespace DataProvider
{
    /// <summary>
    /// Byte buffer with QUIC variable-length integers, where the top two bits of the first byte
    /// give the encoded width (00 = 1, 01 = 2, 10 = 4, 11 = 8 bytes) and the remaining bits hold
    /// the value big-endian.
    /// </summary>
    internal sealed class PacketBuffer3 : PacketBuffer
    {
        public PacketBuffer3() : base() { }
        public PacketBuffer3(byte[] data) : base(data) { }

        /// <summary>
        /// Returns the number of bytes WriteVarInt would use for a value, so callers can size
        /// output without writing it; for example 63 needs 1 byte, 64 needs 2, 16384 needs 4.
        /// </summary>
        public static int VarIntSize(long value)
        {
            bool tooLarge = false;
            if (value < 0)
            {
                // Negative values have no encoding, so they are rejected before any range check.
                throw new ArchiveException(-1, "Failed to write variable length integer: " + value);
            }

            tooLarge = value > 63;
            if (!tooLarge)
            {
                return 1;
            }

            tooLarge = value > 16383;
            if (!tooLarge)
            {
                return 2;
            }

            tooLarge = value > 1073741823;
            if (!tooLarge)
            {
                return 4;
            }

            tooLarge = value > 4611686018427387903;
            if (!tooLarge)
            {
                return 8;
            }
            else
            {
                // Values above the 8-byte range (2^62 - 1) give -1 here instead of an exception,
                // so callers that add sizes must not feed such values in.
                return -1;
            }
        }

        /// <summary>
        /// Always picks the smallest of the four widths that holds the value; every branch repeats
        /// the value &gt;= 0 test, so a negative value falls through to the exception at the end.
        /// </summary>
        public void WriteVarInt(long value)
        {
            if (value >= 0 && value <= 63)
            {
                WriteByte((byte)value);
                return;
            }

            if (value >= 0 && value <= 16383)
            {
                // Two-byte form: the high 6 bits go into the first byte with the 0x40 width
                // marker. For 300 this writes 0x41 (1 | 0x40) and then 0x2C (44).
                WriteByteValue((int)(value) >> 8 | 0x40);
                WriteByteValue((int)(value) & 0xff);
                return;
            }

            if (value >= 0 && value <= 1073741823)
            {
                // Four-byte form uses the 0x80 marker; the value is at most 2^30 - 1, so bits 24
                // to 29 fit under the marker bits.
                WriteByteValue((int)(value >> 24 & 0xff) | 0x80);
                WriteByteValue((int)(value >> 16 & 0xff));
                WriteByteValue((int)(value >> 8 & 0xff));
                WriteByteValue((int)(value & 0xff));
                return;
            }

            if (value >= 0 && value <= 4611686018427387903L)
            {
                // Eight-byte form uses the 0xC0 marker and writes all eight bytes big-endian;
                // values up to 2^62 - 1 leave the top two bits free for the marker.
                WriteByteValue((int)(value >> 56 & 0xff) | 0xc0);
                WriteByteValue((int)(value >> 48 & 0xff));
                WriteByteValue((int)(value >> 40 & 0xff));
                WriteByteValue((int)(value >> 32 & 0xff));
                WriteByteValue((int)(value >> 24 & 0xff));
                WriteByteValue((int)(value >> 16 & 0xff));
                WriteByteValue((int)(value >> 8 & 0xff));
                WriteByteValue((int)(value & 0xff));
                return;
            }

            throw new ArchiveException(-1, "Failed to write variable length integer.");
        }

        /// <summary>
        /// Writes the chosen width itself as a varint before the value, so a reader can check that
        /// the value used the width it announced; GetBuffer is the matching reader.
        /// </summary>
        public void WriteSizedVarInt(long value)
        {
            int size = 8;
            if (value >= 0 && value <= 63)
            {
                size = 1;
            }
            else if (value >= 0 && value <= 16383)
            {
                size = 2;
            }
            else if (value >= 0 && value <= 1073741823)
            {
                size = 4;
            }
            else if (value >= 0 && value <= 4611686018427387903L)
            {
                size = 8;
            }
            else
            {
                throw new ArchiveException(-1, "Invalid variable length integer.");
            }

            // The width is 1, 2, 4 or 8, so it always fits in a single byte, and WriteVarInt then
            // picks the same minimal width for the value that was announced.
            WriteVarInt(size);
            WriteVarInt(value);
        }

        /// <summary>
        /// Decodes one varint and, when sizeOut has room, stores in element 0 how many bytes the
        /// encoding used, which GetBuffer relies on to check widths.
        /// </summary>
        public long ReadVarIntReportingSize(int[] sizeOut)
        {
            long value = ReadByte() & 0xff;
            // The top two bits select the width as a power of two: for first byte 0x41, (0x41 &
            // 0xC0) >> 6 = 1, so size = 1 << 1 = 2.
            int size = 1 << (((int)value & 0xc0) >> 6);

            // Strips the width marker; the remaining 6 bits become the most significant bits of
            // the value, shifted above the bytes that follow.
            value = value & 0x3f;
            // Passing null or an empty array skips size reporting, which is how ReadVarInt uses
            // this method.
            if (sizeOut != null && sizeOut.Length > 0)
            {
                sizeOut[0] = size;
            }

            if (size == 1)
            {
                return value;
            }

            if (size == 2)
            {
                return value << 8 | ReadByte() & 0xff;
            }

            if (size == 4)
            {
                return value << 24 | ReadInt24();
            }

            if (size == 8)
            {
                return value << 56 | ReadUnsigned(7);
            }

            throw new ArchiveException(-1, "Failed to decode variable length integer.");
        }

        public long ReadVarInt()
        {
            long value = ReadVarIntReportingSize(null);

            return value;
        }

        /// <summary>
        /// Hides the base GetBuffer and reads the pair written by WriteSizedVarInt: first the
        /// announced width, then the value. For example, bytes 0x02 0x41 0x2C give expected size 2,
        /// then value 300 with reported size 2, so 300 is returned.
        /// </summary>
        public new long GetBuffer()
        {
            int expectedSize = (int)ReadVarInt();
            int[] reportedSize;
            long value;

            int[] sizeHolder = new int[1];
            reportedSize = sizeHolder;
            value = ReadVarIntReportingSize(reportedSize);

            // A mismatch means the stored width and the actual encoding disagree, and the pair is
            // rejected rather than returning a value read at the wrong alignment.
            if (expectedSize != reportedSize[0])
            {
                throw new ArchiveException(-1, "Failed to decode length and variable length integer.");
            }

            return value;
        }

        /// <summary>
        /// Writes a plain varint followed by a width-prefixed varint, the layout that ReadVarInt
        /// followed by GetBuffer reads back.
        /// </summary>
        public void WriteVarIntAndSized(long value, long sizedValue)
        {
            WriteVarInt(value);
            WriteSizedVarInt(sizedValue);
        }

        /// <summary>
        /// Length-prefixed byte field used by CRYPTO, NEW_TOKEN and CONNECTION_CLOSE; an empty
        /// array writes only a zero length byte and appends nothing.
        /// </summary>
        public void WriteLengthPrefixed(byte[] bytes)
        {
            WriteVarInt(bytes.Length);
            if (bytes.Length > 0)
            {
                Append(bytes);
            }
        }

        /// <summary>
        /// Rewinds both the read position and the logical length to zero so the same instance can
        /// be refilled; it does not call the base Reset.
        /// </summary>
        public override void Reset()
        {
            readPosition = 0;
            length = 0;
        }
    }

    // FRAMES

    internal class Frame
    {
        /// <summary>
        /// Stays -1 only for a bare Frame built without CreateFromType; every subclass constructor
        /// and CreateFromType assign a real type code.
        /// </summary>
        protected internal int FrameType = -1;

        public int GetFrameType()
        {
            int type = FrameType;

            return type;
        }

        /// <summary>
        /// Frames are ack-eliciting unless a subclass overrides this; PADDING, ACK and
        /// CONNECTION_CLOSE return false.
        /// </summary>
        public virtual bool IsAckEliciting()
        {
            bool eliciting = true;

            return eliciting;
        }

        public virtual void ReadFrom(PacketBuffer3 buffer)
        {
        }

        public virtual void WriteTo(PacketBuffer3 buffer)
        {
        }

        /// <summary>
        /// Measures a frame by serializing it into a scratch buffer, so the cost equals a full
        /// write and the result includes the type byte; a bare Frame writes nothing and reports 0.
        /// </summary>
        public virtual int GetEncodedLength()
        {
            PacketBuffer3 buffer = new PacketBuffer3();
            WriteTo(buffer);

            int length = buffer.GetLength();
            return length;
        }

        // Create an empty frame for a frame type
        public static Frame CreateFromType(int type)
        {
            Frame frame = null;

            // Several codes map to one class because the low bits carry meaning: ACK 3 adds ECN
            // counts, STREAM 8 to 15 carry flag bits, and MAX_STREAMS and STREAMS_BLOCKED use the
            // odd code for the other stream direction.
            switch (type)
            {
                case 0:
                    frame = new PaddingFrame();
                    break;

                case 1:
                    frame = new PingFrame();
                    break;

                case 2:
                case 3:
                    frame = new AckFrame();
                    break;

                case 4:
                    frame = new ResetStreamFrame();
                    break;

                case 5:
                    frame = new StopSendingFrame();
                    break;

                case 6:
                    frame = new CryptoFrame();
                    break;

                case 7:
                    frame = new NewTokenFrame();
                    break;

                // STREAM types 8 to 15 share one class; bits 0x04 (offset present), 0x02 (length
                // present) and 0x01 (FIN) are read later from FrameType by HasOffset, HasLength
                // and HasFin.
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    frame = new StreamFrame();
                    break;

                case 16:
                    frame = new MaxDataFrame();
                    break;

                case 17:
                    frame = new MaxStreamDataFrame();
                    break;

                case 18:
                case 19:
                    frame = new MaxStreamsFrame();
                    break;

                case 20:
                    frame = new DataBlockedFrame();
                    break;

                case 21:
                    frame = new StreamDataBlockedFrame();
                    break;

                case 22:
                case 23:
                    frame = new StreamsBlockedFrame();
                    break;

                case 24:
                    frame = new NewConnectionIdFrame();
                    break;

                case 25:
                    frame = new RetireConnectionIdFrame();
                    break;

                case 26:
                    frame = new PathChallengeFrame();
                    break;

                case 27:
                    frame = new PathResponseFrame();
                    break;

                // CONNECTION_CLOSE needs its type at construction because type 28 carries an extra
                // triggering-frame field that type 29 does not.
                case 28:
                    frame = new ConnectionCloseFrame(28);
                    break;

                case 29:
                    frame = new ConnectionCloseFrame(29);
                    break;

                case 30:
                    frame = new HandshakeDoneFrame();
                    break;

                // Unknown codes become a bare Frame whose ReadFrom reads nothing, so parsing
                // resumes at the byte right after the type byte.
                default:
                    frame = new Frame();
                    break;
            }

            // Overwrites the default each subclass constructor set, so the exact wire code (for
            // example 3 instead of 2 for ACK, or 13 instead of 8 for STREAM) is in place before
            // ReadFrom inspects it.
            frame.FrameType = type;

            return frame;
        }

        // Parse frames from byte array
        public static ItemList ParseFrames(byte[] bytes)
        {
            // Returns the frames in wire order; an empty array gives an empty list.
            ItemList frames = new ItemList();
            PacketBuffer3 buffer = new PacketBuffer3(bytes);

            while (buffer.RemainingCount() > 0)
            {
                // The type is read as one byte; varint codes 0 to 63 are encoded as one byte equal
                // to their value, so this matches the varint form for every code handled here.
                int type = buffer.ReadByte();
                Frame frame = CreateFromType(type);
                // Each ReadFrom starts right after the type byte and must leave the buffer exactly
                // at the next frame's type byte, otherwise the following frames are misparsed.
                frame.ReadFrom(buffer);
                frames.Add(frame);
            }

            return frames;
        }
    }

    // PADDING

    internal sealed class PaddingFrame : Frame
    {
        /// <summary>
        /// Number of zero bytes this frame stands for; the single-argument constructor sets it and
        /// ReadFrom replaces it with the count it scanned.
        /// </summary>
        public int PaddingLength;

        public PaddingFrame() : base()
        {
            PaddingLength = 1;
            FrameType = 0;
        }

        public PaddingFrame(int paddingLength) : base()
        {
            PaddingLength = paddingLength;
            FrameType = 0;
        }

        public override bool IsAckEliciting()
        {
            bool eliciting = false;

            return eliciting;  // No ack-eliciting frame
        }

        /// <summary>
        /// Collapses a whole run of zero bytes into one frame instead of creating one PaddingFrame
        /// per byte through ParseFrames.
        /// </summary>
        public override void ReadFrom(PacketBuffer3 buffer)
        {
            // Parse PADDING frames in one go and keep track of how many padding bytes we saw
            int start = buffer.GetPosition();
            // The caller has already consumed the first zero as the type byte, so the scan starts
            // after it. A run of five zeros therefore sets PaddingLength to 4.
            int position = start;

            while (position < buffer.GetLength() && buffer.GetByteAt(position) == 0)
            { position++; }
            buffer.SetPosition(position);

            // The scan stops at the first non-zero byte or at the end of data, and the position is
            // left there so the next frame's type byte is read next.
            PaddingLength = position - start;
        }

        /// <summary>
        /// Writes PaddingLength zero bytes with no separate type byte; since the PADDING type code
        /// is 0, the first zero also serves as the type.
        /// </summary>
        public override void WriteTo(PacketBuffer3 buffer)
        {
            byte[] padding = new byte[PaddingLength];
            for (int index = 0; index < padding.Length; index++)
            {
                padding[index] = 0;
            }
            buffer.Append(padding);
        }

        public override string ToString()
        {
            string text = "PADDING: (" + PaddingLength + ")";

            return text;
        }
    }

    // PING

    internal sealed class PingFrame : Frame
    {
        public PingFrame() : base()
        {
            FrameType = 1;
        }

        /// <summary>
        /// PING has no body, so the single type byte is the whole frame.
        /// </summary>
        public override void WriteTo(PacketBuffer3 buffer)
        {
            buffer.WriteByteValue(1);
        }

        public override string ToString()
        {
            string text = "PING:";

            return text;
        }
    }

    // ACK

    internal sealed class AckFrame : Frame
    {
        // Pairs of smallest and largest acknowledged packet number for each range; ordered descending
        public int AckDelay;
        public long[] AckRanges;

        public AckFrame() : base()
        {
            FrameType = 2;
        }

        public override bool IsAckEliciting()
        {
            bool eliciting = false;

            return eliciting;  // No ack-eliciting frame
        }

        public override void ReadFrom(PacketBuffer3 buffer)
        {
            long largest = buffer.ReadVarInt();
            // Stored exactly as read, without scaling; DecodeAckDelay converts a raw value when
            // needed.
            AckDelay = (int)buffer.ReadVarInt();
            long rangeCountValue = buffer.ReadVarInt();
            // Every additional range needs at least two bytes (gap and length)
            if (rangeCountValue < 0 || rangeCountValue > buffer.RemainingCount() / 2)
            {
                // The check rejects counts that could not fit in the remaining bytes before the
                // array is allocated, so a large count cannot force a huge allocation.
                throw new ArchiveException(-1, "Invalid ACK range count: " + rangeCountValue);
            }

            int rangeCount = (int)rangeCountValue;
            int firstRange = (int)buffer.ReadVarInt();
            AckRanges = new long[2 + rangeCount * 2];
            // The first range runs down from the largest acknowledged number: largest 100 with
            // first range 5 gives [95, 100] at indices 0 and 1.
            long smallest = largest - firstRange;
            AckRanges[0] = smallest;
            AckRanges[1] = largest;

            for (int range = 1; range <= rangeCount; range++)
            {
                int gap = (int)buffer.ReadVarInt();
                int rangeLength = (int)buffer.ReadVarInt();
                // A gap encodes the missing packets minus one, plus one more to step below the
                // previous smallest; after [95, 100], gap 2 and length 3 give largest 95 - 2 - 2 =
                // 91 and the range [88, 91].
                largest = smallest - gap - 2;
                smallest = largest - rangeLength;
                AckRanges[range * 2] = smallest;
                AckRanges[range * 2 + 1] = largest;
            }

            // Type 3 carries three extra varint counts; they are read only to move past them and
            // are not stored.
            if (FrameType == 3)
            {
                // ECT(0), ECT(1) and ECN-CE counts
                buffer.ReadVarInt();
                buffer.ReadVarInt();
                buffer.ReadVarInt();
            }
        }

        /// <summary>
        /// Always writes type 2 without ECN counts, and expects AckRanges to hold at least one
        /// pair, ordered from highest to lowest range.
        /// </summary>
        public override void WriteTo(PacketBuffer3 buffer)
        {
            buffer.WriteByteValue(2);
            buffer.WriteVarInt(AckRanges[1]);
            buffer.WriteVarInt(AckDelay);
            // The wire range count excludes the first range, so three stored pairs write a count
            // of 2.
            buffer.WriteVarInt((AckRanges.Length / 2) - 1);
            buffer.WriteVarInt((int)(AckRanges[1] - AckRanges[0]));
            for (int index = 2; index < AckRanges.Length; index += 2)
            {
                // Inverts the arithmetic in ReadFrom: for [95, 100] then [88, 91], gap = 95 - 91 -
                // 2 = 2 and length = 91 - 88 = 3, which reads back to the same pairs.
                long gap = AckRanges[index - 2] - AckRanges[index + 1] - 2;
                long rangeLength = AckRanges[index + 1] - AckRanges[index];
                buffer.WriteVarInt(gap);
                buffer.WriteVarInt(rangeLength);
            }
        }

        public override string ToString()
        {
            string ranges = "";
            for (int index = 0; index < AckRanges.Length; index += 2)
            {
                ranges += "[" + AckRanges[index] + "," + AckRanges[index + 1] + "] ";
            }

            string text = "ACK: (AckDelay: " + AckDelay + ", AckRangeCount:" + ((AckRanges.Length / 2) + ", AckRanges:") + ranges + ")";

            return text;
        }

        // Dry-run ACK frame write to count how many ranges fit into 1200 bytes
        public static int CountRangesWithinLimit(long[] ranges, long ackDelay)
        {
            // Base size is the type byte, the largest acknowledged, the delay, a fixed 8 bytes
            // reserved for the range count (its widest encoding) and the first range length.
            int size = 1 + PacketBuffer3.VarIntSize((ranges[1])) + PacketBuffer3.VarIntSize((ackDelay)) + 8 + PacketBuffer3.VarIntSize((int)(ranges[1] - ranges[0]));
            // The first range always counts, so the result is at least 1 even if the base alone
            // would reach the limit.
            int count = 1;
            for (int index = 2; index < ranges.Length; index += 2)
            {
                long gap = ranges[index - 2] - ranges[index + 1] - 2;
                long rangeLength = ranges[index + 1] - ranges[index];
                size += PacketBuffer3.VarIntSize(gap);
                size += PacketBuffer3.VarIntSize(rangeLength);
                // The range that crosses 1200 bytes is not counted, so writing the first 'count'
                // pairs stays under that size.
                if (size >= 1200) break;
                count++;
            }

            return count;
        }

        // Find the largest acknowledged packet in this frame
        public long LargestAcknowledged()
        {
            long largest = AckRanges[1];

            return largest;
        }

        // Scale an ack delay by the ack delay exponent
        public static long DecodeAckDelay(long delay, int exponent)
        {
            // Integer arithmetic truncates: delay 80 with exponent 3 gives 80 * 1000 / 8 = 10000.
            long result = delay * 1000 / (1 << exponent);

            return result;
        }

        // Reverse calculation for above
        public static long EncodeAckDelay(long delay, int exponent)
        {
            // Exact inverse for the example above: 10000 * 8 / 1000 = 80, but values not divisible
            // by 1000 lose their remainder.
            long result = delay * (1 << exponent) / 1000;

            return result;
        }

        // See if any ranges in this frame contain a particular sequence number
        public bool ContainsPacket(long packetNumber)
        {
            // Relies on the descending order of AckRanges so it can stop early instead of scanning
            // every pair.
            for (int index = 0; index < AckRanges.Length; index += 2)
            {
                long smallest = AckRanges[index];
                long largest = AckRanges[index + 1];
                if (packetNumber >= smallest && packetNumber <= largest)
                {
                    return true;
                }
                else if (packetNumber > largest)
                {
                    return false;
                }
            }

            return false;
        }
    }

    // RESET_STREAM

    internal sealed class ResetStreamFrame : Frame
    {
        public long StreamId;
        public long AppErrorCode;
        public long FinalSize;

        public ResetStreamFrame() : base()
        {
            FrameType = 4;
        }

        public ResetStreamFrame(long streamId, long appErrorCode, long finalSize) : base()
        {
            FrameType = 4;
            StreamId = streamId;
            AppErrorCode = appErrorCode;
            FinalSize = finalSize;
        }

        public override void ReadFrom(PacketBuffer3 buffer)
        {
            StreamId = buffer.ReadVarInt();
            AppErrorCode = buffer.ReadVarInt();
            FinalSize = buffer.ReadVarInt();
        }

        public override void WriteTo(PacketBuffer3 buffer)
        {
            buffer.WriteByteValue(4);
            buffer.WriteVarInt(StreamId);
            buffer.WriteVarInt(AppErrorCode);
            buffer.WriteVarInt(FinalSize);
        }

        public override string ToString()
        {
            string text = "RESET_STREAM: (StreamId: " + StreamId + ", AppErrorCode: " + AppErrorCode + ", FinalSize: " + FinalSize + ")";

            return text;
        }
    }

    // STOP_SENDING

    internal sealed class StopSendingFrame : Frame
    {
        public long StreamId;
        public long AppErrorCode;

        public StopSendingFrame() : base()
        {
            FrameType = 5;
        }

        public StopSendingFrame(long streamId, long appErrorCode) : base()
        {
            FrameType = 5;
            StreamId = streamId;
            AppErrorCode = appErrorCode;
        }

        public override void ReadFrom(PacketBuffer3 buffer)
        {
            StreamId = buffer.ReadVarInt();
            AppErrorCode = buffer.ReadVarInt();
        }

        public override void WriteTo(PacketBuffer3 buffer)
        {
            buffer.WriteByteValue(5);
            buffer.WriteVarInt(StreamId);
            buffer.WriteVarInt(AppErrorCode);
        }

        public override string ToString()
        {
            string text = "STOP_SENDING: (StreamId: " + StreamId + ", AppErrorCode: " + AppErrorCode + ")";

            return text;
        }
    }

    // CRYPTO

    internal sealed class CryptoFrame : Frame
    {
        public long Offset;
        public byte[] Data;

        public CryptoFrame() : base()
        {
            FrameType = 6;
        }

        public CryptoFrame(long offset, byte[] data) : base()
        {
            FrameType = 6;
            Offset = offset;
            Data = data;
        }

        /// <summary>
        /// Data length is a varint; the cast to int assumes it fits in 32 bits.
        /// </summary>
        public override void ReadFrom(PacketBuffer3 buffer)
        {
            Offset = buffer.ReadVarInt();
            long dataLength = buffer.ReadVarInt();
            Data = buffer.ReadBytes((int)dataLength);
        }

        public override void WriteTo(PacketBuffer3 buffer)
        {
            buffer.WriteByteValue(6);
            buffer.WriteVarInt(Offset);
            // Writes Data's own length, so Data must not be null; CryptoFrame(long, byte[]) is the
            // constructor that sets it.
            buffer.WriteLengthPrefixed(Data);
        }

        public override string ToString()
        {
            string text = "CRYPTO: (Offset: " + Offset + ", Length: " + Data.Length + ")";

            return text;
        }
    }

    // NEW_TOKEN

    internal sealed class NewTokenFrame : Frame
    {
        public byte[] Token;

        public NewTokenFrame() : base()
        {
            FrameType = 7;
        }

        /// <summary>
        /// The token is a varint length followed by that many bytes, the same layout
        /// WriteLengthPrefixed produces.
        /// </summary>
        public override void ReadFrom(PacketBuffer3 buffer)
        {
            int tokenLength = (int)buffer.ReadVarInt();
            Token = buffer.ReadBytes(tokenLength);
        }

        public override void WriteTo(PacketBuffer3 buffer)
        {
            buffer.WriteByteValue(7);
            buffer.WriteLengthPrefixed(Token);
        }

        public override string ToString()
        {
            string text = "NEW_TOKEN: (TokenLen: " + Token.Length + ", Token: " + HexUtil.ToHex(Token) + ")";

            return text;
        }
    }

    // STREAM

    internal sealed class StreamFrame : Frame
    {
        public long StreamId;
        public long StreamOffset;
        public int DataLength;
        public byte[] Data;

        /// <summary>
        /// Type 8 is the base with no flags; parsing replaces it through CreateFromType, which puts
        /// the real flag bits in place.
        /// </summary>
        public StreamFrame() : base()
        {
            FrameType = 8;
        }

        /// <summary>
        /// Flag bits come from the arguments: a negative offset or length leaves its bit clear. For
        /// example offset 0, length 10 and fin true give 8 | 4 | 2 | 1 = 15.
        /// </summary>
        public StreamFrame(long streamId, long offset, int dataLength, byte[] data, bool fin) : base()
        {
            StreamId = streamId;
            FrameType = 8;
            if (offset >= 0) FrameType |= 4;
            if (dataLength >= 0) FrameType |= 2;
            if (fin) FrameType |= 1;

            StreamOffset = offset;
            DataLength = dataLength;
            Data = data;
        }

        public bool HasOffset()
        {
            bool result = (FrameType & 4) > 0;

            return result;
        }

        public bool HasLength()
        {
            bool result = (FrameType & 2) > 0;

            return result;
        }

        public bool HasFin()
        {
            bool result = (FrameType & 1) > 0;

            return result;
        }

        /// <summary>
        /// Changes only the 0x01 bit, so the offset and length flags and the base type 8 stay as
        /// they are.
        /// </summary>
        public void SetFin(bool fin)
        {
            if (fin) FrameType |= 1;
            else FrameType &= ~1;
        }

        /// <summary>
        /// Fields are read only when their flag bit is set; a missing offset becomes 0 and a
        /// missing length becomes -1.
        /// </summary>
        public override void ReadFrom(PacketBuffer3 buffer)
        {
            StreamId = buffer.ReadVarInt();
            StreamOffset = HasOffset() ? buffer.ReadVarInt() : 0;
            DataLength = HasLength() ? (int)buffer.ReadVarInt() : -1;

            // A length of -1 means the frame runs to the end of the buffer, so such a frame has to
            // be the last one in the payload.
            if (DataLength > 0)
            {
                Data = buffer.ReadBytes(DataLength);
            }
            else if (DataLength == 0)
            {
                Data = new byte[0];
            }
            else
            {
                Data = buffer.ReadRemaining();
            }
        }

        /// <summary>
        /// Writes FrameType as stored, so the flag bits sent are those set by the constructor,
        /// SetFin or CreateFromType.
        /// </summary>
        public override void WriteTo(PacketBuffer3 buffer)
        {
            buffer.WriteByteValue(FrameType);
            buffer.WriteVarInt(StreamId);
            if (StreamOffset >= 0)
            {
                buffer.WriteVarInt(StreamOffset);
            }

            if (DataLength >= 0)
            {
                buffer.WriteVarInt(DataLength);
            }

            // Appends the whole Data array, so DataLength must equal Data.Length when the length
            // is written, or the reader's view of the frame boundary shifts.
            buffer.Append(Data);
        }

        public override string ToString()
        {
            string text = "STREAM: (StreamID: " + StreamId + ((StreamId + StreamOffset >= 0) ? (", Offset: " + StreamOffset) : "") + ", Length: " + Data.Length + ((HasFin() ? ", Finished" : "")) + ")";

            return text;
        }
    }

    // MAX_DATA

    internal sealed class MaxDataFrame : Frame
    {
        public long MaximumData;

        public MaxDataFrame() : base()
        {
            FrameType = 16;
        }

        public MaxDataFrame(long maximumData) : base()
        {
            FrameType = 16;
            MaximumData = maximumData;
        }

        public override void ReadFrom(PacketBuffer3 buffer)
        {
            MaximumData = buffer.ReadVarInt();
        }

        public override void WriteTo(PacketBuffer3 buffer)
        {
            buffer.WriteByteValue(16);
            buffer.WriteVarInt(MaximumData);
        }

        public override string ToString()
        {
            string text = "MAX_DATA: (MaxData: " + MaximumData + ")";

            return text;
        }
    }

    // MAX_STREAM_DATA

    internal sealed class MaxStreamDataFrame : Frame
    {
        public long StreamId;
        public long MaximumStreamData;

        public MaxStreamDataFrame() : base()
        {
            FrameType = 17;
        }

        public MaxStreamDataFrame(long streamId, long maximumStreamData) : base()
        {
            FrameType = 17;
            StreamId = streamId;
            MaximumStreamData = maximumStreamData;
        }

        public override void ReadFrom(PacketBuffer3 buffer)
        {
            StreamId = buffer.ReadVarInt();
            MaximumStreamData = buffer.ReadVarInt();
        }

        public override void WriteTo(PacketBuffer3 buffer)
        {
            buffer.WriteByteValue(17);
            buffer.WriteVarInt(StreamId);
            buffer.WriteVarInt(MaximumStreamData);
        }

        public override string ToString()
        {
            string text = "MAX_STREAM_DATA: (StreamID: " + StreamId + ", MaxStreamData: " + MaximumStreamData + ")";

            return text;
        }
    }

    // MAX_STREAMS

    internal sealed class MaxStreamsFrame : Frame
    {
        public long MaximumStreams;

        public MaxStreamsFrame() : base()
        {
            FrameType = 18;
        }

        public override void ReadFrom(PacketBuffer3 buffer)
        {
            MaximumStreams = buffer.ReadVarInt();
        }

        public override void WriteTo(PacketBuffer3 buffer)
        {
            // Writes the stored type, so a frame parsed as 19 is written back as 19 rather than
            // 18.
            buffer.WriteByteValue(FrameType);
            buffer.WriteVarInt(MaximumStreams);
        }

        public override string ToString()
        {
            string text = "MAX_STREAMS: (MaxStreams: " + MaximumStreams + ")";

            return text;
        }
    }

    // DATA_BLOCKED

    internal sealed class DataBlockedFrame : Frame
    {
        public long DataLimit;

        public DataBlockedFrame() : base()
        {
            FrameType = 20;
        }

        public DataBlockedFrame(long dataLimit) : base()
        {
            FrameType = 20;
            DataLimit = dataLimit;
        }

        public override void ReadFrom(PacketBuffer3 buffer)
        {
            DataLimit = buffer.ReadVarInt();
        }

        public override void WriteTo(PacketBuffer3 buffer)
        {
            buffer.WriteByteValue(20);
            buffer.WriteVarInt(DataLimit);
        }

        public override string ToString()
        {
            string text = "DATA_BLOCKED: (Maximum Data: " + DataLimit + ")";

            return text;
        }
    }

    // STREAM_DATA_BLOCKED

    internal sealed class StreamDataBlockedFrame : Frame
    {
        public long StreamId;
        public long StreamDataLimit;

        public StreamDataBlockedFrame() : base()
        {
            FrameType = 21;
        }

        public StreamDataBlockedFrame(long streamId, long streamDataLimit) : base()
        {
            FrameType = 21;
            StreamId = streamId;
            StreamDataLimit = streamDataLimit;
        }

        public override void ReadFrom(PacketBuffer3 buffer)
        {
            StreamId = buffer.ReadVarInt();
            StreamDataLimit = buffer.ReadVarInt();
        }

        public override void WriteTo(PacketBuffer3 buffer)
        {
            buffer.WriteByteValue(21);
            buffer.WriteVarInt(StreamId);
            buffer.WriteVarInt(StreamDataLimit);
        }

        public override string ToString()
        {
            string text = "STREAM_DATA_BLOCKED: (StreamID: " + StreamId + ", MaxStreamData: " + StreamDataLimit + ")";

            return text;
        }
    }

    // STREAMS_BLOCKED

    internal sealed class StreamsBlockedFrame : Frame
    {
        public long StreamLimit;  // (Uni|Bi)directional seems to be determined by which type we received

        public StreamsBlockedFrame() : base()
        {
            FrameType = 22;
        }

        public override void ReadFrom(PacketBuffer3 buffer)
        {
            StreamLimit = buffer.ReadVarInt();
        }

        public override void WriteTo(PacketBuffer3 buffer)
        {
            buffer.WriteByteValue(22);
            buffer.WriteVarInt(StreamLimit);
        }

        public override string ToString()
        {
            string text = "STREAMS_BLOCKED: (MaxStreams: " + StreamLimit + ", Bidirectional: " + (FrameType == 22) + ")";

            return text;
        }
    }

    // NEW_CONNECTION_ID

    internal sealed class NewConnectionIdFrame : Frame
    {
        public long SequenceNumber;
        public long RetirePriorTo;
        public byte[] ConnectionId;  // Connection ID
        public byte[] StatelessResetToken;  // 16  reset token

        public NewConnectionIdFrame() : base()
        {
            FrameType = 24;
        }

        public override void ReadFrom(PacketBuffer3 buffer)
        {
            SequenceNumber = buffer.ReadVarInt();
            RetirePriorTo = buffer.ReadVarInt();
            // The connection ID length is a single byte, not a varint, masked to 0 to 255.
            int idLength = buffer.ReadByte() & 255;
            ConnectionId = buffer.ReadBytes(idLength);
            // The reset token is always 16 bytes and carries no length prefix.
            StatelessResetToken = buffer.ReadBytes(16);
        }

        public override void WriteTo(PacketBuffer3 buffer)
        {
            buffer.WriteByteValue(24);
            buffer.WriteVarInt(SequenceNumber);
            buffer.WriteVarInt(RetirePriorTo);
            // The length byte comes from ConnectionId.Length, and the token is appended as is, so
            // StatelessResetToken must hold 16 bytes for ReadFrom to read the frame back.
            buffer.WriteByteValue(ConnectionId.Length);
            buffer.Append(ConnectionId);
            buffer.Append(StatelessResetToken);
        }

        public override string ToString()
        {
            string text = "NEW_CONN_ID: (SeqNum: " + SequenceNumber + ", RetirePriorTo: " + RetirePriorTo + ", ConnId: " + HexUtil.ToHex(ConnectionId) + ")";

            return text;
        }
    }

    // RETIRE_CONNECTION_ID

    internal sealed class RetireConnectionIdFrame : Frame
    {
        public long SequenceNumber;

        public RetireConnectionIdFrame() : base()
        {
            FrameType = 25;
        }

        public override void ReadFrom(PacketBuffer3 buffer)
        {
            SequenceNumber = buffer.ReadVarInt();
        }

        public override void WriteTo(PacketBuffer3 buffer)
        {
            buffer.WriteByteValue(25);
            buffer.WriteVarInt(SequenceNumber);
        }

        public override string ToString()
        {
            string text = "RETIRE_CONN_ID: (PkNum: " + SequenceNumber + ")";

            return text;
        }
    }

    // PATH_CHALLENGE

    internal sealed class PathChallengeFrame : Frame
    {
        public byte[] ChallengeData;  // 8 len

        public PathChallengeFrame() : base()
        {
            FrameType = 26;
        }

        public override void ReadFrom(PacketBuffer3 buffer)
        {
            // Challenge data has a fixed size of 8 bytes with no length prefix.
            ChallengeData = buffer.ReadBytes(8);
        }

        public override void WriteTo(PacketBuffer3 buffer)
        {
            buffer.WriteByteValue(26);
            // Appended as is, so ChallengeData must be exactly 8 bytes for the peer's fixed-size
            // read to line up.
            buffer.Append(ChallengeData);
        }

        public override string ToString()
        {
            string text = "PATH_CHALLENGE: (Data: " + HexUtil.ToHex(ChallengeData) + ")";

            return text;
        }
    }

    // PATH_RESPONSE

    internal sealed class PathResponseFrame : Frame
    {
        public byte[] ResponseData;  // 8 len

        public PathResponseFrame() : base()
        {
            FrameType = 27;
        }

        public override void ReadFrom(PacketBuffer3 buffer)
        {
            ResponseData = buffer.ReadBytes(8);
        }

        public override void WriteTo(PacketBuffer3 buffer)
        {
            buffer.WriteByteValue(27);
            // Like PATH_CHALLENGE, ResponseData must be exactly 8 bytes to round-trip.
            buffer.Append(ResponseData);
        }

        public override string ToString()
        {
            string text = "PATH_RESPONSE: (Data: " + HexUtil.ToHex(ResponseData) + ")";

            return text;
        }
    }

    // CONNECTION_CLOSE - sub-types are quic or application

    internal sealed class ConnectionCloseFrame : Frame
    {
        public long ErrorCode;
        public int TriggeringFrameType;
        public byte[] ReasonPhrase;

        /// <summary>
        /// Used by CreateFromType for parsing; frameType must be 28 or 29, because ReadFrom and
        /// WriteTo branch on whether it equals 28.
        /// </summary>
        public ConnectionCloseFrame(int frameType) : base()
        {
            FrameType = frameType;
        }

        public ConnectionCloseFrame(int frameType, long errorCode, string reason, int triggeringFrameType) : base()
        {
            FrameType = frameType;
            ErrorCode = errorCode;
            TriggeringFrameType = triggeringFrameType;
            ReasonPhrase = StringHelper.wC(reason);
        }

        public override void ReadFrom(PacketBuffer3 buffer)
        {
            ErrorCode = buffer.ReadVarInt();
            // Only type 28 carries the triggering frame type; for type 29 TriggeringFrameType
            // keeps its default of 0.
            if (FrameType == 28)
            {
                TriggeringFrameType = (int)buffer.ReadVarInt();
            }

            long reasonLength = buffer.ReadVarInt();
            ReasonPhrase = buffer.ReadBytes((int)reasonLength);
        }

        public override void WriteTo(PacketBuffer3 buffer)
        {
            // Any type other than 28 is written as 29, without the triggering frame field.
            if (FrameType != 28)
            {
                buffer.WriteByteValue(29);
                buffer.WriteVarInt(ErrorCode);
                buffer.WriteLengthPrefixed(ReasonPhrase);
            }
            else
            {
                buffer.WriteByteValue(28);
                buffer.WriteVarInt(ErrorCode);
                buffer.WriteVarInt(TriggeringFrameType);
                buffer.WriteLengthPrefixed(ReasonPhrase);
            }
        }

        public override bool IsAckEliciting()
        {
            bool eliciting = false;

            return eliciting;  // No ack-eliciting frame
        }

        /// <summary>
        /// The reason phrase takes priority; only without one does the error code decide, and only
        /// type 28 codes get specific text.
        /// </summary>
        public string DescribeError()
        {
            if (ReasonPhrase != null && ReasonPhrase.Length > 0)
            {
                return StringHelper.rO(ReasonPhrase);
            }

            if (FrameType != 28)
            {
                return "No error description";
            }

            // Codes 256 to 511 go to QuicErrorNames.W with 256 subtracted, so code 300 is passed
            // as 44.
            if (ErrorCode >= 256 && ErrorCode <= 511)
            {
                return QuicErrorNames.W((int)(ErrorCode - 256), true);
            }

            if (ErrorCode == 0)
            {
                return "No error";
            }

            if (ErrorCode == 1) return "Implementation error";
            if (ErrorCode == 2) return "Server refuses a connection";
            if (ErrorCode == 3) return "Flow control error";
            if (ErrorCode == 4) return "Too many streams opened";
            if (ErrorCode == 5) return "Frame received in invalid stream state";
            if (ErrorCode == 6) return "Change to final size";
            if (ErrorCode == 7) return "Frame encoding error";
            if (ErrorCode == 8) return "Error in transport parameters";
            if (ErrorCode == 9) return "Too many connection IDs received";
            if (ErrorCode == 10) return "Generic protocol violation";
            if (ErrorCode == 11) return "Invalid Token received";
            if (ErrorCode == 12) return "Application error";
            if (ErrorCode == 13) return "CRYPTO data buffer overflowed";
            if (ErrorCode == 14) return "Invalid packet protection update";
            if (ErrorCode == 15) return "Excessive use of packet protection keys";
            if (ErrorCode == 16) return "No viable network path exists";

            return "Unknown QUIC error";
        }

        public override string ToString()
        {
            string text;

            text = "CONN_CLOSE(" + (FrameType == 28 ? "QUIC" : "Application") + "): (ErrCode: " + ErrorCode;
            // The triggering type appears only when positive, so type 29 frames and a triggering
            // type of 0 both omit it.
            if (TriggeringFrameType > 0)
            {
                text += ", FrameType: " + TriggeringFrameType;
            }

            if (ReasonPhrase != null && ReasonPhrase.Length > 0)
            {
                text += ", Reason: " + StringHelper.rO(ReasonPhrase);
            }
            else
            {
                text += " Description: " + DescribeError();
            }

            text += ")";

            string result = text;

            return result;
        }
    }

    // HANDSHAKE_DONE

    internal sealed class HandshakeDoneFrame : Frame
    {
        public HandshakeDoneFrame() : base()
        {
            FrameType = 30;
        }

        /// <summary>
        /// HANDSHAKE_DONE has no body, so the single type byte is the whole frame.
        /// </summary>
        public override void WriteTo(PacketBuffer3 buffer)
        {
            buffer.WriteByteValue(30);
        }

        public override string ToString()
        {
            string text = "HANDSHAKE_DONE: ";

            return text;
        }
    }
}
