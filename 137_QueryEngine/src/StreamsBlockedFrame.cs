/*
 * Represents a STREAMS_BLOCKED frame that carries one stream limit, MaxStreams, as a varint after
 * the type.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the StreamsBlocked frame.
    /// </summary>
    internal sealed class StreamsBlockedFrame : Frame
    {
        /// <summary>
        /// The maximum number of streams.
        /// </summary>
        public long MaxStreams;

        /// <summary>
        /// Initializes the StreamsBlock frame.
        /// </summary>
        public StreamsBlockedFrame()
        {
            this.frameType = 22;
        }

        /// <summary>
        /// Parses the frame from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        public override void Read(QuicBuffer buffer)
        {
            // The body is a single varint, read directly into MaxStreams.
            this.MaxStreams = buffer.ReadVarInt();
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            // Always writes type 22, whatever frameType holds.
            buffer.k(22);
            buffer.WriteVarInt(this.MaxStreams);
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            // "Bidirectional" prints true only when frameType is 22.
            string str = "STREAMS_BLOCKED: (MaxStreams: " + this.MaxStreams + ", Bidirectional: " + (frameType == 22) + ")";
            return str;
        }
    }
}
