/*
 * Target terminus, descriptor 41, with address stored as a string at field 0 and durability as an
 * unsigned integer at 1.
 */
namespace ConnectionProperties
{
	internal sealed class Target : DescribedValue
	{
		public Target()
		{
			this.SetDescriptor(DescribedValue.FromULong(41L));
			this.SetFormatCode(192);
		}
		public void SetAddress(string address)
		{
			base.SetField(DescribedValue.FromString(address), 0);
		}
		public void SetDurable(long durability)
		{
			base.SetField(DescribedValue.FromUInt(durability), 1);
		}
	}
}
