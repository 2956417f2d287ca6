/*
 * Implements Int64Codec like AlternateInt64Codec, but writes and reads go to a different pair of
 * Sav methods.
 */
namespace fpp220m
{
	internal sealed class PrimaryInt64Codec : Int64Codec
	{
		public override void WriteInt64(long value, byte[] buffer, int offset, int length)
		{
			Sav.M(value, buffer, offset, length);
		}
		
		public override long ReadInt64(byte[] buffer, int offset, int length)
		{
			long result = Sav.cN(buffer, offset, length);
			return result;
		}
	}
}
