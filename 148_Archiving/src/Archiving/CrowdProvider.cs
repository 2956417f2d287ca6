/*
 * Gets a SAML response from a CROWD server through three requests that reuse one request object.
 * Authenticate first asks the CROWD REST config endpoint for the SSO cookie name. It then creates
 * a session from the SSOUser and SSOPassword properties to get a token. Finally it sends a
 * compressed, Base64- and URL-encoded SAML AuthnRequest to SSOLoginUrl with that token as a
 * cookie, and extracts the SAML response from the reply. Application credentials come from the SSO
 * properties first and from connection settings second; only GetCookieName rejects them when
 * blank.
 */
using System;

namespace Archiving
{
    internal class CrowdProvider : AuthProvider {
        private readonly EvdeFenConnection connection;
        private readonly IConnectionContext context;
        private readonly IConfigSource ssoProperties;
        private ResponseSettings request;
        private ConnectionSettings responseCookies;
        private long sessionExpiry;

        public string Authenticate(IConnectionContext ignore)
        {
            // Order matters. GetCookieName is the only step that checks AppName and AppPassword,
            // which CreateSession then uses unchecked, and SendAuthnRequest needs both the cookie
            // name and the token.
            string cookieName = this.GetCookieName();
            string token = this.CreateSession();
            string samlResponse = this.SendAuthnRequest(cookieName, token);

            return StringUtil.Normalize(samlResponse);
        }

        // Create the AuthnRequest and send it with the session cookie
        private string SendAuthnRequest(string cookieName, string token) {
            string authnRequest = "<samlp:AuthnRequest xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\" xmlns:saml=\"urn:oasis:names:tc:SAML:2.0:assertion\" Version=\"2.0\" IssueInstant=\"{1}\" Destination=\"{2}\" ProtocolBinding=\"urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST\" AssertionConsumerServiceURL=\"{3}\"><saml:Issuer>{4}</saml:Issuer></samlp:AuthnRequest>";

            // The current time is formatted as the default IssueInstant; a SamlInstant SSO
            // property, when supplied, is used instead.
            string issueInstant = (DateTimeValue.Now()).Format ("yyyy-MM-dd'T'HH:mm:ssZ");
            
            issueInstant = StringUtil.Coalesce(this.ssoProperties.GetString ("SamlInstant"), issueInstant);

            string messageFormat = authnRequest;

            // Template placeholders are filled by position: {1} is the issue instant, {2} is
            // SSOLoginUrl, {3} is the SSOExchangeUrl connection setting or else the ACSUrl
            // property, and {4} is the url property used as Issuer.
            authnRequest = StringUtil.FormatArgs(messageFormat, new string[] {StringUtil.NewGuid(), issueInstant, this.ssoProperties.GetString("SSOLoginUrl"), StringUtil.Coalesce(this.connection.GetStringSetting("SSOExchangeUrl"), this.ssoProperties.GetString("ACSUrl")), this.ssoProperties.GetString("url")});

            CompressionFilter compressor = new CompressionFilter();
            
            compressor.SetFormat(0);
            compressor.SetHeaderText(authnRequest);
            compressor.Finish();

            // After Finish, the compressed bytes are taken from GetTrailer, Base64-encoded, then
            // URL-encoded so they fit in the SAMLRequest query parameter.
            string samlRequest = StringUtil.UrlEncode(StringUtil.Base64EncodeBytes(compressor.GetTrailer()));

            string url = this.ssoProperties.GetString("SSOLoginUrl") + "?SAMLRequest=" + samlRequest;

            this.request.SetUrl(url);
            // Authorization is cleared because CreateSession left Basic application credentials on
            // the shared request; this call authenticates with the session cookie only.
            this.request.SetAuthorization((string)null);

            this.request.SetCookie (cookieName, token);

            HttpRequestHandler wf = new HttpRequestHandler (this.request);

            string responseBody = new HttpBodyReader().Get (wf);
            
            this.responseCookies = wf.GetResponseCookies ();

            return AuthSchemeResolver.ExtractSamlResponse(responseBody);
        }

