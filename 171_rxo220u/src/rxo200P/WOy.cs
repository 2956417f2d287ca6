/*
 * Obtains login assertions from several identity providers and runs OAuth token requests built
 * from connection and context properties. WOy, WOj and WOB each implement NC by making a short
 * series of HTTP calls and pulling an assertion out of a JSON reply or an HTML form. WOT picks a
 * provider from connection settings and loads extra SSO properties. WOP, WOq, WOX and WOA handle
 * token exchange: WOq.B collects properties through a WOg, passes them to a WOd client, and WOP
 * turns the returned assertion into a response document. WOc.g checks the gathered OAuth settings
 * in a fixed order and then hands them to a.RT.
 */
using System;
using System.Runtime.CompilerServices;
namespace rxo200P
{
    internal class WOy : WOO
    {
        /// <summary>
        /// These three fields are only read in the shown code. CreateSession, GetCookieName and
        /// GetSamlResponse all share the one request object, so whatever one call sets on it is
        /// still there for the next call.
        /// </summary>
        private iVj jsonContext;
        private iBq properties;
        private Wi request;
        private iPF responseHeaders;
        /// <summary>
        /// Holds the value parsed from the session reply's "expiry-date" field. long.Parse throws
        /// if that field is missing or not numeric.
        /// </summary>
        private long expiry;
        /// <summary>
        /// The three steps must run in this order. The cookie name and the session token from the
        /// first two calls are both passed to the request that fetches the login page, and only
        /// after that is the page scraped for the SAMLResponse value.
        /// </summary>
        public string NC(iVj context)
        {
            string cookieName = GetCookieName();
            string token = CreateSession();
            // The context argument is not used. Settings come from the properties field instead.
            string samlResponse = GetSamlResponse(cookieName, token);
            string result = LF.SF(samlResponse);
            return result;
        }
        private string GetSamlResponse(string cookieName, string token)
        {
            string template = "<samlp:AuthnRequest xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\" xmlns:saml=\"urn:oasis:names:tc:SAML:2.0:assertion\" Version=\"2.0\" IssueInstant=\"{1}\" Destination=\"{2}\" ProtocolBinding=\"urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST\" AssertionConsumerServiceURL=\"{3}\"><saml:Issuer>{4}</saml:Issuer></samlp:AuthnRequest>";
            // values[0] fills a {0} placeholder that the template never uses, so the LF.J() result
            // has no effect on the request text. Placeholders {1} to {4} get the timestamp, the
            // SSO login URL, the ACS URL and the issuer url, in that order.
            string[] values = new string[5];
            values[0] = LF.J();
            values[1] = HT.e().Hv("yyyy-MM-dd'T'HH:mm:ssZ");
            values[2] = this.properties.bP("SSOLoginUrl");
            values[3] = this.properties.bP("ACSUrl");
            values[4] = this.properties.bP("url");
            string authnRequest = LF.De(template, values);
            // The request XML goes through HjH (r(0), X(text), X()), then LF.SZ, then LF.SS, and
            // only then is it added as the SAMLRequest query parameter.
            HjH deflater = new HjH();
            deflater.r(0);
            deflater.X(authnRequest);
            deflater.X();
            string encoded = LF.SZ(deflater.c());
            string url = this.properties.bP("SSOLoginUrl") + "?SAMLRequest=" + LF.SS(encoded);
            request.Av(url);
            // The shared request still holds the "Basic ..." value that earlier calls set through
            // k, so it is cleared here before the cookie is attached with r(cookieName, token).
            request.k((string)null);
            request.r(cookieName, token);
            iP call = new iP(request);
            string html = new iN().m(call);
            // Keeps the headers of this reply. Nothing else in the shown code reads them.
            this.responseHeaders = call.k();
            return ExtractSamlResponse(html);
        }
        private string CreateSession()
        {
            ee json = new ee();
            // Each credential goes into the JSON under /json/username and /json/password, so the
            // body's root object has username and password members.
            json.t("/json/username", this.properties.bP("SSOUser"), WR<Wc>.Y);
            json.t("/json/password", this.properties.bP("SSOPassword"), WR<Wc>.Y);
            request.Av(GetBaseUrl(this.properties.bP("SSOLoginUrl")) + "/crowd/rest/usermanagement/1/session");
            // The Authorization-style value is built from AppName and AppPassword joined by a
            // colon. The same value is built again in GetCookieName.
            request.k("Basic " + LF.SD(this.properties.bP("AppName") + ":" + this.properties.bP("AppPassword")));
            iP call = new iP(request);
            call.t(json.ToString());
            string response = new iN().h(call);
            // Only the first row of the parsed reply is read, for both expiry-date and token.
            expiry = long.Parse(ReadJsonValue(response, "expiry-date"));
            string token = ReadJsonValue(response, "token");
            return token;
        }
        private string GetCookieName()
        {
            // The base URL comes from GetBaseUrl, so if SSOLoginUrl cannot be parsed the request
            // path starts without a scheme or host.
            request.Av(GetBaseUrl(this.properties.bP("SSOLoginUrl")) + "/crowd/rest/usermanagement/1/config/cookie");
            request.k("Basic " + LF.SD(this.properties.bP("AppName") + ":" + this.properties.bP("AppPassword")));
            iP call = new iP(request);
            string response = new iN().m(call);
            string name = ReadJsonValue(response, "name");
            return name;
        }
        /// <summary>
        /// Returns "" when no input tag names SAMLResponse or when a tag has no closing "/&gt;".
        /// Only the first matching tag is used.
        /// </summary>
        private string ExtractSamlResponse(string html)
        {
            string result = "";
            string rest = html;
            int start = rest.IndexOf("<input");
            while (start != -1)
            {
                rest = iPV.A(rest, start, rest.Length);
                // end is counted from the start of the current tag, because rest was just cut to
                // begin at "<input".
                int end = rest.IndexOf("/>");
                if (end == -1)
                {
                    break;
                }
                // Adding 2 to end keeps the two characters of "/>" inside the tag text.
                string input = iPV.A(rest, 0, end + 2);
                if (input.IndexOf("name=\"SAMLResponse\"") != -1)
                {
                    // Adding 7 skips the seven characters of value=", so valueStart points at the
                    // first character of the value. valueEnd is the next quote after that point.
                    int valueStart = input.IndexOf("value=\"") + 7;
                    int valueEnd = input.IndexOf("\"", valueStart);
                    result = iPV.A(input, valueStart, valueEnd);
                    break;
                }
                // The next search starts at the "/>" of the tag just checked, so that tag cannot
                // be matched again.
                rest = iPV.A(rest, end, rest.Length);
                start = rest.IndexOf("<input");
            }
            return result;
        }
        private string ReadJsonValue(string json, string name)
        {
            // The parser is configured with l(true) and the "/json" root path before it reads the
            // text. The value comes from column name of the first row, and there is no check for
            // an empty result.
            Wg parser = new Wg(jsonContext);
            parser.l(true);
            parser.t((iPF)null, "/json", true);
            parser.r(json);
            string value = parser.T().GD(0).bP(name);
            return value;
        }
        private static string GetBaseUrl(string url)
        {
            string result = "";
            try
            {
                OZ uri = new OZ(url);
                object[] parts = new object[5];
                parts[0] = uri.I();
                parts[1] = "://";
                parts[2] = uri.Y();
                parts[3] = ":";
                parts[4] = uri.e();
                result = string.Concat(parts);
            }
            catch (System.Exception)
            {
            }
            return result;
        }
    }

