/*
 * Meets the integer-byte converter contract by passing every write to rHA.B and every read to
 * rHA.vI, with arguments unchanged.
 */
namespace ceo200D
{
	internal sealed class AlternateIntegerByteConverter : IntegerByteConverter
	{
		public override void Write(long value, byte[] buffer, int offset, int count)
		{
			rHA.B(value, buffer, offset, count);
		}

		public override long Read(byte[] buffer, int offset, int count)
		{
			var num = rHA.vI(buffer, offset, count);
			return num;
		}
	}
}
