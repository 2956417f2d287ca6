/*
 * EncoderValue subclass whose constructors pass straight to the base class, while its static
 * constructor registers the PacketCodec resource resolver.
 */
namespace Codec
{
    internal sealed class StreamBuffer : EncoderValue
    {
        public StreamBuffer()
        {
        }

        public StreamBuffer(byte[] data)
              : base(data)
        {
        }

        static StreamBuffer()
        {
            PacketCodec.RegisterResourceResolver();
        }
    }
}
