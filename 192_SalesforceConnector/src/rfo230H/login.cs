/*
 * Signs a session in by one of two routes and publishes the resulting session details on the
 * context. The basic route calls the inherited x(context). The single-sign-on route picks an xQt
 * identity provider and asks it, through Qi, for a SAML assertion. It hands that assertion to xLV,
 * which trades it at the exchange URL for an access token and then reads the server URL from the
 * identity endpoint named in the token response. xLZ is the xQt built for xQM.Okta: it chains HTTP
 * calls whose tokens feed one another and scrapes the SAMLResponse field from the final HTML page.
 * Every path that does not throw ends in xLL.O, including the OAuth schemes, which skip both
 * routes.
 */
using System;
using System.Linq;
using EvdeFen.ODBCm;

namespace rfo230H
{
    /// <summary>
    /// Pc fills the inherited fields dla and y (session id and server URL), and O derives dlb from
    /// y before writing all four fields to the context.
    /// </summary>
    class xLL : xJP, VI
    {
        public string gy()
        {
            var result = (string) null;
            return result;
        }

        /// <summary>
        /// dla, y, dlb and dlc are reset to empty first, so a reused instance carries no earlier
        /// session into O. On the OAuth schemes (oauth, OAuthPassword, oauthjwt, or provider
        /// xQM.OAuthJWT) nothing else in this method sets them, and O receives the empty values.
        /// </summary>
        public void Pc(AVM context)
        {
            agw = context;
            dla = "";
            y = "";
            dlb = "";
            dlc = "";
            string exchangeUrl = context.yE("SSOExchangeUrl");
            string authScheme = context.yE("");
            string loginUrl = context.yE("SSOLoginUrl");
            // The provider comes from the connection through xQf.k; the auto branch below may
            // still override it to xQM.OneLogin.
            xQM provider = xQf.k((Po) context.wA("connection"));
            // In auto mode the exchange URL decides the route: when Ec.DA flags it the scheme
            // becomes basic. Otherwise the scheme is replaced by the IDPName attribute, and
            // xQM.OneLogin is forced if Ec.DA flags IDPName or if the login URL contains
            // "onelogin" in any letter case, since it is lower-cased first.
            if (Ec.IC("auto", authScheme))
            {
                if (Ec.DA(exchangeUrl))
                {
                    authScheme = "basic";
                }
                else
                {
                    authScheme = context.yE("IDPName");
                    if (Ec.DA(authScheme) || (!Ec.DA(loginUrl) && loginUrl.ToLower().Contains("onelogin")))
                    {
                        provider = xQM.OneLogin;
                    }
                }
            }
            // Every scheme that is neither basic nor one of the OAuth forms falls into the SSO
            // branch, including whatever IDPName value auto mode copied into authScheme.
            if (Ec.IC(authScheme, "basic"))
            {
                x(context);
            }
            else if (!Ec.IC(authScheme, "oauth") && !Ec.IC(authScheme, "OAuthPassword") && !Ec.IC(authScheme, "oauthjwt") && !(provider == xQM.OAuthJWT))
            {
                string user = context.yE("user");
                string password = context.yE("password");
                string error = null;
                // Checks run in order: credentials first, then the exchange URL. Those two only
                // set error, which is thrown at the end, whereas a missing SSOLoginUrl throws at
                // once; xQM.OneLogin is exempt from that last check.
                if (Ec.DA(user) || Ec.DA(password))
                {
                    error = xVn.q("Login failed: You must provide a user and password to login.");
                }
                else if (Ec.DA(exchangeUrl))
                {
                    error = xVn.q("Login failed: You must provide the OAuth Token Endpoint for SSO authentication.");
                }
                else
                {
                    if (Ec.DA(loginUrl) && provider != xQM.OneLogin)
                    {
                        throw xVn.Y("LoginException", "Login failed: You must provide a SSOLoginURL to login.");
                    }

                    ft connection = (ft) context.wA("connection");
                    xQt identityProvider = null;
                    // Only four provider values get an xQt; any other leaves identityProvider null
                    // and produces the IDPName error. The xQM.Okta one is the only one built from
                    // user, password, domain and apiToken rather than from the connection.
                    if (provider == xQM.OneLogin)
                    {
                        identityProvider = new xQP(connection);
                    }
                    else if (provider == xQM.PingFed)
                    {
                        identityProvider = new xQn(connection, exchangeUrl);
                    }
                    else if (provider == xQM.Okta)
                    {
                        identityProvider = new xLZ(user, password, context.yE("domain"), context.yE("apiToken"));
                    }
                    else if (provider == xQM.ADFS)
                    {
                        identityProvider = new xQD(connection, context.yE("relyingParty"));
                    }
                    if (identityProvider != null)
                    {
                        try
                        {
                            // Any exception from fetching the assertion or from the exchange is
                            // rewrapped as an SSO Login failed message, including the
                            // LoginException that xLV throws itself. dla and y are assigned only
                            // after both steps return.
                            var exchange = new xLV(exchangeUrl);
                            exchange.W(context, identityProvider.Qi(context));
                            dla = exchange.dlt;
                            y = exchange.d;
                        }
                        catch (System.Exception e)
                        {
                            error = xVn.q("SSO Login failed: '{0}'.", Ec.tt(e));
                        }
                    }
                    else
                    {
                        error = xVn.q("You must provide a correct IDPName as following options: onelogin(default), pingfederate, okta, adfs.");
                    }
                }

                if (error != null)
                {
                    throw xVn.Y("LoginException", error);
                }
            }

            // Reached after basic login, after a successful SSO exchange, or directly for the
            // OAuth schemes.
            O(context);
        }

