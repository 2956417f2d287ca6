/*
 * Decodes one tag-length-value element from a byte buffer, using the header layout of ASN.1 BER,
 * and can turn the decoded content back into an encoded result through BerCodec. DecodeBytes
 * drives the work: DecodeQuad parses the tag and length into shared fields, DecodeTail copies the
 * content bytes, DecodeGroup marks completion, and the overridable FlushRemainder lets a subclass
 * interpret the content once it is complete. Calls can be repeated with a growing buffer, because
 * the header step does not advance when bytes are short and leaves isInitialized false. The
 * subclasses change the expected tag, whether it is checked, or how the content becomes a value.
 */
namespace Codec
{
    internal class Base64Decoder
    {

        internal bool hasPendingOutput;


        internal bool isDone;


        /// <summary>
        /// Expected tag. ThrowIfInvalidPadding compares it with the tag that was read, ignoring bit
        /// 0x20, and WriteTo passes it to the codec along with the content.
        /// </summary>
        internal int outputOffset = 5;


        internal byte[] outputBuffer = new byte[0];


        /// <summary>
        /// When true, DecodeBytes checks the tag it read against outputOffset; FinalDecoder turns
        /// this off.
        /// </summary>
        internal bool isEndOfInput = true;


        internal bool isReady = true;


        /// <summary>
        /// Header bytes consumed by DecodeQuad, e.g. 4 for 0x02 0x82 0x01 0x00.
        /// </summary>
        internal int savedIndex = 0;


        internal int currentValue = 0;


        /// <summary>
        /// Content length taken from the header, built big-endian from up to four length bytes.
        /// </summary>
        internal int chunkLength = 0;


        /// <summary>
        /// Set when the long-form length byte is 0x80 with no length bytes after it: the indefinite
        /// form, which ends with two zero bytes.
        /// </summary>
        internal bool isBitAligned = false;


        /// <summary>
        /// Stays false until a full header is parsed, so DecodeBytes retries DecodeQuad on each
        /// call until then.
        /// </summary>
        internal bool isInitialized = false;


        internal bool isComplete = false;


        public Base64Decoder()
        {

        }


        /// <summary>
        /// A static constructor runs once for this type before its first use, so the resolver is
        /// registered before any decoding.
        /// </summary>
        static Base64Decoder()
        {
            PacketCodec.RegisterResourceResolver();
        }


        public void SetOutputOffset(int value)
        {
            outputOffset = value;

        }

        public void SetEndOfInput(bool value)
        {
            isEndOfInput = value;

        }

        public void SetReadyState(bool value)
        {
            isReady = value;

        }



        public bool GetReadyState()
        {
            return isReady;
        }


        public virtual void WriteTo(BerCodec codec)
        {
            codec.WriteBytes(outputBuffer, outputOffset);

        }


        /// <summary>
        /// The whole element must be in the buffer starting at index 0; if a single pass does not
        /// complete it, DecodeBlock throws.
        /// </summary>
        public void DecodeBlock(byte[] buffer)
        {
            DecodeBytes(buffer, 0);

            if (!isComplete)
            {
                throw new DecodeException(447, NumberHelper.DecodeString(1, 1, 1108398079));
            }
        }


        /// <summary>
        /// Returns the offset just past what was consumed, so the caller must pass that offset back
        /// on the next call.
        /// </summary>
        public virtual int DecodeBytes(byte[] buffer, int offset)
        {
            if (isComplete)
            {
                return offset;
            }

            if (!isInitialized)
            {
                offset = DecodeQuad(buffer, offset);

                if (!isInitialized)
                {
                    return offset;
                }

                // A definite length of zero, such as 0x05 0x00, has no content, so the element
                // finishes right after the header.
                if (!isBitAligned && chunkLength == 0)
                {
                    FlushRemainder();

                    isComplete = true;

                    return offset;
                }

                if (isEndOfInput)
                {
                    ThrowIfInvalidPadding();
                }
            }

            offset = DecodeTail(buffer, offset);

            if (isComplete)
            {
                FlushRemainder();

                isComplete = true;
            }

            return offset;
        }


