/*
 * A Retry packet: after the long header come a token and a trailing 16-byte integrity tag, with no
 * packet number or payload protection. Reading also keeps the bytes from the packet start up to
 * the tag in packetBytes.
 */
using System.Text;
namespace QueryRewriting {
    internal sealed class RetryPacket : LongHeaderPacket {
        private byte[] packetBytes = CryptoSettings.a;
        private byte[] token = CryptoSettings.a;
        private byte[] integrityTag = CryptoSettings.a;
        public RetryPacket(long version) {
            HeaderFlags = version == 1798521807L ? 192 : 240;
            SetVersion(version);
        }
        public new byte[] GetPacketNumber() {
            return packetBytes;
        }
        public new byte[] GetPacketLength() {
            return token;
        }
        public byte[] GetIntegrityTag() {
            return integrityTag;
        }
        public override void WriteBody(PacketWriter buffer, TlsSession session) {
            WriteHeader(buffer);
            buffer.b(token);
            buffer.b(integrityTag);
            PacketLength = buffer.c();
        }
        public override void ReadBody(PacketWriter buffer, TlsSession session) {
            int start = buffer.c();
            ReadHeader(buffer);
            // Everything after the header except the final 16 bytes is the token, and the tag is
            // taken separately afterwards.
            token = buffer.CO(((BitBuffer)buffer).F() - 16);
            packetBytes = buffer.D(start, buffer.c() - start);
            integrityTag = buffer.q();
            PacketLength = buffer.c() - start;
        }
        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append("[RETRY      ] ");
            AppendHeader(builder);
            builder.Append(", Token(" + HexFormatter.ToHexString(token) + ")");
            return builder.ToString();
        }
    }
}
