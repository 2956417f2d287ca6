/*
 * Represents a RETIRE_CONNECTION_ID frame of type 25 whose single field, a varint, is the
 * SequenceNumber of the connection ID being retired.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the RetireConnectionId frame.
    /// </summary>
    internal sealed class RetireConnectionIdFrame : Frame
    {
        /// <summary>
        /// Sequence Number.
        /// </summary>
        public long SequenceNumber;

        /// <summary>
        /// Initializes the RetireConnectionId frame.
        /// </summary>
        public RetireConnectionIdFrame()
        {
            this.frameType = 25;
        }

        /// <summary>
        /// Parses the frame from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        public override void Read(QuicBuffer buffer)
        {
            // The body is one varint, read directly into SequenceNumber.
            this.SequenceNumber = buffer.ReadVarInt();
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            // Writes the fixed type 25, then the sequence number, the same single field Read
            // expects.
            buffer.k(25);
            buffer.WriteVarInt(this.SequenceNumber);
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            // The text labels the sequence number as "PkNum".
            string str = "RETIRE_CONN_ID: (PkNum: " + this.SequenceNumber + ")";
            return str;
        }
    }
}
