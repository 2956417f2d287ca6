/*
 * Represents a PING frame of type 1, which has no fields: Write emits only the type and ToString
 * returns a fixed label.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the ping frame.
    /// </summary>
    internal sealed class PingFrame : Frame
    {
        /// <summary>
        /// Initializes the ping frame.
        /// </summary>
        public PingFrame()
        {
            this.frameType = 1;
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            // Nothing else is written after the type.
            buffer.k(1);
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            string str = "PING:";
            return str;
        }
    }
}
