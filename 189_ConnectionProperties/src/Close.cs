/*
 * Close frame, descriptor 24: its error sits at field 0, and Error returns null when that field is
 * absent or null.
 */
namespace ConnectionProperties
{
	internal sealed class Close : DescribedValue
	{
		public void SetError(Error error)
		{
			base.SetField(error, 0);
		}
		public Error Error()
		{
			Error g = ConnectionProperties.Error.FromDescribed(base.GetField(0));
			Error result = g;
			return result;
		}
		public Close()
		{
			this.SetDescriptor(DescribedValue.FromULong(24L));
			this.SetFormatCode(192);
		}
	}
}