    internal class WOj : WOO
    {
        private string host;
        private string apiToken;
        private string appUrl;
        private string password;
        private string user;
        private iBq properties;
        private HT expiresAt;
        /// <summary>
        /// The constructor stores the credentials and endpoints. properties stays null until h is
        /// called or NC first runs.
        /// </summary>
        public WOj(string user, string password, string host, string appUrl, string apiToken)
        {
            this.host = host;
            this.apiToken = apiToken;
            this.appUrl = appUrl;
            this.user = user;
            this.password = password;
        }
        public string NC(iVj context)
        {
            // Properties are taken from the context only once. Later calls reuse them, and so does
            // any value set earlier through h.
            if (this.properties == null)
            {
                this.properties = context.Ky();
            }
            // The session, cookie and page steps all share one request, call and client, so
            // headers set in an earlier step carry over unless a later step overwrites them.
            Wi request = new Wi(this.properties);
            iP call = new iP(request);
            iN client = new iN();
            try
            {
                string sessionToken = GetSessionToken(client, request, call, context);
                string cookieToken = GetCookieToken(client, request, call, context, sessionToken);
                string samlResponse = GetSamlPage(client, request, call, cookieToken, this.appUrl);
                samlResponse = LF.SF(samlResponse);
                return LF.SS(samlResponse);
            }
            catch (HB ex)
            {
                string message = client.Y();
                if (LF.Sk(message))
                {
                    message = LF.jQ(ex);
                }
                throw new HB("", LF.Dj("[LoginException] Failed to get SAMLResponse Assertion: '{0}'", message));
            }
            finally
            {
                // call.g() runs on both success and failure.
                call.g();
            }
        }
        private string GetSessionToken(iN client, Wi request, iP call, iVj context)
        {
            // user and password are placed into the JSON text exactly as given, with no escaping
            // in this method.
            string[] parts = new string[5];
            parts[0] = "{\"username\": \"";
            parts[1] = user;
            parts[2] = "\",\"password\": \"";
            parts[3] = password;
            parts[4] = "\",\"options\": {\"multiOptionalFactorEnroll\": true,\"warnBeforePasswordExpired\": true}}";
            string body = string.Concat(parts);
            request.n("application/json");
            request.ld("application/json; charset=UTF-8");
            // k is cleared so that no value from a previous NC run or from the next step is sent
            // with the first POST.
            request.k((string)null);
            request.Av("https://" + host + "/api/v1/authn");
            call.t(body);
            string response = client.m(call, "POST");
            Wg parser = new Wg(context);
            iPF mapping = new iPF();
            // The mapping turns the JSON path /sessionToken into the column sessionToken. userId
            // is mapped as well but never read.
            mapping.t((object)"/sessionToken", (object)"sessionToken");
            mapping.t((object)"/_embedded/user/id", (object)"userId");
            parser.X(mapping, new ked<string>(), false);
            parser.r(response);
            ked<iBq> rows = parser.T();
            string sessionToken = "";
            // When the reply has no rows, "" is returned, and the next step then posts an empty
            // sessionToken.
            if (rows != null && rows.EL() > 0)
            {
                sessionToken = LF.Cp(rows.GD(0).bP("sessionToken"), "");
            }
            return sessionToken;
        }
        private string GetCookieToken(iN client, Wi request, iP call, iVj context, string sessionToken)
        {
            string body = "{\"sessionToken\": \"" + sessionToken + "\"}";
            request.n("application/json");
            request.ld("application/json; charset=UTF-8");
            // The "SSWS " value is set only when an apiToken was configured. Otherwise k stays
            // null from the previous step.
            if (!LF.Sk(apiToken))
            {
                request.k("SSWS " + apiToken);
            }
            call.t(body);
            request.Av("https://" + host + "/api/v1/sessions?additionalFields=cookieToken");
            string response = client.m(call, "POST");
            Wg parser = new Wg(context);
            iPF mapping = new iPF();
            mapping.t((object)"/cookieToken", (object)"cookieToken");
            mapping.t((object)"/expiresAt", (object)"expiresAt");
            parser.X(mapping, new ked<string>(), false);
            parser.r(response);
            ked<iBq> rows = parser.T();
            string cookieToken = "";
            if (rows != null && rows.EL() > 0)
            {
                cookieToken = LF.Cp(rows.GD(0).bP("cookieToken"), "");
                string expires = rows.GD(0).bP("expiresAt");
                // expiresAt is updated only when the reply carries a value, so an older value from
                // an earlier run stays in place otherwise.
                if (!LF.Sk(expires))
                {
                    expiresAt = HT.h(expires);
                }
            }
            return cookieToken;
        }
        private string GetSamlPage(iN client, Wi request, iP call, string cookieToken, string url)
        {
            // For example, with url "A" and token "T" the placeholders produce "A?onetimetoken=T".
            string template = "{0}?onetimetoken={1}";
            string[] values = new string[2];
            values[0] = url;
            values[1] = cookieToken;
            string pageUrl = LF.De(template, values);
            // Only the accept-type value changes here. The content type and the k value from the
            // cookie step are still set on the shared request.
            request.n("text/html,application/xhtml+xml,application/xml;q=0.9,image/webp,image/apng,*/*;q=0.8, charset=UTF-8");
            request.Av(pageUrl);
            string html = client.m(call, "GET");
            string samlResponse = ExtractSamlResponse(html);
            return samlResponse;
        }
        /// <summary>
        /// Collects every tag that starts with "&lt;input name", then checks each one. If more than
        /// one tag names SAMLResponse, the last match wins. Returns "" when none match.
        /// </summary>
        private string ExtractSamlResponse(string html)
        {
            string rest = html;
            ked<string> inputs = new ked<string>();
            int start = rest.IndexOf("<input name");
            while (start != -1)
            {
                rest = iPV.A(rest, start, rest.Length);
                int end = rest.IndexOf("/>");
                if (end == -1)
                {
                    break;
                }
                string input = iPV.A(rest, 0, end + 2);
                inputs.Add(input);
                rest = iPV.A(rest, end, rest.Length);
                start = rest.IndexOf("<input name");
            }
            string result = "";
            iPi<string> enumerator = inputs.l();
            try
            {
                while (enumerator.MoveNext())
                {
                    string input = enumerator.Current;
                    if (input.IndexOf("name=\"SAMLResponse\"") != -1)
                    {
                        // The value runs from just after value=" to three characters before the
                        // end of the tag, which drops a closing `"/>`. For `... value="xyz"/>` the
                        // result is xyz, but only if the tag ends exactly that way.
                        result = iPV.A(input, input.IndexOf("value=\"") + 7, input.Length - 3);
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((System.IDisposable) enumerator).Dispose();
                }
            }
            return result;
        }
        /// <summary>
        /// Sets the property set that NC uses instead of reading one from the context.
        /// </summary>
        public void h(iBq a)
        {
            this.properties = a;
        }
    }