        /// <summary>
        /// Order matters: rawserverurl is written before xJW.O replaces y, so it keeps the value as
        /// obtained while serverurl gets the transformed one. dlb is then derived from the
        /// transformed y, and k() runs only after all five values are written.
        /// </summary>
        internal void O(AVM context)
        {
            context.HU("sessionid", dla);
            context.HU("rawserverurl", y);
            y = xJW.O(context, y);
            context.HU("serverurl", y);
            dlb = k(context, y);
            context.HU("metadataserverurl", dlb);
            context.HU("sandbox", dlc);
            k();
        }
    }

    /// <summary>
    /// Holds one assertion exchange; after W returns, the caller reads dlt (the access token) and d
    /// (the enterprise server URL).
    /// </summary>
    sealed class xLV
    {
        private readonly string tokenUrl;

        public string dlt = "";

        public string d = "";

        /// <summary>
        /// Set by RequestAccessToken from the id field of the token response and consumed by
        /// ReadIdentity; it stays empty if that response yields no rows.
        /// </summary>
        private string identityUrl = "";

        public xLV(string url)
        {
            tokenUrl = url;
        }

        /// <summary>
        /// Posts the form-encoded body to tokenUrl and maps /access_token and /id from the first
        /// parsed row. When no row comes back, dlt and identityUrl keep their previous values.
        /// </summary>
        private void RequestAccessToken(AVM context, string body)
        {
            string response = null;

            try
            {
                var settings = context.ir();
                Ec.QY(context.iX(), settings, false);
                settings.lK("url", tokenUrl);
                settings.lK("contenttype", "application/x-www-form-urlencoded");
                response = n(body, settings, context);

                var parser = new Bo(context);
                var mappings = new xxu();
                mappings.a("/access_token", "access_token");
                mappings.a("/id", "id_url");
                parser.M(mappings, new IcB<string>(), false);
                parser.W(response);

                var rows = parser.Y();
                if (rows != null && rows.Kw() > 0)
                {
                    dlt = Ec.IV(rows.lZ(0).wK("access_token"), "");
                    identityUrl = Ec.IV(rows.lZ(0).wK("id_url"), "");
                }
            }
            catch (System.Exception e)
            {
                // The response text is preferred as the message. It stays null when n itself
                // throws, and then Ec.DA lets Ec.tt(e) supply the text instead.
                var message = response;
                if (Ec.DA(message))
                {
                    message = Ec.tt(e);
                }

                throw xVn.Y("LoginException", xVn.q("Failed to get Access Token: '{0}'", message));
            }
        }

