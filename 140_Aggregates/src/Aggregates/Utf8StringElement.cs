/*
 * Writes the gas bytes through P as an octet string does, but with 12, the UTF8String tag.
 */
namespace Aggregates
{
	internal sealed class Utf8StringElement : Asn1Element
	{
		public Utf8StringElement()
		{
			k = 12;
		}

		public override void Encode(Asn1Writer outStream)
		{
			outStream.P(gas, k);
		}
	}
}
