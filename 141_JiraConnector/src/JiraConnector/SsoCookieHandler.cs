/*
 * Obtains SSO session cookies and passes the JSESSIONID cookie into the settings row.
 * SetupSsoCookies reuses cookies stored in connection state. It refreshes them when none are
 * stored or when, for a supported provider, bb comparing DateFormatter.V with the stored expiry
 * gives a positive result. On refresh, the CROWD or OKTA flow produces text that is posted as
 * SAMLResponse to the exchange url, and the merged cookies and new expiry are stored. Only
 * JSESSIONID then reaches settings.
 */
namespace JiraConnector {
    internal class SsoCookieHandler {
        private static ProviderKind GetProviderKind(string b) {
            ProviderKind result;
            // CROWD maps to Atlassian and OKTA to Okta; any other provider name is Unsupported.
            if (ConnectionStringParser.tQ(b, "CROWD")) {
                result = ProviderKind.Atlassian;
            }
            else {
                if (ConnectionStringParser.tQ(b, "OKTA")) {
                    result = ProviderKind.Okta;
                }
                else {
                    result = ProviderKind.Unsupported;
                }
            }
            return result;
        }

        public SsoCookieHandler(OperationRequest b, ConnectionInfo d, ResultRow e) {
            context = b;
            settings = e;
            properties = d;
        }

        public void SetupSsoCookies() {
            var state = ((ConnectionHandle)properties).IS();
            var provider = GetProviderKind(settings.gk("SSOProvider"));

            var cookies = (UserInputStore)SessionStore.Q(state, "Cookies");
            var refresh = (cookies == null);

            // The expiry is checked only for a supported provider, so an Unsupported provider
            // refreshes only when no cookies are stored.
            if (provider != ProviderKind.Unsupported && SessionStore.Q(state, "SSOCookieExpireDateTime") != null) {
                var now = DateFormatter.V();
                var expireDate = (DateFormatter)SessionStore.Q(state, "SSOCookieExpireDateTime");
                if (now.bb(expireDate) > 0) {
                    refresh = true;
                }
            }

            if (refresh) {
                cookies = new UserInputStore();
                string text = "";

                // With an Unsupported provider, text stays empty, the exchange is still posted
                // with it, and no new expiry is stored.
                if (provider == ProviderKind.Atlassian) {
                    var authenticator = new CrowdSsoAuthenticator(settings, context);
                    text = authenticator.Authenticate(context);

                    // Crowd cookies are merged first and the exchange cookies after them, all into
                    // the same new store.
                    MergeCookies(cookies, authenticator.GetCookies());
                    var expiry = DateFormatter.B(authenticator.GetTokenExpiry(), true);
                    SessionStore.V(state, "SSOCookieExpireDateTime", expiry);
                }
                else if (provider == ProviderKind.Okta) {
                    var session = new SsoSessionSource(properties);
                    text = session.Ac(context);

                    SessionStore.V(state, "SSOCookieExpireDateTime", session.xP());
                }

                var exchanged = ExchangeSamlResponse(settings, text);
                MergeCookies(cookies, exchanged);
                SessionStore.V(state, "Cookies", cookies);
            }

            ApplySessionCookie(cookies);
        }

        private void ApplySessionCookie(UserInputStore b) {
            CookieEnumerator enumerator = b.G();
            while (enumerator.AO()) {
                var name = enumerator.Au().ToString();
                var value = (string)b.G((object)name);

                // Only JSESSIONID is passed to settings; the other cookies remain only in
                // connection state.
                if (name.Equals("JSESSIONID")) {
                    settings.sl("cookiename", name);
                    settings.sl("cookievalue", value);
                }
            }
        }

        private void MergeCookies(UserInputStore b, UserInputStore d) {
            CookieEnumerator enumerator = d.G();
            while (enumerator.AO()) {
                var name = enumerator.Au().ToString();
                var value = (string)d.G((object)name);
                b.t(name, value);
            }
        }

        private UserInputStore ExchangeSamlResponse(ResultRow b, string d) {
            HttpRequest request = new HttpRequest(b, properties.ME());
            request.pe(ConnectionStringParser.tE(properties.MM("SSOExchangeUrl"), b.gk("ACSUrl")));
            request.jt(0);
            request.jW(null);

            HttpRequestMessage message = new HttpRequestMessage(request);
            message.W("SAMLResponse=" + ConnectionStringParser.KT(d));

            UserInputStore cookies = new UserInputStore();

            // A 302 reply arrives as a BatchException from ur and counts as success, with the
            // cookies taken from message.t; any other status is rethrown. A request that raises no
            // exception returns the empty store.
            try {
                var executor = new HttpExecutor();
                executor.ur(message, "post");
            }
            catch (BatchException) {
                if (message.Y() == 302) {
                    cookies = message.t();
                }
                else {
                    throw;
                }
            }

            return cookies;
        }

        private OperationRequest context;
        private ResultRow settings;
        private ConnectionInfo properties;
    }
}
