/*
 * Represents a PATH_CHALLENGE frame of type 26 that carries 8 bytes of Data, read and written
 * without a length prefix.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the PathChallenge frame.
    /// </summary>
    internal sealed class PathChallengeFrame : Frame
    {
        /// <summary>
        /// The Data of the PathChallenge.
        /// </summary>
        public byte[] Data;

        /// <summary>
        /// Initializes the PathChallenge frame.
        /// </summary>
        public PathChallengeFrame()
        {
            this.frameType = 26;
        }

        /// <summary>
        /// Parses the frame from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        public override void Read(QuicBuffer buffer)
        {
            // The size is fixed at 8, so no length appears on the wire.
            this.Data = buffer.Wv(8);
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            buffer.k(26);
            // Data is written as-is; it must hold exactly 8 bytes for the fixed-size read on the
            // other side to line up with the next frame.
            buffer.x(this.Data);
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            string str = "PATH_CHALLENGE: (Data: " + RandomHexUtil.ToHex(this.Data) + ")";
            return str;
        }
    }
}
