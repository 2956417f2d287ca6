/*
 * Obtains a SAML response for Salesforce login through Okta, either from OktaAuthClient or by
 * replaying Okta's browser sign-in through its REST endpoints. The fallback flow is strictly
 * ordered. It authenticates for a session token and user id, turns the session into a cookie token
 * with the API token, and opens the Salesforce app redirect. It then authenticates again, finds
 * the Salesforce app link, and follows a nested session redirect whose page holds the SAMLResponse
 * form field. One ResponseDecoder serves all the steps, and userId carries state between them.
 */
using System;

namespace SalesforceConnector {
    internal sealed class OktaSamlAuthenticator : IIdentityProvider {
        private readonly string userName = null;
        private readonly string password = null;
        private readonly string oktaDomain = null;
        private readonly string apiToken = null;

        /// <summary>
        /// Written by each GetSessionToken call and read when building the app redirect and
        /// appLinks URLs, so GetSessionToken must run before those steps.
        /// </summary>
        private string userId = null;

        public OktaSamlAuthenticator(string userName, string password, string oktaDomain, string apiToken) {
            this.userName = userName;
            this.password = password;
            this.oktaDomain = oktaDomain;
            this.apiToken = apiToken;
        }

        public string GetSamlResponse(IStatementContext context) {
            string samlResponse = null;
            // OktaAuthClient is used only when DataUtils.sg(oktaDomain) is true. A non-null result
            // from it skips the REST flow below.
            if (DataUtils.sg(oktaDomain)) {
                ConnectionHandle connection = (ConnectionHandle)context.DZ("connection");
                // When IsOktaMfaRequired holds, FE is called with OKTA_SAML_RESPONSE on the
                // connection's Gw() before the client is asked.
                if (SoapRequestBase.IsOktaMfaRequired(connection)) {
                    connection.Gw().FE("OKTA_SAML_RESPONSE");
                }
                samlResponse = new OktaAuthClient(connection).GetSamlResponse(context);
            }

            ResponseDecoder decoder = new ResponseDecoder();
            string result;
            try {
                if (samlResponse == null) {
                    string sessionToken = GetSessionToken(decoder, context);
                    // decoder.B() is called between consecutive steps that share the decoder.
                    decoder.B();
                    string cookieToken = GetCookieToken(decoder, context, sessionToken);
                    OpenSessionCookieRedirect(sessionToken, cookieToken, context.xa(), context);
                    decoder.B();
                    // This second authentication overwrites userId. Its token is used only as the
                    // outer token in FetchSamlResponse, while the first token goes into the inner
                    // redirect.
                    string secondSessionToken = GetSessionToken(decoder, context);
                    decoder.B();
                    string appLink = GetSalesforceAppLink(decoder, context);
                    decoder.B();
                    samlResponse = FetchSamlResponse(decoder, sessionToken, secondSessionToken, cookieToken, appLink, context);
                    samlResponse = DataUtils.LR(samlResponse);
                }
                result = samlResponse;
            } catch (SoapFaultException ex) {
                // Only SoapFaultException becomes a LoginException here. The message uses
                // decoder.f(), switching to the exception text when DataUtils.sg is true for it.
                string error = decoder.f();
                if (DataUtils.sg(error)) {
                    error = DataUtils.vg(ex);
                }
                throw ErrorMessages.CreateException("LoginException", ErrorMessages.Format("Failed to get SAMLReponse Assertion: '{0}'", error));
            }
            return result;
        }

