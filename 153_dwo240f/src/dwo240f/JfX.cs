using System;
using MelmeTro;

namespace dwo240f
{
	/// <summary>
	/// The OAuthUtils class contains utility methods used to manipulate H2O endpoints.
	/// </summary>
	internal class JfX
	{
		private static string GetH2OSTSURL(string azureEnvironment)
		{
			var h2oStsUrl = "https://login.microsoftonline.com/";

			if (azureEnvironment.Equals("CHINA"))
			{
				h2oStsUrl = "https://login.chinacloudapi.cn/";
			}
			else if (azureEnvironment.Equals("GERMANY"))
			{
				h2oStsUrl = "https://login.microsoftonline.de/";
			}
			else if (azureEnvironment.Equals("USGOVT"))
			{
				h2oStsUrl = "https://login.microsoftonline.us/";
			}
			else if (azureEnvironment.Equals("USGOVTDOD"))
			{
				h2oStsUrl = "https://login.microsoftonline.us/";
			}
			return h2oStsUrl;
		}

		/// <summary>
		/// Method used to generate the H2O authentication endpoint based on the provided config.
		/// </summary>
		/// <param name="azureEnvironment">The Azure environment to connect to.</param>
		/// <param name="tenant">The tenant to authenticate against (for Azure AD end-points).</param>
		/// <param name="apiVersion">The version of the H2O API with which to connect.</param>
		/// <returns>A string containing a url for authentication.</returns>
		public static string Ws(string azureEnvironment, string tenant, int apiVersion)
		{
			var endpoint = GetOAuthEndpointPrefix(azureEnvironment, tenant, apiVersion) + "authorize";
			return endpoint;
		}

		/// <summary>
		/// Method used to generate the H2O token endpoint based on the provided config.
		/// </summary>
		/// <param name="azureEnvironment">The Azure environment to connect to.</param>
		/// <param name="tenant">The tenant to authenticate against.</param>
		/// <param name="apiVersion">The version of the H2O API with which to connect.</param>
		/// <returns>A string containing a url for token issue.</returns>
		public static string Wg(string azureEnvironment, string tenant, int apiVersion)
		{
			var endpoint = GetOAuthEndpointPrefix(azureEnvironment, tenant, apiVersion) + "token";
			return endpoint;
		}

		private static string GetOAuthEndpointPrefix(string azureEnvironment, string tenant, int apiVersion)
		{
			var stsUri = GetH2OSTSURL(azureEnvironment);
			if (!LA.Gh(tenant))
			{
				stsUri = stsUri + tenant + "/";
			}
			stsUri +=  "oauth2/";
			if (apiVersion == 2) 
			{
				stsUri += "v2.0/";
			}
			return stsUri;
		}

		/// <summary>
		/// Method used to generate the H2O AdminConsent endpoint based on the provided config.
		/// </summary>
		/// <param name="azureEnvironment">The Azure Environment.</param>
		/// <param name="tenant">The tenant.</param>
		/// <param name="apiVersion">The version of the H2O API used to connect.</param>
		/// <returns>A string containing a url for adminconsent.</returns>
		public static string WJ(string azureEnvironment, string tenant, int apiVersion)
		{
			var stsUri = GetH2OSTSURL(azureEnvironment);
			if (!LA.Gh(tenant))
			{
				stsUri = stsUri + tenant + "/";
			}
			if (apiVersion == 2) 
			{
				stsUri += "v2.0/";
			}

			var endpoint = stsUri + "adminconsent";
			return endpoint;
		}

		///<summary>Checks the access token against a single OAuth flow.</summary>
		/// <param name="configured">Whether or not the connection is properly configured.</param>
		/// <param name="flow">The current OAuth flow.</param>
		/// <param name="acsToken">The access token.</param> 
		/// <param name="refToken">The refresh token.</param> 
		/// <returns>Returns a bool.</returns>
		public static bool DT(bool configured, String flow, String acsToken, String refToken)
		{
			return Df(configured, new string[] { flow }, acsToken, refToken);
		}

		///<summary>When configured, checks the access token against the OAuth flows; otherwise returns whether a refresh token has been provided.</summary>
		/// <param name="configured">Whether or not the connection is properly configured.</param>
		/// <param name="flows">The current OAuth flows.</param>
		/// <param name="acsToken">The access token.</param> 
		/// <param name="refToken">The refresh token.</param> 
		/// <returns>Returns a bool.</returns>
		public static bool Df(bool configured, String[] flows, String acsToken, String refToken)
		{
			bool result;

			if (configured)
			{
				result = LA.oE(flows, acsToken, true);
			}
			else
			{
				result = !LA.Gh(refToken);
			}
			return result;
		}

		/// <summary>
		/// Asserts whether a non-empty string value is passed to the method.
		/// </summary>
		/// <param name="value">The string to be checked.</param>
		/// <param name="message">The value name.</param>
		/// <exception cref="EM">Thrown if the string value is empty.</exception>
		public static void EI(string value, string message)
		{
			if (LA.Gh(value))
			{
				throw new EM(message + " is required to authenticate.");
			}
		}
	}
}
