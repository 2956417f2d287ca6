/*
 * Element that accepts any tag while decoding and then takes on the tag it actually read.
 */
namespace QueryRewriting
{
	internal sealed class Asn1ExplicitTag : Asn1Object
	{
		public Asn1ExplicitTag()
			: base()
		{
			SetValidateTag(false);
		}

		protected internal override void OnDecoded()
		{
			UseReadTag();
		}
	}
}
