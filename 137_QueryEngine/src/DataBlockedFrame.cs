/*
 * Represents a DATA_BLOCKED frame of type 20 whose only field is the MaxData limit, encoded as one
 * variable-length integer after the type.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the DataBlocked frame.
    /// </summary>
    internal sealed class DataBlockedFrame : Frame
    {
        /// <summary>
        /// The maximum data offset.
        /// </summary>
        public long MaxData;

        /// <summary>
        /// Initializes the dataBlocked frame.
        /// </summary>
        public DataBlockedFrame()
        {
            this.frameType = 20;
        }

        /// <summary>
        /// Initializes the dataBlocked frame.
        /// </summary>
        /// <param name="maxData">The maximum offset of data.</param>
        public DataBlockedFrame(long maxData)
        {
            this.frameType = 20;
            this.MaxData = maxData;
        }

        /// <summary>
        /// Parses the frame from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        public override void Read(QuicBuffer buffer)
        {
            // The body is a single varint, so Read consumes exactly one value.
            this.MaxData = buffer.ReadVarInt();
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            // Mirrors Read: the fixed type 20, then MaxData; a value given to the constructor is
            // written unchanged.
            buffer.k(20);
            buffer.WriteVarInt(this.MaxData);
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            string str = "DATA_BLOCKED: (Maximum Data: " + this.MaxData + ")";
            return str;
        }
    }
}
