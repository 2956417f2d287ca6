/*
 * End frame, descriptor 23, exposing only its error at field 0, or null when that field is absent
 * or null.
 */
namespace ConnectionProperties
{
	internal sealed class End2 : DescribedValue
	{
		public Error Error()
		{
			Error g = ConnectionProperties.Error.FromDescribed(base.GetField(0));
			Error result = g;
			return result;
		}
		public End2()
		{
			this.SetDescriptor(DescribedValue.FromULong(23L));
			this.SetFormatCode(192);
		}
	}
}
