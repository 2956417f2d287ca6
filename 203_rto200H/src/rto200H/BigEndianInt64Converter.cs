/*
 * Fulfils Int64Converter by forwarding each read and write, with buffer, offset and count
 * unchanged, to JXJ.
 */
namespace rto200H
{
	internal sealed class BigEndianInt64Converter : Int64Converter
	{
		public override long ReadInt64(byte[] buffer, int offset, int count)
		{
			long result = JXJ.Vd(buffer, offset, count);
			return result;
		}

		public override void WriteInt64(long value, byte[] buffer, int offset, int count)
		{
			JXJ.o(value, buffer, offset, count);
		}
	}
}
