/*
 * MAX_STREAMS frame with a single varint count. The constructor defaults to type 0x12, and
 * Frame.CreateFrame stamps 0x13 when that type was received.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class MaxStreamsFrame : Frame
    {
        // MAX_STREAMS frame and type may be either "0x12" or "0x13"
        // count of the cumulative number of streams of the corresponding type
        public long MaxStreams = 0;

        public MaxStreamsFrame() : base()
        {
            this.FrameType = 0x12;
        }

        public override void ReadFrom(FrameBuffer buffer)
        {
            this.MaxStreams = buffer.ReadVarInt();
        }

        /// <summary>
        /// Writes FrameType rather than a constant, so the 0x12 or 0x13 variant survives a decode
        /// followed by a re-encode.
        /// </summary>
        public override void WriteTo(FrameBuffer buffer)
        {
            // Type
            buffer.j(this.FrameType);

            buffer.WriteVarInt(this.MaxStreams);
        }

        public override string ToString()
        {
            string result = "MAX_STREAMS: (MaxStreams: " + this.MaxStreams + ")";

            return result;
        }
    }
}
