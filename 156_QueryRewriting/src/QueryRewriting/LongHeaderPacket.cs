/*
 * Holds the header logic shared by long-header packets: the first byte, a 32-bit version and two
 * length-prefixed connection IDs. ReadHeader and WriteHeader use the same field order. Subclasses
 * call them before handling their own token, body or payload protection. AppendHeader renders the
 * version and both IDs for ToString.
 */
using System.Text;
namespace QueryRewriting {
    internal class LongHeaderPacket : QuicPacket {
        public new byte[] GetFrames() {
            return SourceConnectionId;
        }
        public byte[] GetDestinationConnectionId() {
            return DestinationConnectionId;
        }
        public void SetVersion(long version) {
            Version = version;
        }
        public void SetSourceConnectionId(byte[] connectionId) {
            SourceConnectionId = connectionId;
        }
        public void SetDestinationConnectionId(byte[] connectionId) {
            DestinationConnectionId = connectionId;
        }
        protected internal void ReadHeader(PacketWriter buffer) {
            HeaderFlags = buffer.O() & 255;
            // Masking keeps the version unsigned inside the long field.
            Version = buffer.V() & 4294967295L;
            int length = buffer.O() & 255;
            // A zero length stores the shared default CryptoSettings.a, the same value the fields
            // start with, instead of reading bytes.
            if (length == 0) {
                DestinationConnectionId = CryptoSettings.a;
            } else {
                DestinationConnectionId = buffer.CO(length);
            }
            length = buffer.O() & 255;
            if (length == 0) {
                SourceConnectionId = CryptoSettings.a;
            } else {
                SourceConnectionId = buffer.CO(length);
            }
        }
        protected internal void WriteHeader(PacketWriter buffer) {
            buffer.CX(HeaderFlags);
            buffer.CF(Version);
            // Each ID is preceded by its length, which ReadHeader masks with 255, so an ID longer
            // than 255 bytes would not read back.
            buffer.CX(DestinationConnectionId.Length);
            buffer.b(DestinationConnectionId);
            buffer.CX(SourceConnectionId.Length);
            buffer.b(SourceConnectionId);
        }
        protected internal void AppendHeader(StringBuilder builder) {
            string[] parts = new string[7];
            parts[0] = "Ver(0x";
            parts[1] = StringHelper2.GQ(Version, 4);
            parts[2] = "), Src(";
            parts[3] = HexFormatter.ToHexString(SourceConnectionId);
            parts[4] = "), Dest(";
            parts[5] = HexFormatter.ToHexString(DestinationConnectionId);
            parts[6] = ")";
            builder.Append(string.Concat(parts));
        }
        protected internal long Version = 0L;
        protected internal byte[] DestinationConnectionId = CryptoSettings.a;
        protected internal byte[] SourceConnectionId = CryptoSettings.a;
    }
}
