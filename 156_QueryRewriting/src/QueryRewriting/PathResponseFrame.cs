/*
 * A PATH_RESPONSE frame of type 27 whose Parse always takes 8 data bytes. Write emits Data as
 * stored, so only an 8-byte Data reads back the same.
 */
namespace QueryRewriting {
    internal sealed class PathResponseFrame : Frame {
        public byte[] Data;
        public PathResponseFrame() {
            hmx = 27;
        }
        public override void Parse(PacketWriter reader) {
            Data = reader.CO(8);
        }
        public override void Write(PacketWriter writer) {
            writer.CX(27);
            writer.b(Data);
        }
        public override string ToString() {
            return "PATH_RESPONSE: (Data: " + HexFormatter.ToHexString(Data) + ")";
        }
    }
}
