/*
 * Prepares the settings for a call. d copies credentials, the login URL and SSO values from the
 * language service's _connection item into settings, and reuses a cached session while its stored
 * expiry lies ahead. Otherwise it logs in through aJR and caches the new session id, server and
 * expiry back on the connection. Later writes overwrite earlier ones, so the order of the final
 * block decides which session values win. U reads connectionobject from that same connection item.
 */
using System;
using System.Runtime.CompilerServices;
using rfo150A;

namespace rfo150A
{
    internal class aJa
    {
        public static void d(aRy request, aso settings)
        {
            aHf languageService = (aHf)request.ue("language.service");
            aso connection = languageService.up("_connection");
            if (!aBo.iU(connection.vS("user")))
            {
                settings.iC("user", connection.vS("user"));
            }
            if (!aBo.iU(connection.vS("password")))
            {
                settings.iC("password", connection.vS("password"));
            }
            // A securitytoken takes priority, and accesstoken is used only when securitytoken
            // fails the check; either one lands in the accesstoken setting.
            if (!aBo.iU(connection.vS("securitytoken")))
            {
                settings.iC("accesstoken", connection.vS("securitytoken"));
            }
            else if (!aBo.iU(connection.vS("accesstoken")))
            {
                settings.iC("accesstoken", connection.vS("accesstoken"));
            }
            if (!aBo.iU(connection.vS("allornone")))
            {
                settings.iC("allornone", connection.vS("allornone"));
            }
            string loginUrl = "https://login.salesforce.com/services/Soap/c/33.0";
            if (!aBo.iU(connection.vS("loginurl")))
            {
                loginUrl = connection.vS("loginurl");
            }
            // In sandbox mode, a login URL that has :// followed later by /services/ keeps the
            // scheme through :// and the path from /services/ onward, with the sandbox host placed
            // between them. Any URL without that shape is replaced by the fixed sandbox URL.
            if (!aBo.iU(connection.vS("usesandbox")) && aBo.P(connection.vS("usesandbox"), false))
            {
                if (loginUrl.IndexOf("://") > 0 && loginUrl.ToLower().IndexOf("/services/") > loginUrl.IndexOf("://"))
                {
                    int schemeEnd = loginUrl.IndexOf("://");
                    loginUrl = axt.m(loginUrl, 0, schemeEnd + 3) + "test.salesforce.com" + axt.m(loginUrl, loginUrl.ToLower().IndexOf("/services/"));
                }
                else
                {
                    loginUrl = "https://test.salesforce.com/services/Soap/c/33.0";
                }
            }
            settings.iC("loginurl", loginUrl);
            settings.iC("UseHTTPKeepAlive", "true");
            aBo.ey(settings, connection);
            if (!aBo.iU(connection.vS("")))
            {
                settings.iC("__httptestfile", connection.vS(""));
            }
            // sessionState below 1 allows a new login. A cached session and server set it to 1,
            // but a cached _sessiontimeout replaces that with expiry.CompareTo(now), which drops
            // below 1 once the expiry is no later than now.
            int sessionState = -1;
            if (!aBo.iU(connection.vS("_sfsession")) && !aBo.iU(connection.vS("_sfserver")))
            {
                sessionState = 1;
            }
            // Session lifetime defaults to 10 minutes and is replaced by sessiontimeout when that
            // value is present and passes aBo.iG.
            int timeoutMinutes = 10;
            if (!aBo.iU(connection.vS("sessiontimeout")) && aBo.iG(connection.vS("sessiontimeout")))
            {
                timeoutMinutes = aBo.iA(connection.vS("sessiontimeout"));
            }
            if (!aBo.iU(connection.vS("_sessiontimeout")))
            {
                string expiryTicks = connection.vS("_sessiontimeout");
                // The value is the ticks string taken from aJR.L; long.Parse throws
                // FormatException on anything that is not an integer.
                DateTime expiry = new DateTime(long.Parse(expiryTicks));
                DateTime now = DateTime.Now;
                sessionState = expiry.CompareTo(now);
            }
            if (!aBo.iU(connection.vS("ssoproperties")))
            {
                try
                {
                    // Each key is passed through aBo.x with the \s+ pattern and an empty
                    // replacement. Any exception here keeps the properties copied so far and skips
                    // the rest.
                    aIp properties = cf.V(connection.vS("ssoproperties"));
                    aIU keys = properties.m();
                    while (keys.uM())
                    {
                        string key = (string)keys.ua();
                        settings.iC(aBo.x(key, "\\s+", ""), (string)properties.w(key));
                    }
                }
                catch (Exception)
                {
                }
            }
            if (!aBo.iU(connection.vS("ssologinurl")))
            {
                settings.iC("ssologinurl", connection.vS("ssologinurl"));
            }
            if (!aBo.iU(connection.vS("ssotokenurl")))
            {
                settings.iC("ssotokenurl", connection.vS("ssotokenurl"));
            }
            // A new login runs only when no usable session exists, a user is set and
            // OAuthAccessToken is absent. Its results go onto the connection so later calls to d
            // reuse them until the expiry. With a timeout of zero or less the expiry is the login
            // time itself, so the next call logs in again.
            if (sessionState < 1 && !aBo.iU(connection.vS("user")) && aBo.iU(connection.vS("OAuthAccessToken")))
            {
                aJR login = new aJR();
                login.B(request, settings, timeoutMinutes);
                connection.iC("_sfsession", login.a);
                connection.iC("_sfserver", login.S);
                connection.iC("_sessiontimeout", login.L);
            }
            if (!aBo.iU(connection.vS("_sfsession")))
            {
                settings.iC("sessionid", connection.vS("_sfsession"));
            }
            if (!aBo.iU(connection.vS("_sfserver")))
            {
                settings.iC("serverurl", connection.vS("_sfserver"));
            }
            // These come after the cached session values, so oauthaccesstoken and oauthserverurl
            // override the sessionid and serverurl from a login.
            if (!aBo.iU(connection.vS("oauthaccesstoken")))
            {
                settings.iC("sessionid", connection.vS("oauthaccesstoken"));
            }
            if (!aBo.iU(connection.vS("oauthserverurl")))
            {
                settings.iC("serverurl", connection.vS("oauthserverurl"));
            }
            if (!aBo.iU(connection.vS("oauthrefreshtoken")))
            {
                settings.iC("refresh_token", connection.vS("oauthrefreshtoken"));
            }
            if (!aBo.iU(connection.vS("oauthclientid")))
            {
                // The client id and the secret are each written under two setting names with the
                // same value.
                settings.iC("consumer_key", connection.vS("oauthclientid"));
                settings.iC("oauth_client_id", connection.vS("oauthclientid"));
            }
            if (!aBo.iU(connection.vS("oauthclientsecret")))
            {
                settings.iC("consumer_secret", connection.vS("oauthclientsecret"));
                settings.iC("oauth_client_secret", connection.vS("oauthclientsecret"));
            }
            if (!aBo.iU(connection.vS("callbackurl")))
            {
                settings.iC("callbackurl", connection.vS("callbackurl"));
            }
            settings.iC("SSLEnabledProtocols", "0xFC0");
        }

        public static string U(aRy request)
        {
            return ((aHf)request.ue("language.service")).up("_connection").vS("connectionobject");
        }
    }
}