        protected internal virtual int DecodeTail(byte[] buffer, int offset)
        {
            if (isBitAligned)
            {
                throw new DecodeException(702, ConstantLookup.DecodeString(6, 824811098, 2));
            }

            if (!isInitialized || offset + chunkLength > buffer.Length)
            {
                return offset;
            }

            // If the content is not all present, the earlier return keeps the offset at the
            // content start so a later call can retry from there.
            outputBuffer = DataConverter.ReadRange(buffer, offset, chunkLength);

            offset += chunkLength;

            isComplete = true;

            offset = DecodeGroup(buffer, offset);

            return offset;
        }


        protected internal virtual void FlushRemainder()
        {

        }


        /// <summary>
        /// Needs at least two bytes; with fewer it consumes nothing.
        /// </summary>
        public int DecodeQuad(byte[] buffer, int offset)
        {
            if (buffer.Length - offset < 2)
            {
                return offset;
            }

            currentValue = ReadUnsignedByte(buffer, offset++);

            int headerLength = 1;

            // Tags whose low five bits are all set use the multi-byte tag form, which is rejected.
            if ((currentValue & 31) == 31)
            {
                throw new DecodeException(305, AssemblyLoader.DecodeString(127056532, 6, null));
            }

            int lengthByte = ReadUnsignedByte(buffer, offset++);

            headerLength++;

            // Masking with -33 clears bit 0x20, so this holds for 0x00 0x00 or 0x20 0x00, the
            // end-of-contents marker. The offset is rewound to before it and isInitialized stays
            // false, so DecodeBytes returns the original offset with isComplete set.
            isComplete = ((currentValue & -33) == 0) && ((lengthByte & -33) == 0);

            if (isComplete)
            {
                return offset - 2;
            }

            // Long form: the low seven bits count the length bytes. For 0x82 0x01 0x00, two bytes
            // follow and chunkLength becomes 0x0100 = 256.
            if ((lengthByte & 128) > 0)
            {
                lengthByte = (byte)(lengthByte & -129);

                isBitAligned = lengthByte == 0;

                if (isBitAligned)
                {
                    isInitialized = true;

                    return offset;
                }

                if (lengthByte > 4)
                {
                    throw new DecodeException(446, AssemblyLoader.DecodeString(127056519, 2, null));
                }

                chunkLength = 0;

                if (offset + lengthByte > buffer.Length)
                {
                    // The length bytes are not all present, so the offset rewinds to the tag and
                    // the header is read again on a later call.
                    return offset - 2;
                }

                for (int i = 0; i < lengthByte; i++)
                {
                    chunkLength = chunkLength << 8 | ReadUnsignedByte(buffer, offset++);

                    headerLength++;
                }
            }
            else
            {
                // Short form: a byte below 0x80 is the length itself, e.g. 0x03 means three
                // content bytes.
                chunkLength = lengthByte;
            }

            isInitialized = true;

            savedIndex = headerLength;

            return offset;
        }


        protected internal int ReadUnsignedByte(byte[] buffer, int offset)
        {
            return buffer[offset] & 255;
        }


        /// <summary>
        /// The as cast yields null when Data is not a byte array.
        /// </summary>
        public byte[] ExtractResult()
        {
            EncodingHelper result = BuildResult();
            return result.Data as byte[];
        }


        public EncodingHelper BuildResult()
        {
            BerCodec codec = new BerCodec();

            WriteTo(codec);

            return (EncodingHelper)codec.ReadHeader();
        }


        /// <summary>
        /// Passes when the tag and outputOffset differ only in bit 0x20, e.g. 0x30 and 0x10.
        /// Otherwise it throws, with both numbers in the message.
        /// </summary>
        protected internal void ThrowIfInvalidPadding()
        {
            if ((currentValue & -33) == (outputOffset & -33))
            {
                return;
            }

            object[] parts = new object[4];

            parts[0] = CollectionVisitor.DecodeString(1539194702, 6, 3, '\u00DA');
            parts[1] = outputOffset;
            parts[2] = ConstantLookup.DecodeString(6, 824811119, 1);
            parts[3] = currentValue;

            throw new DecodeException(222, CompositeFrame.JoinToString(parts, 517, 590));
        }


