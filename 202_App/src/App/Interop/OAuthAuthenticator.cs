/*
 * Supplies OAuth settings for the connection: fixed client credentials, a base URL and the scope
 * parameter. BuildParameters takes the base class parameters and passes them through ApplyScope
 * with the endpoint name chosen at construction, AuthURL by default. GetBaseUrl returns an empty
 * string until ApplyScope has run, because only that call sets baseUrl.
 */
using System;

namespace App.Interop {
	internal class OAuthAuthenticator : OAuthBase {
		private string baseUrl = "";
		private string endpointName = "AuthURL";

		public OAuthAuthenticator() {}
		public OAuthAuthenticator(string endpoint)
		{
			endpointName = endpoint;
		}

		public override string GetClientId() {
			string clientId = "YOUR_CLIENT_ID";
			return clientId;
		}
		public override string GetClientSecret() {
			string clientSecret = "YOUR_CLIENT_SECRET";
			return clientSecret;
		}

		public override string GetBaseUrl() {
			string retVal = baseUrl;
			return retVal;
		}

		public override IBatchResponse BuildParameters(IRequestContext ijdcParams) {
			IBatchResponse retVal = base.BuildParameters(ijdcParams);
			retVal = ApplyScope(ijdcParams, retVal, endpointName);
			return retVal;
		}
		/// <summary>
		/// Throws ConnectorException when OrganizationUrl is empty. The bare service host is
		/// rewritten to its api host before the scopes are built.
		/// </summary>
		public IBatchResponse ApplyScope(IRequestContext ijdcParams, IBatchResponse cType, string aEndpointName) {
			ConnectionInfo connection = (ConnectionInfo)ijdcParams.GetValue("connection");

			string url = connection.GetProperty("OrganizationUrl");
			if (StringHelper.IsNullOrEmpty(url)) {
				throw new ConnectorException(null, "OrganizationUrl Connection Property cannot be empty");
			}
			this.baseUrl = StringHelper.NormalizeUrl(url, true);
			if (baseUrl.Equals("https://businesscentral.dynamics.com")) {
				baseUrl = "https://api.businesscentral.dynamics.com";
			}

			string oauthType = connection.GetProperty("oauthgranttype");
			cType.SetParameter("useEvdeFenCallback", "true");
			cType.SetParameter("oauthendpointversion", "2.0");
			// Client-credential and service-principal grants ask for the .default scope. Other
			// grants get offline_access plus user_impersonation, except for the AdminAuthURL
			// endpoint, which also uses .default.
			if (StringHelper.EqualsIgnoreCase(oauthType, "CLIENT") || StringHelper.EqualsIgnoreCase(oauthType, "AzureServicePrincipal") || StringHelper.EqualsIgnoreCase(oauthType, "AzureServicePrincipalCert")) {
				cType.SetParameter("scope", baseUrl + "/.default");
			} else {
				if (StringHelper.IsNullOrEmpty(aEndpointName) || !StringHelper.EqualsIgnoreCase(aEndpointName, "AdminAuthURL")) {
					cType.SetParameter("scope", "offline_access " + baseUrl + "/user_impersonation");
				} else {
					cType.SetParameter("scope", baseUrl + "/.default");
				}
			}

			IBatchResponse retVal = cType;
			return retVal;
		}
	}
}
