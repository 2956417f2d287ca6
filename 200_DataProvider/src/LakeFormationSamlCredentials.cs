/*
 * Gets temporary AWS credentials from Lake Formation by posting a SAML assertion with role and
 * principal ARNs to AssumeDecoratedRoleWithSAML. It then rewrites the Expiration set by the
 * inherited AssumeRole from a numeric value into a date string.
 */
namespace DataProvider
{
	internal class LakeFormationSamlCredentials : StsCredentialsBase
	{
		public override void ExecuteRequest(ConnectionContext connection, AttributeCollection2 settings)
		{
			string samlAssertion = settings.Lf("SamlAssertion");
			string roleArn = settings.Lf("RoleARN");
			string principalArn = settings.Lf("PrincipalARN");
			// Retry settings are built fresh from XmlPathSettings.MessagePaths, not taken from the
			// connection settings.
			AttributeCollection2 retrySettings = ReaderFactory.Create();
			StringUtil.tV(retrySettings, XmlPathSettings.MessagePaths, new string[0]);
			HttpRequest2 request = new HttpRequest2(settings, connection.GetEventLog());
			request.SetAccept("application/json");
			request.SetContentType("application/json");
			request.ApplyRetrySettings(retrySettings);
			request.SetHeader("x-amz-date", DateTimeParser.j().eJ(""));
			this.ConfigureRequest(request);
			JsonBody body = new JsonBody();
			body.U(true);
			body.U("/json/RoleArn", roleArn, JsonFieldNames<JsonNode>.ags);
			body.U("/json/PrincipalArn", principalArn, JsonFieldNames<JsonNode>.ags);
			body.U("/json/SAMLAssertion", samlAssertion, JsonFieldNames<JsonNode>.ags);
			string url = string.Concat("https://lakeformation.", SigV4Signer.GetRegionEndpoint(StsCredentialsBase.ResolveRegion(settings)), "/AssumeDecoratedRoleWithSAML");
			request.SetUrl(url);
			this.AssumeRole(request, "POST", body.ToString(), null, true);
			// Expiration must parse as a double under the current culture; the fraction is cut off
			// before DateTimeParser.I, so 12.9 becomes 12.
			this.Expiration = DateTimeParser.I((long)double.Parse(this.Expiration), true).ToString();
		}
	}
}
