/*
 * IA5String element (tag 22) that reuses the octet-string handling of its raw content.
 */
namespace QueryRewriting
{
	internal sealed class Asn1Ia5String : Asn1OctetString
	{
		public Asn1Ia5String()
			: base()
		{
			Tag = 22;
		}
	}
}
