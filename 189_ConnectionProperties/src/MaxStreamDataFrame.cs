/*
 * MAX_STREAM_DATA frame (type 0x11) carrying two varints, StreamId then MaxStreamData. ReadFrom
 * must read them in the same order WriteTo writes them, or every later frame in the buffer is
 * misread.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class MaxStreamDataFrame : Frame
    {
        // MAX_STREAM_DATA frame
        // identifies the stream ID of the affected stream
        public long StreamId = 0;

        // contains the maximum amount of data that can be sent on the identified stream
        public long MaxStreamData = 0;

        public MaxStreamDataFrame() : base()
        {
            this.FrameType = 0x11;
        }

        /// <summary>
        /// StreamId comes first, both on the wire and in this signature.
        /// </summary>
        public MaxStreamDataFrame(long streamId, long maxStreamData) : base()
        {
            this.FrameType = 0x11;
            this.StreamId = streamId;
            this.MaxStreamData = maxStreamData;
        }

        public override void ReadFrom(FrameBuffer buffer)
        {
            this.StreamId = buffer.ReadVarInt();
            this.MaxStreamData = buffer.ReadVarInt();
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            // Type
            buffer.j(0x11);

            // Both values must lie in 0..2^62 - 1, or WriteVarInt throws.
            buffer.WriteVarInt(this.StreamId);
            buffer.WriteVarInt(this.MaxStreamData);
        }

        public override string ToString()
        {
            string result = "MAX_STREAM_DATA: (StreamID: " + this.StreamId + ", MaxStreamData: " + this.MaxStreamData + ")";

            return result;
        }
    }
}
