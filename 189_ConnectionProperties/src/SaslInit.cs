/*
 * SASL init frame, descriptor 65, holding the mechanism as a symbol at field 0, the initial
 * response as binary at 1 and the hostname as a string at 2.
 */
namespace ConnectionProperties
{
	internal sealed class SaslInit : DescribedValue
	{
		public SaslInit()
		{
			this.SetDescriptor(DescribedValue.FromULong(65L));
			this.SetFormatCode(192);
		}
		public void SetMechanism(string mechanismname)
		{
			base.SetField(DescribedValue.FromSymbol(mechanismname), 0);
		}
		public void SetInitialResponse(byte[] initialresponse)
		{
			base.SetField(DescribedValue.FromBinary(initialresponse), 1);
		}
		public void SetHostname(string hostname)
		{
			base.SetField(DescribedValue.FromString(hostname), 2);
		}
	}
}
