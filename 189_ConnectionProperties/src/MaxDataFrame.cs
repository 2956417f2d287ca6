/*
 * MAX_DATA frame (type 0x10) with a single varint, MaxData. WriteTo writes the type and then the
 * value, while ReadFrom reads only the value because ParseFrames has already consumed the type.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class MaxDataFrame : Frame
    {
        // contains the maximum amount of data that can be sent on the connection, in bytes
        public long MaxData = 0;

        public MaxDataFrame() : base()
        {
            this.FrameType = 0x10;
        }

        public MaxDataFrame(long maxData) : base()
        {
            this.FrameType = 0x10;
            this.MaxData = maxData;
        }

        public override void ReadFrom(FrameBuffer buffer)
        {
            this.MaxData = buffer.ReadVarInt();
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            // Type
            buffer.j(0x10);

            // MaxData must lie in 0..2^62 - 1, or WriteVarInt throws.
            buffer.WriteVarInt(this.MaxData);
        }

        public override string ToString()
        {
            string result = "MAX_DATA: (MaxData: " + this.MaxData + ")";

            return result;
        }
    }
}
