/*
 * Copies Salesforce credentials and options from the language service's connection onto a target
 * attribute set, and builds the login URL, switching its host for a sandbox. It decides whether a
 * cached session is still usable. If not, and a user is set with no OAuth access token, it logs in
 * through SalesforceSessionLogin and caches the session id, server and expiry back on the
 * connection for later calls. Session values are then written to the target, and OAuth values
 * written afterwards replace them.
 */
using rsbagent;
using System;

namespace rfo150J {
    class SalesforceConnectionSettings
    {
        public static void Apply(qrv context, qod target)
        {
            qGo languageService = (qGo)context.Sl("language.service");
            qod connection = languageService.Sh("_connection");

            if (!qvd.WJ(connection.GetAttr("user")))
            {
                target.SetAttr("user", connection.GetAttr("user"));
            }

            if (!qvd.WJ(connection.GetAttr("password")))
            {
                target.SetAttr("password", connection.GetAttr("password"));
            }

            // A security token takes precedence over an access token. Both end up in the same
            // accesstoken attribute.
            if (!qvd.WJ(connection.GetAttr("securitytoken")))
            {
                target.SetAttr("accesstoken", connection.GetAttr("securitytoken"));
            }
            else
            {
                if (!qvd.WJ(connection.GetAttr("accesstoken")))
                {
                    target.SetAttr("accesstoken", connection.GetAttr("accesstoken"));
                }
            }

            if (!qvd.WJ(connection.GetAttr("allornone")))
            {
                target.SetAttr("allornone", connection.GetAttr("allornone"));
            }

            // This default endpoint is used unless loginurl is set.
            string loginUrl = "https://login.salesforce.com/services/Soap/c/33.0";

            if (!qvd.WJ(connection.GetAttr("loginurl")))
            {
                loginUrl = connection.GetAttr("loginurl");
            }

            // For a sandbox, the URL must contain "://" at a positive index and "/services/" after
            // it. test.salesforce.com is then placed between the parts taken at those two indices.
            // Any other URL is replaced with the fixed test SOAP endpoint.
            if (!qvd.WJ(connection.GetAttr("usesandbox")) && qvd.J(connection.GetAttr("usesandbox"), false))
            {
                if (loginUrl.IndexOf("://") > 0 && loginUrl.ToLower().IndexOf("/services/") > loginUrl.IndexOf("://"))
                {
                    loginUrl = qNS.hQ(loginUrl, 0, loginUrl.IndexOf("://") + 3) + "test.salesforce.com" + qNS.W(loginUrl, loginUrl.ToLower().IndexOf("/services/"));
                }
                else
                {
                    loginUrl = "https://test.salesforce.com/services/Soap/c/33.0";
                }
            }

            target.SetAttr("loginurl", loginUrl);
            target.SetAttr("UseHTTPKeepAlive", "true");
            qvd.hm(target, connection);

            if (!qvd.WJ(connection.GetAttr("httptestfile")))
            {
                target.SetAttr("__httptestfile", connection.GetAttr("httptestfile"));
            }

            // -1 means there is no session. It becomes 1 when both a cached session and a server
            // are present, and then becomes the result of comparing the cached expiry with now
            // when an expiry exists: 1 if the expiry is later, 0 if equal, -1 if past.
            int sessionState = -1;

            if (!qvd.WJ(connection.GetAttr("_sfsession")) && !qvd.WJ(connection.GetAttr("_sfserver")))
            {
                sessionState = 1;
            }

            // Ten minutes unless sessiontimeout passes the qvd.Wp check. The value is passed to
            // the login and used to compute the expiry stored on the connection.
            int timeoutMinutes = 10;

            if (!qvd.WJ(connection.GetAttr("sessiontimeout")))
            {
                if (qvd.Wp(connection.GetAttr("sessiontimeout")))
                {
                    timeoutMinutes = qvd.Wq(connection.GetAttr("sessiontimeout"));
                }
            }

            if (!qvd.WJ(connection.GetAttr("_sessiontimeout")))
            {
                String expiresTicks = connection.GetAttr("_sessiontimeout");
                // The expiry is stored as DateTime ticks by SalesforceSessionLogin. A non-numeric
                // value makes long.Parse throw FormatException.
                System.DateTime expires = new System.DateTime(long.Parse(expiresTicks));
                System.DateTime now = System.DateTime.Now;
                sessionState = expires.CompareTo(now);
            }

            // Each key is passed through qvd.m with the pattern \s+ and an empty replacement
            // before it is used as an attribute name. Any exception is swallowed, so properties
            // copied before the failure stay and the remaining settings are still applied.
            if (!qvd.WJ(connection.GetAttr("ssoproperties")))
            {
                try
                {
                    quZ ssoProperties = ko.V(connection.GetAttr("ssoproperties"));
                    quk keys = ssoProperties.N();
                    while (keys.SM())
                    {
                        string key = (string)keys.SK();
                        string attrName = qvd.m(key, @"\s+", "");
                        target.SetAttr(attrName, (string)ssoProperties.r(key));
                    }
                }
                catch (System.Exception)
                {

                }
            }

            if (!qvd.WJ(connection.GetAttr("ssologinurl")))
            {
                target.SetAttr("ssologinurl", connection.GetAttr("ssologinurl"));
            }

            if (!qvd.WJ(connection.GetAttr("ssotokenurl")))
            {
                target.SetAttr("ssotokenurl", connection.GetAttr("ssotokenurl"));
            }

            // Logs in only when the session is missing or expired, a user is set, and
            // OAuthAccessToken fails the qvd.WJ check. The new values are stored on the
            // connection, so the next Apply can reuse them until they expire.
            if (sessionState < 1 && !qvd.WJ(connection.GetAttr("user")) && qvd.WJ(connection.GetAttr("OAuthAccessToken")))
            {
                SalesforceSessionLogin login = new SalesforceSessionLogin();
                login.Login(context, target, timeoutMinutes);
                connection.SetAttr("_sfsession", login.SessionId);
                connection.SetAttr("_sfserver", login.ServerUrl);
                connection.SetAttr("_sessiontimeout", login.SessionExpires);
            }

            if (!qvd.WJ(connection.GetAttr("_sfsession")))
            {
                target.SetAttr("sessionid", connection.GetAttr("_sfsession"));
            }

            if (!qvd.WJ(connection.GetAttr("_sfserver")))
            {
                target.SetAttr("serverurl", connection.GetAttr("_sfserver"));
            }

            // Written after the cached session values, so OAuth settings take precedence for
            // sessionid and serverurl.
            if (!qvd.WJ(connection.GetAttr("oauthaccesstoken")))
            {
                target.SetAttr("sessionid", connection.GetAttr("oauthaccesstoken"));
            }

            if (!qvd.WJ(connection.GetAttr("oauthserverurl")))
            {
                target.SetAttr("serverurl", connection.GetAttr("oauthserverurl"));
            }

            if (!qvd.WJ(connection.GetAttr("oauthrefreshtoken")))
            {
                target.SetAttr("refresh_token", connection.GetAttr("oauthrefreshtoken"));
            }

            // The client id and secret are each written under two attribute names.
            if (!qvd.WJ(connection.GetAttr("oauthclientid")))
            {
                target.SetAttr("consumer_key", connection.GetAttr("oauthclientid"));
                target.SetAttr("oauth_client_id", connection.GetAttr("oauthclientid"));
            }

            if (!qvd.WJ(connection.GetAttr("oauthclientsecret")))
            {
                target.SetAttr("consumer_secret", connection.GetAttr("oauthclientsecret"));
                target.SetAttr("oauth_client_secret", connection.GetAttr("oauthclientsecret"));
            }

            if (!qvd.WJ(connection.GetAttr("callbackurl")))
            {
                target.SetAttr("callbackurl", connection.GetAttr("callbackurl"));
            }

            target.SetAttr("SSLEnabledProtocols", "0xFC0");
        }

        /// <summary>
        /// Returns the connection's connectionobject attribute as it is, with no fallback.
        /// </summary>
        public static string GetConnectionObject(qrv context)
        {
            qGo languageService = (qGo)context.Sl("language.service");
            qod connection = languageService.Sh("_connection");
            string connectionObject = connection.GetAttr("connectionobject");

            return connectionObject;
        }

    }
}
