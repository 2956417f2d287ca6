/*
 * Adds the long-header fields shared by the initial, handshake, 0-RTT, retry and version
 * negotiation packets: a 32-bit version and destination and source connection IDs. ReadLongHeader
 * and WriteLongHeader use one layout, so a header written here reads back to the same fields. The
 * layout is the flags byte, the version, then each ID as a one-byte length followed by its bytes.
 */
using System.Text;

namespace DataProvider {
    internal class LongHeaderPacket : QuicPacket {
        public byte[] GetSourceConnectionId() {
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

        protected internal void ReadLongHeader(PacketBuffer3 buffer) {
            HeaderFlags = buffer.ReadByte() & 255;
            // Masked so the 32-bit version stays unsigned in the long.
            Version = buffer.ReadInt32() & 4294967295L;
            int length = buffer.ReadByte() & 255;
            // A zero length reads no bytes and falls back to ByteConstants.DefaultKey.
            if (length == 0) {
                DestinationConnectionId = ByteConstants.DefaultKey;
            }
            else {
                DestinationConnectionId = buffer.ReadBytes(length);
            }

            length = buffer.ReadByte() & 255;
            if (length == 0) {
                SourceConnectionId = ByteConstants.DefaultKey;
            }
            else {
                SourceConnectionId = buffer.ReadBytes(length);
            }
        }

        protected internal void WriteLongHeader(PacketBuffer3 buffer) {
            buffer.WriteByteValue(HeaderFlags);
            buffer.WriteUInt32(Version);
            // Each ID is preceded by its length in one byte, matching what ReadLongHeader expects.
            buffer.WriteByteValue(DestinationConnectionId.Length);
            buffer.Append(DestinationConnectionId);
            buffer.WriteByteValue(SourceConnectionId.Length);
            buffer.Append(SourceConnectionId);
        }

        protected internal void AppendFrameDescriptions(StringBuilder builder) {
            // Describes the version and both connection IDs in hex.
            builder.Append("Ver(0x" + StringHelper.Oz(Version, 4)
                + "), Src(" + HexUtil.ToHex(SourceConnectionId)
                + "), Dest(" + HexUtil.ToHex(DestinationConnectionId) + ")");
        }

        protected internal long Version = 0L;
        protected internal byte[] DestinationConnectionId = ByteConstants.DefaultKey;
        protected internal byte[] SourceConnectionId = ByteConstants.DefaultKey;
    }
}
