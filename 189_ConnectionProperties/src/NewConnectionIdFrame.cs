/*
 * NEW_CONNECTION_ID frame (type 0x18). It holds sequence and retire-prior-to varints, a connection
 * ID preceded by a single length value, and a 16-byte stateless reset token with no length prefix.
 * ReadFrom and WriteTo both follow that order.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class NewConnectionIdFrame : Frame
    {
        // sequence number assigned to the connection ID by the sender.
        public long SequenceNumber = 0;

        // identifies connection IDs that should be retired.
        public long RetirePriorTo = 0;

        // byte array specifying the connection ID
        public byte[] ConnectionId = null;

        // 128-bit stateless reset token for this connection ID
        public byte[] StatelessResetToken = null;

        public NewConnectionIdFrame() : base()
        {
            this.FrameType = 0x18;
        }

        public override void ReadFrom(FrameBuffer buffer)
        {
            this.SequenceNumber = buffer.ReadVarInt();
            this.RetirePriorTo = buffer.ReadVarInt();

            // The length is masked with 0xff, so it is taken as 0..255 rather than as a varint.
            int length = buffer.t() & 0xff;
            this.ConnectionId = buffer.TC(length);
            // Always 16 bytes on read. WriteTo writes whatever StatelessResetToken holds, so it
            // must be 16 bytes to read back.
            this.StatelessResetToken = buffer.TC(16);
        }

        public override void WriteTo(FrameBuffer buffer)
        {
            // Type
            buffer.j(0x18);

            buffer.WriteVarInt(this.SequenceNumber);
            buffer.WriteVarInt(this.RetirePriorTo);

            buffer.j(this.ConnectionId.Length);

            buffer.e(this.ConnectionId);
            buffer.e(this.StatelessResetToken);
        }

        public override string ToString()
        {
            // The reset token is left out of the text.
            string result = "NEW_CONN_ID: (SeqNum: " + this.SequenceNumber + ", RetirePriorTo: " + this.RetirePriorTo + ", ConnId: " + HexFormat.D(this.ConnectionId) + ")";

            return result;
        }
    }
}