    internal class WOB : WOO
    {
        private string user;
        private string password;
        private string appUrl;
        private iBq properties;
        public string NC(iVj context)
        {
            // Only the API key comes from properties. user, password and appUrl are fields that
            // the shown code never assigns.
            string apiKey = properties.bP("OneLoginAPIKey");
            string appId = "";
            string samlResponse = "";
            // The app id is the last "/"-separated segment of appUrl. For example,
            // ".../apps/98765" gives "98765". It stays "" when appUrl is empty.
            if (!LF.Sk(appUrl))
            {
                string[] parts = LF.Dn(appUrl, "/");
                if (parts != null && parts.Length > 0)
                {
                    appId = parts[parts.Length - 1];
                }
            }
            // Each key and value passes through LF.SL before it is written, which builds a
            // one-level JSON object with api_key, username, password and app_id.
            iPT body = new iPT();
            body.bz("{");
            body.bz(LF.SL("api_key")).bz(":").bz(LF.SL(apiKey)).bz(",");
            body.bz(LF.SL("username")).bz(":").bz(LF.SL(user)).bz(",");
            body.bz(LF.SL("password")).bz(":").bz(LF.SL(password)).bz(",");
            body.bz(LF.SL("app_id")).bz(":").bz(LF.SL(appId));
            body.bz("}");
            // requestProperties starts empty and is filled from properties through LF.XC. user and
            // password are then set to null on it, so the credentials are sent only inside the
            // JSON body.
            iBq requestProperties = keV.d();
            LF.XC(properties, requestProperties, false);
            requestProperties.PN("user", (string) null);
            requestProperties.PN("password", (string) null);
            string response = null;
            try
            {
                requestProperties.PN("url", "https://api.onelogin.com/api/v3/saml/assertion");
                requestProperties.PN("contenttype", "application/json");
                response = W(body.ToString(), requestProperties);
                Wg parser = new Wg(context);
                iPF mapping = new iPF();
                mapping.t((object)"/data", (object)"samlResponse");
                parser.X(mapping, new ked<string>(), false);
                parser.r(response);
                ked<iBq> rows = parser.T();
                // samlResponse is taken from /data of the first row. It stays "" when there are no
                // rows.
                if (rows != null && rows.EL() > 0)
                {
                    samlResponse = LF.Cp(rows.GD(0).bP("samlResponse"), "");
                }
            }
            catch (System.Exception ex)
            {
                string message = response;
                if (LF.Sk(message))
                {
                    message = LF.jQ(ex);
                }
                throw new HB("", LF.Dj("[LoginException] Failed to get SAMLResponse Assertion: '{0}'", message));
            }
            return LF.SS(samlResponse);
        }
        /// <summary>
        /// Posts text a using request settings b through WF.h and returns the reply. The call is
        /// released in finally even if the post throws.
        /// </summary>
        protected internal string W(string a, iBq b)
        {
            Wi request = new Wi(b);
            request.lI(true);
            iP call = new iP(request, false);
            string response = null;
            try
            {
                call.t(a);
                response = new WF().h(call);
            }
            finally
            {
                call.g();
            }
            return response;
        }
    }

