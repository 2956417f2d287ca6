/*
 * Builds an STS GetSessionToken GET request. It assembles the query string, passes it to `OqB.b`
 * with the access and secret keys, stores the result with `p.g` and the query with `p.Cg`, and
 * sends it through `F`.
 */
using System;
using System.Data.Common;
namespace dds240O
{
	internal class OeW:OqR
	{
		public override void jj(nX pContext, OWV pConnection)
		{
			this.d("GetSessionToken");
			Y(pContext,pConnection);

			string lQDuration = jd.WL(pConnection.WH("Duration"), 3600 + "");
			string lQMfaSerial = pConnection.WH("MfaSerial");
			string lQMfaToken = pConnection.WH("MfaToken");

			// MFA parameters appear only when non-empty, and each value goes through `jd.WF(...,
			// true)`. With no Duration the string contains `&DurationSeconds=3600`.
			string lQuerystring = p.hx() + "?Action=GetSessionToken" + "&DurationSeconds=" + jd.WF(lQDuration, true) +
				(!jd.tP(lQMfaSerial) ? "&SerialNumber=" + jd.WF(lQMfaSerial, true) : "") +
				(!jd.tP(lQMfaToken) ? "&TokenCode=" + jd.WF(lQMfaToken, true) : "") + 
				"&Version=2011-06-15";

			// The same `lQuerystring` text goes to `OqB.b` and to `p.Cg`.
			string endpoint = OqB.b("sts", pConnection.WH("AccessKey"), pConnection.WH("SecretKey"), O, t, "GET", lQuerystring, "", p.KC());

			p.g(endpoint);
			p.Cg(lQuerystring);

			this.F(p, "GET");
		}
	}
}
