/*
 * Builds login endpoint URLs for the Microsoft identity platform from a cloud key, an optional
 * tenant and a version number. GetLoginHost picks the host and GetOAuthBase appends the tenant,
 * oauth2/ and, for version 2, v2.0/. f and p add authorize or token to that base, while m builds
 * its own path ending in adminconsent.
 */
using bn200L;

namespace bn200L
{
	internal class KFa
	{
		/// <summary>
		/// Equals is case-sensitive, so any key other than the four uppercase ones listed falls
		/// back to the global host. USGOVT and USGOVTDOD share one host.
		/// </summary>
		private static string GetLoginHost(string cloud)
		{
			string host = "https://login.microsoftonline.com/";
			string result_;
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

			result_ = host;
			return result_;
		}

		public static string f(string cloud, string tenant, int version)
		{
			string result_ = GetOAuthBase(cloud, tenant, version) + "authorize";
			return result_;
		}

		public static string p(string cloud, string tenant, int version)
		{
			string result_ = GetOAuthBase(cloud, tenant, version) + "token";
			return result_;
		}

		/// <summary>
		/// Builds host, then tenant/ when the Ha.om check fails for tenant, then oauth2/. For
		/// example, GERMANY with version 2 ends in /oauth2/v2.0/.
		/// </summary>
		private static string GetOAuthBase(string cloud, string tenant, int version)
		{
			string text_ = GetLoginHost(cloud);
			if (!Ha.om(tenant))
			{
				text_ = text_ + tenant + "/";
			}

			text_ += "oauth2/";
			// Only 2 adds v2.0/; any other number, including 1 and 0, leaves the shorter path.
			if (version == 2)
			{
				text_ += "v2.0/";
			}

			string result_ = text_;
			return result_;
		}

		/// <summary>
		/// Unlike GetOAuthBase, this omits oauth2/, giving host, optional tenant/, optional v2.0/
		/// and then adminconsent.
		/// </summary>
		public static string m(string cloud, string tenant, int version)
		{
			string text_ = GetLoginHost(cloud);
			if (!Ha.om(tenant))
			{
				text_ = text_ + tenant + "/";
			}

			if (version == 2)
			{
				text_ += "v2.0/";
			}

			string result_ = text_ + "adminconsent";
			return result_;
		}
	}
}
