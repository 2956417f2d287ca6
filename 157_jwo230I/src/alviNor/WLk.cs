/*
 * Builds login endpoint URLs. A host is chosen by exact match on the environment name, then
 * optional tenant, oauth2 and version segments are appended, and an authorize, token or
 * adminconsent suffix ends the URL.
 */
using System;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace alviNor
{
	internal class WLk
	{
		/// <summary>
		/// string.Equals makes the match case-sensitive, and a null environment throws
		/// NullReferenceException. Unknown names get the global host, and USGOVT and USGOVTDOD
		/// share one host.
		/// </summary>
		private static string GetLoginBaseUrl(string environment)
		{
			string baseUrl;
			if (environment.Equals("CHINA"))
			{
				baseUrl = "https://login.chinacloudapi.cn/";
			}
			else if (environment.Equals("GERMANY"))
			{
				baseUrl = "https://login.microsoftonline.de/";
			}
			else if (environment.Equals("USGOVT"))
			{
				baseUrl = "https://login.microsoftonline.us/";
			}
			else if (environment.Equals("USGOVTDOD"))
			{
				baseUrl = "https://login.microsoftonline.us/";
			}
			else
			{
				baseUrl = "https://login.microsoftonline.com/";
			}
			return baseUrl;
		}
		public static string s(string environment, string directoryTenant, int oAuthVersion)
		{
			return WLk.GetOAuthBaseUrl(environment, directoryTenant, oAuthVersion) + "authorize";
		}
		public static string a(string environment, string directoryTenant, int oAuthVersion)
		{
			return WLk.GetOAuthBaseUrl(environment, directoryTenant, oAuthVersion) + "token";
		}
		private static string GetOAuthBaseUrl(string environment, string directoryTenant, int oAuthVersion)
		{
			string baseUrl = WLk.GetLoginBaseUrl(environment);
			if (!sR.TV(directoryTenant))
			{
				baseUrl = baseUrl + directoryTenant + "/";
			}
			baseUrl += "oauth2/";
			// Only version 2 adds v2.0. Example: default environment, tenant "common" and version
			// 2 give the host, "common/", "oauth2/", "v2.0/", and s then appends "authorize".
			if (oAuthVersion == 2)
			{
				baseUrl += "v2.0/";
			}
			return baseUrl;
		}
		/// <summary>
		/// This matches GetOAuthBaseUrl except that it skips the oauth2/ segment and ends in
		/// adminconsent.
		/// </summary>
		public static string R(string environment, string directoryTenant, int oAuthVersion)
		{
			string baseUrl = WLk.GetLoginBaseUrl(environment);
			if (!sR.TV(directoryTenant))
			{
				baseUrl = baseUrl + directoryTenant + "/";
			}
			if (oAuthVersion == 2)
			{
				baseUrl += "v2.0/";
			}
			return baseUrl + "adminconsent";
		}
	}
}
