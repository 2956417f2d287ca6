/*
 * Copies connection options from the _connection object held by the language service into the
 * request settings, renaming many keys and deriving others such as the OData version and the
 * custom header block. When the auth scheme is SHAREPOINTONLINE, a cookie is added as a Cookie
 * header. The cookie is an AuthCookie from the connection, or a cached cookie with more than 30
 * minutes left, or a new one from SharePointCookieRequest. A new cookie is cached on the
 * connection with its expiry in minutes since the Unix epoch. SharePointCookieRequest sets proxy,
 * firewall and certificate options from the settings on its RequestBuilder, and it logs the raw
 * exchange with the password masked.
 */
using System;

namespace ODataConnector
{
    class ConnectionSettingsMapper
    {
        public static void ApplyConnectionSettings(ActionContext context, ConnectionInfo settings) 
        {
            Object service;
            ConnectionInfo connection;
            string cookie, url, user, password, headers;
            string authScheme;

            bool useSharePointOnline;
            string[] parameters;
            int i;
            string parameter;

            service = context.Wn("language.service");
            connection = ((ConnectionService)service).TL("_connection");

            // PayloadUtil.XI runs before any of the explicit copies below, so those copies apply
            // after whatever it sets.
            PayloadUtil.XI(settings, connection);

            url = "";
            user = "";
            password = "";
            headers = "";

            useSharePointOnline = false;

            // The connection url is copied to url and baseurl only when IB holds for the settings
            // url. The local url, later used for the cookie request, is filled only in that case.
            if (!PayloadUtil.IB(connection.WZ("url")) && PayloadUtil.IB(settings.WZ("url"))) 
            {
                settings.kg("url", connection.WZ("url"));
                settings.kg("baseurl", connection.WZ("url"));
                url = connection.WZ("url").ToLower();
            }

            if (!PayloadUtil.IB(connection.WZ("password"))) 
            {
                password = connection.WZ("password");
                settings.kg("password", connection.WZ("password"));
            }
            if (!PayloadUtil.IB(connection.WZ("user"))) 
            {
                user = connection.WZ("user");
                settings.kg("user", user);
            }

            if (!PayloadUtil.IB(connection.WZ("AuthScheme"))) 
            {
                authScheme = connection.WZ("AuthScheme");
                // When StringUtil.F holds for the scheme and SHAREPOINTONLINE, the request
                // authscheme becomes NONE and the cookie header added at the end does the
                // authenticating; any other scheme is passed through unchanged.
                if (StringUtil.F(authScheme, "SHAREPOINTONLINE")) 
                {
                    settings.kg("authscheme", "NONE");
                    useSharePointOnline = true;
                }
                else 
                {
                    settings.kg("authscheme", connection.WZ("AuthScheme"));
                }
            }
            if (!PayloadUtil.IB(connection.WZ("useidurl"))) 
            {
                // useprimarykeys is the negation of the boolean G derives from useidurl, with a
                // fallback of false, written as True or False; for example, a useidurl for which G
                // yields true gives False.
                settings.kg("useprimarykeys", "" + !PayloadUtil.G(connection.WZ("useidurl"), false));
            }

            if (!PayloadUtil.IB(connection.WZ("kerberosspn"))) 
            {
                settings.kg("kerberosspn", connection.WZ("kerberosspn"));
            }

            if (!PayloadUtil.IB(connection.WZ("charset"))) 
            {
                settings.kg("charset", connection.WZ("charset"));
            }

            if (!PayloadUtil.IB(connection.WZ("dataformat"))) 
            {
                settings.kg("format", connection.WZ("dataformat"));
            }

            // An explicit version other than AUTO wins and is also stored under
            // _persist_detectedodataversion. With AUTO or no value, a version already on the
            // connection under that key is used, and otherwise 3.0. For example, AUTO with a
            // stored 4.0 gives 4.0.
            if (!PayloadUtil.IB(connection.WZ("odataversion")) && !connection.WZ("odataversion").ToUpper().Equals("AUTO")) 
            {
                LogMessage(8, "ODataVersion read from the connection string: " + connection.WZ("odataversion"), context);

                settings.kg("odataversion", connection.WZ("odataversion"));
                settings.kg("_persist_detectedodataversion", connection.WZ("odataversion"));
            }
            else 
            {
                if (!PayloadUtil.IB(connection.WZ("_persist_detectedodataversion"))) 
                {
                    LogMessage(8, "ODataVersion copied from the in memory persistent storage: " + connection.WZ("_persist_detectedodataversion"), context);
                    settings.kg("odataversion", connection.WZ("_persist_detectedodataversion"));
                }
                else 
                {
                    LogMessage(8, "ODataVersion not detected, defauling to 3.0", context);

                    settings.kg("odataversion", "3.0");
                }
            }

            if (!PayloadUtil.IB(connection.WZ("OAuthAccessToken"))) 
            {
                settings.kg("OAuthAccessToken", connection.WZ("OAuthAccessToken"));
            }
            if (!PayloadUtil.IB(connection.WZ("OAuthAccessTokenSecret"))) 
            {
                settings.kg("OAuthAccessTokenSecret", connection.WZ("OAuthAccessTokenSecret"));
            }
            if (!PayloadUtil.IB(connection.WZ("OAuthClientID"))) 
            {
                settings.kg("OAuthClientID", connection.WZ("OAuthClientID"));
            }
            if (!PayloadUtil.IB(connection.WZ("OAuthClientSecret"))) 
            {
                settings.kg("OAuthClientSecret", connection.WZ("OAuthClientSecret"));
            }
            if (!PayloadUtil.IB(connection.WZ("OAuthVersion"))) 
            {
                // The OAuth version goes under the plain key version, unlike the other OAuth
                // options, which keep their names.
                settings.kg("version", connection.WZ("OAuthVersion"));
            }
            if (!PayloadUtil.IB(connection.WZ("OAuthAuthorizationUrl"))) 
            {
                settings.kg("OAuthAuthorizationUrl", connection.WZ("OAuthAuthorizationUrl"));
            }
            if (!PayloadUtil.IB(connection.WZ("OAuthAccessTokenUrl"))) 
            {
                settings.kg("OAuthAccessTokenUrl", connection.WZ("OAuthAccessTokenUrl"));
            }
            if (!PayloadUtil.IB(connection.WZ("OAuthRequestTokenUrl"))) 
            {
                settings.kg("OAuthRequestTokenUrl", connection.WZ("OAuthRequestTokenUrl"));
            }
            if (!PayloadUtil.IB(connection.WZ("OAuthParams"))) 
            {
                // Each piece Xo returns for a comma separator must contain an equals sign that is
                // not its last character, so scope= or scope throws. The first equals sign splits
                // the piece into a name and a value, stored as OAuthParam: plus the name. For
                // example, a=b=c gives the name a and the value b=c.
                parameters = PayloadUtil.Xo(connection.WZ("OAuthParams"), ",");
                for (i = 0; i < parameters.Length; i++) 
                {
                    if (parameters[i].IndexOf("=") == -1 || parameters[i].IndexOf("=") == parameters[i].Length - 1) 
                    {
                        throw LocalizedMessages.CreateException("Connection", "Invalid parameter. Use the syntax paramname=value.", new object[0]);
                    }
                    parameter = parameters[i];
                    string name = StringUtil.H(parameter, 0, parameters[i].IndexOf("="));
                    string value = StringUtil.H(parameter, parameters[i].IndexOf("=") + 1, parameters[i].Length);
                    settings.kg("OAuthParam:" + name, value);
                }
            }
            if (!PayloadUtil.IB(connection.WZ("OAuthLaunchBrowserCmd"))) 
            {
                settings.kg("launch_browser_cmd", connection.WZ("OAuthLaunchBrowserCmd"));
            }
            if (!PayloadUtil.IB(connection.WZ("OAuthGrantType"))) 
            {
                // The grant type is stored in upper case, so any casing in the connection string
                // is accepted.
                settings.kg("GrantType", connection.WZ("OAuthGrantType").ToUpper());
            }
            if (!PayloadUtil.IB(connection.WZ("CallbackURL"))) 
            {
                settings.kg("CallbackUrl", connection.WZ("CallbackURL"));
            }
            if (!PayloadUtil.IB(connection.WZ("recordtofile"))) 
            {
                settings.kg("recordtofile", connection.WZ("recordtofile"));
            }
            if (!PayloadUtil.IB(connection.WZ("sortcolumns"))) 
            {
                settings.kg("sortcolumns", connection.WZ("sortcolumns"));
            }
            if (!PayloadUtil.IB(connection.WZ("UseEtags"))) 
            {
                settings.kg("useetags", connection.WZ("useetags"));
            }
            if (!PayloadUtil.IB(connection.WZ("CustomUrlParams"))) 
            {
                settings.kg("customurlparams", connection.WZ("CustomUrlParams"));
            }
            if (!PayloadUtil.IB(connection.WZ("CustomHeaders"))) 
            {
                settings.kg("customheaders", connection.WZ("CustomHeaders"));
            }
            if (!PayloadUtil.IB(connection.WZ("ContentType"))) 
            {
                settings.kg("contenttype", connection.WZ("ContentType"));
            }
            // This block replaces the customheaders set just above by joining AdditionalHeaders,
            // _sapcookie and, if present, CustomHeaders with CRLF. Parts for which IB holds still
            // leave their separator in the joined text. If neither of the first two passes the
            // test, headers stays empty, which the cookie step checks.
            if (!PayloadUtil.IB(connection.WZ("AdditionalHeaders")) || !PayloadUtil.IB(connection.WZ("_sapcookie"))) 
            {
                if (!PayloadUtil.IB(connection.WZ("CustomHeaders"))) 
                {
                    headers = connection.WZ("AdditionalHeaders") + "\r\n" + connection.WZ("_sapcookie") + "\r\n" + connection.WZ("CustomHeaders");
                }
                else 
                {
                    headers = connection.WZ("AdditionalHeaders") + "\r\n" + connection.WZ("_sapcookie");
                }
                settings.kg("customheaders", headers);
            }
            if (!PayloadUtil.IB(connection.WZ("collectionformat"))) 
            {
                settings.kg("collectionformat", connection.WZ("collectionformat"));
            }
            if (!PayloadUtil.IB(connection.WZ("HttpTestfile"))) 
            {
                settings.kg("__httptestfile", connection.WZ("HttpTestfile"));
            }
            // The cookie is fetched only after all the other options are copied. It joins the
            // header block built above, or CustomHeaders, or becomes the only header, always as a
            // Cookie line after a CRLF.
            if (useSharePointOnline) 
            {
                cookie = ResolveAuthCookie(user, password, url, connection, settings);

                if (PayloadUtil.IB(headers)) 
                {
                    if (!PayloadUtil.IB(connection.WZ("CustomHeaders"))) 
                    {
                        settings.kg("customheaders", connection.WZ("CustomHeaders") + "\r\nCookie: " + cookie);
                    }
                    else 
                    {
                        settings.kg("customheaders", "Cookie: " + cookie);
                    }
                }
                else 
                {
                    settings.kg("customheaders", headers + "\r\nCookie: " + cookie);
                }
            }
            if (!PayloadUtil.IB(connection.WZ("datetimeformat"))) 
            {
                settings.kg("datetimeformat", connection.WZ("datetimeformat"));
            }
            if (!PayloadUtil.IB(connection.WZ("dateformat"))) 
            {
                settings.kg("dateformat", connection.WZ("dateformat"));
            }
            if (!PayloadUtil.IB(connection.WZ("UseLowerCaseForBearerToken"))) 
            {
                settings.kg("UseLowerCaseForBearerToken", connection.WZ("UseLowerCaseForBearerToken"));
            }
        }

