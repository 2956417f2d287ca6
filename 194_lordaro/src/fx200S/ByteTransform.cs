/*
 * Declares one abstract byte-array transform, taking data and a length, for subclasses to
 * implement.
 */
namespace fx200S
{
    internal abstract class ByteTransform
    {
        public abstract byte[] Transform(byte[] data, int length);

        protected ByteTransform()
        {
        }
    }
}
