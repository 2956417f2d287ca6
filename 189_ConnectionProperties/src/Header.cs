/*
 * Header section with descriptor 112 and format code 192; no fields are set here.
 */
namespace ConnectionProperties
{
	internal sealed class Header : DescribedValue
	{
		public Header()
		{
			this.SetDescriptor(DescribedValue.FromULong(112L));
			this.SetFormatCode(192);
		}
	}
}
