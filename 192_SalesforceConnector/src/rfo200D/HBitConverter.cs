/*
 * Concrete EndianBitConverter forwarding to kqA.o and kqA.YP; MemBuffer's cM returns this type.
 */
namespace rfo200D
{
	internal sealed class HBitConverter : EndianBitConverter
	{
		public override void NG(long value, byte[] buffer, int offset, int count)
		{
			kqA.o(value, buffer, offset, count);
		}

		public override long fk(byte[] buffer, int offset, int count)
		{
			// Result comes straight from kqA.YP, with no added checks.
			long flags = kqA.YP(buffer, offset, count);
			return flags;
		}
	}
}
