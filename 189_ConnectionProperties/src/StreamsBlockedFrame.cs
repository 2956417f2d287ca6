/*
 * STREAMS_BLOCKED frame with one varint. The constructor sets 0x16, Frame.CreateFrame may stamp
 * 0x17, and WriteTo writes FrameType, so the variant is kept. ToString reports Bidirectional as
 * true only for 0x16.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class StreamsBlockedFrame : Frame
    {
        // STREAMS_BLOCKED frame
        public long MaxStreams = 0;

        public StreamsBlockedFrame() : base()
        {
            this.FrameType = 0x16;
        }

        public override void ReadFrom(FrameBuffer buffer)
        {
            this.MaxStreams = buffer.ReadVarInt();
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            // Type
            buffer.j(this.FrameType);

            buffer.WriteVarInt(this.MaxStreams);
        }

        public override string ToString()
        {
            string result = "STREAMS_BLOCKED: (MaxStreams: " + this.MaxStreams + ", Bidirectional: " + (this.FrameType == 0x16) + ")";

            return result;
        }
    }
}
