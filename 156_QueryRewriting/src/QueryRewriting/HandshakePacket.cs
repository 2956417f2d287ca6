/*
 * A long-header packet in packet-number space 1. Writes are sealed with the client handshake keys
 * and reads are opened with the server handshake keys. The type bits in the first byte depend on
 * the version, matching the mapping in QuicPacket.ParsePacket.
 */
using System;
using System.Text;
namespace QueryRewriting {
    internal sealed class HandshakePacket : LongHeaderPacket {
        public HandshakePacket(long version) {
            HeaderFlags = version == 1798521807L ? 240 : 224;
            SetVersion(version);
        }
        public override int PacketNumberSpace() {
            return 1;
        }
        public override void WriteBody(PacketWriter buffer, TlsSession session) {
            int start = buffer.c();
            WriteHeader(buffer);
            EncryptAndWrite(buffer, start, session.GetClientHandshakeKeys());
            PacketLength = buffer.c() - start;
        }
        public override void ReadBody(PacketWriter buffer, TlsSession session) {
            int start = buffer.c();
            ReadHeader(buffer);
            try {
                // Keys are derived after the header is read and before the payload is opened. Any
                // failure is rethrown as PgpException carrying the cause's text.
                session.DeriveHandshakeKeys();
            } catch (Exception ex) {
                throw new PgpException("Failed to compute handshake keys: " + PgpException.D(ex));
            }
            ParsePayload(buffer, start, session.GetServerHandshakeKeys());
            PacketLength = buffer.c() - start;
        }
        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append("[HANDSHAKE  ] ");
            AppendHeader(builder);
            builder.Append(", PkNum(" + PacketNumber + ")");
            AppendFrames(builder);
            return builder.ToString();
        }
    }
}
