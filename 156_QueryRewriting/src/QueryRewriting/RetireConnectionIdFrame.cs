/*
 * A RETIRE_CONNECTION_ID frame of type 25 whose only field after the type is a sequence number.
 */
namespace QueryRewriting {
    internal sealed class RetireConnectionIdFrame : Frame {
        public long SequenceNumber;
        public RetireConnectionIdFrame() {
            hmx = 25;
        }
        public override void Parse(PacketWriter reader) {
            SequenceNumber = reader.F();
        }
        public override void Write(PacketWriter writer) {
            writer.CX(25);
            writer.c(SequenceNumber);
        }
        public override string ToString() {
            return "RETIRE_CONN_ID: (PkNum: " + SequenceNumber + ")";
        }
    }
}
