/*
 * BIT STRING element (tag 3); its first content byte holds the count of unused bits.
 */
namespace QueryRewriting
{
	internal sealed class Asn1BitString : Asn1Object
	{
		public Asn1BitString()
		{
			Tag = 3;
		}

		public Asn1BitString(byte[] e)
		{
			Tag = 3;
			Content = e;
		}

		public override void Encode(Asn1Validator e)
		{
			// Encoding rejects empty content and a leading unused-bits value above 7.
			if (Content == null || Content.Length == 0 || Content[0] > 7)
			{
				throw new PgpException(445, "Error encoding.");
			}
			e.I(Content, Tag);
		}
	}
}
