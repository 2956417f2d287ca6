/*
 * Abstract base whose subclasses turn a byte array and count into a byte array.
 */
namespace QueryRewriting
{
	internal abstract class ByteTransform
	{
		public abstract byte[] Transform(byte[] data, int count);
	}
}
