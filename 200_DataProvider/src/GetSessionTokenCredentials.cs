/*
 * Calls STS GetSessionToken with a SigV4-signed GET and passes the request to the base class's
 * AssumeRole. SerialNumber and TokenCode are added only when StringUtil.vO is false for them. The
 * query keeps its parameters in alphabetical order.
 */
using System;
using EvdeFen.ODBCm;

namespace DataProvider {
		class GetSessionTokenCredentials : StsCredentialsBase {
		public override void ExecuteRequest(ConnectionContext connection, AttributeCollection2 properties) {
			SetRootElementName("GetSessionToken");
			this.Initialize(connection, properties);
			var durationSeconds = StringUtil.tQ(properties.Lf("Duration"), "" + 3600);
			var serialNumber = properties.Lf("MfaSerial");
			var tokenCode = properties.Lf("MfaToken");

			var url = Request.GetUrl() + "?Action=GetSessionToken&DurationSeconds=" + StringUtil.UU(durationSeconds, true) + (!StringUtil.vO(serialNumber) ? "&SerialNumber=" + StringUtil.UU(serialNumber, true) : "") + (!StringUtil.vO(tokenCode) ? "&TokenCode=" + StringUtil.UU(tokenCode, true) : "") + "&Version=2011-06-15";
			// The signature covers this exact URL, so the URL must not change before it is sent.
			var authenticationHeader = SigV4Signer.BuildAuthorizationHeader("sts", properties.Lf("AccessKey"), properties.Lf("SecretKey"), RequestTime, Region, "GET", url, "", Request.GetHeaders());
			Request.SetAuthorization(authenticationHeader);
			Request.SetUrl(url);

			this.AssumeRole(Request, "GET", null, null, true);
		}
	}
}
