using System;

namespace Compression
{
    // Output stream that forwards written bytes to a chunk sink and signals
    // the final chunk when it is closed.
    internal sealed class ChunkWriter : ByteStream
    {
        private ChunkSink sink;

        private bool closeSink = false;

        // Creates a writer over the given sink; when closeSink is set,
        // closing the writer also closes the sink.
        public ChunkWriter(ChunkSink a, bool d)
        {
            sink = a;
            closeSink = d;
        }

        public override void WriteByte(int a)
        {
            ChunkWriter writer = this;
            // Only the low 8 bits of the int are kept.
            byte[] array = new byte[1] { (byte)a };
            writer.Write(array, 0, 1);
        }

        public override void Write(byte[] a, int d, int e)
        {
            sink.WriteChunk(a, d, e, false);
        }

        public override void Close()
        {
            try
            {
                // Zero-length chunk flagged final marks end of data for the sink; ordinary writes
                // always pass false, so this is the only final chunk.
                sink.WriteChunk(ByteDefaults.EmptyBuffer, 0, 0, true);
            }
            catch (Exception ex)
            {
                throw new PgpException(ex);
            }
            finally
            {
                // Runs in finally, so the sink is closed even when the final chunk fails and a
                // PgpException is thrown.
                if (closeSink)
                {
                    sink.Close();
                }
            }
        }
    }
}
