/*
 * Implements Int64Codec by passing each write and read, with its arguments unchanged, to static
 * Sav methods.
 */
namespace fpp220m
{
	internal sealed class AlternateInt64Codec : Int64Codec
	{
		public override void WriteInt64(long value, byte[] buffer, int offset, int length)
		{
			Sav.B(value, buffer, offset, length);
		}
		
		public override long ReadInt64(byte[] buffer, int offset, int length)
		{
			long result = Sav.ct(buffer, offset, length);
			return result;
		}
	}
}
