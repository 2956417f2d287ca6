/*
 * Works out how a connection authenticates to Jira and copies the needed properties into the
 * settings row. The constructor picks the auth type, copies the required url with a trailing slash
 * removed, and resolves whether the site is a cloud instance, so ConfigureAuthentication and
 * Authenticate can branch on both later. SetOAuthCredentials must be called before
 * ConfigureAuthentication for OAuth2 to see the client values. The cloud flag and the LDAP cookies
 * are stored in connection state, so later connections skip the detection and the login request.
 */
using System;
namespace JiraConnector {
    class JiraAuthenticator {
        public static bool ResolveIsCloud(OperationRequest context, ConnectionInfo properties, ResultRow settings, AuthType authType) {
            bool result;
            var isCloud = GetCachedIsCloud(properties);
            var detectViaApi = true;
            // The order is: the value stored in state, then the serverInfo API, then the url text.
            // Under __OfflineTest the API is called only when DetectCloudInstanceUsingAPI is true;
            // otherwise it is always called.
            if (isCloud == null) {
                if (ConnectionStringParser.tn(properties.MM("__OfflineTest"), false))//used only for offline tests
                    detectViaApi = ConnectionStringParser.tn(properties.MM("DetectCloudInstanceUsingAPI"), false);

                if (detectViaApi)
                    isCloud = DetectCloudViaServerInfo(context, properties, settings, authType);

                if (isCloud == null)
                    isCloud = DetectCloudFromUrl(settings);

                // The result is stored even when it came from the url guess, so detection runs
                // once for each connection state.
                StateHelper.DD(((ConnectionHandle)properties).IS(), "IsCloudInstance", isCloud);
            }

            // Value is never null here, because DetectCloudFromUrl always returns a value.
            settings.Iz("IsCloudInstance", isCloud.Value ? "true" : "false");
            result = isCloud.Value;

            return result;
        }

        public static bool? DetectCloudFromUrl(ResultRow settings) {
            string url = settings.gk("url").ToLower();
            // These are plain substring checks on the lowered url, so a url containing
            // TEAM.ATLASSIAN.NET counts as cloud, while a host named jira.example.com does not.
            var x = new bool?(url.Contains(".atlassian.net") || url.Contains(".atlassian.com") ||
                url.Contains(".jira.com"));

            return x;
        }

        public static bool? DetectCloudViaServerInfo(OperationRequest context, ConnectionInfo properties, ResultRow settings, AuthType authType) {
            // The result starts with no value and stays null when the request throws a
            // BatchException or the reply does not have exactly one row, so the caller falls back
            // to the url check.
            var result = new bool?();
            try
            {
                var url = settings.gk("url");

                HttpRequest request = new HttpRequest(settings, properties.ME());
                request.pe(url + "/rest/api/2/serverInfo");

                // Only LDAP adds a Basic header here, built from the user and password properties.
                if (authType == AuthType.LDAP)
                {
                    var user = properties.MM("user");
                    var password = properties.MM("password");
                    request.jW("Basic " + ConnectionStringParser.CW(user + ":" + password));
                }

                var message = new HttpRequestMessage(request);
                var executor = new HttpExecutor();
                var response = executor.Y(message);

                var reader = new JsonPathReader(context);
                reader.t(null, "/json", true);
                reader.W(response);
                var rows = reader.J();

                if (rows.IN() == 1)
                    result = ConnectionStringParser.tQ(rows.Ik(0).gk("deploymentType"), "CLOUD");
                
            }
            catch (BatchException)
            {
            }

            var detected = result;
            return detected;
        }

        /// <summary>
        /// DetermineAuthType writes the member name into settings as authType, so renaming a member
        /// changes that stored text.
        /// </summary>
        public enum AuthType { Anonymous = 6, Basic = 2, OAuth = 1, LDAP = 3, SSO = 4, OAuth2 = 0, PAT = 5 }
        private ConnectionInfo properties;
        private OperationRequest context;
        private ResultRow settings;
        private bool isCloud;
        private AuthType authType;
        /// <summary>
        /// These three fields are set only by SetOAuthCredentials and read only by ConfigureOAuth2.
        /// </summary>
        private string oauthClientId = null;
        private string oauthClientSecret = null;
        private bool useCallback = false;

