/*
 * Represents a MAX_STREAMS frame holding a single stream count, MaxStreams, encoded as a varint
 * after the type.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the MaxStreams frame.
    /// </summary>
    internal sealed class MaxStreamsFrame : Frame
    {
        /// <summary>
        /// The maximum number of streams.
        /// </summary>
        public long MaxStreams;

        /// <summary>
        /// Initializes MaxStreams frame.
        /// </summary>
        public MaxStreamsFrame()
        {
            // 18 is only the default; Write echoes whatever value frameType holds.
            this.frameType = 18;
        }

        /// <summary>
        /// Parses the frame from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        public override void Read(QuicBuffer buffer)
        {
            this.MaxStreams = buffer.ReadVarInt();
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            // Unlike most frames here, the written type is this.frameType, so a value set after
            // construction is kept on the wire.
            buffer.k(this.frameType);
            buffer.WriteVarInt(this.MaxStreams);
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            string str = "MAX_STREAMS: (MaxStreams: " + this.MaxStreams + ")";
            return str;
        }
    }
}
