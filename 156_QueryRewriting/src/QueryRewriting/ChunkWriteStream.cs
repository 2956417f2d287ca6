/*
 * Passes written bytes on to an envelope processor with a false flag, then on Close makes one
 * zero-length call with a true flag before optionally calling the processor's wm.
 */
namespace QueryRewriting {
    internal sealed class ChunkWriteStream : CmsContent {
        private CmsEnvelopeProcessor processor;
        private bool closeProcessor = false;
        public ChunkWriteStream(CmsEnvelopeProcessor envelopeProcessor, bool closeOnDispose) {
            processor = envelopeProcessor;
            closeProcessor = closeOnDispose;
        }
        public override void WriteByte(int value) {
            ChunkWriteStream self = this;
            // Wraps the single byte in a one-byte array so it takes the same path as Write.
            byte[] buffer = new byte[1];
            buffer[0] = (byte)value;
            self.Write(buffer, 0, 1);
        }
        public override void Write(byte[] buffer, int offset, int count) {
            processor.F(buffer, offset, count, false);
        }
        public override void Close() {
            try {
                try {
                    // The only call made with true, and it passes zero bytes.
                    processor.F(CryptoSettings.a, 0, 0, true);
                } catch (System.Exception ex) {
                    throw new PgpException(ex);
                }
            } finally {
                // Because this is in finally, wm runs whenever closeOnDispose was true, even if
                // the last call threw.
                bool keepOpen = !closeProcessor;
                if (!keepOpen) {
                    processor.wm();
                }
            }
        }
    }
}
