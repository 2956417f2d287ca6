/*
 * Represents a STREAM_DATA_BLOCKED frame of type 21: a stream ID and the stream data limit at
 * which sending was blocked, both varints.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the StreamDataBlocked frame.
    /// </summary>
    internal sealed class StreamDataBlockedFrame : Frame
    {
        /// <summary>
        /// Streawm Id.
        /// </summary>
        public long StreamId;
        /// <summary>
        /// The maximum data offset.
        /// </summary>
        public long MaxStreamData;

        /// <summary>
        /// Initializes the streamDataBlocked frame.
        /// </summary>
        public StreamDataBlockedFrame()
        {
            this.frameType = 21;
        }

        /// <summary>
        /// Initializes the streamDataBlocked frame.
        /// </summary>
        /// <param name="id">The stream ID.</param>
        /// <param name="maxData">The data offset.</param>
        public StreamDataBlockedFrame(long id, long maxData)
        {
            // Holds the same field pair as MaxStreamDataFrame, but under type 21.
            this.frameType = 21;
            this.StreamId = id;
            this.MaxStreamData = maxData;
        }

        /// <summary>
        /// Parses the frame from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        public override void Read(QuicBuffer buffer)
        {
            // The stream ID comes before the limit; both are unlabeled varints, so only their
            // order tells them apart.
            this.StreamId = buffer.ReadVarInt();
            this.MaxStreamData = buffer.ReadVarInt();
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            // Writes the fixed type 21, then the two fields in the order Read uses.
            buffer.k(21);
            buffer.WriteVarInt(this.StreamId);
            buffer.WriteVarInt(this.MaxStreamData);
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            // Example: "STREAM_DATA_BLOCKED: (StreamID: 0, MaxStreamData: 4096)".
            string str = "STREAM_DATA_BLOCKED: (StreamID: " + this.StreamId + ", MaxStreamData: " + this.MaxStreamData + ")";
            return str;
        }
    }
}
