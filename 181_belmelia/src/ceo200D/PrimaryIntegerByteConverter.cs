/*
 * Meets the same converter contract, passing every write to rHA.w and every read to rHA.vv, with
 * arguments unchanged.
 */
namespace ceo200D
{
	internal sealed class PrimaryIntegerByteConverter : IntegerByteConverter
	{
		public override void Write(long value, byte[] buffer, int offset, int count)
		{
			rHA.w(value, buffer, offset, count);
		}

		public override long Read(byte[] buffer, int offset, int count)
		{
			var num = rHA.vv(buffer, offset, count);
			return num;
		}
	}
}
