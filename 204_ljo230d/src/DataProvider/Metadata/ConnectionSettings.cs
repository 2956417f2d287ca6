/*
 * Fills a command's settings record with what an OData connection needs. The organization URL is
 * forced to https and passed through ApplyApiVersion. Authentication is configured through
 * ProviderHelper using the header and endpoint from the virtual getters. Fixed values are added
 * for the version, user agent, retry handling and token-refresh header names. In this class
 * GetOdataVersion returns 4.0, and the auth and API-version hooks return null.
 */
using System;

namespace DataProvider.Metadata
{
    internal class ConnectionSettings
    {
        public virtual void WriteSettings(ExecutionContext drv, EntityRecord settings)
        {
            ConnectionInfo pc = (ConnectionInfo)drv.GetObject("connection");

            // Checked first because NormalizeUrl calls StartsWith on this value and does no null
            // handling of its own.
            ConnectionHelper.RequireProperty(pc, "OrganizationUrl");
            string orgUrl = GetBaseUrl(pc);
            // The normalized URL is replaced by whatever ApplyApiVersion returns, and that result
            // is what is stored under the url setting.
            orgUrl = ApplyApiVersion(orgUrl, pc.GetProperty("ApiVersion"), pc);

            // The comparison ignores case; on a match, two callback-related flags are stored as
            // the string "true".
            if (StringUtil.EqualsIgnoreCase(pc.GetProperty("EvdeFenApp"), "CloudHub"))
            {
                settings.Set("UseEvdeFenCallback", "true");
                settings.Set("IsEvdeFenApp", "true");
            }
            
            ProviderHelper.ConfigureAuth(pc, settings, GetAuthHeader(), GetAuthEndpoint());
            settings.Set("version", "2.0");
            settings.Set("odataversion", GetOdataVersion(drv));
            settings.Set("url", orgUrl);
            settings.Set("useragent", "EvdeFen Data Provider Engine - www.provider.example");
            // The retry wait is named as the Retry-After header measured in seconds, and the
            // token-refresh trigger as a www-authenticate header with the value bearer.
            settings.Set("retryHeaderTimeToWaitName", "Retry-After");
            settings.Set("retryHeaderTimeUnit", "second");
            settings.Set("refreshTokenHeaderName", "www-authenticate");
            settings.Set("refreshTokenHeaderValue", "bearer");
        }

        public string GetBaseUrl(ConnectionInfo pc)
        {
            string result = NormalizeUrl(pc.GetProperty("OrganizationUrl"));
            return result;
        }

        private static string NormalizeUrl(string url)
        {
            string result;

            if (!url.StartsWith("https://"))
            {
                if (url.StartsWith("http://"))
                {
                    url = StringUtil.Replace(url, "http://", "https://");
                }
                else
                {
                    url = "https://" + url;
                }
            }

            result = url;
            return result;
        }

        public virtual string GetOdataVersion(ExecutionContext drv)
        {
            string type = "4.0";
            return type;
        }

        public virtual string GetAuthHeader()
        {
            string type = null;
            return type;
        }

        public virtual string GetAuthEndpoint()
        {
            string type = null;
            return type;
        }

        public virtual string ApplyApiVersion(string url, string apiVersion, ConnectionInfo drvcfg)
        {
            string type = null;
            return type;
        }
    }
}
