/*
 * Forwards single bytes and byte ranges to a Tvj sink with a false flag. Closing sends an empty
 * write flagged true, wraps any failure in TkU, then closes the sink only if it is owned.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Web;

namespace dds230x {
    internal sealed class TTQ : DQc {
        private Tvj sink;

        private bool closeSink = false;

        public TTQ(Tvj target, bool ownsTarget) {
            sink = target;
            closeSink = ownsTarget;
        }

        public override void Gc(int value) {
            TTQ self = this;
            byte[] buffer = new byte[1];
            // The cast keeps only the low eight bits, so 0x1FF is written as 0xFF.
            buffer[0] = (byte)value;
            self.RT(buffer, 0, 1);
        }

        public override void RT(byte[] buffer, int offset, int count) {
            sink.b(buffer, offset, count, false);
        }

        public override void aa() {
            try {
                try {
                    sink.b(hok.esu, 0, 0, true);
                } catch (System.Exception ex) {
                    throw new TkU(ex);
                }
            } finally {
                // This runs in finally, so an owned sink is closed even when the final write
                // throws.
                bool skipClose = !closeSink;
                if (!skipClose) {
                    sink.bs();
                }
            }
        }
    }
}
