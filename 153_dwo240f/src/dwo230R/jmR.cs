/*
 * Calls the AWS STS GetSessionToken action with a signed GET request and turns the Credentials
 * element of the XML reply into output. It follows the same build, sign and send sequence as the
 * AssumeRole operation, without the role, external id, session name or security-token inputs.
 */
using System;
using MelmeTro;

namespace dwo230R {
	internal class jmR : RSBOperation
	{
		public string Info()
		{
			string @in = "";
			return @in;
		}

		public void Exec(RSBContext oRSBContext)
		{
			jO httpProps = new jO(oRSBContext.GetInputItem(), Wa.Qb(oRSBContext));
			jQ conn = new jQ(httpProps);
			RSBItem defObject = oRSBContext.CreateItem();
			KK.mK(defObject, jIv.r, jIv.d);
			httpProps.Vd(defObject);

			string region;
			if (!KK.aG(jmN.E(oRSBContext.GetInput("Region"))))
			{
				region = jmN.o(oRSBContext.GetInput("Region"));
			}
			else
			{
				region = oRSBContext.GetInput("Region");
			}

			// DurationSeconds falls back to 3600 when KK.aG holds for the Duration input; the MFA
			// parameters are added only when their inputs fail that check.
			string request = "https://sts."
				+ jmN.I(region)
				+ "/?Action=GetSessionToken&DurationSeconds=" + (!KK.aG(oRSBContext.GetInput("Duration")) ? KK.@as(oRSBContext.GetInput("Duration")) : (3600 + ""))
				+ (!KK.aG(oRSBContext.GetInput("MfaSerial")) ? "&SerialNumber=" + KK.at(oRSBContext.GetInput("MfaSerial"), true) : "")
				+ (!KK.aG(oRSBContext.GetInput("MfaToken")) ? "&TokenCode=" + KK.at(oRSBContext.GetInput("MfaToken"), true) : "")
				+ "&Version=2011-06-15";

			dK date = dK.p();
			httpProps.C("x-amz-date", date.yn(""));

			string auth = jmN.x("sts",
				oRSBContext.GetInput("AccessKey"),
				oRSBContext.GetInput("SecretKey"),
				date,
				region,
				"GET",
				request,
				"",
				httpProps.mU());

			httpProps.X(auth);
			httpProps.FW(request);

			string @in = new js().X(conn, "GET");

			GZ xt = new GZ(oRSBContext);
			xt.ha(false);
			xt.ht(false);
			xt.E(new jNy(), "/GetSessionTokenResponse/GetSessionTokenResult/Credentials", true);
			xt.Y(@in);
			xt.C();
		}
	}
}