        public JiraAuthenticator(OperationRequest a, ConnectionInfo b, ResultRow d) {
            properties = b;
            context = a;
            settings = d;

            // The auth type must be known before ResolveIsCloud runs, because LDAP changes how the
            // serverInfo request is built.
            authType = DetermineAuthType(properties, settings);
            // url is required and has a trailing slash removed, so the paths appended to it later
            // don't start with a double slash.
            CopyProperty("url", true, true);

            isCloud = ResolveIsCloud(context, properties, settings, authType);
        }

        private static string TrimTrailingSlash(string a) {
            // Only one trailing slash is checked for.
            return (a.EndsWith("/") ? StringSlicer.Y(a, 0, a.Length - 1) : a);
        }

        private static void ValidateAllowedValue(string a, string b, string d) {
            // A null allowed list means no restriction. Otherwise d goes to Vn with a comma, and b
            // must match at least one returned entry under tQ, or error 327683 is thrown.
            if (d != null) {
                var found = false;
                var allowed = ConnectionStringParser.Vn(d, ",");
                foreach (var value in allowed) {
                    found = found || ConnectionStringParser.tQ(value, b);
                }

                if (!found) {
                    throw ErrorFactory.o(327683, "The specified value: [{0}] is not valid for property: [{1}].", b, a);
                }
            }
        }

        public void SetOAuthCredentials(string a, string b, bool d) {
            oauthClientId = a;
            oauthClientSecret = b;
            useCallback = d;
        }

        public void Authenticate() {
            // Only SSO and LDAP need a login step here; the other types do nothing. LDAP is
            // refused for cloud sites before any request is sent.
            if (authType == AuthType.SSO) {
                AuthenticateSso();
            } else if (authType == AuthType.LDAP) {
                if (isCloud)
                    throw CloudIdErrors.CreateCloudIdError("401", "AuthScheme=LDAP is only supported for On-Premise instances.");

                AuthenticateLdap();
            }
        }

        public void ConfigureAuthentication() {
            // OAuthVersion is checked against the list 1.0,2.0. The other properties are copied
            // with no allowed list, and none of them is required.
            CopyProperty("OAuthVersion", false, false, "1.0,2.0");
            CopyProperty("UseClientSidePaging", false, false);
            CopyProperty("UseSimpleNames", false, false);
            CopyProperty("UseDisplayNames", false, false);
            CopyProperty("SupportNativeDataType", false, false);
            
            CopyProperty("_userconnection", false, false);
            CopyProperty("IncludeCustomFields", false, false);


            var url = settings.gk("url");

            // Branches on the auth type chosen in the constructor; each branch writes authscheme
            // and the credentials for that type into settings.
            if (authType == AuthType.Anonymous) {
                ConfigureAnonymous();
            }
            else if (authType == AuthType.Basic) {
                ConfigureBasic();
            }
            else if (authType == AuthType.OAuth) {
                ConfigureOAuth1(url);
            }
            else if (authType == AuthType.OAuth2) {
                ConfigureOAuth2(url);
            }
            else if (authType == AuthType.SSO) {
                ConfigureSso();
            }
            else if (authType == AuthType.LDAP) {
                ConfigureLdap();
            }
            else if (authType == AuthType.PAT) {
                ConfigurePat();
            }
            else
                throw CloudIdErrors.CreateCloudIdError("500", "Missing credentials for authentication. Please specify User and ApiToken for basic authentication or OAuthClientId and Certificate Location for OAuth1 authentication.");
        }

        private void ConfigureAnonymous() {
            settings.Iz("authscheme", "Anonymous");
        }

        private void ConfigurePat() {
            // The PAT is required and is written to settings twice: under PAT through CopyProperty
            // and under token.
            CopyProperty("PAT", true, false);
            settings.Iz("token", properties.MM("PAT"));

            settings.Iz("authscheme", "PAT");
        }

