/*
 * Exposes a PullInputStream over the given channel as a ByteStream.
 */
namespace Compression
{
	internal sealed class PullReader : ByteStream
	{
		public PullReader(IPgpEvents channel) : base(new PullInputStream(channel))
		{
		}
	}
}