        /// <summary>
        /// Requests the identity URL with the access token appended as an oauth_token query
        /// parameter. /urls/enterprise replaces d only when Ec.DA does not flag it, so an absent
        /// value leaves d as it was.
        /// </summary>
        private void ReadIdentity(AVM context, string accessToken, string url)
        {
            string response = null;
            try
            {
                var settings = context.ir();
                Ec.QY(context.iX(), settings, false);
                settings.lK("url", url + "?oauth_token=" + accessToken);
                response = n(null, settings, context);

                var parser = new Bo(context);
                var mappings = new xxu();
                mappings.a("/urls/enterprise", "serverUrl");
                parser.M(mappings, new IcB<string>(), false);
                parser.W(response);

                var rows = parser.Y();
                if (rows != null && rows.Kw() > 0)
                {
                    var serverUrl = Ec.IV(rows.lZ(0).wK("serverUrl"), "");
                    if (!Ec.DA(serverUrl))
                    {
                        d = serverUrl;
                    }
                }
            }
            catch (System.Exception e)
            {
                var message = response;
                if (Ec.DA(message))
                {
                    message = Ec.tt(e);
                }

                throw xVn.Y("LoginException", xVn.q("Failed to access Identity Url: '{0}'", message));
            }
        }

        /// <summary>
        /// The two steps must run in this order: the token request sets both dlt and identityUrl,
        /// which the identity read takes as its arguments. The assertion type is the SAML 2.0
        /// browser SSO profile URN, and it and the assertion each pass through Ec.Dg before joining
        /// the body.
        /// </summary>
        public void W(AVM context, string assertion)
        {
            RequestAccessToken(context, "grant_type=assertion&assertion_type=" + Ec.Dg("urn:oasis:names:tc:SAML:2.0:profiles:SSO:browser") + "&assertion=" + Ec.Dg(assertion));
            ReadIdentity(context, dlt, identityUrl);
        }

        /// <summary>
        /// Returns the text read through xL.D. The caller supplies settings with the URL already
        /// set, and ReadIdentity passes a null body. connection.G() sits in finally, so it runs
        /// even when sending or reading throws, and the exception then reaches the caller's catch.
        /// </summary>
        protected internal string n(string body, xRV settings, AVM context)
        {
            xZ request = new xZ(settings, gI.dn(context));
            request.Ye(true);
            request.vv("access_token");
            request.Yp(true);
            request.Ft((ot) context.wA("logger"));
            xE connection = new xE(request, false);
            string response = null;
            try
            {
                connection.I(body);
                response = new xL().D(connection);
            }
            finally
            {
                connection.G();
            }

            var result = response;
            return result;
        }
    }

    /// <summary>
    /// Produces a SAML assertion for the xQM.Okta provider. When Ec.DA flags domain it delegates to
    /// xQc; otherwise it scripts the sign-in over HTTP against that domain.
    /// </summary>
    sealed class xLZ : xQt
    {
        private readonly string user;
        private readonly string password;
        private readonly string domain;
        private readonly string apiToken;
        /// <summary>
        /// Written by Authenticate and read by OpenSessionRedirect and FindAppLink, so it only
        /// holds a value after the first Authenticate.
        /// </summary>
        private string userId;

        public xLZ(string user, string password, string domain, string apiToken)
        {
            this.user = user;
            this.password = password;
            this.domain = domain;
            this.apiToken = apiToken;
        }

        /// <summary>
        /// The call order is required. Authenticate sets userId and the first session token,
        /// CreateSession turns that token into a cookie token, and OpenSessionRedirect uses both
        /// plus userId. A second Authenticate yields another session token, FindAppLink needs
        /// userId, and FetchSamlPage combines all of them. One xL client is reused with client.p()
        /// between steps, and its R() text is preferred as the message when an os exception
        /// escapes.
        /// </summary>
        public string Qi(AVM context)
        {
            string samlResponse = null;
            if (Ec.DA(domain))
            {
                ft connection = (ft) context.wA("connection");
                // When xJP.C accepts the connection, the OKTA_SAML_RESPONSE key is passed to lN on
                // its Bu() object before xQc runs.
                if (xJP.C(connection))
                {
                    connection.Bu().lN("OKTA_SAML_RESPONSE");
                }

                samlResponse = new xQc(connection).Qi(context);
            }

            xL client = new xL();
            try
            {
                // A non-null result from xQc skips the whole HTTP sequence and is returned without
                // passing through Ec.ry.
                if (samlResponse == null)
                {
                    var sessionToken = this.Authenticate(client, context);

                    client.p();

                    var cookieToken = this.CreateSession(client, context, sessionToken);

                    this.OpenSessionRedirect(sessionToken, cookieToken, context.iX(), context);
                    client.p();

                    // The second session token is used for the outer redirect in FetchSamlPage,
                    // while the first still goes into the inner one.
                    var secondSessionToken = this.Authenticate(client, context);
                    client.p();

                    var appLink = this.FindAppLink(client, context);

                    client.p();

                    samlResponse = this.FetchSamlPage(client, sessionToken, secondSessionToken, cookieToken, appLink, context);
                    samlResponse = Ec.ry(samlResponse);
                }

                var result = samlResponse;
                return result;
            }
            catch (os e)
            {
                var message = client.R();
                if (Ec.DA(message))
                {
                    message = Ec.tt(e);
                }

                throw xVn.Y("LoginException", xVn.q("Failed to get SAMLReponse Assertion: '{0}'", message));
            }
        }

