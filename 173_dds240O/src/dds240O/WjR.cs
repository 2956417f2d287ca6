/*
 * Adapts a WAU writer to the dmg stream shape: bytes go to writer.B with a false flag, and zq ends
 * the stream by sending an empty range with a true flag.
 */
using System;
namespace dds240O {
    internal sealed class WjR : dmg {
        private WAU writer;
        private bool closeWriter = false;
        public WjR(WAU writer, bool closeWriter) {
            this.writer = writer;
            this.closeWriter = closeWriter;
        }
        public override void fe(int value) {
            WjR stream = this;
            // Casting keeps only the low 8 bits, so 300 is written as 44.
            byte[] buffer = new byte[1];
            buffer[0] = (byte)value;
            stream.DH(buffer, 0, 1);
        }
        public override void DH(byte[] buffer, int offset, int count) {
            this.writer.B(buffer, offset, count, false);
        }
        public override void zq() {
            try {
                try {
                    this.writer.B(Ozk.I, 0, 0, true);
                } catch (System.Exception ex) {
                    // Any failure from the final B call is rethrown wrapped in WIk.
                    throw new WIk(ex);
                }
            } finally {
                // Runs even when B throws, calling gg only if the constructor received closeWriter
                // as true.
                bool keepWriter = !this.closeWriter;
                if (!keepWriter) {
                    this.writer.gg();
                }
            }
        }
    }
}