        /// <summary>
        /// Does nothing unless both logfile and verbosity are set in the context. The verbosity
        /// goes through PayloadUtil.j with a fallback of 1, and the message is written only when
        /// that number is at least level, so the level 8 version messages need a verbosity of 8 or
        /// more.
        /// </summary>
        protected internal static void LogMessage(int level, string message, ActionContext context) 
        {
            if (PayloadUtil.IB(context.TJ("logfile")) || PayloadUtil.IB(context.TJ("verbosity"))) 
            {
                return;
            }
            if (PayloadUtil.j(context.TJ("verbosity"), 1) >= level) 
            {
                Logger.u(context.TJ("logfile")).i(PayloadUtil.j(context.TJ("verbosity"), 1), message);
            }
        }
        
        /// <summary>
        /// Reads connectionobject from the same _connection object that ApplyConnectionSettings
        /// copies from.
        /// </summary>
        public static string GetConnectionObject(ActionContext context) 
        {
            Object service;
            ConnectionInfo connection;
            string result;
            service = context.Wn("language.service");
            connection = ((ConnectionService)service).TL("_connection");
            result = connection.WZ("connectionobject");
            return result;
        }

        /// <summary>
        /// Throws a ScriptException with code 500 when user or password fails the IB test. An
        /// AuthCookie on the connection is used as is. Otherwise, when IsCookieExpired returns old,
        /// a new cookie is requested, and only a cookie that passes the IB test is cached on the
        /// connection with a fresh expiry. When it returns new, the cached cookie is returned.
        /// </summary>
        public static string ResolveAuthCookie(string user, string password, string url, ConnectionInfo connection, ConnectionInfo settings) 
        {
            string cookie, state, result;

            if (PayloadUtil.IB(user) || PayloadUtil.IB(password)) 
            {
                throw new ScriptException("500", "A user and password must be specified to use SharePoint Online Authentication.");
            }

            cookie = "";

            if (!PayloadUtil.IB(connection.WZ("AuthCookie"))) 
            {
                cookie = connection.WZ("AuthCookie");
            }
            else 
            {
                state = IsCookieExpired(connection);
                if (state.Equals("old")) 
                {
                    cookie = SharePointCookieRequest.RequestSharePointCookie(user, password, url, settings);
                    if (!PayloadUtil.IB(cookie)) 
                    {
                        connection.kg("_persist_expires", "" + GetCookieExpiryMinutes(connection));
                        connection.kg("_persist_cookie", cookie);
                    }
                }
                else 
                {
                    cookie = connection.WZ("_persist_cookie");
                }
            }

            result = cookie;

            return result;
        }

