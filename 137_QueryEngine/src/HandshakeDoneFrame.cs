/*
 * Represents the field-less HANDSHAKE_DONE frame of type 30: Write emits only the type and
 * ToString returns a fixed label.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the HandshakeDone frame.
    /// </summary>
    internal sealed class HandshakeDoneFrame : Frame
    {
        /// <summary>
        /// Initializes the HandshakeDone frame.
        /// </summary>
        public HandshakeDoneFrame()
        {
            this.frameType = 30;
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            // No fields follow the type, so nothing else is written.
            buffer.k(30);
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            string str;
            str = "HANDSHAKE_DONE: ";
            return str;
        }
    }
}
