/*
 * Wraps a typed response: an OID naming the type and an octet string whose content is parsed as
 * OcspResponseData.
 */
using System;

namespace QueryRewriting
{
	internal sealed class ResponseBytes
	{
		public string ResponseType = "";
		public OcspResponseData Response = new OcspResponseData();

		public void Decode(Asn1Parser d)
		{
			d.BeginSequence();
			ResponseType = d.ReadOid();
			// Only this one response type is accepted; any other OID throws before the payload is
			// read.
			if (ResponseType.Equals("1.3.6.1.5.5.7.48.1.1"))
			{
				d.ExpectTag(4);
				Response.Decode(d);
				d.EndElement();
			}
			else
			{
				throw new PgpException(446, "Unsupported OCSP response type: " + ResponseType);
			}
			d.EndSequence();
		}
	}
}
