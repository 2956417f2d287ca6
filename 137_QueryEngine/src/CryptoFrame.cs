/*
 * Carries a slice of cryptographic handshake data at a given Offset and converts it to and from
 * the type 6 wire layout, which is the offset, a length, then the bytes.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the crypto frame.
    /// </summary>
    internal sealed class CryptoFrame : Frame
    {
        /// <summary>
        /// The offset of crypto stream data.
        /// </summary>
        public long Offset;
        /// <summary>
        /// The cryptographic message data.
        /// </summary>
        public byte[] Data;

        /// <summary>
        /// Initializes the crypto frame.
        /// </summary>
        public CryptoFrame()
        {
            this.frameType = 6;
        }

        /// <summary>
        /// Initializes the crypto frame.
        /// </summary>
        /// <param name="offset">The offset of crypto stream.</param>
        /// <param name="data">The cryptographic data.</param>
        public CryptoFrame(long offset, byte[] data)
        {
            this.frameType = 6;
            this.Offset = offset;
            this.Data = data;
        }

        /// <summary>
        /// Parses the frame from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        public override void Read(QuicBuffer buffer)
        {
            // The field order offset, length, data must match Write; the length is cast to int
            // before it is used.
            this.Offset = buffer.ReadVarInt();
            long length = buffer.ReadVarInt();
            this.Data = buffer.Wv((int)length);
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            buffer.k(6);
            buffer.WriteVarInt(this.Offset);
            // The data goes out length-prefixed, which is the length Read takes before requesting
            // the bytes.
            buffer.WriteLengthPrefixedBytes(this.Data);
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            // ToString reads Data.Length, so Data must be set before the frame is formatted.
            string str = "CRYPTO: (Offset: " + this.Offset + ", Length: " + this.Data.Length + ")";
            return str;
        }
    }
}