        // Authenticate the user against CROWD to get a session token
        private string CreateSession() {
            XPathJsonBuilder payload = new XPathJsonBuilder();

            payload.AddXPath ("/json/username", this.ssoProperties.GetString ("SSOUser"), JsonValueTypes<JsonValueType>.StringValue);
            payload.AddXPath ("/json/password", this.ssoProperties.GetString ("SSOPassword"), JsonValueTypes<JsonValueType>.StringValue);
            
            // GetBaseUrl reduces SSOLoginUrl to scheme, host and port, so the REST path replaces
            // whatever path the login URL had.
            this.request.SetUrl (CrowdProvider.GetBaseUrl(this.ssoProperties.GetString ("SSOLoginUrl")) + "/crowd/rest/usermanagement/1/session");
            this.request.SetAuthorization ("Basic " + StringUtil.Base64Encode(StringUtil.Coalesce (this.ssoProperties.GetString ("AppName"), this.connection.GetStringSetting("SSOAppName")) + ":" + StringUtil.Coalesce (this.ssoProperties.GetString ("AppPassword"), this.connection.GetStringSetting("SSOAppPassword"))));

            HttpRequestHandler httpRecord = new HttpRequestHandler (this.request);

            httpRecord.SetRequestBodyText (payload.ToString());

            string responseBody = new HttpBodyReader ().Post (httpRecord);

            // expiry-date must parse as a long. A missing or non-numeric value makes long.Parse
            // throw, and the whole authentication fails before the token is read.
            this.sessionExpiry = long.Parse (this.ReadJsonValue(responseBody, "expiry-date"));
            
            string token = this.ReadJsonValue(responseBody, "token");
           
            return token;
        }

        // Read the name of the CROWD SSO cookie
        private string GetCookieName() {
            string appName = StringUtil.Coalesce (this.ssoProperties.GetString ("AppName"), this.connection.GetStringSetting("SSOAppName"));
            string appPassword = StringUtil.Coalesce (this.ssoProperties.GetString ("AppPassword"), this.connection.GetStringSetting("SSOAppPassword"));

            if (StringUtil.IsBlank(appName)) {
                throw ErrorFactory.CreateError(0x50003, "AppName is required in SSOProperties when using CROWD auth scheme!", new object[0]);
            }

            if (StringUtil.IsBlank(appPassword)) {
                throw ErrorFactory.CreateError(0x50003, "AppPassword is required in SSOProperties when using CROWD auth scheme!", new object[0]);
            }

            // This URL is built from the same base as CreateSession, so both REST calls go to the
            // host and port of SSOLoginUrl.
            this.request.SetUrl (CrowdProvider.GetBaseUrl(this.ssoProperties.GetString ("SSOLoginUrl")) + "/crowd/rest/usermanagement/1/config/cookie");
            this.request.SetAuthorization ("Basic " + StringUtil.Base64Encode(appName + ":" + appPassword));

            HttpRequestHandler httpRecord = new HttpRequestHandler (this.request);

            string responseBody = new HttpBodyReader ().Get (httpRecord);

            return this.ReadJsonValue(responseBody, "name");
        }

        /// <summary>
        /// Parses the response with /json as the row path and flattening on, then reads the value
        /// named by jsonPath from the first row. Callers pass top-level keys such as token, name or
        /// expiry-date.
        /// </summary>
        private string ReadJsonValue (string response, string jsonPath) {
            JsonDocument jsonRecordReader = new JsonDocument (this.context);

            jsonRecordReader.SetFlatten (true);
            jsonRecordReader.AddPath (null, "/json", true);
            jsonRecordReader.Parse (response);

            return jsonRecordReader.GetRows ().GetItem(0).GetString (jsonPath);
        }

        private static string GetBaseUrl(string url) {
            string urlHost = "";
            
            try {
                UriInfo uri = new UriInfo (url);

                urlHost = uri.GetScheme () + "://" + uri.GetHost () + ":" + uri.GetPort();
            }
            catch (System.Exception) {
                // ignore
            }

            return urlHost;
        }
    }
}
