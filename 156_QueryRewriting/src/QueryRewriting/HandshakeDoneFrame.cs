/*
 * A frame with no payload, whose Write emits only its type value 30.
 */
namespace QueryRewriting {
    internal sealed class HandshakeDoneFrame : Frame {
        public HandshakeDoneFrame() {
            hmx = 30;
        }
        public override void Write(PacketWriter writer) {
            writer.CX(30);
        }
        public override string ToString() {
            return "HANDSHAKE_DONE: ";
        }
    }
}
