/*
 * Concrete EndianBitConverter whose two overrides pass their arguments unchanged to static methods
 * on kqA.
 */
namespace rfo200D
{
	internal sealed class BigEBitConverter : EndianBitConverter
	{
		public override void NG(long value, byte[] buffer, int offset, int count)
		{
			kqA.L(value, buffer, offset, count);
		}

		public override long fk(byte[] buffer, int offset, int count)
		{
			// Result comes straight from kqA.Ye, with no added checks.
			long flags = kqA.Ye(buffer, offset, count);
			return flags;
		}
	}
}
