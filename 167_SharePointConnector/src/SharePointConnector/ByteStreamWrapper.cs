/*
 * Adapts a ChunkWriter to OutputStream, forwarding each write with a false flag and, on close,
 * making a zero-length call with a true flag.
 */
namespace SharePointConnector {
    using System;

    internal sealed class ByteStreamWrapper : OutputStream {
        private ChunkWriter writer;
        private bool closeWriter = false;

        public ByteStreamWrapper(ChunkWriter a, bool b) {
            writer = a;
            closeWriter = b;
        }

        public override void WriteByte(int a) {
            // The byte cast keeps only the low eight bits, so 300 becomes 44.
            Write(new byte[] { (byte)a }, 0, 1);
        }

        public override void Write(byte[] a, int b, int c) {
            writer.f(a, b, c, false);
        }

        public override void Close() {
            try {
                // Failures are wrapped in StreamException, and the finally block still calls fx
                // when closeWriter is set.
                writer.f(ByteArrays.edj, 0, 0, true);
            } catch (Exception ex) {
                throw new StreamException(ex);
            } finally {
                if (closeWriter) writer.fx();
            }
        }
    }
}
