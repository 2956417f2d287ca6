/*
 * Exposes LZR's LZ4 frame decoding unchanged; constructing one reads and checks the frame header
 * immediately.
 */
namespace esp230y
{
	internal sealed class LZq : LZR
	{
		public LZq(fGL a)
			: base(a)
		{
		}
	}
}
