/*
 * Reads and writes handshake packets: a long header and then a length-prefixed protected payload,
 * written with the client handshake keys and read with the server handshake keys.
 */
using System;
using System.Text;

namespace DataProvider {
    internal sealed class HandshakePacket : LongHeaderPacket {
        public HandshakePacket() {
            // 224 sets only the top three bits; the packet-number length bits are added when the
            // packet is written.
            HeaderFlags = 224;
        }

        public override int GetTypeCode() {
            return 1;
        }

        public override void WriteBody(PacketBuffer3 buffer, TlsHandshake handshake) {
            int start = buffer.GetPosition();
            WriteLongHeader(buffer);
            WriteProtectedPacket(buffer, start, handshake.GetClientHandshakeKeys());
            EncodedLength = buffer.GetPosition() - start;
        }

        public override void ReadBody(PacketBuffer3 buffer, TlsHandshake handshake) {
            int start = buffer.GetPosition();
            ReadLongHeader(buffer);
            try {
                // Keys are derived after the header is parsed and before the payload, which needs
                // the server handshake keys; any failure is rethrown as ArchiveException.
                handshake.DeriveHandshakeKeys();
            }
            catch (Exception e) {
                throw new ArchiveException("Failed to compute handshake keys: " + ArchiveException.A(e));
            }

            ReadProtectedPayload(buffer, start, handshake.GetServerHandshakeKeys());
            EncodedLength = buffer.GetPosition() - start;
        }

        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append("[HANDSHAKE  ] ");
            AppendFrameDescriptions(builder);
            builder.Append(", PkNum(" + PacketNumber + ")");
            base.AppendFrameDescriptions(builder);
            return builder.ToString();
        }
    }
}
