/*
 * Encodes like an octet string, but with 22, the ASN.1 IA5String tag.
 */
namespace Aggregates
{
	internal sealed class Ia5StringElement : OctetStringElement
	{
		public Ia5StringElement()
		{
			k = 22;
		}
	}
}
