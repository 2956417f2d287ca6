/*
 * Builds OAuth endpoint URLs for a sign-in service. GetLoginHost picks a host by environment name.
 * GetOAuthBase appends the tenant, then oauth2/, then v2.0/ when version is 2. k adds authorize to
 * that base and c adds token. N builds an adminconsent URL in the same way but without the oauth2
 * segment.
 */
using System;
using evdefen.core;
using evdefen.odbc.core;
namespace fu230w
{
    internal class wJP
    {
        /// <summary>
        /// The comparison is exact and case-sensitive, and USGOVT and USGOVTDOD give the same host.
        /// Any other value falls back to the default host, and a null environment throws on the
        /// Equals call.
        /// </summary>
        private static string GetLoginHost(string environment)
        {
            string host = "https://login.microsoftonline.com/";
            if (environment.Equals("CHINA"))
            {
                host = "https://login.chinacloudapi.cn/";
            }
            else if (environment.Equals("GERMANY"))
            {
                host = "https://login.microsoftonline.de/";
            }
            else if (environment.Equals("USGOVT"))
            {
                host = "https://login.microsoftonline.us/";
            }
            else if (environment.Equals("USGOVTDOD"))
            {
                host = "https://login.microsoftonline.us/";
            }

            return host;
        }

        public static string k(string environment, string tenant, int version)
        {
            string url = GetOAuthBase(environment, tenant, version) + "authorize";
            return url;
        }

        public static string c(string environment, string tenant, int version)
        {
            string url = GetOAuthBase(environment, tenant, version) + "token";
            return url;
        }

        private static string GetOAuthBase(string environment, string tenant, int version)
        {
            string url = GetLoginHost(environment);
            // The tenant segment is left out when DK.cr holds for tenant, so the path goes
            // straight from the host to oauth2/.
            if (!DK.cr(tenant))
            {
                url = url + tenant + "/";
            }

            url += "oauth2/";
            // Any version other than 2, including 1, uses the unversioned path.
            if (version == 2)
            {
                url += "v2.0/";
            }

            return url;
        }

        public static string N(string environment, string tenant, int version)
        {
            string url = GetLoginHost(environment);
            if (!DK.cr(tenant))
            {
                url = url + tenant + "/";
            }

            if (version == 2)
            {
                url += "v2.0/";
            }

            string result = url + "adminconsent";
            return result;
        }
    }
}