        /// <summary>
        /// Posts the credentials as JSON to /api/v1/authn on the domain and maps sessionToken and
        /// _embedded/user/id. With no parsed rows it returns an empty token and leaves userId
        /// unchanged.
        /// </summary>
        private string Authenticate(xL client, AVM context)
        {
            var body = "{\"username\": \"" + user + "\",\"password\": \"" + this.password + "\",\"options\": {\"multiOptionalFactorEnroll\": true,\"warnBeforePasswordExpired\": true}}";
            var request = new xZ(context.iX(), gI.dn(context));
            request.Ye(true);
            request.D("application/json");
            request.Yv("application/json; charset=UTF-8");
            request.vl("https://" + domain + "/api/v1/authn");
            request.Ft((ot) context.wA("logger"));
            var connection = new xE(request, false);
            connection.I(body);
            var response = client.D(connection);
            var parser = new Bo(context);
            var mappings = new xxu();
            mappings.a("/sessionToken", "sessionToken");
            mappings.a("/_embedded/user/id", "userId");
            parser.M(mappings, new IcB<string>(), false);
            parser.W(response);

            var rows = parser.Y();
            var sessionToken = "";
            if (rows != null && rows.Kw() > 0)
            {
                sessionToken = Ec.IV(rows.lZ(0).wK("sessionToken"), "");
                userId = Ec.IV(rows.lZ(0).wK("userId"), "");
            }

            var result = sessionToken;
            return result;
        }

        /// <summary>
        /// Exchanges the session token at /api/v1/sessions, asking for the cookieToken field and
        /// sending apiToken under the SSWS scheme. It returns an empty string when no row is
        /// parsed.
        /// </summary>
        private string CreateSession(xL client, AVM context, string sessionToken)
        {
            var body = "{\"sessionToken\": \"" + sessionToken + "\"}";
            var request = new xZ(context.iX(), gI.dn(context));
            request.D("application/json");
            request.Yv("application/json; charset=UTF-8");
            request.S("SSWS " + apiToken);
            request.vl("https://" + domain + "/api/v1/sessions?additionalFields=cookieToken");
            request.Ft((ot) context.wA("logger"));
            var connection = new xE(request, false);
            connection.I(body);
            var response = client.D(connection);
            var parser = new Bo(context);
            var mappings = new xxu();
            mappings.a("/cookieToken", "cookieToken");
            parser.M(mappings, new IcB<string>(), false);
            parser.W(response);

            var rows = parser.Y();
            var cookieToken = "";
            if (rows != null && rows.Kw() > 0)
            {
                cookieToken = Ec.IV(rows.lZ(0).wK("cookieToken"), "");
            }

            var result = cookieToken;
            return result;
        }

        /// <summary>
        /// Calls connection.n() without reading a body. The URL embeds the session token, userId
        /// from Authenticate and the cookie token as onetimetoken, so it only works after
        /// Authenticate and CreateSession.
        /// </summary>
        private void OpenSessionRedirect(string sessionToken, string cookieToken, xRV settings, AVM context)
        {
            var url = "https://" + domain + "/login/sessionCookieRedirect?checkAccountSetupComplete=true&token=" + sessionToken + "&redirectUrl=https://" + domain + "/home/salesforce/" + userId + "/46?onetimetoken=" + cookieToken;
            var request = new xZ(settings, gI.dn(context));
            request.vl(url);
            request.D("text/html,application/xhtml+xml,application/xml;q=0.9,image/webp,image/apng,*/*;q=0.8");
            request.Ft((ot) context.wA("logger"));

            var connection = new xE(request, false);
            connection.n();
        }

