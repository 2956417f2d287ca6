/*
 * A long-header packet in packet-number space 0 that carries a token between the header and the
 * protected payload. Writes are sealed with the client initial keys and reads are opened with the
 * server initial keys. Its type bits depend on the version, as in QuicPacket.ParsePacket.
 */
using System.Text;
namespace QueryRewriting {
    internal sealed class InitialPacket : LongHeaderPacket {
        private byte[] token = CryptoSettings.a;
        public void SetToken(byte[] value) {
            token = value;
        }
        public InitialPacket(long version) {
            HeaderFlags = version == 1798521807L ? 208 : 192;
            SetVersion(version);
        }
        public override int PacketNumberSpace() {
            return 0;
        }
        public override void WriteBody(PacketWriter buffer, TlsSession session) {
            int start = buffer.c();
            WriteHeader(buffer);
            // The token goes after the connection IDs and before the length, which is the same
            // order ReadBody expects.
            buffer.J(token);
            EncryptAndWrite(buffer, start, session.GetClientInitialKeys());
            PacketLength = buffer.c() - start;
        }
        public override void ReadBody(PacketWriter buffer, TlsSession session) {
            int start = buffer.c();
            ReadHeader(buffer);
            long tokenLength = buffer.F();
            // Negative lengths or lengths above ((BitBuffer)buffer).F() are rejected before the
            // cast to int.
            if (tokenLength < 0L || tokenLength > ((BitBuffer)buffer).F()) {
                throw new PgpException("Invalid token length: " + tokenLength);
            }
            token = buffer.CO((int)tokenLength);
            ParsePayload(buffer, start, session.GetServerInitialKeys());
            PacketLength = buffer.c() - start;
        }
        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append("[INITIAL    ] ");
            AppendHeader(builder);
            builder.Append(", Token(" + HexFormatter.ToHexString(token) + ")");
            builder.Append(", PkNum(" + PacketNumber + ")");
            AppendFrames(builder);
            return builder.ToString();
        }
    }
}
