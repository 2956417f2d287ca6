/*
 * Holds the five fixed fields of a frame header in public fields that the getters return
 * unchanged. EventResponse uses GetVersion to choose how a schema change is read.
 */
using fensato;

namespace fensato {
    internal class FrameHeader {
        public byte Version;
        public byte Flags;
        public short Stream;
        public byte Opcode;
        public int Length;
        public FrameHeader(byte version, byte flags, short stream, byte opcode, int length) {
            Version = version;
            Flags = flags;
            Stream = stream;
            Opcode = opcode;
            Length = length;
        }
        public byte GetVersion() {
            return Version;
        }
        public byte GetFlags() {
            return Flags;
        }
        public short GetStream() {
            return Stream;
        }
        public byte GetOpcode() {
            return Opcode;
        }
    }
}
