/*
 * Exposes a PushOutputStream over the given channel as a ByteStream.
 */
namespace Compression
{
	internal sealed class PushWriter : ByteStream
	{
		public PushWriter(IPgpEvents channel) : base(new PushOutputStream(channel))
		{
		}
	}
}