    /// <summary>
    /// Has only a private constructor and no other members.
    /// </summary>
    internal class WOM
    {
        private WOM()
        {
        }
    }

    internal class WOT
    {
        private WOT()
        {
        }
        /// <summary>
        /// Chooses the provider from the connection's auth scheme first and uses the IdProvider
        /// property only when the scheme maps to nothing. For example, scheme "AwsADFS" with
        /// IdProvider "OKTA" gives Adfs. AdfsIntegrated can come only from the scheme, and
        /// unmatched values give None.
        /// </summary>
        public static WOV e(yP a, iBq b)
        {
            WOV provider = WOV.None;
            string authScheme = a.yD("");
            string idProvider = b.bP("IdProvider");
            if (!LF.Sk(authScheme))
            {
                if (LF.CY(authScheme, "AwsOKTA"))
                {
                    provider = WOV.Okta;
                }
                else if (LF.CY(authScheme, "AwsADFS"))
                {
                    provider = WOV.Adfs;
                }
                else if (LF.CY(authScheme, "AwsAzureAD"))
                {
                    provider = WOV.AzureAD;
                }
                else if (LF.CY(authScheme, "ADFSIntegrated"))
                {
                    provider = WOV.AdfsIntegrated;
                }
            }
            if (provider == WOV.None && !LF.Sk(idProvider))
            {
                if (LF.CY(idProvider, "OKTA"))
                {
                    provider = WOV.Okta;
                }
                else if (LF.CY(idProvider, "ADFS"))
                {
                    provider = WOV.Adfs;
                }
                else if (LF.CY(idProvider, "AzureAD"))
                {
                    provider = WOV.AzureAD;
                }
            }
            return provider;
        }
        /// <summary>
        /// Maps a provider back to the IdProvider name that e accepts. None and AdfsIntegrated both
        /// map to "".
        /// </summary>
        public static string k(WOV a)
        {
            string name = "";
            if (a == WOV.Okta)
            {
                name = "OKTA";
            }
            else if (a == WOV.Adfs)
            {
                name = "ADFS";
            }
            else if (a == WOV.AzureAD)
            {
                name = "AzureAD";
            }
            return name;
        }
        /// <summary>
        /// Copies every name/value pair read from the SSOProperties setting into b, in reading
        /// order, so a later duplicate name overwrites an earlier one. Any failure is rethrown as
        /// HB with the original exception kept as the inner exception.
        /// </summary>
        public static void V(yP a, iBq b)
        {
            try
            {
                qc reader = new qc(a.yD("SSOProperties"));
                qq pair;
                while ((pair = reader.DS()) != null)
                {
                    b.PN(pair.y, pair.h);
                }
            }
            catch (System.Exception ex)
            {
                throw new HB("", LF.jQ(ex), ex);
            }
        }
    }

