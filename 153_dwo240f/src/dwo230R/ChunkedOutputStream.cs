/*
 * Adapts a chunk writer to stream writes: each write becomes a non-final chunk, and closing sends
 * an empty final chunk, then may release the writer.
 */
namespace dwo230R {
    using System;
    using System.Security.Cryptography.X509Certificates;
    using System.Net.Security;

    internal sealed class ChunkedOutputStream : OutputStreamBase {
        private ChunkWriter writer;
        private bool releaseWriterOnClose = false;
        public ChunkedOutputStream ( ChunkWriter writer, bool releaseWriterOnClose) {
            this.writer = writer;
            this.releaseWriterOnClose = releaseWriterOnClose;
        }
        public override void WriteByte(Int32 value) {
            // The cast keeps the low eight bits, so 300 is written as 44.
            this.Write(new Byte[] { (Byte)value }, 0, 1);
        }
        public override void Write(byte[] buffer, int offset, int count) {
            writer.WriteChunk(buffer, offset, count, false);
        }
        public override void Close() {
            // Failures are rethrown as StreamWriteException, and the finally block still releases
            // the writer when this last write throws.
            try {
                writer.WriteChunk(ByteArrays.Empty, 0, 0, true);
            } catch (Exception e) {
                throw new StreamWriteException(e);
            } finally {
                if (releaseWriterOnClose) writer.Release();
            }
        }
    }
}
