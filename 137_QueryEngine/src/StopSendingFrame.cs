/*
 * Represents a STOP_SENDING frame of type 5 with two varints, the stream ID and an application
 * error code, in the same order for Read and Write.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the stopSending frame.
    /// </summary>
    internal sealed class StopSendingFrame : Frame
    {
        /// <summary>
        /// Stream ID.
        /// </summary>
        public long StreamId;
        /// <summary>
        /// Application error code.
        /// </summary>
        public long AppErrorCode;

        /// <summary>
        /// Initializes the stopSending frame.
        /// </summary>
        public StopSendingFrame()
        {
            this.frameType = 5;
        }

        /// <summary>
        /// Initializes the stopSending frame.
        /// </summary>
        /// <param name="id">The stream ID.</param>
        /// <param name="error">The application error code.</param>
        public StopSendingFrame(long id, long error)
        {
            // Both fields are stored as given; no range checks happen here.
            this.frameType = 5;
            this.StreamId = id;
            this.AppErrorCode = error;
        }

        /// <summary>
        /// Parses the frame from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        public override void Read(QuicBuffer buffer)
        {
            // The stream ID comes first, then the error code; Write emits them in the same order.
            this.StreamId = buffer.ReadVarInt();
            this.AppErrorCode = buffer.ReadVarInt();
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            // Writes the fixed type 5 rather than this.frameType.
            buffer.k(5);
            buffer.WriteVarInt(this.StreamId);
            buffer.WriteVarInt(this.AppErrorCode);
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            // Example: "STOP_SENDING: (StreamId: 4, AppErrorCode: 256)".
            string str = "STOP_SENDING: (StreamId: " + this.StreamId + ", AppErrorCode: " + this.AppErrorCode + ")";
            return str;
        }
    }
}
