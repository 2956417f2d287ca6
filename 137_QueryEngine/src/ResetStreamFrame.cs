/*
 * Represents a RESET_STREAM frame of type 4 with three varint fields: stream ID, application error
 * code and final size, which Read and Write handle in exactly that order.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the resetStream frame.
    /// </summary>
    internal sealed class ResetStreamFrame : Frame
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
        /// Final size.
        /// </summary>
        public long FinalSize;

        /// <summary>
        /// Initializes the resetStream frame.
        /// </summary>
        public ResetStreamFrame()
        {
            this.frameType = 4;
        }

        /// <summary>
        /// Initializes the resetStream frame.
        /// </summary>
        /// <param name="id">The Stream ID.</param>
        /// <param name="error">The application error code.</param>
        /// <param name="size">The final size.</param>
        public ResetStreamFrame(long id, long error, long size)
        {
            // All three values are stored as given; no range checks happen here.
            this.frameType = 4;
            this.StreamId = id;
            this.AppErrorCode = error;
            this.FinalSize = size;
        }

        /// <summary>
        /// Parses the frame from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        public override void Read(QuicBuffer buffer)
        {
            // The order stream ID, error code, final size must match Write, because nothing on the
            // wire labels the fields.
            this.StreamId = buffer.ReadVarInt();
            this.AppErrorCode = buffer.ReadVarInt();
            this.FinalSize = buffer.ReadVarInt();
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            // The type written is the fixed 4, regardless of frameType.
            buffer.k(4);
            buffer.WriteVarInt(this.StreamId);
            buffer.WriteVarInt(this.AppErrorCode);
            buffer.WriteVarInt(this.FinalSize);
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            // Example: "RESET_STREAM: (StreamId: 8, AppErrorCode: 0, FinalSize: 1024)".
            string str = "RESET_STREAM: (StreamId: " + this.StreamId + ", AppErrorCode: " + this.AppErrorCode + ", FinalSize: " + this.FinalSize + ")";
            return str;
        }
    }
}
