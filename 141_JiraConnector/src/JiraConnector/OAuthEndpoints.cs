/*
 * Builds Microsoft identity platform login URLs for the authorize, token and admin-consent
 * endpoints. GetLoginHost maps a cloud name to a login host and keeps the global host by default.
 * GetOAuthBaseUrl adds a tenant segment when Kp does not hold for it, then oauth2/, then v2.0/ for
 * version 2. The admin-consent URL leaves out oauth2/.
 */
using System;
namespace JiraConnector
{
	internal class OAuthEndpoints
	{
		private static string GetLoginHost (string cloud)
		{
			string host = "https://login.microsoftonline.com/";
			string result;
			// Matching is exact and case-sensitive. USGOVT and USGOVTDOD share one host, and any
			// other value, lowercase names included, keeps the global host. A null cloud makes
			// Equals throw.
			bool check = !cloud.Equals ("CHINA");
			if (!check) {
				host = "https://login.chinacloudapi.cn/";
			} else {
				check = !cloud.Equals ("GERMANY");
				if (!check) {
					host = "https://login.microsoftonline.de/";
				} else {
					check = !cloud.Equals ("USGOVT");
					if (!check) {
						host = "https://login.microsoftonline.us/";
					} else {
						check = !cloud.Equals ("USGOVTDOD");
						if (!check) {
							host = "https://login.microsoftonline.us/";
						}
					}
				}
			}

			result = host;
			return result;
		}
		public static string BuildAuthorizeUrl (string cloud, string tenant, int version)
		{
			return GetOAuthBaseUrl (cloud, tenant, version) + "authorize";
		}

		public static string BuildTokenUrl (string cloud, string tenant, int version)
		{
			return GetOAuthBaseUrl (cloud, tenant, version) + "token";
		}

		private static string GetOAuthBaseUrl (string cloud, string tenant, int version)
		{
			string url = GetLoginHost (cloud);
			string result;
			bool check = ConnectionStringParser.Kp (tenant);
			if (!check) {
				url = url + tenant + "/";
			}

			url += "oauth2/";
			// Only version 2 adds v2.0/, e.g. cloud CHINA, tenant t1, version 2 gives the China
			// host followed by "t1/oauth2/v2.0/", and then "authorize" or "token".
			check = !(version == 2);
			if (!check) {
				url += "v2.0/";
			}

			result = url;
			return result;
		}

		/// <summary>
		/// e.g. global cloud, tenant t1, version 2 gives the global host followed by
		/// "t1/v2.0/adminconsent".
		/// </summary>
		public static string BuildAdminConsentUrl (string cloud, string tenant, int version)
		{
			string url = GetLoginHost (cloud);
			string result;
			bool check = ConnectionStringParser.Kp (tenant);
			if (!check) {
				url = url + tenant + "/";
			}

			check = !(version == 2);
			if (!check) {
				url += "v2.0/";
			}

			result = url + "adminconsent";
			return result;
		}
	}
}
