/*
 * Builds OAuth endpoint URLs for a national cloud. GetLoginHost picks the login host. GetOAuthBase
 * adds the tenant segment when present, then oauth2/, then v2.0/ for version 2. The public
 * builders append the endpoint name. Admin-consent URLs leave out the oauth2/ segment.
 */
using System;
using System.Data.Common;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
    internal class LoginUrlBuilder
    {
        /// <summary>
        /// The comparison is case-sensitive. An unrecognised cloud gets the global host, USGOVT and
        /// USGOVTDOD share one host, and a null cloud throws NullReferenceException.
        /// </summary>
        private static string GetLoginHost(string cloud)
        {
            string host = "https://login.microsoftonline.com/";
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

        public static string BuildAuthorizeUrl(string cloud, string tenant, int version)
        {
            string url = GetOAuthBase(cloud, tenant, version) + "authorize";
            return url;
        }

        public static string BuildTokenUrl(string cloud, string tenant, int version)
        {
            string url = GetOAuthBase(cloud, tenant, version) + "token";
            return url;
        }

        /// <summary>
        /// Only version 2 adds a version segment. For example, tenant "t1" with version 2 gives
        /// host + "t1/oauth2/v2.0/", and BuildTokenUrl then appends "token".
        /// </summary>
        private static string GetOAuthBase(string cloud, string tenant, int version)
        {

            string url = GetLoginHost(cloud);
            if (!(Compare.yO(tenant)))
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

        /// <summary>
        /// Tenant "t1" with version 2 gives host + "t1/v2.0/adminconsent"; without a tenant, the
        /// result is host + "v2.0/adminconsent".
        /// </summary>
        public static string BuildAdminConsentUrl(string cloud, string tenant, int version)
        {

            string baseUrl = GetLoginHost(cloud);
            if (!(Compare.yO(tenant)))
            {
                baseUrl = baseUrl + tenant + "/";
            }
            if (version == 2)
            {
                baseUrl += "v2.0/";
            }
            string url = baseUrl + "adminconsent";
            return url;
        }
    }
}
