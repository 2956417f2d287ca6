/*
 * Builds sign-in endpoint URLs from a cloud name, an optional tenant and a version. GetLoginHost
 * maps the cloud to a host, and unknown names fall back to the global host. m, f and b append
 * tenant/ when a tenant is given, then authorize, token or adminconsent. m and f also insert
 * oauth2/ and, for version 2, v2.0/, while b adds only v2.0/.
 */
using System;

namespace rxo220u
{
	internal class Slt
	{
		private static string GetLoginHost(string cloud)
		{
			string host = "https://login.microsoftonline.com/";
			// Cloud names are compared case-sensitively, so lowercase names get the default host,
			// and a null cloud throws on Equals; USGOVT and USGOVTDOD share one host.
			if (cloud.Equals("CHINA"))
			{
				host = "https://login.chinacloudapi.cn/";
			}
			else if (cloud.Equals("GERMANY"))
			{
				host = "https://login.microsoftonline.de/";
			}
			else if (cloud.Equals("USGOVT"))
			{
				host = "https://login.microsoftonline.us/";
			}
			else if (cloud.Equals("USGOVTDOD"))
			{
				host = "https://login.microsoftonline.us/";
			}
			return host;
		}

		public static string m(string cloud, string tenant, int version)
		{
			string result = Slt.GetOAuthBase(cloud, tenant, version) + "authorize";
			return result;
		}

		/// <summary>
		/// For example, cloud "CHINA", tenant "t" and version 2 give the China host followed by
		/// t/oauth2/v2.0/token; with version 1 the v2.0/ segment is left out.
		/// </summary>
		public static string f(string cloud, string tenant, int version)
		{
			string result = Slt.GetOAuthBase(cloud, tenant, version) + "token";
			return result;
		}

		private static string GetOAuthBase(string cloud, string tenant, int version)
		{
			string url = Slt.GetLoginHost(cloud);
			if (!pO.YF(tenant))
			{
				url = url + tenant + "/";
			}
			url += "oauth2/";
			if (version == 2)
			{
				url += "v2.0/";
			}
			return url;
		}

		public static string b(string cloud, string tenant, int version)
		{
			string url = Slt.GetLoginHost(cloud);
			if (!pO.YF(tenant))
			{
				url = url + tenant + "/";
			}
			if (version == 2)
			{
				url += "v2.0/";
			}
			return url + "adminconsent";
		}
	}
}