        private string GetSessionToken(ResponseDecoder decoder, IStatementContext context) {
            // User name and password go through EscapeJson so that quotes or backslashes in them
            // stay inside the JSON strings. A null value is concatenated as an empty string.
            string body = "{\"username\": \"" + EscapeJson(this.userName) + "\",\"password\": \"" + EscapeJson(password) + "\",\"options\": {\"multiOptionalFactorEnroll\": true,\"warnBeforePasswordExpired\": true}}";
            HttpRequestBuilder request = new HttpRequestBuilder(context.xa(), QueryMetadata.AO(context));
            request.OX(true);
            request.e("application/json");
            request.ON("application/json; charset=UTF-8");
            // Posts to the domain's /api/v1/authn endpoint. The response supplies sessionToken
            // and, under _embedded/user/id, the user id kept in userId.
            request.ce("https://" + this.oktaDomain + "/api/v1/authn");
            request.hL((ILogger)context.DZ("logger"));
            HttpCall call = new HttpCall(request, false);
            call.A(body);
            string response = decoder.s(call);
            RequestHandler handler = new RequestHandler(context);
            PropertyCollection paths = new PropertyCollection();
            paths.B("/sessionToken", "sessionToken");
            paths.B("/_embedded/user/id", "userId");
            handler.A(paths, new ObjectList<string>(), false);
            handler.G(response);
            ObjectList<IResultRow> rows = handler.H();
            string sessionToken = "";
            // With no rows, the token comes back empty and userId keeps its previous value.
            if (rows != null && rows.NF() > 0) {
                sessionToken = DataUtils.AL(rows.FT(0).RP("sessionToken"), "");
                userId = DataUtils.AL(rows.FT(0).RP("userId"), "");
            }
            string result = sessionToken;
            return result;
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped; in the other order, the backslash
        /// added for each quote would be doubled too. For a"b\ the first pass gives a"b\\ and the
        /// second a\"b\\. Reversed, it would give a\\"b\\, where the quote ends the string.
        /// </summary>
        private static string EscapeJson(string value) {
            if (value == null) {
                return null;
            }
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        private string GetCookieToken(ResponseDecoder decoder, IStatementContext context, string sessionToken) {
            // Exchanges the session token for a cookie token at the sessions endpoint,
            // authenticated with "SSWS " plus the API token passed to Oq.
            string body = "{\"sessionToken\": \"" + sessionToken + "\"}";
            HttpRequestBuilder request = new HttpRequestBuilder(context.xa(), QueryMetadata.AO(context));
            request.e("application/json");
            request.ON("application/json; charset=UTF-8");
            request.Oq("SSWS " + this.apiToken);
            request.ce("https://" + this.oktaDomain + "/api/v1/sessions?additionalFields=cookieToken");
            request.hL((ILogger)context.DZ("logger"));
            HttpCall call = new HttpCall(request, false);
            call.A(body);
            string response = decoder.s(call);
            RequestHandler handler = new RequestHandler(context);
            PropertyCollection paths = new PropertyCollection();
            paths.B("/cookieToken", "cookieToken");
            handler.A(paths, new ObjectList<string>(), false);
            handler.G(response);
            ObjectList<IResultRow> rows = handler.H();
            string cookieToken = "";
            if (rows != null && rows.NF() > 0) {
                cookieToken = DataUtils.AL(rows.FT(0).RP("cookieToken"), "");
            }
            string result = cookieToken;
            return result;
        }

        private void OpenSessionCookieRedirect(string sessionToken, string cookieToken, IResultRow settings, IStatementContext context) {
            // The redirect target is the domain's Salesforce home path built from userId, with the
            // cookie token as onetimetoken.
            string url = "https://" + this.oktaDomain + "/login/sessionCookieRedirect?checkAccountSetupComplete=true&token=" + sessionToken + "&redirectUrl=https://" + this.oktaDomain + "/home/salesforce/" + userId + "/46?onetimetoken=" + cookieToken;
            HttpRequestBuilder request = new HttpRequestBuilder(settings, QueryMetadata.AO(context));
            request.ce(url);
            request.e("text/html,application/xhtml+xml,application/xml;q=0.9,image/webp,image/apng,*/*;q=0.8");
            request.hL((ILogger)context.DZ("logger"));
            HttpCall call = new HttpCall(request, false);
            // Nothing from this call is parsed or returned; the flow authenticates again next.
            call.k();
        }

        private string GetSalesforceAppLink(ResponseDecoder decoder, IStatementContext context) {
            string url = "https://" + this.oktaDomain + "/api/v1/users/" + userId + "/appLinks";
            HttpRequestBuilder request = new HttpRequestBuilder(context.xa(), QueryMetadata.AO(context));
            request.ce(url);
            request.e("application/json");
            request.ON("application/json");
            request.Oq("SSWS " + this.apiToken);
            request.hL((ILogger)context.DZ("logger"));
            HttpCall call = new HttpCall(request, false);
            string response = decoder.U(call);
            RequestHandler handler = new RequestHandler(context);
            PropertyCollection paths = new PropertyCollection();
            paths.B("/appName", "appName");
            paths.B("/linkUrl", "linkUrl");
            handler.A(paths, new ObjectList<string>(), false);
            handler.G(response);
            ObjectList<IResultRow> rows = handler.H();
            string linkUrl = "";
            // Every row is checked, so when several apps match "salesforce" through AM, the last
            // one's linkUrl wins. With no match the result stays empty.
            for (int index = 0; index < rows.NF(); index++) {
                if (DataUtils.AM("salesforce", rows.FT(index).RP("appName"))) {
                    linkUrl = rows.FT(index).RP("linkUrl");
                }
            }
            string result = linkUrl;
            return result;
        }

        private string FetchSamlResponse(ResponseDecoder decoder, string sessionToken, string secondSessionToken, string cookieToken, string appLink, IStatementContext context) {
            // The inner redirect URL, built from the first session token, the app link and the
            // cookie token, passes through DataUtils.st so it can sit as the outer redirectUrl
            // value.
            string redirectUrl = DataUtils.st("https://" + this.oktaDomain + "/login/sessionCookieRedirect?checkAccountSetupComplete=true&token=" + sessionToken + "&redirectUrl=" + appLink + "?onetimetoken=" + cookieToken);
            // The outer redirect uses the second session token, and the page it returns is scanned
            // for the SAMLResponse input.
            string url = "https://" + this.oktaDomain + "/login/sessionCookieRedirect?checkAccountSetupComplete=true&token=" + secondSessionToken + "&redirectUrl=" + redirectUrl;
            HttpRequestBuilder request = new HttpRequestBuilder(context.xa(), QueryMetadata.AO(context));
            request.ce(url);
            request.e("text/html,application/xhtml+xml,application/xml;q=0.9,image/webp,image/apng,*/*;q=0.8, charset=UTF-8");
            request.hL((ILogger)context.DZ("logger"));
            HttpCall call = new HttpCall(request, false);
            string page = decoder.U(call);
            string result = ExtractSamlResponse(page);
            return result;
        }

        private string ExtractSamlResponse(string page) {
            string remaining = page;
            ObjectList<string> inputs = new ObjectList<string>();
            // The first pass collects each fragment from "<input name" up to the next "/>". The
            // scan stops when a tag has no "/>", dropping that tag and any after it.
            int start = remaining.IndexOf("<input name");
            while (start != -1) {
                remaining = StringHelper.J(remaining, start, remaining.Length);
                int end = remaining.IndexOf("/>");
                if (end != -1) {
                    string input = StringHelper.J(remaining, 0, end + 2);
                    inputs.Add(input);
                    // Scanning resumes at the "/>" just found, so the next search starts past the
                    // current tag.
                    remaining = StringHelper.J(remaining, end, remaining.Length);
                } else {
                    break;
                }
                start = remaining.IndexOf("<input name");
            }
            string samlResponse = "";
            IFieldEnumerator<string> enumerator = inputs.A();
            try {
                while (enumerator.MoveNext()) {
                    string input = enumerator.Current;
                    // If several inputs are named SAMLResponse, the last one's value is kept; with
                    // none, an empty string is returned.
                    int index = input.IndexOf("name=\"SAMLResponse\"");
                    if (index != -1) {
                        // Adding 7 skips the seven characters of value=" so the value starts right
                        // after its opening quote.
                        samlResponse = StringHelper.J(input, input.IndexOf("value=\"") + 7, input.Length - 3);
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            string result = samlResponse;
            return result;
        }
    }
}
