/*
 * Builds OAuth endpoint URLs from a cloud name, an optional tenant and a version. The host is
 * picked by exact cloud name, with a default for any other name. The tenant segment is added when
 * pf.DY does not hold for it, then oauth2/, then v2.0/ only for version 2.
 */
using System;

namespace fu220A {
	class Ytn {
		public static string L(string cloud, string tenant, int version) {
			String property = OAuthBaseUrl(cloud, tenant, version) + "authorize";
			return property;
		}

		public static string s(string cloud, string tenant, int version) {
			String property = OAuthBaseUrl(cloud, tenant, version) + "token";
			return property;
		}

		private static string OAuthBaseUrl(string cloud, string tenant, int version) {
			String property = LoginHost(cloud);
			if (!pf.DY(tenant))
				property = property + tenant + "/";
			property += "oauth2/";
			if (version == 2)
				property += "v2.0/";
			return property;
		}

		private static string LoginHost(string cloud) {
			String empty = "https://login.microsoftonline.com/";
			if (cloud.Equals("CHINA"))
				empty = "https://login.chinacloudapi.cn/";
			else if (cloud.Equals("GERMANY"))
				empty = "https://login.microsoftonline.de/";
			else if (cloud.Equals("USGOVT"))
				empty = "https://login.microsoftonline.us/";
			else if (cloud.Equals("USGOVTDOD"))
				empty = "https://login.microsoftonline.us/";
			return empty;
		}

		/// <summary>
		/// u builds the admin consent URL with no oauth2/ segment; for example, tenant t1 with
		/// version 2 gives the host plus "t1/v2.0/adminconsent".
		/// </summary>
		public static string u(string cloud, string tenant, int version) {
			String property = LoginHost(cloud);
			if (!pf.DY(tenant))
				property = property + tenant + "/";
			if (version == 2)
				property += "v2.0/";
			property += "adminconsent";
			return property;
		}
	}
}