        /// <summary>
        /// The lifetime defaults to 1440 minutes, one day, and spcookieexpiresin can override it
        /// through PayloadUtil.j. The result is the count of whole minutes from the Unix epoch to
        /// the current UTC time plus that lifetime, so a lifetime of 60 gives a value 60 above the
        /// current minute count.
        /// </summary>
        public static long GetCookieExpiryMinutes(ConnectionInfo connection) 
        {
            int minutes = 24 * 60;
            long expires, result;
            System.DateTime time;

            if (!PayloadUtil.IB(connection.WZ("spcookieexpiresin"))) 
            {
                minutes = PayloadUtil.j(connection.WZ("spcookieexpiresin"), minutes);
            }

            time = System.DateTime.UtcNow;
            time = time.AddMinutes(minutes);
            expires = (long)(System.TimeSpan.FromTicks(time.Ticks - new System.DateTime(1970, 1, 1).Ticks).TotalMinutes);
            result = expires;

            return result;
        }

        /// <summary>
        /// Returns new only when both a stored expiry and a stored cookie exist and more than 30
        /// minutes remain; anything else is old. With expires 1000, now 960 leaves 40 and gives
        /// new, while now 970 leaves exactly 30 and gives old. A stored expiry that is not numeric
        /// makes long.Parse throw a FormatException.
        /// </summary>
        public static string IsCookieExpired(ConnectionInfo connection) 
        {
            string state = "old";
            long expires, now;
            string result;

            if (!PayloadUtil.IB(connection.WZ("_persist_expires")) && !PayloadUtil.IB(connection.WZ("_persist_cookie"))) 
            {
                expires = long.Parse(connection.WZ("_persist_expires"));
                now = (long)(System.TimeSpan.FromTicks(System.DateTime.UtcNow.Ticks - new System.DateTime(1970, 1, 1).Ticks).TotalMinutes);
                if (expires - now > 30) 
                {
                    state = "new";
                }
                else 
                {
                    state = "old";
                }
            }
            result = state;

            return result;
        }
    }

