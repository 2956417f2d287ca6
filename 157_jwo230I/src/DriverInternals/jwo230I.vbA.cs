/*
 * Wraps a byte array with a long position that starts at zero.
 */
namespace DriverInternals
{
	internal sealed class ByteBlock
	{
		public byte[] Data = null;

		public long Position = 0L;

		internal ByteBlock(byte[] data)
		{
			Data = data;
		}
	}
}