    internal class WOP : WOO, XU
    {
        private string accessToken;
        private string refreshToken;
        private string sessionDuration;
        private iBq properties;
        private yP connection;
        /// <summary>
        /// Stores the connection that BuildSamlResponse later reads, then starts the exchange with
        /// its own properties or the context's. Passing this lets the exchange report back through
        /// XU. The return value is accessToken, which only Rf assigns in the shown code, so it is
        /// null if Rf never ran.
        /// </summary>
        public string NC(iVj a)
        {
            connection = (yP) a.bf("connection");
            a.yM(new WOP.TokenExchange(), properties != null ? properties : a.Ky(), this);
            return accessToken;
        }
        /// <summary>
        /// The access token from the exchange is not stored as received. It is wrapped by
        /// BuildSamlResponse, which also sets sessionDuration as a side effect.
        /// </summary>
        public void Rf(iBq a)
        {
            accessToken = this.BuildSamlResponse(a.bP("oauthaccesstoken"));
            refreshToken = a.bP("oauthrefreshtoken");
        }
        public string r()
        {
            return refreshToken;
        }
        /// <summary>
        /// Returns the SessionDuration attribute found in the last assertion. It is null if Rf has
        /// not run, and may be null if the assertion had no such attribute.
        /// </summary>
        public string l()
        {
            return sessionDuration;
        }
        private string BuildSamlResponse(string encodedAssertion)
        {
            // The assertion is read three times with the reader positioned by path: the Issuer
            // text, the Recipient of SubjectConfirmationData, and the IssueInstant attribute of
            // Assertion. Any missing attribute becomes "".
            string assertion = LF.jo(encodedAssertion);
            HjV reader = new HjV();
            reader.e(true);
            reader.Gk(assertion);
            reader.J("/Assertion/Issuer");
            string issuer = reader.r();
            reader.J("/Assertion/Subject/SubjectConfirmation/SubjectConfirmationData");
            string recipient = GetAttribute(reader, "Recipient");
            reader.J("/Assertion");
            string issueInstant = GetAttribute(reader, "IssueInstant");
            if (reader.GB("/Assertion/AttributeStatement/Attribute"))
            {
                sessionDuration = GetSessionDuration(reader);
            }
            // When HTTPTestFile is set, the ID is the fixed text "guid", so test output is
            // repeatable. Otherwise it comes from LF.J().
            bool isTest = !LF.Sk(connection.yD("HTTPTestFile"));
            string id = isTest ? "guid" : LF.J();
            // The wrapper copies IssueInstant and Destination from the assertion, declares a
            // Success status, and places the decoded assertion XML inside it unchanged.
            string[] parts = new string[11];
            parts[0] = "<samlp:Response ID=\"_";
            parts[1] = id;
            parts[2] = "\" Version=\"2.0\" IssueInstant=\"";
            parts[3] = issueInstant;
            parts[4] = "\" Destination=\"";
            parts[5] = recipient;
            parts[6] = "\" xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\"><Issuer xmlns=\"urn:oasis:names:tc:SAML:2.0:assertion\">";
            parts[7] = issuer;
            parts[8] = "</Issuer><samlp:Status><samlp:StatusCode Value=\"urn:oasis:names:tc:SAML:2.0:status:Success\"/></samlp:Status>";
            parts[9] = assertion;
            parts[10] = "</samlp:Response>";
            string response = string.Concat(parts);
            return LF.SS(LF.SD(response));
        }
        /// <summary>
        /// Scans the children of AttributeStatement for an Attribute whose Name is the
        /// session-duration attribute and returns that element's I(0). Returns null when none
        /// matches.
        /// </summary>
        private static string GetSessionDuration(HjV reader)
        {
            reader.J("/Assertion/AttributeStatement");
            for (int index = 0; index < reader.V(); index++)
            {
                if (LF.CY(reader.p(index), "Attribute"))
                {
                    // The path index is one-based, so child index 0 is addressed as Attribute[1].
                    reader.J("/Assertion/AttributeStatement/Attribute[" + (index + 1) + "]");
                    if (LF.CY(GetAttribute(reader, "Name"), "https://aws.amazon.com/SAML/Attributes/SessionDuration"))
                    {
                        return reader.I(0);
                    }
                    // The parent path is set again before the loop continues, because p(index) and
                    // V() are read relative to it.
                    reader.J("/Assertion/AttributeStatement");
                }
            }
            return null;
        }
        /// <summary>
        /// Linear search over the current element's attributes. Returns "" when name is absent.
        /// </summary>
        private static string GetAttribute(HjV reader, string name)
        {
            for (int index = 0; index < reader.g(); index++)
            {
                if (LF.CY(name, reader.r(index)))
                {
                    return reader.c(index);
                }
            }
            return "";
        }

        private sealed class TokenExchange : WOq
        {
            /// <summary>
            /// Runs WOq.B with a WOX, which adds a request for a saml2 token type to the
            /// parameters.
            /// </summary>
            public override void DD(iVj a)
            {
                this.B(a, new WOX());
            }
        }
    }

