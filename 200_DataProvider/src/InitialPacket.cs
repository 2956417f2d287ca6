/*
 * Reads and writes initial packets, which carry a length-prefixed token between the long header
 * and the protected payload. They are written with the client initial keys and read with the
 * server initial keys.
 */
using System.Text;

namespace DataProvider {
    internal sealed class InitialPacket : LongHeaderPacket {
        public void SetToken(byte[] token) {
            this.token = token;
        }

        /// <summary>
        /// Holds ByteConstants.DefaultKey until SetToken or ReadBody replaces it.
        /// </summary>
        private byte[] token = ByteConstants.DefaultKey;

        public InitialPacket() {
            // 192 sets only the top two bits, the pattern ReadPacket maps to this class.
            HeaderFlags = 192;
        }

        public override int GetTypeCode() {
            return 0;
        }

        public override void WriteBody(PacketBuffer3 buffer, TlsHandshake handshake) {
            int start = buffer.GetPosition();
            WriteLongHeader(buffer);
            buffer.WriteLengthPrefixed(token);
            WriteProtectedPacket(buffer, start, handshake.GetClientInitialKeys());
            EncodedLength = buffer.GetPosition() - start;
        }

        public override void ReadBody(PacketBuffer3 buffer, TlsHandshake handshake) {
            int start = buffer.GetPosition();
            ReadLongHeader(buffer);
            long tokenLength = buffer.ReadVarInt();
            // The varint is checked against the unread bytes before the cast to int, so a negative
            // or oversized length throws instead of reading past the data.
            if (tokenLength < 0L || tokenLength > buffer.RemainingCount()) {
                throw new ArchiveException("Invalid token length: " + tokenLength);
            }

            token = buffer.ReadBytes((int) tokenLength);
            ReadProtectedPayload(buffer, start, handshake.GetServerInitialKeys());
            EncodedLength = buffer.GetPosition() - start;
        }

        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append("[INITIAL    ] ");
            AppendFrameDescriptions(builder);
            builder.Append(", Token(" + HexUtil.ToHex(token) + ")");
            builder.Append(", PkNum(" + PacketNumber + ")");
            base.AppendFrameDescriptions(builder);
            return builder.ToString();
        }
    }
}
