/*
 * UTF8String element (tag 12) carrying its raw bytes in Content.
 */
namespace QueryRewriting
{
	internal sealed class Asn1Utf8String : Asn1Object
	{
		public Asn1Utf8String()
			: base()
		{
			Tag = 12;
		}

		public override void Encode(Asn1Validator e)
		{
			e.I(Content, Tag);
		}
	}
}