    internal class WOq : qL
    {
        /// <summary>
        /// The properties come from b.NM before anything else, and then the resource comes from J.
        /// WOX.iN depends on this order, because it reads the context that NM stores. An AzureMSI
        /// connection skips every other step and runs WLF with the Resource property.
        /// </summary>
        public void B(iVj a, WOg b)
        {
            iBq properties = b.NM(a);
            yP connection = (yP) a.bf("connection");
            string resource = J(connection, b);
            if (LF.CY(connection.yD(""), "AzureMSI"))
            {
                properties.PN("Resource", resource);
                a.RT(new WLF(), properties);
            }
            else
            {
                // GrantType from the properties, for example the one that WOg.W set, takes
                // priority over the connection's OAuthGrantType.
                string grantType = properties.bP("GrantType");
                if (LF.Sk(grantType))
                {
                    grantType = connection.yD("OAuthGrantType");
                }
                WOd client = new WOd(resource, properties);
                // Values K and A come from b unless the grant type is CLIENT, SAML_1 or password.
                // For SAML_1 and password, a default client id from b.U() is stored only when
                // neither the properties nor the connection already has one.
                if (LF.Sk(grantType) || !(LF.CY(grantType, "CLIENT") || LF.CY(grantType, "SAML_1") || LF.CY(grantType, "password")))
                {
                    ((WOc) client).K = b.ii();
                    client.A = b.iO();
                }
                else if ((LF.CY(grantType, "SAML_1") || LF.CY(grantType, "password")) && LF.Sk(properties.bP("oauthclientid")) && LF.Sk(connection.yD("oauthclientid")))
                {
                    properties.PN("oauthclientid", b.U());
                }
                // F uses iscdataapp when it is present, otherwise UseEvdeFenCallback, otherwise
                // false.
                client.F = LF.Cf(properties.bP("iscdataapp"), LF.Cf(properties.bP("UseEvdeFenCallback"), false));
                if (LF.CY(grantType, "SAML_1"))
                {
                    // For SAML_1, connection credentials fill in only when the properties have
                    // none. An empty assertion stops the flow with an HB, so no token request is
                    // sent.
                    if (LF.Sk(properties.bP("user")) && !LF.Sk(connection.yD("user")))
                    {
                        properties.PN("user", connection.yD("user"));
                    }
                    if (LF.Sk(properties.bP("password")) && !LF.Sk(connection.yD("password")))
                    {
                        properties.PN("password", connection.yD("password"));
                    }
                    string assertion = WLk.F(properties, properties, connection);
                    if (LF.Sk(assertion))
                    {
                        throw new HB("WSTrustAuth", "Failed to get ws-trust assertion.");
                    }
                    properties.PN("verifier", LF.SD(assertion));
                }
                if (LF.CY(connection.yD(""), "OAUTHJWT"))
                {
                    SetJwtParameters(connection, properties);
                }
                // client.t runs WOc.g with a WLW handler.
                client.t(a, properties);
            }
        }
        /// <summary>
        /// Fills the JWT settings for certificate sign-in. Extra claims go into indexed slots 0 to
        /// 2: nbf gets the current time value, jti gets a fresh LF.J() value, and sub gets
        /// OAuthJWTIssuer. The method throws HB "300" when no tenant is set. The audience is the
        /// oauth2/token path under the tenant.
        /// </summary>
        private static void SetJwtParameters(yP connection, iBq properties)
        {
            properties.PN("jwt_signature_algorithm", "RS256");
            properties.PN("jwt_extraHeaderParams", "x5t");
            properties.PN("jwt_extraHeaderParamsValue", GetCertificateThumbprint(connection));
            properties.yi("jwt_extraClaimParams", "nbf", 0);
            properties.yi("jwt_extraClaimParamsValue", string.Concat(HT.d().eR()), 0);
            properties.yi("jwt_extraClaimParams", "jti", 1);
            properties.yi("jwt_extraClaimParamsValue", LF.J(), 1);
            properties.yi("jwt_extraClaimParams", "sub", 2);
            properties.yi("jwt_extraClaimParamsValue", connection.yD("OAuthJWTIssuer"), 2);
            properties.PN("jwt_assertion_name", "client_assertion");
            properties.PN("param:client_id", connection.yD("OAuthJWTIssuer"));
            properties.PN("param:client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
            properties.PN("param:grant_type", "client_credentials");
            string tenant = properties.bP(WOd.W);
            if (LF.Sk(tenant))
            {
                throw new HB("300", "When connecting with Azure AD Certificate Authentication, the AzureTenant must be specified!");
            }
            properties.PN("jwt_audience", "https://login.microsoftonline.com/" + tenant + "/oauth2/token");
        }
        /// <summary>
        /// Loads the connection's certificate with its type, password and subject, where the
        /// subject defaults to "*". It throws HB "300" before any loading when the certificate
        /// setting is empty. The result feeds the x5t header value.
        /// </summary>
        private static string GetCertificateThumbprint(yP connection)
        {
            int certType = LF.eo(connection.yD("OAuthJWTCertType"));
            string cert = connection.yD("");
            string certPassword = connection.yD("OAuthJWTCertPassword");
            string subject = LF.Cp(connection.yD("OAuthJWTSubject"), "*");
            if (LF.Sk(cert))
            {
                throw new HB("300", "To connect with Azure AD Certificate Authentication, JWT connection properties are required.");
            }
            HVd certificate = new HVd((HVc) null, new object());
            certificate.F(2);
            certificate.c(certType, cert, certPassword, subject);
            string encoded = certificate.m();
            return LF.SY(LF.Su(LF.ji(encoded)));
        }
        /// <summary>
        /// Hook for choosing the resource. By default it returns b.iN().
        /// </summary>
        public virtual string J(yP a, WOg b)
        {
            return b.iN();
        }
        public virtual void DD(iVj a)
        {
        }
        public string Dx()
        {
            return "";
        }
    }

