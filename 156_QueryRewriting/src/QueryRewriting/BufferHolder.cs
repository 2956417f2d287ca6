/*
 * Wraps one ByteBuffer, built with its default 256-byte capacity, in an internal field.
 */
namespace QueryRewriting
{
    internal class BufferHolder
    {
        internal ByteBuffer buffer = new ByteBuffer();
        public BufferHolder()
        {
            this.buffer = new ByteBuffer();
        }
    }
}
