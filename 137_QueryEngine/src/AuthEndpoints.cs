/*
 * Builds Microsoft identity platform login URLs for a named cloud. Each URL is a host chosen by
 * cloud code, then an optional tenant segment, then "oauth2/" for the authorize and token
 * endpoints, then "v2.0/" when version is 2. The admin consent URL uses the same host and tenant
 * handling but has no "oauth2/" segment.
 */
namespace QueryEngine {
    internal class AuthEndpoints {
        /// <summary>
        /// Any unrecognized cloud code, including an empty one, falls back to the global host, and
        /// both US government codes map to the same host. The comparison is case-sensitive, and a
        /// null cloud throws.
        /// </summary>
        private static string GetLoginHost(string cloud) {
            string host = "https://login.microsoftonline.com/";
            if (cloud.Equals("CHINA")) {
                host = "https://login.chinacloudapi.cn/";
            } else if (cloud.Equals("GERMANY")) {
                host = "https://login.microsoftonline.de/";
            } else if (cloud.Equals("USGOVT")) {
                host = "https://login.microsoftonline.us/";
            } else if (cloud.Equals("USGOVTDOD")) {
                host = "https://login.microsoftonline.us/";
            }
            return host;
        }
        public static string BuildAuthorizeUrl(string cloud, string tenant, int version) {
            return BuildOAuthBase(cloud, tenant, version) + "authorize";
        }
        public static string BuildTokenUrl(string cloud, string tenant, int version) {
            return BuildOAuthBase(cloud, tenant, version) + "token";
        }
        private static string BuildOAuthBase(string cloud, string tenant, int version) {
            string url = GetLoginHost(cloud);
            if (!StringUtil.wF(tenant)) {
                url = url + tenant + "/";
            }
            url += "oauth2/";
            if (version == 2) {
                url += "v2.0/";
            }
            return url;
        }
        public static string BuildAdminConsentUrl(string cloud, string tenant, int version) {
            string url = GetLoginHost(cloud);
            if (!StringUtil.wF(tenant)) {
                url = url + tenant + "/";
            }
            if (version == 2) {
                url += "v2.0/";
            }
            return url + "adminconsent";
        }
    }
}
