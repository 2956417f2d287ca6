/*
 * Builds an STS AssumeRole GET request from connection properties, adding an external id and MFA
 * fields when present. It passes the query string and keys to `OqB.b`, stores the result with
 * `p.g`, and sends it through `F`.
 */
using System;
using System.Data.Common;
namespace dds240O
{
	internal class Oeg:OqR
	{
		public override void jj(nX pContext, OWV pConnection)
		{
			this.d("AssumeRole");
			Y(pContext,pConnection);

			string lQExternalId = pConnection.WH("AwsExternalId");

			string lQRoleSessionName =  OqR.h(pConnection);

			string lQDuration = jd.WL(pConnection.WH("Duration"), 3600 + "");
			string lQMfaSerial = pConnection.WH("MfaSerial");
			string lQMfaToken = pConnection.WH("MfaToken");

			// Parameter names run in alphabetical order. Optional parameters are left out entirely
			// when empty rather than sent blank.
			string lQuerystring = p.hx() + "?Action=AssumeRole" + "&DurationSeconds=" + jd.WF(lQDuration, true) + 
									(!jd.tP(lQExternalId) ? "&ExternalId=" + jd.WF(lQExternalId, true) : "") +
									"&RoleArn=" + jd.WF(pConnection.WH("RoleARN"), true) + 
									"&RoleSessionName=" + jd.WF(lQRoleSessionName, true) +
									(!jd.tP(lQMfaSerial) ? "&SerialNumber=" + jd.WF(lQMfaSerial, true) : "") +
									(!jd.tP(lQMfaToken) ? "&TokenCode=" + jd.WF(lQMfaToken, true) : "") + 
									"&Version=2011-06-15";

			string endpoint = OqB.b("sts", pConnection.WH("AccessKey"), pConnection.WH("SecretKey"), O, t, "GET", lQuerystring, "", p.KC());

			p.g(endpoint);
			p.Cg(lQuerystring);

			// The security token header is added only when `SecurityToken` is set, after `OqB.b`
			// has run.
			if (!jd.tP(pConnection.WH("SecurityToken"))) {
				p.k("x-amz-security-token", pConnection.WH("SecurityToken"));
			}

			this.F(p, "GET");
		}
	}
}
