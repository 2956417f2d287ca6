/*
 * Checks connection properties and builds the request URL that every handler in ue240u reads.
 * IHA.q first requires and copies url, erpinstance and service. It then applies the authentication
 * branch and builds a v1 or v2 URL, with v2 also requiring company. It stores the result as 'url'
 * and a derived 'baseurl' in settings. Callers run their own K(context) first and pass dmi and
 * dmd. IHg and IZC then read 'url' and 'baseurl' from dmd.
 */
namespace ue240u {
using EvdeFen.Core;
using EvdeFen.Core.Exceptions;
using EvdeFen.Data;

    internal class IHA {
        /// <summary>
        /// Properties that every auth scheme needs; each is copied into settings under its own
        /// name.
        /// </summary>
        public static string[] X = new string[3] { "url", "erpinstance", "service" };

        /// <summary>
        /// Properties that are required only when authScheme matches 'basic'.
        /// </summary>
        public static string[] h = new string[]{"user", "password" };

        public static void q(pb connectionProps, IMg settings) {
            foreach (string property in X) {
                // A property for which jj.Yd is true stops the whole call with the 'must be
                // specified' error, before any later property is checked.
                if (jj.Yd(connectionProps.Sd(property))) {
                    throw ZA.j("Connection", "The connection property '{0}' must be specified.", property);
                }
                else {
                    settings.oc(property, connectionProps.Sd(property));
                }
            }

            // Runs only after all three required values have been copied, and before the URL is
            // changed.
            De.t(settings, connectionProps);

            string authScheme = connectionProps.Sd("AuthScheme");
            // Only this branch checks user and password and reads apikey. Any other scheme skips
            // them and sets format and version instead.
            if (jj.lE("basic", authScheme))
            {
                foreach (string property in h)
                {
                    if (jj.Yd(connectionProps.Sd(property)))
                    {
                        throw ZA.j("Connection", "The connection property '{0}' must be specified.", property);
                    }
                }

                // The header name here matches the 'sensitiveurlparams' value set at the end.
                if (!jj.Yd(connectionProps.Sd("apikey")))
                {
                    settings.oc("header:name", "x-api-key");
                    settings.oc("header:value", connectionProps.Sd("apikey"));
                }

            }
            else
            {
                settings.oc("format", "JSON");
                settings.oc("version", "2");
            }

            // When jj.RR matches '/', the stored url loses its last character before the patterns
            // below add their own '/' after {0}.
            if (jj.RR(settings.Gd("url"),"/", false))
            {
                string newUrl = settings.Gd("url").Substring(0, settings.Gd("url").Length - 1);
                settings.oc("url", newUrl);
            }

            string sAPIVersion = connectionProps.Sd("apiversion");
            string url;
            if (!jj.Yd(sAPIVersion))
            {
                settings.oc("apiversion", sAPIVersion);
                // An apiversion other than v2 is stored but still gets the v1 pattern, the same as
                // when no apiversion is given.
                if (jj.lE(sAPIVersion, "v2"))
                {
                    // The '4.0' default is written only when both ODataVersion and
                    // _DetectedODataVersion fail the jj.Yd check. It is written through su.pZ onto
                    // the connection, not into settings.
                    if (jj.Yd(connectionProps.Sd("ODataVersion")) && jj.Yd(connectionProps.Sd("_DetectedODataVersion")))
                    {
                        ((su)connectionProps).pZ("_DetectedODataVersion", "4.0");
                    }
                    if (jj.Yd(connectionProps.Sd("company")))
                    {
                        throw ZA.j("Connection", "The connection property '{0}' must be specified.", "company");
                    }
                    settings.oc("company", connectionProps.Sd("company"));
                    // Every v2 URL ends with '/', so handlers can append a table or query name
                    // directly.
                    url = jj.II("{0}/{1}/api/v2/odata/{2}/{3}/", settings.Gd("url"), settings.Gd("erpinstance"), settings.Gd("company"), settings.Gd("service"));
                }
                else
                {
                    url = jj.II("{0}/{1}/api/v1/{2}/", settings.Gd("url"), settings.Gd("erpinstance"), settings.Gd("service"));
                }
            }
            else {
                url = jj.II("{0}/{1}/api/v1/{2}/", settings.Gd("url"), settings.Gd("erpinstance"), settings.Gd("service"));
            }
            settings.oc("sensitiveurlparams", "x-api-key");
            // baseurl is jj.Rq applied to the finished url with service + '/' and an empty string.
            // IHg uses it for its 'Services' query.
            settings.oc("baseurl",jj.Rq(url, settings.Gd("service") + "/", ""));
            settings.oc("url", url);

        }
    }
}
