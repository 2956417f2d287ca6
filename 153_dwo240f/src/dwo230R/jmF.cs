/*
 * Calls the AWS STS AssumeRole action with a signed GET request built from the operation's inputs,
 * then turns the Credentials element of the XML reply into output. Exec builds the query URL and
 * stamps the x-amz-date header. It signs with jmN.x over that date, the region and the headers
 * from httpProps.mU(), then puts the signature and URL on the httpProps that conn was built from
 * before the request is sent.
 */
using System;
using MelmeTro;

namespace dwo230R {
	internal class jmF : RSBOperation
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

			string awsExternalId = oRSBContext.GetInput("AwsExternalId");

			string sessionName = KK.Rx(oRSBContext.GetInput("_role_session_name"), KK.at("EvdeFen_" + KK.M(), true));

			// DurationSeconds falls back to 3600 when KK.aG holds for the Duration input;
			// ExternalId, SerialNumber and TokenCode are appended only when their inputs fail that
			// check.
			string request = "https://sts." 
				+ jmN.I(region) 
				+ "/?Action=AssumeRole&DurationSeconds=" + (!KK.aG(oRSBContext.GetInput("Duration")) ? KK.@as(oRSBContext.GetInput("Duration")) : (3600 + ""))
				+ (!KK.aG(awsExternalId) ? "&ExternalId=" + KK.at(awsExternalId, true) : "")
				+ "&RoleArn=" + KK.at(oRSBContext.GetInput("RoleArn"), true) 
				+ "&RoleSessionName=" + sessionName 
				+ (!KK.aG(oRSBContext.GetInput("MfaSerial")) ? "&SerialNumber=" + KK.at(oRSBContext.GetInput("MfaSerial"), true) : "")
				+ (!KK.aG(oRSBContext.GetInput("MfaToken")) ? "&TokenCode=" + KK.at(oRSBContext.GetInput("MfaToken"), true) : "")
				+ "&Version=2011-06-15";

			dK date = dK.p();
			// The same date object feeds this header and jmN.x, so the header and signature agree;
			// the header is set before httpProps.mU() is read for signing.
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

			if (!KK.aG(oRSBContext.GetInput("SecurityToken")))
			{
				httpProps.C("x-amz-security-token", oRSBContext.GetInput("SecurityToken"));
			}

			string @in = new js().X(conn, "GET");

			GZ xt = new GZ(oRSBContext);
			xt.ha(false);
			xt.ht(false);
			xt.E(new jNy(), "/AssumeRoleResponse/AssumeRoleResult/Credentials", true);
			xt.Y(@in);
			xt.C();
		}
	}
}