        private void ConfigureLdap() {
            // LDAP goes out as the Basic authscheme; the form login itself happens later in
            // AuthenticateLdap.
            settings.Iz("authscheme", "Basic");
            CopyProperty("user", true, false);
            CopyProperty("password", true, false);
        }

        private void ConfigureBasic() {
            settings.Iz("authscheme", "Basic");
            CopyProperty("user", true, false);

            // For cloud, ApiToken becomes the settings password and overwrites any existing one.
            // For server, password is required, but it is written only when Kp holds for the
            // current settings password, so an existing settings value wins.
            if (isCloud)
            {
                var apiT = properties.MM("ApiToken");
                if (!ConnectionStringParser.Kp(apiT))
                    settings.Iz("password", apiT);
                else
                    throw CloudIdErrors.CreateCloudIdError("500", "Based on the actual configuration you're trying to connect to a {0} instance. To authenticate with Atlassian Basic Auth: User and {1} properties are required.", "cloud", "ApiToken");
            }
            else
            {
                var psw = properties.MM("password");
                if (ConnectionStringParser.Kp(psw))
                    throw CloudIdErrors.CreateCloudIdError("500", "Based on the actual configuration you're trying to connect to a {0} instance. To authenticate with Atlassian Basic Auth: User and {1} properties are required.", "server", "password");

                if (ConnectionStringParser.Kp(settings.gk("password")))
                    settings.Iz("password", psw);
            }
        }

        private void ConfigureOAuth2(string a) {
            // A cloudId in the properties is copied. Otherwise _persist_cloudId is written as
            // cloudId, but only when Kp is false for it.
            var cloudId = properties.MM("cloudId");
            if (!ConnectionStringParser.Kp(cloudId)) {
                CopyProperty("cloudId", false, false);
            }
            else {
                var persisted = properties.MM("_persist_cloudId");
                if (!ConnectionStringParser.Kp(persisted))
                    settings.Iz("cloudId", persisted);
            }

            settings.Iz("UseEvdeFenCallback", ConnectionStringParser.Kq(useCallback));
            OAuthHelper.Y(properties, settings, oauthClientId, oauthClientSecret);

            // Cloud sites use the fixed auth.atlassian.com endpoints. Server sites use paths under
            // their own url, so a url U gives U/rest/oauth2/latest/authorize and
            // U/rest/oauth2/latest/token.
            if (isCloud)
            {
                settings.Iz("authorize_url", "https://auth.atlassian.com/authorize");
                settings.Iz("access_token_url", "https://auth.atlassian.com/oauth/token");
            }
            else
            {
                settings.Iz("authorize_url", a + "/rest/oauth2/latest/authorize");
                settings.Iz("access_token_url", a + "/rest/oauth2/latest/token");
            }
        }

        private void ConfigureOAuth1(string a) {
            // The certificate store and its type are required, while the subject and password are
            // optional. All three OAuth1 endpoints sit under the site url's plugins/servlet/oauth
            // path.
            CopyProperty("CertificateStore", true, false);
            CopyProperty("CertificateStoreType", true, false);
            CopyProperty("CertificateSubject", false, false);
            CopyProperty("CertificatePassword", false, false);
            OAuthHelper.D(properties, settings, null, null);

            settings.Iz("authorize_url", a + "/plugins/servlet/oauth/authorize");
            settings.Iz("request_token_url", a + "/plugins/servlet/oauth/request-token");
            settings.Iz("access_token_url", a + "/plugins/servlet/oauth/access-token");
        }