        /// <summary>
        /// Lists the user's app links and keeps linkUrl from rows whose appName matches
        /// "salesforce" through Ec.IC. If several match, the last one wins; with no match the
        /// result is empty.
        /// </summary>
        private string FindAppLink(xL client, AVM context)
        {
            var url = "https://" + domain + "/api/v1/users/" + userId + "/appLinks";
            var request = new xZ(context.iX(), gI.dn(context));
            request.vl(url);
            request.D("application/json");
            request.Yv("application/json");
            request.S("SSWS " + apiToken);
            request.Ft((ot) context.wA("logger"));
            var connection = new xE(request, false);
            var response = client.Y(connection);
            var parser = new Bo(context);
            var mappings = new xxu();
            mappings.a("/appName", "appName");
            mappings.a("/linkUrl", "linkUrl");
            parser.M(mappings, new IcB<string>(), false);
            parser.W(response);
            var rows = parser.Y();
            var linkUrl = "";
            for (int index = 0; index < rows.Kw(); index++)
            {
                if (Ec.IC("salesforce", rows.lZ(index).wK("appName")))
                {
                    linkUrl = rows.lZ(index).wK("linkUrl");
                }
            }

            var result = linkUrl;
            return result;
        }

        /// <summary>
        /// Builds a nested redirect. The inner URL carries the first session token, the app link
        /// and the cookie token, passes through Ec.Dg, and becomes the redirectUrl of an outer URL
        /// carrying the second session token. The HTML page returned is handed to
        /// ExtractSamlResponse.
        /// </summary>
        private string FetchSamlPage(xL client, string sessionToken, string secondSessionToken, string cookieToken, string appLink, AVM context)
        {
            var redirectUrl = Ec.Dg("https://" + domain + "/login/sessionCookieRedirect?checkAccountSetupComplete=true&token=" + sessionToken + "&redirectUrl=" + appLink + "?onetimetoken=" + cookieToken);
            var url = "https://" + domain + "/login/sessionCookieRedirect?checkAccountSetupComplete=true&token=" + secondSessionToken + "&redirectUrl=" + redirectUrl;
            var request = new xZ(context.iX(), gI.dn(context));
            request.vl(url);
            request.D("text/html,application/xhtml+xml,application/xml;q=0.9,image/webp,image/apng,*/*;q=0.8, charset=UTF-8");
            request.Ft((ot) context.wA("logger"));

            var connection = new xE(request, false);
            var page = client.Y(connection);
            var result = ExtractSamlResponse(page);
            return result;
        }

        /// <summary>
        /// Works in two passes: first every fragment from "&lt;input name" up to "/&gt;" is
        /// collected, then each fragment is searched for name="SAMLResponse". A later match
        /// overwrites an earlier one, and with no match the result is empty.
        /// </summary>
        private string ExtractSamlResponse(string page)
        {
            string rest = page;
            var inputs = new IcB<string>();
            int start = rest.IndexOf("<input name");

            while (start != -1)
            {
                rest = xxQ.V(rest, start, rest.Length);
                var end = rest.IndexOf("/>");
                if (end != -1)
                {
                    var input = xxQ.V(rest, 0, end + 2);
                    inputs.Add(input);
                    // rest is cut at end rather than past it, so the next search starts from the
                    // closing "/>" of the tag just taken.
                    rest = xxQ.V(rest, end, rest.Length);
                }

                start = rest.IndexOf("<input name");
            }

            var samlResponse = "";
            xxt<string> enumerator = inputs.a();
            try
            {
                while (enumerator.MoveNext())
                {
                    var input = enumerator.Current;
                    int position = input.IndexOf("name=\"SAMLResponse\"");
                    if (position != -1)
                    {
                        // The start offset adds 7, the length of value=", to step past the
                        // attribute's opening quote; input.Length - 3 is the end argument passed
                        // to xxQ.V.
                        samlResponse = xxQ.V(input, input.IndexOf("value=\"") + 7, input.Length - 3);
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable) enumerator).Dispose();
                }
            }

            var result = samlResponse;
            return result;
        }
    }

}
