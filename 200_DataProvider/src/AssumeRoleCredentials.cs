/*
 * Calls the STS AssumeRole action with a SigV4-signed GET and hands the prepared request to the
 * base class's AssumeRole. ExternalId, SerialNumber and TokenCode enter the query only when
 * StringUtil.vO is false for them. The parameters are written in alphabetical order, from Action
 * through Version.
 */
using System;
using EvdeFen.ODBCm;

namespace DataProvider {
		class AssumeRoleCredentials : StsCredentialsBase {
		public override void ExecuteRequest(ConnectionContext connection, AttributeCollection2 properties) {
			SetRootElementName("AssumeRole");
			this.Initialize(connection, properties);
			var externalId = properties.Lf("AwsExternalId");
			var roleSessionName = StsCredentialsBase.GetRoleSessionName(properties);
			var durationSeconds = StringUtil.tQ(properties.Lf("Duration"), "" + 3600);
			var serialNumber = properties.Lf("MfaSerial");
			var tokenCode = properties.Lf("MfaToken");

			var url = Request.GetUrl() + "?Action=AssumeRole&DurationSeconds=" + StringUtil.UU(durationSeconds, true) + (!StringUtil.vO(externalId) ? "&ExternalId=" + StringUtil.UU(externalId, true) : "") + "&RoleArn=" + StringUtil.UU(properties.Lf("RoleARN"), true) + "&RoleSessionName=" + StringUtil.UU(roleSessionName, true) + (!StringUtil.vO(serialNumber) ? "&SerialNumber=" + StringUtil.UU(serialNumber, true) : "") + (!StringUtil.vO(tokenCode) ? "&TokenCode=" + StringUtil.UU(tokenCode, true) : "") + "&Version=2011-06-15";
			// The signature is computed over this finished URL, so changing the query after this
			// line would invalidate it. The security token header is set afterwards.
			var authenticationHeader = SigV4Signer.BuildAuthorizationHeader("sts", properties.Lf("AccessKey"), properties.Lf("SecretKey"), RequestTime, Region, "GET", url, "", Request.GetHeaders());
			Request.SetAuthorization(authenticationHeader);
			Request.SetUrl(url);
			if (!StringUtil.vO(properties.Lf("SecurityToken"))) {
				Request.SetHeader("x-amz-security-token", properties.Lf("SecurityToken"));
			}

			this.AssumeRole(Request, "GET", null, null, true);
		}
	}
}
