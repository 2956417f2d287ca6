/*
 * A PATH_CHALLENGE frame of type 26 whose Parse always takes 8 data bytes. Write emits Data as
 * stored, so only an 8-byte Data reads back the same.
 */
namespace QueryRewriting {
    internal sealed class PathChallengeFrame : Frame {
        public byte[] Data;
        public PathChallengeFrame() {
            hmx = 26;
        }
        public override void Parse(PacketWriter reader) {
            Data = reader.CO(8);
        }
        public override void Write(PacketWriter writer) {
            writer.CX(26);
            writer.b(Data);
        }
        public override string ToString() {
            return "PATH_CHALLENGE: (Data: " + HexFormatter.ToHexString(Data) + ")";
        }
    }
}
