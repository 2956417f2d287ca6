/*
 * Holds an offset, an optional payload and a bias. Assign sets the bias to 6, and WithShift
 * returns a copy whose bias is raised by the shift, leaving this cursor unchanged.
 */
namespace SapHanaConnector {
    internal sealed class PacketCursor {
        public int Offset;
        public byte[] Payload;
        public int Bias;
        public void SetOffset(int offset) {
            Offset = offset;
            Payload = null;
        }
        public void Assign(int offset, byte[] payload) {
            Offset = offset;
            Payload = payload;
            Bias = 6;
        }
        public PacketCursor WithShift(int shift) {
            PacketCursor cursor = new PacketCursor();
            cursor.Offset = Offset;
            cursor.Payload = Payload;
            cursor.Bias = shift + Bias;
            return cursor;
        }
        public PacketCursor() {
        }
    }
}
