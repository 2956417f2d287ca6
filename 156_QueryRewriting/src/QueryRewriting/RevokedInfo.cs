/*
 * Revocation details: a time and an optional reason read from a [0] element. Reason stays -1 when
 * the reason is absent.
 */
namespace QueryRewriting
{
	internal sealed class RevokedInfo
	{
		public string RevocationTime = "";
		public int Reason = -1;

		/// <summary>
		/// The caller passes in the tag it already saw, so this reads the element under whatever
		/// tag the caller chose.
		/// </summary>
		public void Decode(Asn1Parser d, int e)
		{
			d.ExpectTag(e);
			RevocationTime = d.ReadGeneralizedTimeString();
			if (d.HasMoreChildren())
			{
				d.ExpectTag(0xA0);
				this.Reason = d.ReadInteger();
				d.EndElement();
			}
			d.EndElement();
		}
	}
}