        /// <summary>
        /// Makes the tag that was read the tag that WriteTo emits.
        /// </summary>
        public void CommitValue()
        {
            outputOffset = currentValue;
        }


        public int DecodeGroup(byte[] buffer, int offset)
        {
            if (isBitAligned)
            {
                if (offset + 1 >= buffer.Length)
                {
                    return offset;
                }

                // Indefinite-length content must be followed by two zero bytes, and anything else
                // throws. If fewer than two bytes remain, the offset is returned unchanged.
                if (ReadUnsignedByte(buffer, offset) != 0 || ReadUnsignedByte(buffer, offset + 1) != 0)
                {
                    throw new DecodeException(446, AssemblyLoader.DecodeString(127056517, 0, null));
                }

                offset += 2;
            }

            isComplete = true;

            return offset;
        }


        internal sealed class EventSlots
        {

            internal System.EventHandler<System.EventArgs> DataHandler;


            internal System.EventHandler<System.EventArgs> ErrorHandler;


            internal EventSlots()
            {
            }
        }


        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct WordBuffer
        {

            internal uint[] Words;
        }
    }
}


namespace Codec
{
    /// <summary>
    /// Accepts any tag. Once decoding finishes, it adopts the tag read as outputOffset, so WriteTo
    /// re-emits the content under that same tag.
    /// </summary>
    internal sealed class FinalDecoder : Base64Decoder
    {



        public FinalDecoder()
        {
            isEndOfInput = false;
        }


        static FinalDecoder()
        {
            PacketCodec.RegisterResourceResolver();
        }


        protected internal override void FlushRemainder()
        {
            CommitValue();
        }
    }
}


namespace Codec
{
    /// <summary>
    /// Adds isVerified and a nested DecodeState holder of stream and progress fields; none of the
    /// decoding methods shown reads them, and all decoding is inherited unchanged.
    /// </summary>
    internal class HashDecoder : Base64Decoder
    {

        internal bool isVerified;


        internal sealed class DecodeState
        {

            internal byte[] InputBytes;


            internal string SourceText;


            internal int StartIndex;


            internal int ByteCount;


            internal int Offset;


            internal bool IsEncoded;


            internal bool IsComplete;


            internal string Label;


            internal byte[] OutputBytes;


            internal byte[] TempBytes;


            internal MelmeTro.core.j2cs.CoreStream InputStream;


            internal MelmeTro.core.j2cs.CoreStream OutputStream;


            internal bool IsClosed;


            internal bool IsFlushed;


            internal bool IsStarted;


            internal int RetryCount;


            internal bool IsSuspended;


            internal long TotalBytes;


            internal int ChunkIndex;


            internal bool HasError;


            internal bool IsFinal;


            internal string ErrorMessage;


            internal ILineWriter Context;


            internal DecodeState()
            {
            }
        }



        public HashDecoder()
        {

        }


        static HashDecoder()
        {
            PacketCodec.RegisterResourceResolver();
        }
    }
}


namespace Codec
{
    internal class ChunkDecoder : Base64Decoder
    {

        /// <summary>
        /// Signed value built from the content bytes by FlushRemainder and written by WriteTo.
        /// </summary>
        internal int accumulator;


        public ChunkDecoder()
        {
            outputOffset = 2;
        }


        static ChunkDecoder()
        {
            PacketCodec.RegisterResourceResolver();
        }


        public override void WriteTo(BerCodec codec)
        {
            // Emits the integer value rather than the raw content bytes that the base class
            // writes.
            codec.WriteInt(accumulator, outputOffset);
        }


        protected internal override void FlushRemainder()
        {
            if (chunkLength > 4)
            {
                // More than four content bytes cannot fit in an int, so they are rejected.
                throw new DecodeException(446, AssemblyLoader.DecodeString(127056515, 6, null));
            }

            // Starts at -1 when the top bit of the first byte is set, which sign-extends two's
            // complement content. For 0xFF 0x7F: -1<<8|0xFF = -1, then -1<<8|0x7F = -129.
            accumulator = ((outputBuffer[0] & 128) != 0) ? -1 : 0;

            for (int index = 0; index < chunkLength; index++)
            {
                accumulator = accumulator << 8 | outputBuffer[index] & 255;
            }
        }
    }
}
