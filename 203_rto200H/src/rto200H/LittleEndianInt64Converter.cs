/*
 * Fulfils Int64Converter like BigEndianInt64Converter, but forwards reads to JXJ.Z and writes to
 * JXJ.y, arguments unchanged.
 */
namespace rto200H
{
	internal sealed class LittleEndianInt64Converter : Int64Converter
	{
		public override long ReadInt64(byte[] buffer, int offset, int count)
		{
			long result = JXJ.Z(buffer, offset, count);
			return result;
		}

		public override void WriteInt64(long value, byte[] buffer, int offset, int count)
		{
			JXJ.y(value, buffer, offset, count);
		}
	}
}
