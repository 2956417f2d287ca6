/*
 * Reads and writes retry packets, which have no packet number and no protected payload: a long
 * header, a token, and a 16-byte integrity tag at the end.
 */
using System.Text;

namespace DataProvider {
    internal sealed class RetryPacket : LongHeaderPacket {
        /// <summary>
        /// After a read, holds the raw bytes from the header start through the token, which is
        /// everything before the tag.
        /// </summary>
        private byte[] retryPacketBytes = ByteConstants.DefaultKey;
        private byte[] token = ByteConstants.DefaultKey;
        private byte[] integrityTag = ByteConstants.DefaultKey;

        public RetryPacket() {
            HeaderFlags = 240;
        }

        public byte[] GetDestinationConnectionId() {
            return retryPacketBytes;
        }

        public byte[] GetSourceConnectionId() {
            return token;
        }

        public byte[] IsLongHeader() {
            return integrityTag;
        }

        public override void WriteBody(PacketBuffer3 buffer, TlsHandshake handshake) {
            WriteLongHeader(buffer);
            buffer.Append(token);
            buffer.Append(integrityTag);
            EncodedLength = buffer.GetPosition();
        }

        public override void ReadBody(PacketBuffer3 buffer, TlsHandshake handshake) {
            int start = buffer.GetPosition();
            ReadLongHeader(buffer);
            // The token takes everything after the header except the last 16 bytes.
            token = buffer.ReadBytes(buffer.RemainingCount() - 16);
            // Captured before the tag is read, so it holds the header and token exactly as
            // received.
            retryPacketBytes = buffer.GetSegment(start, buffer.GetPosition() - start);
            integrityTag = buffer.ReadRemaining();
            EncodedLength = buffer.GetPosition() - start;
        }

        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append("[RETRY      ] ");
            AppendFrameDescriptions(builder);
            builder.Append(", Token(" + HexUtil.ToHex(token) + ")");
            return builder.ToString();
        }
    }
}
