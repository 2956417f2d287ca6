/*
 * A version negotiation packet: a long header followed by a list of 32-bit versions, with no
 * packet number or protection. ParsePacket picks it when the version after the first byte is 0.
 */
using System.Text;
namespace QueryRewriting {
    internal sealed class VersionNegotiationPacket : LongHeaderPacket {
        private long[] supportedVersions = new long[0];
        public VersionNegotiationPacket() {
        }
        public new long[] GetFrames() {
            return supportedVersions;
        }
        public override void WriteBody(PacketWriter buffer, TlsSession session) {
            WriteHeader(buffer);
            for (int i = 0; i < supportedVersions.Length; i++) {
                buffer.CF(supportedVersions[i]);
            }
            PacketLength = buffer.c();
        }
        public override void ReadBody(PacketWriter buffer, TlsSession session) {
            ReadHeader(buffer);
            // The count is ((BitBuffer)buffer).F() divided by 4, so trailing bytes short of a full
            // entry are ignored; for example, 10 gives 2 versions. Each version is masked to stay
            // unsigned.
            supportedVersions = new long[((BitBuffer)buffer).F() / 4];
            for (int i = 0; i < supportedVersions.Length; i++) {
                supportedVersions[i] = buffer.V() & 4294967295L;
            }
            PacketLength = buffer.c();
        }
        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append("[VERSION_NEG] ");
            AppendHeader(builder);
            builder.Append(", SupportedVers(");
            for (int i = 0; i < supportedVersions.Length; i++) {
                builder.Append(i > 0 ? ", " : "");
                builder.Append(StringHelper2.GQ(supportedVersions[i], 4));
            }
            builder.Append(")");
            return builder.ToString();
        }
    }
}
