/*
 * Represents a MAX_STREAM_DATA frame of type 17: a stream ID followed by that stream's data limit,
 * both varints, which Read and Write handle in the same order.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the MaxStreamData frame.
    /// </summary>
    internal sealed class MaxStreamDataFrame : Frame
    {
        /// <summary>
        /// The ID of stream.
        /// </summary>
        public long StreamId;
        /// <summary>
        /// The data offset of stream.
        /// </summary>
        public long MaxStreamData;

        /// <summary>
        /// Initializes the MaxStreamData frame.
        /// </summary>
        public MaxStreamDataFrame()
        {
            this.frameType = 17;
        }

        /// <summary>
        /// Initializes the MaxStreamData frame.
        /// </summary>
        /// <param name="id">The ID of the stream.</param>
        /// <param name="maxData">The data offset.</param>
        public MaxStreamDataFrame(long id, long maxData)
        {
            this.frameType = 17;
            this.StreamId = id;
            this.MaxStreamData = maxData;
        }

        /// <summary>
        /// Parses the frame from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        public override void Read(QuicBuffer buffer)
        {
            // The stream ID comes before the limit; because both are unlabeled varints, swapping
            // the two reads would silently mix up the fields.
            this.StreamId = buffer.ReadVarInt();
            this.MaxStreamData = buffer.ReadVarInt();
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            // Writes the fixed type 17, then the two fields in the order Read expects.
            buffer.k(17);
            buffer.WriteVarInt(this.StreamId);
            buffer.WriteVarInt(this.MaxStreamData);
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            // Example output: "MAX_STREAM_DATA: (StreamID: 4, MaxStreamData: 65536)".
            string str = "MAX_STREAM_DATA: (StreamID: " + this.StreamId + ", MaxStreamData: " + this.MaxStreamData + ")";
            return str;
        }
    }
}
