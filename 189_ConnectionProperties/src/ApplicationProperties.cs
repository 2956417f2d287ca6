/*
 * Encodes the descriptor-116 application-properties section, measuring the value first to pick
 * format code 193 for up to 255 bytes, else 209.
 */
namespace ConnectionProperties
{
	internal sealed class ApplicationProperties : DescribedValue
	{
		public override byte[] Encode()
		{
			byte[] array = this.EncodeValue();
			this.SetFormatCode((array.Length <= 255) ? 193 : 209);
			byte[] result = base.Encode();
			return result;
		}
		public ApplicationProperties()
		{
			this.SetDescriptor(DescribedValue.FromULong(116L));
			this.SetFormatCode(193);
		}
	}
}
