/*
 * Exchanges a SAML assertion for an OAuth access token, then finds the server URL through the
 * identity endpoint. LoginWithSamlAssertion runs the two steps in order. The token request fills
 * AccessToken and identityUrl, and the identity request reads both to fill ServerUrl. Both
 * requests share the same helpers for building settings, sending and parsing JSON into named
 * columns.
 */
using System;

namespace SalesforceConnector {
    internal class OAuthTokenClient {
        private readonly string tokenUrl = null;
        /// <summary>
        /// AccessToken and ServerUrl are the public results. They keep their previous values,
        /// initially empty, when a response yields no rows.
        /// </summary>
        public string AccessToken = "";
        public string ServerUrl = "";

        /// <summary>
        /// Set by the token request from the response's /id value and consumed by ResolveServerUrl.
        /// </summary>
        private string identityUrl = "";

        public OAuthTokenClient(string tokenUrl) {
            this.tokenUrl = tokenUrl;
        }

        private void RequestAccessToken(IStatementContext context, string body) {
            string response = null;
            try {
                IResultRow request = CreateRequestItem(context);
                // Request settings start from the context's settings through CreateRequestItem;
                // url and content type are then set so the body goes out form-encoded.
                request.FZ("url", this.tokenUrl);
                request.FZ("contenttype", "application/x-www-form-urlencoded");
                response = SendRequest(context, request, body);
                ObjectList<IResultRow> rows = ParseResponse(context, response);
                if (rows != null && rows.NF() > 0) {
                    AccessToken = DataUtils.AL(rows.FT(0).RP("access_token"), "");
                    identityUrl = DataUtils.AL(rows.FT(0).RP("id_url"), "");
                }
            } catch (Exception ex) {
                // Any failure, parsing included, becomes a LoginException whose text AL builds
                // from the raw response and the exception message.
                string error = DataUtils.AL(response, DataUtils.vg(ex));
                throw ErrorMessages.CreateException("LoginException", ErrorMessages.Format("Failed to get Access Token: '{0}'", error));
            }
        }

        private void ResolveServerUrl(IStatementContext context, string accessToken, string idUrl) {
            string response = null;
            try {
                IResultRow request = CreateRequestItem(context);
                // The access token is appended to the identity URL as the oauth_token query
                // parameter.
                request.FZ("url", idUrl + "?oauth_token=" + accessToken);
                response = SendGet(context, request);
                ObjectList<IResultRow> rows = ParseResponse(context, response);
                if (rows != null && rows.NF() > 0) {
                    string serverUrl = DataUtils.AL(rows.FT(0).RP("serverUrl"), "");
                    // ServerUrl is replaced only when DataUtils.sg returns false for the value
                    // read from /urls/enterprise.
                    if (!DataUtils.sg(serverUrl)) {
                        ServerUrl = serverUrl;
                    }
                }
            } catch (Exception ex) {
                string error = DataUtils.AL(response, DataUtils.vg(ex));
                throw ErrorMessages.CreateException("LoginException", ErrorMessages.Format("Failed to access Identity Url: '{0}'", error));
            }
        }

        public void LoginWithSamlAssertion(IStatementContext context, string assertion) {
            // The assertion type and the assertion each pass through DataUtils.st before being
            // placed in the form body. ResolveServerUrl must follow, because it needs the
            // identityUrl this first call fills.
            RequestAccessToken(context, "grant_type=assertion&assertion_type=" + DataUtils.st("urn:oasis:names:tc:SAML:2.0:profiles:SSO:browser") + "&assertion=" + DataUtils.st(assertion));
            ResolveServerUrl(context, AccessToken, identityUrl);
        }

        /// <summary>
        /// Maps JSON paths to column names, so row 0 can expose access_token, id_url and serverUrl.
        /// Both responses use the same mapping, and each caller reads only its own columns.
        /// </summary>
        private ObjectList<IResultRow> ParseResponse(IStatementContext context, string response) {
            RequestHandler handler = new RequestHandler(context);
            PropertyCollection paths = new PropertyCollection();
            paths.B("/access_token", "access_token");
            paths.B("/id", "id_url");
            paths.B("/urls/enterprise", "serverUrl");
            handler.A(paths, new ObjectList<string>(), false);
            handler.G(response);
            ObjectList<IResultRow> rows = handler.H();
            return rows;
        }

        /// <summary>
        /// Builds a new row from xN() and fills it from the context's xa() settings through hv, so
        /// each request starts from the context's settings.
        /// </summary>
        private IResultRow CreateRequestItem(IStatementContext context) {
            IResultRow item = context.xN();
            DataUtils.hv(context.xa(), item, false);
            IResultRow result = item;
            return result;
        }

        private string SendGet(IStatementContext context, IResultRow request) {
            string response = SendRequest(context, request, null);
            return response;
        }

        private string SendRequest(IStatementContext context, IResultRow settings, string body) {
            HttpRequestBuilder request = new HttpRequestBuilder(settings, QueryMetadata.AO(context));
            request.OX(true);
            request.cX("access_token");
            request.cN("assertion");
            request.Oj(true);
            request.hL((ILogger)context.DZ("logger"));
            HttpCall call = new HttpCall(request, false);
            string response = null;
            try {
                // A body is attached only when DataUtils.sg(body) is false; SendGet relies on this
                // by passing null.
                if (!DataUtils.sg(body)) {
                    call.A(body);
                }

                response = new ResponseDecoder().s(call);
            } finally {
                // call.u() runs in finally, whether decoding succeeds or throws.
                call.u();
            }
            string result = response;
            return result;
        }
    }
}
