using System;

namespace rxo220u
{
	/// <summary>
	/// Implements a Caldera interface to get a session token from the AWS Security Token Service.
	/// </summary>
	internal class SRI : fV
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

			serviceUri = "https://sts." + SRV.E(region) + "/?Action=GetSessionToken" + "&DurationSeconds=" + (!pO.YF(cxt.kc("Duration")) ? pO.YL(cxt.kc("Duration")) : (3600.ToString())) + (!pO.YF(cxt.kc("MfaSerial")) ? "&SerialNumber=" + pO.bb(cxt.kc("MfaSerial"), true) : "") + (!pO.YF(cxt.kc("MfaToken")) ? "&TokenCode=" + pO.bb(cxt.kc("MfaToken"), true) : "") + "&Version=2011-06-15";

			// Authentication
			AG dateTime = AG.x();
			httpProps.q("x-amz-date", dateTime.sc(""));
			String authorization = SRV.Y("sts", cxt.kc("AccessKey"), cxt.kc("SecretKey"), dateTime, region, "GET", serviceUri, "", httpProps.LN());
			httpProps.dI(authorization);
			httpProps.lx(serviceUri);

			// Obtain the XML response
			string bucketsXml = new SW().E(aws, "GET");

			// Parse the XML response
			Wn xml = new Wn(cxt);
			xml.A(false);
			xml.V(false);
			xml.G(new cut(), "/GetSessionTokenResponse/GetSessionTokenResult/Credentials", true);
			xml.h(bucketsXml);
			xml.d();

	
		}
	}

}
