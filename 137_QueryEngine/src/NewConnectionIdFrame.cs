/*
 * Represents a NEW_CONNECTION_ID frame of type 24. Its fields are a sequence number,
 * retire-prior-to, a length-prefixed connection ID and a fixed 16-byte stateless reset token, read
 * and written in that order.
 */
namespace QueryEngine
{
    /// <summary>
    /// This class handles the NewConnectionId frame.
    /// </summary>
    internal sealed class NewConnectionIdFrame : Frame
    {
        /// <summary>
        /// My Sequence Number.
        /// </summary>
        public long SequenceNumber;
        /// <summary>
        /// Retire Prior To.
        /// </summary>
        public long RetirePriorTo;
        /// <summary>
        /// New Destination Connection ID.
        /// </summary>
        public byte[] ConnectionId;
        /// <summary>
        /// Stateless Reset Token.
        /// </summary>
        public byte[] StatelessResetToken;

        /// <summary>
        /// Initializes the NewConnectionId frame.
        /// </summary>
        public NewConnectionIdFrame()
        {
            this.frameType = 24;
        }

        /// <summary>
        /// Parses the frame from given buffer.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        public override void Read(QuicBuffer buffer)
        {
            this.SequenceNumber = buffer.ReadVarInt();
            this.RetirePriorTo = buffer.ReadVarInt();
            // The ID length is a single byte masked to 0..255, not a varint like the other fields.
            int length = buffer.B() & 255;
            this.ConnectionId = buffer.Wv(length);
            // The token has no length prefix; exactly 16 bytes are requested.
            this.StatelessResetToken = buffer.Wv(16);
        }

        /// <summary>
        /// Encodes with given buffer.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        public override void Write(QuicBuffer buffer)
        {
            buffer.k(24);
            buffer.WriteVarInt(this.SequenceNumber);
            buffer.WriteVarInt(this.RetirePriorTo);
            // The ID length is passed to buffer.k before the ID bytes, mirroring the one-byte
            // length Read expects. StatelessResetToken is emitted with no length, so it must hold
            // 16 bytes for Read to line up.
            buffer.k(this.ConnectionId.Length);
            buffer.x(this.ConnectionId);
            buffer.x(this.StatelessResetToken);
        }

        /// <summary>
        /// Gets a string that formats the information about this frame.
        /// </summary>
        public override string ToString()
        {
            // The reset token is left out of the text form.
            string str = "NEW_CONN_ID: (SeqNum: " + this.SequenceNumber + ", RetirePriorTo: " + this.RetirePriorTo + ", ConnId: "
                + RandomHexUtil.ToHex(this.ConnectionId) + ")";
            return str;
        }
    }
}
