/*
 * STREAM_DATA_BLOCKED frame (type 0x15) with two varints, StreamId then MaxStreamData, in the same
 * order on read and write.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class StreamDataBlockedFrame : Frame
    {
        // STREAM_DATA_BLOCKED frame
        // Stream ID of the blocked stream
        public long StreamId = 0;

        // Stream Data Limit
        public long MaxStreamData = 0;

        public StreamDataBlockedFrame() : base()
        {
            this.FrameType = 0x15;
        }

        /// <summary>
        /// The limit argument is stored in MaxStreamData.
        /// </summary>
        public StreamDataBlockedFrame(long streamId, long limit) : base()
        {
            this.FrameType = 0x15;
            this.StreamId = streamId;
            this.MaxStreamData = limit;
        }

        public override void ReadFrom(FrameBuffer buffer)
        {
            this.StreamId = buffer.ReadVarInt();
            this.MaxStreamData = buffer.ReadVarInt();
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            // Type
            buffer.j(0x15);

            // Both values must lie in 0..2^62 - 1, or WriteVarInt throws.
            buffer.WriteVarInt(this.StreamId);
            buffer.WriteVarInt(this.MaxStreamData);
        }

        public override string ToString()
        {
            string result = "STREAM_DATA_BLOCKED: (StreamID: " + this.StreamId + ", MaxStreamData: " + this.MaxStreamData + ")";

            return result;
        }
    }
}
