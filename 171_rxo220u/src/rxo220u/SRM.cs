using System;

namespace rxo220u
{
	/// <summary>
	/// Implements a Caldera interface to assume a role through the AWS Security Token Service.
	/// </summary>
	internal class SRM : fV
	{
		public string yg()
		{
			string query = "";
			return query;
		}


		public void HQ(cef cxt)
		{
			SB httpProps = new SB(cxt.JQ());
			ct aws = new ct(httpProps);

			// Add the standard S3 HTTP headers and turn off request signing.
			cOA cxProps = cxt.JZ();
			pO.fX(cxProps, SRd.n, SRd.u);
			httpProps.dC(cxProps);

			// URI
			string region;
			string serviceUri;
			if (!pO.YF(SRV.q(cxt.kc("Region"))))
			{
				region = SRV.h(cxt.kc("Region"));
			}
			else
			{
				region = cxt.kc("Region");
			}
			string externalId = cxt.kc("AwsExternalId");

			String roleSessionName;
			roleSessionName = pO.Qf(cxt.kc("_role_session_name"), pO.bb("EvdeFen_" + pO.w(), true));

			serviceUri = "https://sts." + SRV.E(region) + "/?Action=AssumeRole" + "&DurationSeconds=" + (!pO.YF(cxt.kc("Duration")) ? pO.YL(cxt.kc("Duration")) : (3600.ToString())) + (!pO.YF(externalId) ? "&ExternalId=" + pO.bb(externalId, true) : "") + "&RoleArn=" + pO.bb(cxt.kc("RoleArn"), true) + "&RoleSessionName=" + roleSessionName + (!pO.YF(cxt.kc("MfaSerial")) ? "&SerialNumber=" + pO.bb(cxt.kc("MfaSerial"), true) : "") + (!pO.YF(cxt.kc("MfaToken")) ? "&TokenCode=" + pO.bb(cxt.kc("MfaToken"), true) : "") + "&Version=2011-06-15";

			// Authentication
			AG dateTime = AG.x();
			httpProps.q("x-amz-date", dateTime.sc(""));
			String authorization = SRV.Y("sts", cxt.kc("AccessKey"), cxt.kc("SecretKey"), dateTime, region, "GET", serviceUri, "", httpProps.LN());
			httpProps.dI(authorization);
			httpProps.lx(serviceUri);

			// Security Token
			if (!pO.YF(cxt.kc("SecurityToken")))
			{
				httpProps.q("x-amz-security-token", cxt.kc("SecurityToken"));
			}

			// Obtain the XML response
			string bucketsXml = new SW().E(aws, "GET");

			// Parse the XML response
			Wn xml = new Wn(cxt);
			xml.A(false);
			xml.V(false);
			xml.G(new cut(), "/AssumeRoleResponse/AssumeRoleResult/Credentials", true);
			xml.h(bucketsXml);
			xml.d();
		}
	}

}
