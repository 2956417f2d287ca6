/*
 * Detach frame, descriptor 22: the handle is at field 0, the closed flag at field 1 and the error
 * at field 2, with Error returning null when absent.
 */
namespace ConnectionProperties
{
	internal sealed class Detach : DescribedValue
	{
		public long Handle()
		{
			long g = base.ReadUInt(base.GetField(0), 0L);
			long result = g;
			return result;
		}
		public Error Error()
		{
			Error g = ConnectionProperties.Error.FromDescribed(base.GetField(2));
			Error result = g;
			return result;
		}
		public void SetHandle(long handle)
		{
			base.SetField(DescribedValue.FromUInt(handle), 0);
		}
		public void SetClosed(bool closed)
		{
			base.SetField(DescribedValue.FromBool(closed), 1);
		}
		public Detach()
		{
			this.SetDescriptor(DescribedValue.FromULong(22L));
			this.SetFormatCode(192);
		}
	}
}