    class SharePointCookieRequest
    {
        public static string RequestSharePointCookie(string user, string password, string url, ConnectionInfo settings) 
        {
            string requestFormat, responseFormat;
            var cookie = "";
            var request = new RequestBuilder();

            // Proxy and firewall options are applied before the credentials and target url are
            // set; the request is then issued through the parameterless E call.
            ApplyProxySettings(request, settings);
            var logFile = settings.WZ("logfile");

            request.u("UserAgent=MelmeTro Data Provider Engine - www.melmetro.example");
            request.r(user);
            request.d(password);
            request.E(url);
            request.V(0);
            try 
            {
                request.E();
                // The cookie value is read back from the request under the SPOnlineCookie name
                // once the request call returns.
                cookie = request.u("SPOnlineCookie");
            }
            finally 
            {
                if (!PayloadUtil.IB(logFile)) 
                {
                    requestFormat = "[Request] {0}";
                    Logger.u(logFile).a(4, requestFormat, new string[] { RedactPassword(request.u("rawrequest"), password) });

                    responseFormat = "[Response] {0}";
                    Logger.u(logFile).a(4, responseFormat, new string[] { request.u("rawresponse") });
                }
            }

            return cookie;
        }

        /// <summary>
        /// Replaces every occurrence of the password in the raw text with eight asterisks. The
        /// empty check is needed because string.Replace throws ArgumentException on an empty search
        /// string, and a null or empty raw is returned unchanged.
        /// </summary>
        static string RedactPassword(string raw, string password) 
        {
            if (string.IsNullOrEmpty(raw) || string.IsNullOrEmpty(password)) 
            {
                return raw;
            }
            return raw.Replace(password, "********");
        }

