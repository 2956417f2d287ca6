/*
 * A 0-RTT long-header packet that shares packet-number space 2 with short-header packets. Its type
 * bits depend on the version, as in ParsePacket, and each direction takes a 0-RTT key set from the
 * session.
 */
using System.Text;
namespace QueryRewriting {
    internal sealed class ZeroRttPacket : LongHeaderPacket {
        public ZeroRttPacket(long version) {
            HeaderFlags = version == 1798521807L ? 224 : 208;
            SetVersion(version);
        }
        public override int PacketNumberSpace() {
            return 2;
        }
        public override void WriteBody(PacketWriter buffer, TlsSession session) {
            int start = buffer.c();
            WriteHeader(buffer);
            EncryptAndWrite(buffer, start, session.GetZeroRttReadKeys());
            PacketLength = buffer.c() - start;
        }
        public override void ReadBody(PacketWriter buffer, TlsSession session) {
            int start = buffer.c();
            ReadHeader(buffer);
            ParsePayload(buffer, start, session.GetZeroRttWriteKeys());
            PacketLength = buffer.c() - start;
        }
        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append("[0-RTT      ] ");
            AppendHeader(builder);
            builder.Append(", PkNum(" + PacketNumber + ")");
            AppendFrames(builder);
            return builder.ToString();
        }
    }
}