    internal class WOg
    {
        private static string[] errorMessagePaths;
        private static string[] errorCodePaths;
        /// <summary>
        /// Starts from a fresh set from a.KR(), copies in the context's defaults with LF.XC, and
        /// then passes it through X.
        /// </summary>
        public virtual iBq NM(iVj a)
        {
            iBq properties = a.KR();
            LF.XC(a.Ky(), properties, true);
            return X(a, properties);
        }
        /// <summary>
        /// Sets AzureEnvironment, which defaults to GLOBAL, applies Mc.h, and registers the JSON
        /// paths used to read error text and codes. It then runs W, which may set GrantType.
        /// </summary>
        public virtual iBq X(iVj a, iBq b)
        {
            yP connection = (yP) a.bf("connection");
            string environment = LF.Cp(connection.yD("AzureEnvironment"), "GLOBAL");
            b.PN("AzureEnvironment", environment);
            Mc.h(b, connection);
            LF.Pl(b, errorMessagePaths, errorCodePaths);
            W(a, b);
            return b;
        }
        /// <summary>
        /// These four hooks return null in the base class. WOq.B and WOR.B pass the results to the
        /// WOd client as the resource, K, A and the default client id.
        /// </summary>
        public virtual string iN()
        {
            return null;
        }
        public virtual string ii()
        {
            return null;
        }
        public virtual string iO()
        {
            return null;
        }
        public virtual string U()
        {
            return null;
        }
        /// <summary>
        /// Applies only to AzurePassword connections. If WLk.r succeeds, GrantType becomes saml_1
        /// and the assertion properties are merged into b. Otherwise GrantType falls back to
        /// password.
        /// </summary>
        public void W(iVj a, iBq b)
        {
            yP connection = (yP) a.bf("connection");
            if (LF.CY(connection.yD(""), "AzurePassword"))
            {
                iBq assertionProperties = a.KR();
                iBq trustProperties = a.KR();
                Mc.h(trustProperties, connection);
                trustProperties.PN("user", connection.yD("user"));
                if (WLk.r(trustProperties, assertionProperties, connection))
                {
                    b.PN("GrantType", "saml_1");
                    LF.XC(assertionProperties, b, false);
                }
                else
                {
                    b.PN("GrantType", "password");
                }
            }
        }
        /// <summary>
        /// The static constructor sets the error paths before any WOg.X call passes them to LF.Pl.
        /// </summary>
        static WOg()
        {
            string[] paths = new string[1];
            paths[0] = "/json/error_description";
            errorMessagePaths = paths;
            paths = new string[1];
            paths[0] = "/json/error_codes";
            errorCodePaths = paths;
        }
    }

    internal class WOX : WOg
    {
        /// <summary>
        /// Set by NM and read by iN, so NM must run first. WOq.B keeps this order.
        /// </summary>
        private iVj context;
        public override iBq NM(iVj a)
        {
            context = a;
            iBq properties = base.NM(a);
            properties.PN("param:requested_token_type", "urn:ietf:params:oauth:token-type:saml2");
            return properties;
        }
        /// <summary>
        /// Returns the context's Resource value, or null when looking it up throws HB.
        /// </summary>
        public override string iN()
        {
            try
            {
                return context.Lu("Resource");
            }
            catch (HB)
            {
                return null;
            }
        }
    }

    internal class WOA : qL
    {
        /// <summary>
        /// Runs the exchange, then stores the token, the refresh token and the session duration (as
        /// expiresin) in a.Ka() before calling a.KP().
        /// </summary>
        public void DD(iVj a)
        {
            WOP exchange = new WOP();
            string token = exchange.NC(a);
            a.Ka().PN("oauthaccesstoken", token);
            a.Ka().PN("oauthrefreshtoken", exchange.r());
            a.Ka().PN("expiresin", exchange.l());
            a.KP();
        }
        public string Dx()
        {
            return null;
        }
    }

    internal class WOR : qL
    {
        /// <summary>
        /// Like WOq.B but simpler: it has no MSI, SAML_1 or JWT branches. Values K and A are set
        /// unless the connection's OAuthGrantType is CLIENT. The client then runs with a WLH
        /// handler through h.
        /// </summary>
        public void B(iVj a, WOg b)
        {
            iBq properties = b.NM(a);
            yP connection = (yP) a.bf("connection");
            WOd client = new WOd(s(connection, b), properties);
            if (LF.Sk(connection.yD("OAuthGrantType")) || !LF.CY(connection.yD("OAuthGrantType"), "CLIENT"))
            {
                ((WOc) client).K = b.ii();
                client.A = b.iO();
            }
            client.F = LF.Cf(properties.bP("iscdataapp"), LF.Cf(properties.bP("UseEvdeFenCallback"), false));
            client.h(a, properties);
        }
        /// <summary>
        /// Resource hook, which by default returns b.iN().
        /// </summary>
        public virtual string s(yP a, WOg b)
        {
            return b.iN();
        }
        public virtual void DD(iVj a)
        {
        }
        public string Dx()
        {
            return "";
        }
    }

    internal class WOU : WOR, qL
    {
        /// <summary>
        /// Same as the WOP exchange but through WOR.B, so the client uses h instead of t.
        /// </summary>
        public override void DD(iVj a)
        {
            this.B(a, new WOX());
        }
    }

