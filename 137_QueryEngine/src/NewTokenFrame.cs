/*
 * Represents a NEW_TOKEN frame of type 7 whose only field is an opaque Token carried with a varint
 * length prefix.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the NewToken frame.
    /// </summary>
    internal sealed class NewTokenFrame : Frame
    {
        /// <summary>
        /// The new NEW_TOKEN token.
        /// </summary>
        public byte[] Token;

        /// <summary>
        /// Initializes the NewToken frame.
        /// </summary>
        public NewTokenFrame()
        {
            this.frameType = 7;
        }

        /// <summary>
        /// Parses the frame from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        public override void Read(QuicBuffer buffer)
        {
            // The varint length is cast to int before the token is requested, so Read and Write
            // agree on the layout of length followed by bytes.
            int length = (int)buffer.ReadVarInt();
            this.Token = buffer.Wv(length);
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            buffer.k(7);
            buffer.WriteLengthPrefixedBytes(this.Token);
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            // Shows both the length and the hex content; Token must be non-null here.
            string str = "NEW_TOKEN: (TokenLen: " + this.Token.Length + ", Token: " + RandomHexUtil.ToHex(this.Token) + ")";
            return str;
        }
    }
}
