/*
 * A ByteStream target whose WriteBytes calls go into a private ByteBuffer2. PerMessageDeflateCodec
 * hands it to its Deflater and reads it back with GetBytes after each compression step. Once
 * CloseStream has been called, any further write throws IOException.
 */
namespace ConnectionProperties
{
    internal sealed class DeflateOutputSink : ByteStream
    {
        public override void WriteBytes(byte[] data, int offset, int count)
        {
            if (closed)
            {
                throw new System.IO.IOException("Output stream was already closed.");
            }
            buffer.V(data, offset, count);
        }

        public override void CloseStream()
        {
            closed = true;
        }

        public byte[] GetBytes()
        {
            byte[] bytes = buffer.X();
            buffer.y();
            return bytes;
        }

        private ByteBuffer2 buffer = new ByteBuffer2();
        private bool closed = false;
    }
}