    internal class WOc
    {
        /// <summary>
        /// t and h differ only in the handler passed to g: t passes a WLW and h passes a WLH.
        /// </summary>
        public void t(iVj a, iBq c)
        {
            this.g(a, c, new WLW());
        }
        public void h(iVj a, iBq c)
        {
            this.g(a, c, new WLH());
        }
        /// <summary>
        /// Connection settings overwrite a field only when they are not empty, so values assigned
        /// before this call survive otherwise. AzurePassword forces S to "Password" ahead of any
        /// OAuthGrantType.
        /// </summary>
        protected internal virtual void Gy(iVj a, iBq c)
        {
            yP connection = (yP) a.bf("connection");
            if (!LF.Sk(connection.yD("OAuthVersion")))
            {
                q = connection.yD("OAuthVersion");
            }
            if (!LF.Sk(connection.yD("OAuthAuthorizationUrl")))
            {
                I = connection.yD("OAuthAuthorizationUrl");
            }
            if (!LF.Sk(connection.yD("OAuthAccessTokenUrl")))
            {
                y = connection.yD("OAuthAccessTokenUrl");
            }
            if (!LF.Sk(connection.yD("OAuthRequestTokenUrl")))
            {
                b = connection.yD("OAuthRequestTokenUrl");
            }
            if (!LF.Sk(connection.yD("OAuthRefreshTokenURL")))
            {
                C = connection.yD("OAuthRefreshTokenURL");
            }
            if (!LF.Sk(connection.yD("")) && LF.CY("AzurePassword", connection.yD("")))
            {
                S = "Password";
            }
            else if (!LF.Sk(connection.yD("OAuthGrantType")))
            {
                S = connection.yD("OAuthGrantType");
            }
        }
        /// <summary>
        /// Writes the version, URLs and callback flag into c, lets WON.I fill client details from
        /// the connection and from K, A and T, and then reads client_id, client_secret and
        /// callback_url back into the fields.
        /// </summary>
        protected internal virtual void Ga(iVj a, iBq c)
        {
            c.PN("version", q);
            c.PN("OAuthAuthorizationUrl", I);
            c.PN("OAuthAccessTokenUrl", y);
            c.PN("oauthversion", q);
            c.PN("useEvdeFenCallback", string.Concat(this.F));
            WON.I((yP) a.bf("connection"), c, K, this.A, this.T);
            P = c.bP("client_id");
            X = c.bP("client_secret");
            f = c.bP("callback_url");
            c.PN("callbackurl", f);
        }
        /// <summary>
        /// Collects the settings, then picks the grant type: the context's granttype first, then
        /// c's, then the value from Gy. Validation runs in order: a request token URL is needed for
        /// OAuth 1.0, and an access token URL is always needed. Client id and secret are needed
        /// unless the grant type is PASSWORD or SAML_1. Any failure throws before a.RT runs.
        /// </summary>
        protected internal void g(iVj a, iBq c, qL d)
        {
            Gy(a, c);
            Ga(a, c);
            if (!LF.Sk(a.Lu("granttype")))
            {
                S = a.Lu("granttype");
            }
            else if (!LF.Sk(c.bP("granttype")))
            {
                S = c.bP("granttype");
            }
            c.PN("granttype", S);
            if (!LF.Sk(q) && q.Equals("1.0") && LF.Sk(b))
            {
                throw WLg.X("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[0]);
            }
            if (LF.Sk(y))
            {
                throw WLg.X("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", new object[0]);
            }
            // For REFRESH with a refresh URL set, c's access token URL is replaced, but the field
            // y keeps its value.
            if ("REFRESH".Equals(S) && !LF.Sk(C))
            {
                c.PN("OAuthAccessTokenUrl", C);
            }
            if (!(LF.CY(S, "PASSWORD") || LF.CY(S, "SAML_1") || !LF.Sk(P) && !LF.Sk(X)))
            {
                throw WLg.X("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[0]);
            }
            // Any authmode other than "web" (in any letter case) is stored as App.
            if (!LF.Sk(a.Lu("authmode")))
            {
                string authMode = a.Lu("authmode");
                if (authMode.ToLower().Equals("web"))
                {
                    c.PN("authmode", "Web");
                }
                else
                {
                    c.PN("authmode", "App");
                }
            }
            // Each of these context values is copied into c only when it is not empty, so c keeps
            // its existing entry otherwise.
            if (!LF.Sk(a.Lu("Verifier")))
            {
                c.PN("verifier", a.Lu("Verifier"));
            }
            if (!LF.Sk(a.Lu("AuthToken")))
            {
                c.PN("AuthToken", a.Lu("AuthToken"));
            }
            if (!LF.Sk(a.Lu("AuthSecret")))
            {
                c.PN("AuthSecret", a.Lu("AuthSecret"));
            }
            if (!LF.Sk(a.Lu("State")))
            {
                c.PN("State", a.Lu("State"));
            }
            if (!LF.Sk(a.Lu("OAuthVersion")))
            {
                c.PN("OAuthVersion", a.Lu("OAuthVersion"));
            }
            a.RT(d, c);
        }
        /// <summary>
        /// f, P and X are read back from c in Ga. S, q, I, y, b and C come from Gy, and S may then
        /// be replaced in g. A and K are set by the B methods. T defaults to WON.t. F is the
        /// callback flag that is written as useEvdeFenCallback.
        /// </summary>
        public string f=null;
        public string P=null;
        public string X=null;
        public string S=null;
        public string q=null;
        public string I=null;
        public string y=null;
        public string b=null;
        public string C=null;
        public string A=null;
        public string K=null;
        public string T=WON.t;
        public bool F=false;
    }
}