        private void ConfigureSso() {
            string a = properties.MM("authscheme");
            // When authscheme is OKTA or CROWD, usesso is forced to true, and the authscheme, user
            // and password properties are copied into SSOProvider, SSOUser and SSOPassword.
            // Otherwise the SSO-named properties are copied under their own names.
            bool flag = ConnectionStringParser.tQ(a, "OKTA") || ConnectionStringParser.tQ(a, "CROWD");

            if (flag) {
                settings.Iz("usesso", "true");
                CopyProperty("SSOProvider", "authscheme", false, false, null);
                CopyProperty("SSOUser", "user", false, false, null);
                CopyProperty("SSOPassword", "password", false, false, null);
            }
            else {
                CopyProperty("usesso", false, false);
                CopyProperty("SSOProvider", false, false);
                CopyProperty("SSOUser", false, false);
                CopyProperty("SSOPassword", false, false);
            }

            CopyProperty("SSOLoginUrl", false, false);
            CopyProperty("SSOExchangeUrl", false, false);
            CopyProperty("SamlInstant", false, false);

            // The SSOProperties value goes through StateHelper.Y, and each entry of the result is
            // written to settings. Any exception is ignored, which keeps the entries copied before
            // it.
            try {
                var ssoProperties = StateHelper.Y(properties.MM("SSOProperties"));
                var enumerator = ssoProperties.G();
                while (enumerator.AO()) {
                    var name = (string)enumerator.Au();
                    var value = (string)ssoProperties.G((object)name);
                    settings.Iz(name, value);
                }
            }
            catch (Exception)
            {
            }
        }

        private void AuthenticateSso() {
            string a = settings.gk("sensitiveurlparams");
            // JSESSIONID is appended to both sensitive lists before the cookies are fetched; a
            // null list becomes just ",JSESSIONID".
            settings.Iz("sensitiveurlparams", a + ",JSESSIONID");
            string a2 = settings.gk("sensitiveresponseattributes");
            settings.Iz("sensitiveresponseattributes", a2 + ",JSESSIONID");
            var handler = new SsoCookieHandler(context, properties, settings);
            handler.SetupSsoCookies();
        }

        private void AuthenticateLdap() {
            var state = ((ConnectionHandle)properties).IS();
            var cookies = (UserInputStore)StateHelper.Pm(state, "Cookies");
            // Cookies already stored in connection state are reused. Only when none are stored is
            // the login form posted to /rest/gadget/1.0/login, and the result of message.t is
            // stored under Cookies.
            if (cookies == null) {
                var user = settings.gk("user");
                var psw = settings.gk("password");
                var basicAuthString = "Basic " + ConnectionStringParser.CW(user + ":" + psw);

                var _headers = new HttpRequest(settings, properties.ME());
                _headers.pe(settings.gk("Url") + "/rest/gadget/1.0/login");
                _headers.jt(0);
                _headers.jW(basicAuthString);
                _headers.jc(true);
                _headers.Xv().Add("os_password");
                _headers.Xv().Add("JSESSIONID");

                var message = new HttpRequestMessage(_headers);
                message.W("os_username=" + user + "&os_password=" + psw);
                
                var client = new HttpClient();
                client.ur(message, "post");

                cookies = message.t();
                StateHelper.DD(state, "Cookies", cookies);
            }
            // IsLDAP is set on every call, whether the cookies were cached or new, and each cookie
            // is then passed to settings.
            settings.Iz("IsLDAP", "true");
            ApplyCookies(cookies);
        }

