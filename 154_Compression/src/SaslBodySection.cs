/*
 * Wraps the section with number 116 and picks the format before each encoding: 193 while oo()
 * yields at most 255 bytes, and 209 above that.
 */
namespace Compression
{
	internal sealed class SaslBodySection : AmqpValue
	{
		public SaslBodySection()
		{
			this.m(AmqpValue.l(116L));
			this.T(193);
		}

		public override byte[] Encode()
		{
			byte[] array = this.oo();
			this.T((array.Length <= 255) ? 193 : 209);
			byte[] result = base.Encode();
			return result;
		}
	}
}
