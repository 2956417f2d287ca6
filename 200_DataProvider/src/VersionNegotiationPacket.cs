/*
 * Reads and writes version negotiation packets, whose body after the long header is a list of
 * 32-bit versions with no packet number or protection.
 */
using System.Text;

namespace DataProvider {
    internal sealed class VersionNegotiationPacket : LongHeaderPacket {
        private long[] supportedVersions = new long[0];

        public override void WriteBody(PacketBuffer3 buffer, TlsHandshake handshake) {
            WriteLongHeader(buffer);
            for (int i = 0; i < supportedVersions.Length; i++) {
                buffer.WriteUInt32(supportedVersions[i]);
            }

            EncodedLength = buffer.GetPosition();
        }

        public override void ReadBody(PacketBuffer3 buffer, TlsHandshake handshake) {
            ReadLongHeader(buffer);
            // Takes as many whole 4-byte versions as remain; up to three trailing bytes stay
            // unread.
            supportedVersions = new long[buffer.RemainingCount() / 4];
            for (int i = 0; i < supportedVersions.Length; i++) {
                // Masked so each version stays unsigned.
                supportedVersions[i] = buffer.ReadInt32() & 4294967295L;
            }

            EncodedLength = buffer.GetPosition();
        }

        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append("[VERSION_NEG] ");
            AppendFrameDescriptions(builder);
            builder.Append(", SupportedVers(");
            for (int i = 0; i < supportedVersions.Length; i++) {
                builder.Append(i > 0 ? ", " : "");
                builder.Append(StringHelper.Oz(supportedVersions[i], 4));
            }

            builder.Append(")");
            return builder.ToString();
        }
    }
}