        public static AuthType DetermineAuthType(ConnectionInfo properties, ResultRow settings) {
            AuthType type = AuthType.OAuth2;
            string scheme = properties.MM("");

            bool isOAuth1 = ConnectionStringParser.tQ(properties.MM("OAuthVersion"), "1.0");
            // OAuthVersion 1.0 selects the OAuth1 type wherever an OAuth type is chosen below; any
            // other value selects OAuth2.
            var defaultOAuth = isOAuth1 ? AuthType.OAuth : AuthType.OAuth2;
            // The checks run in order and the first match wins. SSO comes first (scheme OKTA or
            // CROWD, or usesso), then the named schemes. With no recognized scheme, Basic is
            // chosen when Kp is false for user and false for password or ApiToken. After that, the
            // OAuth type is chosen when Kp is false for oauthclientid; otherwise the OAuth2
            // default stays.
            if (ConnectionStringParser.tQ(scheme, "OKTA") || ConnectionStringParser.tQ(scheme, "CROWD") || ConnectionStringParser.tn(properties.MM("usesso"), false))
                type = AuthType.SSO;
            else if (ConnectionStringParser.tQ(scheme, "OAuth"))
                type = defaultOAuth;
            else if (ConnectionStringParser.tQ(scheme, "Basic") || ConnectionStringParser.tQ(scheme, "APIToken"))
                type = AuthType.Basic;
            else if (ConnectionStringParser.tQ(scheme, "LDAP"))
                type = AuthType.LDAP;
            else if (ConnectionStringParser.tQ(scheme, "PAT"))
                type = AuthType.PAT;
            else if (ConnectionStringParser.tQ(scheme, "Anonymous"))
                type = AuthType.Anonymous;
            else if (!(ConnectionStringParser.Kp(properties.MM("user")) || (ConnectionStringParser.Kp(properties.MM("password")) && ConnectionStringParser.Kp(properties.MM("ApiToken")))))
                type = AuthType.Basic;
            else if (!ConnectionStringParser.Kp(properties.MM("oauthclientid")))
                type = defaultOAuth;

            // The chosen name is stored in settings, for example "OAuth2" or "Basic".
            settings.Iz("authType", type.ToString());
            return type;
        }

        public static bool? GetCachedIsCloud(ConnectionInfo properties) {
            var state = ((ConnectionHandle)properties).IS();
            var isCloud = (bool?)StateHelper.Pm(state, "IsCloudInstance");

            return isCloud;
        }

        public static bool TryGetIsCloud(ConnectionInfo properties) {
            // A null state, a BatchException during the lookup, or no stored value all give false.
            // The last two are logged through ME() when it is not null.
            bool result = false;
            var state = ((ConnectionHandle)properties).IS();
            if (state == null)
                return result;

            bool? isCloud = null;
            BatchException error = null;
            try {
                isCloud = (bool?)StateHelper.Pm(state, "IsCloudInstance");
            }
            catch (BatchException ex) {
                error = ex;
            }

            if (!isCloud.HasValue) {
                if (properties.ME() != null) {
                    properties.ME().s(1, LogLevel.u, "Failed to determine whether this is a cloud instance.", new object[0]);
                    if (error != null)
                        properties.ME().s(1, LogLevel.u, "Error: " + ConnectionStringParser.rW(error), new object[0]);
                }
                return result;
            }

            return isCloud.Value;
        }

        /// <summary>
        /// The two short forms use the same name for the property and the settings key, and the
        /// shortest form passes no allowed list.
        /// </summary>
        private void CopyProperty(string a, bool p, bool d) {
            CopyProperty(a, p, d, null);
        }

        private void CopyProperty(string a, bool p, bool d, string b) {
            CopyProperty(a, a, p, d, b);
        }

        /// <summary>
        /// Copies property b into settings key a when Kp is false for the property; a value already
        /// in settings wins unless Kp holds for it. f removes a trailing slash, h is an optional
        /// comma list of allowed values checked before writing, and d makes a property that fails
        /// the Kp test raise error 327683.
        /// </summary>
        private void CopyProperty(string a, string b, bool d, bool f, string h) {
            var source = properties.MM(b);
            if (!ConnectionStringParser.Kp(source)) {
                var value = (ConnectionStringParser.Kp(settings.gk(a)) ? (properties.MM(b)) : (settings.gk(a)));
                if (f) {
                    value = TrimTrailingSlash(value);
                }

                ValidateAllowedValue(b, value, h);
                settings.Iz(a, value);
            }
            else if (d) {
                throw ErrorFactory.o(327683, "{0} connection property is required.", b);
            }
        }

        private void ApplyCookies(UserInputStore a) {
            CookieEnumerator enumerator = a.G();
            while (enumerator.AO()) {
                var name = enumerator.Au().ToString();
                var value = (string)a.G((object)name);
                // Each cookie's name and value are passed to settings.sl under cookiename and
                // cookievalue, one pair per cookie, in enumeration order.
                settings.sl("cookiename", name);
                settings.sl("cookievalue", value);
            }
        }
    }
}
