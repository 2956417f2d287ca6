/*
 * Carries the single varint limit of a DATA_BLOCKED frame (type 0x14). WriteTo emits the type and
 * then MaximumData. ReadFrom reads only the value, because Frame.ParseFrames has already read the
 * type.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class DataBlockedFrame : Frame
    {
        // DATA_BLOCKED frame
        // The value contained in the DATA_BLOCKED field is the connection flow control limit
        public long MaximumData = 0;

        public DataBlockedFrame() : base()
        {
            this.FrameType = 0x14;
        }

        public DataBlockedFrame(long limit) : base()
        {
            this.FrameType = 0x14;
            this.MaximumData = limit;
        }

        public override void ReadFrom(FrameBuffer buffer)
        {
            this.MaximumData = buffer.ReadVarInt();
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            // Type
            buffer.j(0x14);

            // MaximumData must lie in 0..2^62 - 1, or WriteVarInt throws.
            buffer.WriteVarInt(this.MaximumData);
        }

        public override string ToString()
        {
            string result = "DATA_BLOCKED: (Maximum Data: " + this.MaximumData + ")";

            return result;
        }
    }
}
