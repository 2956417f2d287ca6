/*
 * Prepares the settings for a remote call from the connection values held by the language service.
 * A copies credentials, the login URL (rewritten for a sandbox), SSO values and OAuth values into
 * settings. It logs in through Foz only when the session is not current, a user is set and no
 * OAuth access token exists, and it caches the new session, server and expiry on the connection
 * for reuse. E only reads the connection object value.
 */
using System;
using rfo150q.rfp120q;
using SelneVio.cb;
using SelneVio.cd;
using SelneVio.Properties;
using SelneVio.cm;

namespace rfo150q
{
    class For
    {
        public static void A(FDX input, FKE settings)
        {
            FAo languageService = (FAo)input.Wj("language.service");
            FKE connection = languageService.WX("_connection");

            // Empty connection values are never copied, so any existing setting under the same key
            // is left alone.
            bool isEmpty = FvE.Bj(connection.ve("user"));
            if (isEmpty == false)
            {
                settings.PS("user", connection.ve("user"));
            }
            isEmpty = FvE.Bj(connection.ve("password"));
            if (isEmpty == false)
            {
                settings.PS("password", connection.ve("password"));
            }

            // A security token takes precedence over an access token; either one is sent under the
            // accesstoken key.
            isEmpty = FvE.Bj(connection.ve("securitytoken"));
            if (isEmpty == true)
            {
                isEmpty = FvE.Bj(connection.ve("accesstoken"));
                if (isEmpty == false)
                {
                    settings.PS("accesstoken", connection.ve("accesstoken"));
                }
            }
            else
            {
                settings.PS("accesstoken", connection.ve("securitytoken"));
            }  

            isEmpty = FvE.Bj(connection.ve("allornone"));
            if (isEmpty == false)
            {
                settings.PS("allornone", connection.ve("allornone"));
            }

            String loginUrl = "https://login.salesforce.com/services/Soap/c/33.0";

            isEmpty = FvE.Bj(connection.ve("loginurl"));
            if (isEmpty == false)
            {
                loginUrl = connection.ve("loginurl");
            }

            // The sandbox applies only when usesandbox is present and reads as true.
            isEmpty = FvE.Bj(connection.ve("usesandbox")) || !(FvE.Ry(connection.ve("usesandbox"), false));
            if (isEmpty == false)
            {
                // The host is swapped only when :// appears after the first character and a
                // /services/ path follows it; the scheme and path are kept and the host becomes
                // the sandbox host. Any other URL is replaced by the default sandbox address.
                isEmpty = (loginUrl.IndexOf("://") <= 0) || !(loginUrl.ToLower().IndexOf("/services/") > loginUrl.IndexOf("://"));
                if (isEmpty == false)
                {
                    loginUrl = FwG.s(loginUrl, 0, loginUrl.IndexOf("://") + 3) + "test.salesforce.com" + FwG.A(loginUrl, loginUrl.ToLower().IndexOf("/services/"));
                }
                else
                {
                    loginUrl = "https://test.salesforce.com/services/Soap/c/33.0";
                }
            }

            settings.PS("loginurl", loginUrl);
            settings.PS("UseHTTPKeepAlive", "true");

            FvE.yA(settings, connection);
            isEmpty = FvE.Bj(connection.ve(cs.f.HU));
            if (isEmpty == false)
            {
                settings.PS("__httptestfile", connection.ve(cs.f.HU));
            }

            // -1 means no usable session and 1 means a cached session and server exist. A stored
            // expiry overrides this with the result of comparing the expiry to now, which is 1
            // only while the expiry is still ahead.
            int sessionState = -1;
            isEmpty = FvE.Bj(connection.ve("_sfsession")) || FvE.Bj(connection.ve("_sfserver"));
            if (isEmpty == false)
            {
                sessionState = 1;
            }

            // The number of minutes a new session stays valid; it defaults to 10 and is replaced
            // by sessiontimeout when FvE.BX accepts that value.
            int timeoutMinutes = 10;
            isEmpty = FvE.Bj(connection.ve("sessiontimeout"));
            if (isEmpty == false)
            {
                isEmpty = !(FvE.BX(connection.ve("sessiontimeout")));
                if (isEmpty == false)
                {
                    timeoutMinutes = FvE.Bn(connection.ve("sessiontimeout"));
                }
            }

            isEmpty = FvE.Bj(connection.ve("_sessiontimeout"));
            if (isEmpty == false)
            {
                DateTime now;

                String storedTimeout = connection.ve("_sessiontimeout");
                // The stored value is the tick count written by Foz; a non-numeric value makes
                // Int64.Parse throw.
                DateTime expiry = new DateTime(Int64.Parse(storedTimeout));
                now = DateTime.Now;

                // Once an expiry is stored, it alone decides, so an expired time forces a new
                // login even when a session id is cached.
                sessionState = expiry.CompareTo(now);
            }

            isEmpty = FvE.Bj(connection.ve("ssoproperties"));
            if (isEmpty == false)
            {
                // Any failure while parsing or copying is swallowed, and properties copied before
                // the failure are kept.
                try
                {
                    FJw ssoProperties = PP.o(connection.ve("ssoproperties"));
                    FJK keys = ssoProperties.p();
                    while (keys.Wr())
                    {
                        String key = (String)keys.WH();
                        // Whitespace is removed from each property name, so a key such as Login
                        // Url becomes LoginUrl.
                        String propertyName = FvE.L(key, "\\s+", "");
                        settings.PS(propertyName, (String)ssoProperties.B(key));
                    }
                }
                catch (System.Exception)
                {
                }
            }

            isEmpty = FvE.Bj(connection.ve("ssologinurl"));
            if (isEmpty == false)
            {
                settings.PS("ssologinurl", connection.ve("ssologinurl"));
            }

            isEmpty = FvE.Bj(connection.ve("ssotokenurl"));
            if (isEmpty == false)
            {
                settings.PS("ssotokenurl", connection.ve("ssotokenurl"));
            }

            // A login happens only when sessionState is below 1, a user is set and
            // OAuthAccessToken is empty. The resulting session id, server and expiry are cached on
            // the connection.
            isEmpty = sessionState >= 1 || FvE.Bj(connection.ve("user")) || !FvE.Bj(connection.ve("OAuthAccessToken"));
            if (isEmpty == false)
            {
                Foz loginSession = new Foz();
                loginSession.U(input, settings, timeoutMinutes);
                connection.PS("_sfsession", loginSession.m);
                connection.PS("_sfserver", loginSession.N);
                connection.PS("_sessiontimeout", loginSession.r);
            }

            isEmpty = FvE.Bj(connection.ve("_sfsession"));
            if (isEmpty == false)
            {
                settings.PS("sessionid", connection.ve("_sfsession"));
            }

            isEmpty = FvE.Bj(connection.ve("_sfserver"));
            if (isEmpty == false)
            {
                settings.PS("serverurl", connection.ve("_sfserver"));
            }

            // OAuth values are applied after the cached session, so an OAuth access token or
            // server URL replaces the sessionid or serverurl set just above.
            isEmpty = FvE.Bj(connection.ve("oauthaccesstoken"));
            if (isEmpty == false)
            {
                settings.PS("sessionid", connection.ve("oauthaccesstoken"));
            }

            isEmpty = FvE.Bj(connection.ve("oauthserverurl"));
            if (isEmpty == false)
            {
                settings.PS("serverurl", connection.ve("oauthserverurl"));
            }

            isEmpty = FvE.Bj(connection.ve("oauthrefreshtoken"));
            if (isEmpty == false)
            {
                settings.PS("refresh_token", connection.ve("oauthrefreshtoken"));
            }

            // The client id and the secret are each sent under two key names.
            isEmpty = FvE.Bj(connection.ve("oauthclientid"));
            if (isEmpty == false)
            {
                settings.PS("consumer_key", connection.ve("oauthclientid"));
                settings.PS("oauth_client_id", connection.ve("oauthclientid"));
            }

            isEmpty = FvE.Bj(connection.ve("oauthclientsecret"));
            if (isEmpty == false)
            {
                settings.PS("consumer_secret", connection.ve("oauthclientsecret"));
                settings.PS("oauth_client_secret", connection.ve("oauthclientsecret"));
            }

            isEmpty = FvE.Bj(connection.ve("callbackurl"));
            if (isEmpty == false)
            {
                settings.PS("callbackurl", connection.ve("callbackurl"));
            }

            settings.PS("SSLEnabledProtocols", "0xFC0");
        }

        /// <summary>
        /// Returns the connectionobject value exactly as the connection holds it.
        /// </summary>
        public static string E(FDX input)
        {
            FAo languageService = (FAo)input.Wj("language.service");
            FKE connection = languageService.WX("_connection");

            String connectionObject = connection.ve("connectionobject");
            return connectionObject;
        }
    }
}
