/*
 * Represents a STREAM frame whose type value carries three flags on top of the base 8: 4 when an
 * offset field is present, 2 when a length field is present, and 1 for the end of the stream. The
 * constructor derives the flags from the values it is given. Read uses the flags already in
 * frameType to decide which fields to read, while Write decides from the values themselves. An
 * Offset or Length of -1 therefore means the field is absent.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the stream frame.
    /// </summary>
    internal sealed class StreamFrame : Frame
    {
        /// <summary>
        /// The ID of the correlated stream.
        /// </summary>
        public long StreamId;
        /// <summary>
        /// The offset of the data in the stream.
        /// A value of less than 0 means that it is absent.
        /// </summary>
        public long Offset;

        /// <summary>
        /// The length of the stream data.
        /// A value of less than 0 means that it is absent.
        /// </summary>
        public int Length;

        /// <summary>
        /// The stream data.
        /// </summary>
        public byte[] Data;

        /// <summary>
        /// Initializes the stream frame.
        /// </summary>
        public StreamFrame()
        {
            this.frameType = 8;
        }

        /// <summary>
        /// Initializes the stream frame.
        /// </summary>
        /// <param name="streamID">The ID of stream.</param>
        /// <param name="offset">The offset of stream data.</param>
        /// <param name="length">The length of stream data.</param>
        /// <param name="data">The stream data.</param>
        /// <param name="isEnding">The value indicates whether this is the end of stream.</param>
        public StreamFrame(long streamID, long offset, int length, byte[] data, bool isEnding)
        {
            this.StreamId = streamID;
            this.frameType = 8;
            // Example: offset 0, length 10 and isEnding true give 8 | 4 | 2 | 1 = 15; offset -1,
            // length -1 and not ending give 8.
            if (offset >= 0)
            {
                this.frameType |= 4;
            }
            if (length >= 0)
            {
                this.frameType |= 2;
            }
            if (isEnding)
            {
                this.frameType |= 1;
            }
            this.Offset = offset;
            this.Length = length;
            this.Data = data;
        }

        /// <summary>
        /// Gets a value indicates whether the stream frame contains the Offset field.
        /// </summary>
        public bool HasOffset()
        {
            // Tests the offset flag, bit 4 of frameType.
            bool b = (this.frameType & 4) > 0;
            return b;
        }

        /// <summary>
        /// Gets a value indicates whether the stream frame contains the Length field.
        /// </summary>
        public bool GetEncodedLength()
        {
            // Returns whether the length flag, bit 2, is set; it does not return a length value.
            bool b = (this.frameType & 2) > 0;
            return b;
        }

        /// <summary>
        /// Deterimnes whether the data is the end of the stream.
        /// </summary>
        public bool HasFin()
        {
            bool b = (this.frameType & 1) > 0;
            return b;
        }

        /// <summary>
        /// Specifies whether the data is the end of the stream.
        /// </summary>
        /// <param name="b">true if the data ends the stream.</param>
        public void HasFin(bool b)
        {
            if (b)
            {
                this.frameType |= 1;
            }
            else
            {
                // Clearing only bit 1 leaves the offset and length flags untouched.
                this.frameType &= ~1;
            }
        }

        /// <summary>
        /// Parses the frame from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        public override void Read(QuicBuffer buffer)
        {
            this.StreamId = buffer.ReadVarInt();
            // Read depends on frameType already holding the received flag bits; an absent offset
            // becomes 0 and an absent length becomes -1.
            this.Offset = HasOffset() ? buffer.ReadVarInt() : 0;
            this.Length = GetEncodedLength() ? (int)buffer.ReadVarInt() : -1;
            // With a length, the data has that many bytes; without one, the data is whatever
            // buffer.A() returns.
            if (this.Length >= 0)
            {
                this.Data = buffer.Wv(this.Length);
            }
            else
            {
                this.Data = buffer.A();
            }
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            // frameType is written as-is, so the flags on the wire are the ones set by the
            // constructor or by HasFin(bool).
            buffer.k(this.frameType);
            buffer.WriteVarInt(this.StreamId);
            // Fields are emitted according to the values, not the flags: a non-negative Offset or
            // Length is written, and a negative one is skipped.
            if (this.Offset >= 0)
            {
                buffer.WriteVarInt(this.Offset);
            }
            if (this.Length >= 0)
            {
                buffer.WriteVarInt(this.Length);
            }
            buffer.x(this.Data);
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            // The length shown is Data.Length, so Data must be non-null.
            string str = "STREAM: (StreamID: " + this.StreamId + ((this.Offset >= 0) ? (", Offset: " + this.Offset) : "")
                + ", Length: " + this.Data.Length + (this.HasFin() ? ", Finished" : "") + ")";
            return str;
        }
    }
}
