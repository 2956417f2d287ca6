/*
 * STREAM frames use types 0x08 through 0x0f. Bit 0x04 marks an offset field, 0x02 a length field,
 * and 0x01 the end of the stream. The flag helpers read those bits from FrameType, which
 * Frame.CreateFrame sets from the received type. ReadFrom uses the bits to decide which fields are
 * present, and the full constructor sets them from its arguments.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class StreamFrame : Frame
    {
        public long StreamId = 0;

        // Offset
        public long Offset = 0;

        // Length
        public int DataLength = 0;

        // Stream Data
        public byte[] Data = null;

        public StreamFrame() : base()
        {
            this.FrameType = 0x08;
        }

        /// <summary>
        /// A negative offset or length means that field is omitted. For example, offset 0, length
        /// 10 and fin true give 0x08 | 0x04 | 0x02 | 0x01 = 0x0f, while offset -1, length -1 and
        /// fin false stay at 0x08.
        /// </summary>
        public StreamFrame(long streamId, long offset, int length, byte[] data, bool fin)
        {
            this.StreamId = streamId;

            this.FrameType = 0x08;

            if (offset >= 0)
            {
                // has an offset
                this.FrameType = this.FrameType | 0x04;
            }

            if (length >= 0)
            {
                // has a length
                this.FrameType = this.FrameType | 0x02;
            }

            if (fin)
            {
                this.FrameType = this.FrameType | 0x01;
            }

            this.Offset = offset;
            this.DataLength = length;
            this.Data = data;
        }

        public bool HasOffset()
        {
            bool rv = (this.FrameType & 0x04) > 0;

            return rv;
        }

        public bool HasLength()
        {
            bool rv = (this.FrameType & 0x02) > 0;

            return rv;
        }

        public bool HasFin()
        {
            bool rv = (this.FrameType & 0x01) > 0;

            return rv;
        }

        public void SetFin(bool fin)
        {
            if (fin)
            {
                this.FrameType = this.FrameType | 0x01;
            }
            else
            {
                // ~0x01 clears only the fin bit and leaves the offset and length flags alone.
                this.FrameType = this.FrameType & (~0x01);
            }
        }

        public override void ReadFrom(FrameBuffer buffer)
        {
            this.StreamId = buffer.ReadVarInt();

            // Without the offset flag, Offset becomes 0. Without the length flag, DataLength
            // becomes -1 and Data is taken with e() instead of a counted TC.
            this.Offset = this.HasOffset() ? buffer.ReadVarInt() : 0;
            this.DataLength = this.HasLength() ? (int)buffer.ReadVarInt() : -1;

            if (this.DataLength >= 0)
            {
                this.Data = buffer.TC(this.DataLength);
            }
            else
            {
                this.Data = buffer.e();
            }
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            // Type
            buffer.j(this.FrameType);

            buffer.WriteVarInt(this.StreamId);

            // WriteTo decides from Offset and DataLength, not from the flag bits. The field values
            // and the FrameType flags must agree for the output to decode to the same frame.
            if (this.Offset >= 0)
            {
                buffer.WriteVarInt(this.Offset);
            }

            if (this.DataLength >= 0)
            {
                buffer.WriteVarInt(this.DataLength);
            }

            buffer.e(this.Data);
        }

        public override string ToString()
        {
            // Offset is shown only when non-negative, and Data must be non-null.
            string result = "STREAM: (StreamID: " + this.StreamId + (this.Offset >= 0 ? ", Offset: " + this.Offset : "") + ", Length: " + this.Data.Length + (this.HasFin() ? ", Finished" : "") + ")";

            return result;
        }
    }
}
