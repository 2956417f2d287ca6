/*
 * NULL element (tag 5) whose content must be empty.
 */
namespace QueryRewriting
{
	internal sealed class Asn1Null : Asn1Object
	{
		public Asn1Null()
			: base()
		{
			Tag = 5;
		}

		public override void Encode(Asn1Validator e)
		{
			e.MS(Tag);
		}

		protected internal override int DecodePrimitive(byte[] e, int g)
		{
			int h;
			// Any content at all makes the NULL malformed; otherwise no bytes are consumed and the
			// offset comes back unchanged.
			if (ContentLength != 0)
			{
				throw new PgpException(446, "Error decoding: malformed NULL.");
			}
			h = g;
			return h;
		}
	}
}
