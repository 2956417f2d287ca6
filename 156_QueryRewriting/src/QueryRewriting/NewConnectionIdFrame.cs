/*
 * A NEW_CONNECTION_ID frame of type 24. It holds a sequence number, a retire-prior-to value, a
 * length-prefixed connection ID and a 16-byte stateless reset token, parsed and written in that
 * order.
 */
namespace QueryRewriting {
    internal sealed class NewConnectionIdFrame : Frame {
        public long SequenceNumber;
        public long RetirePriorTo;
        public byte[] ConnectionId;
        public byte[] StatelessResetToken;
        public NewConnectionIdFrame() {
            hmx = 24;
        }
        public override void Parse(PacketWriter reader) {
            SequenceNumber = reader.F();
            RetirePriorTo = reader.F();
            // The ID length is masked to 0–255, while the reset token that follows is a fixed 16
            // bytes.
            int length = reader.O() & 255;
            ConnectionId = reader.CO(length);
            StatelessResetToken = reader.CO(16);
        }
        public override void Write(PacketWriter writer) {
            writer.CX(24);
            writer.c(SequenceNumber);
            writer.c(RetirePriorTo);
            writer.CX(ConnectionId.Length);
            writer.b(ConnectionId);
            writer.b(StatelessResetToken);
        }
        /// <summary>
        /// The stateless reset token is left out of the text.
        /// </summary>
        public override string ToString() {
            object[] parts = new object[7];
            parts[0] = "NEW_CONN_ID: (SeqNum: ";
            parts[1] = SequenceNumber;
            parts[2] = ", RetirePriorTo: ";
            parts[3] = RetirePriorTo;
            parts[4] = ", ConnId: ";
            parts[5] = HexFormatter.ToHexString(ConnectionId);
            parts[6] = ")";
            return string.Concat(parts);
        }
    }
}