        /// <summary>
        /// An explicit proxy_server takes priority, and proxy_auto is considered only without one.
        /// The port goes through PayloadUtil.j with a fallback of 80. Each recognised auth scheme
        /// or SSL type name, in any case, passes its own fixed code, and an unrecognised name makes
        /// no call.
        /// </summary>
        static void ApplyProxySettings(RequestBuilder request, ConnectionInfo settings) 
        {
            var type = "";
            var sslType = "";
            
            if (!PayloadUtil.IB(settings.WZ("proxy_server"))) 
            {
                request.S(settings.WZ("proxy_server"));

                if (!PayloadUtil.IB(settings.WZ("proxy_port"))) 
                {
                    request.K(PayloadUtil.j(settings.WZ("proxy_port"), 80));
                }
                if (!PayloadUtil.IB(settings.WZ("proxy_user"))) 
                {
                    request.P(settings.WZ("proxy_user"));
                }
                if (!PayloadUtil.IB(settings.WZ("proxy_password"))) 
                {
                    request.m(settings.WZ("proxy_password"));
                }
                if (!PayloadUtil.IB(settings.WZ("proxy_authscheme"))) 
                {
                    type = settings.WZ("proxy_authscheme").ToLower();
                    if (type.Equals("basic")) 
                    {
                        request.o(0);
                    }
                    else if (type.Equals("digest")) 
                    {
                        request.o(1);
                    }
                    else if (type.Equals("proprietary")) 
                    {
                        request.o(2);
                    }
                    else if (type.Equals("none")) 
                    {
                        request.o(3);
                    }
                    else if (type.Equals("ntlm")) 
                    {
                        request.o(4);
                    }
                }
                if (!PayloadUtil.IB(settings.WZ("proxy_ssltype"))) 
                {
                    sslType = settings.WZ("proxy_ssltype").ToLower();
                    if (sslType.Equals("always")) 
                    {
                        request.N(1);
                    }
                    else if (sslType.Equals("auto")) 
                    {
                        request.N(0);
                    }
                    else if (sslType.Equals("never")) 
                    {
                        request.N(2);
                    }
                    else if (sslType.Equals("tunnel")) 
                    {
                        request.N(3);
                    }
                }
            }
            else if (!PayloadUtil.IB(settings.WZ("proxy_auto")) && PayloadUtil.G(settings.WZ("proxy_auto"), true)) 
            {
                request.u("RaiseProxyReadErrors=false");
                request.H(true);
            }

            // Firewall options apply whether or not a proxy was set, and they are passed as
            // Name=value strings. firewall_type maps none, tunnel, socks4 and socks5 to 0 through
            // 3, and other names add nothing.
            if (!PayloadUtil.IB(settings.WZ("firewall_server"))) 
            {
                request.u("FirewallHost=" + settings.WZ("firewall_server"));
                if (!PayloadUtil.IB(settings.WZ("firewall_port"))) 
                {
                    request.u("FirewallPort=" + settings.WZ("firewall_port"));
                }
                if (!PayloadUtil.IB(settings.WZ("firewall_user"))) 
                {
                    request.u("FirewallUser=" + settings.WZ("firewall_user"));
                }
                if (!PayloadUtil.IB(settings.WZ("firewall_password"))) 
                {
                    request.u("FirewallPassword=" + settings.WZ("firewall_password"));
                }
                if (!PayloadUtil.IB(settings.WZ("firewall_type"))) 
                {
                    type = settings.WZ("firewall_type").ToLower();
                    if (type.Equals("none")) 
                    {
                        request.u("FirewallType=" + 0);
                    }
                    else if (type.Equals("tunnel")) 
                    {
                        request.u("FirewallType=" + 1);
                    }
                    else if (type.Equals("socks4")) 
                    {
                        request.u("FirewallType=" + 2);
                    }
                    else if (type.Equals("socks5")) 
                    {
                        request.u("FirewallType=" + 3);
                    }
                }
            }
            if (!PayloadUtil.IB(settings.WZ("sslcert"))) 
            {
                request.B(settings.WZ("sslcert"));
            }
        }
    }
}
