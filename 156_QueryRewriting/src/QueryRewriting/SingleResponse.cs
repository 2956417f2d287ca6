/*
 * Per-certificate status entry: a certificate id, a status choice, a this-update time, and
 * optional next-update time and extensions.
 */
namespace QueryRewriting
{
	internal sealed class SingleResponse
	{
		public int CertStatus;
		public CertIdentifier CertId = new CertIdentifier();
		public string ThisUpdate = "";
		public string NextUpdate = null;
		public System.Collections.Generic.List<ExtensionItem> Extensions = null;
		public RevokedInfo Revocation = null;

		public void Decode(Asn1Parser d)
		{
			d.BeginSequence();
			CertId.Decode(d);
			int e = d.ReadTag();
			// The status comes from the tag: 0x80 gives 0, 0xA1 (with revocation details) gives 1,
			// and 0x82 gives 2; any other tag throws.
			if (e == 128)
			{
				d.ExpectTag(e);
				d.EndElement();
				CertStatus = 0;
			}
			else if (e == 161)
			{
				CertStatus = 1;
				Revocation = new RevokedInfo();
				Revocation.Decode(d, e);
			}
			else if (e == 130)
			{
				d.ExpectTag(e);
				d.EndElement();
				CertStatus = 2;
			}
			else
			{
				throw new PgpException(446, "Unsupported CertStatus type " + e);
			}
			ThisUpdate = d.ReadGeneralizedTimeString();
			// NextUpdate and Extensions stay null unless their tagged elements follow.
			if (d.HasMoreChildren())
			{
				e = d.ReadTag();
				if (e == 160)
				{
					d.ExpectTag(e);
					NextUpdate = d.ReadGeneralizedTimeString();
					d.EndElement();
				}
				// The tag is read again only if more children remain. When the [0] branch was
				// absent, e still holds the tag read above, so a lone [1] element is found either
				// way.
				if (d.HasMoreChildren())
				{
					e = d.ReadTag();
				}
				if (e == 161)
				{
					d.ExpectTag(e);
					Extensions = new System.Collections.Generic.List<ExtensionItem>();
					ExtensionItem.S(d, Extensions);
					d.EndElement();
				}
			}
			d.EndSequence();
		}
	}
}
