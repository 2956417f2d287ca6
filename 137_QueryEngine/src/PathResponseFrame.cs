/*
 * Represents a PATH_RESPONSE frame of type 27 whose body is 8 bytes of Data with no length prefix,
 * the same layout as PathChallengeFrame.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the PathResponse frame.
    /// </summary>
    internal sealed class PathResponseFrame : Frame
    {
        /// <summary>
        /// The Path Response Data.
        /// </summary>
        public byte[] Data;

        /// <summary>
        /// Initializes the PathResponse frame.
        /// </summary>
        public PathResponseFrame()
        {
            this.frameType = 27;
        }

        /// <summary>
        /// Parses the frame from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        public override void Read(QuicBuffer buffer)
        {
            // Exactly 8 bytes are requested, matching the fixed body size.
            this.Data = buffer.Wv(8);
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            buffer.k(27);
            // No length precedes Data, so anything other than 8 bytes would shift the parsing of
            // the frames that follow.
            buffer.x(this.Data);
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            string str = "PATH_RESPONSE: (Data: " + RandomHexUtil.ToHex(this.Data) + ")";
            return str;
        }
    }
}
