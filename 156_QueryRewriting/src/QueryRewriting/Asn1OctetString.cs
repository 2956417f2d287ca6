/*
 * OCTET STRING element (tag 4) that encodes its raw Content; Asn1Ia5String builds on it.
 */
namespace QueryRewriting
{
	internal class Asn1OctetString : Asn1Object
	{
		public Asn1OctetString()
			: base()
		{
			Tag = 4;
		}

		public Asn1OctetString(byte[] e)
			: base()
		{
			Tag = 4;
			Content = e;
		}

		public override void Encode(Asn1Validator e)
		{
			e.I(Content, Tag);
		}
	}
}
