/*
 * Reads and writes 0-RTT packets, laid out like handshake packets but written with the handshake's
 * initial keys and read with its active keys.
 */
using System.Text;

namespace DataProvider {
    internal sealed class ZeroRttPacket : LongHeaderPacket {
        public ZeroRttPacket() {
            // 208 sets the top two bits plus bit 0x10, the pattern ReadPacket maps to this class.
            HeaderFlags = 208;
        }

        public override int GetTypeCode() {
            return 2;
        }

        public override void WriteBody(PacketBuffer3 buffer, TlsHandshake handshake) {
            int start = buffer.GetPosition();
            WriteLongHeader(buffer);
            WriteProtectedPacket(buffer, start, handshake.GetInitialKeys());
            EncodedLength = buffer.GetPosition() - start;
        }

        public override void ReadBody(PacketBuffer3 buffer, TlsHandshake handshake) {
            int start = buffer.GetPosition();
            ReadLongHeader(buffer);
            ReadProtectedPayload(buffer, start, handshake.GetActiveKeys());
            EncodedLength = buffer.GetPosition() - start;
        }

        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append("[0-RTT      ] ");
            AppendFrameDescriptions(builder);
            builder.Append(", PkNum(" + PacketNumber + ")");
            base.AppendFrameDescriptions(builder);
            return builder.ToString();
        }
    }
}
