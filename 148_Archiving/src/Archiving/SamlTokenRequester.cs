/*
 * Requests a SAML 2.0 assertion from an identity provider by sending a WS-Trust Issue request in a
 * SOAP envelope and reading the BinarySecurityToken from the reply. The constructor resolves the
 * provider URL, credentials, auth scheme and optional client certificate once through
 * SsoPropertyReader and keeps them in read-only fields. RequestSamlAssertion fills the template,
 * configures a connection from those fields and sends the body through SendSoapRequest. Transport
 * errors, SOAP faults and an empty token all become a LogException from ErrorFactory.CreateError.
 */
using System;
using Archiving;
namespace Archiving {
	class SamlTokenRequester : AuthProvider {
		private readonly string idpUrl;
		private readonly string userName;
		private readonly string password;
		private readonly string endpoint;
		private readonly ISettingsStore settings;
		private readonly string authScheme;
		private readonly string clientCert;
		private readonly string clientCertType;
		private readonly string clientCertSubject;
		private readonly string clientCertPassword;
		public SamlTokenRequester(ISettingsStore settingsStore, string serviceEndpoint) {
			settings = settingsStore;
			endpoint = serviceEndpoint;
			SsoPropertyReader reader = new SsoPropertyReader(settingsStore);
			// With PingFederate, GetIdpUrl checks only IdpUrl, first in the SSO properties and
			// then in the settings, and falls back to the SSOLoginUrl setting.
			idpUrl = reader.GetIdpUrl(AuthScheme.PingFederate);
			// GetFirstValue searches only the parsed SSOProperties, not the settings store, and
			// yields null when every listed key is blank, so these fields may be null.
			authScheme = reader.GetFirstValue(new string[] { "authscheme", "IdPSystemScheme" });
			clientCert = reader.GetFirstValue(new string[] { "SSLClientCert", "IdPSystemSSLClientCert" });
			clientCertType = reader.GetFirstValue(new string[] { "SSLClientCertType", "IdPSystemSSLClientCertType" });
			clientCertSubject = reader.GetFirstValue(new string[] { "SSLClientCertSubject", "IdPSystemSSLClientCertSubject" });
			clientCertPassword = reader.GetFirstValue(new string[] { "SSLClientCertPassword", "IdPSystemSSLClientCertPassword" });
			userName = reader.GetUserName();
			password = reader.GetPassword();
		}
		public string RequestSamlAssertion(IConnectionContext context) {
	        string tokenType = "urn:oasis:names:tc:SAML:2.0:profiles:SSO:browser";
	        string[] timestamps = CreateTimestamps();
	        // A non-blank HTTPTestFile setting selects test mode, where fixed timestamps and a
	        // fixed message ID replace generated ones so the body is the same on every run.
	        bool live = StringUtil.IsBlank(settings.ResolveKey("HTTPTestFile"));
			// The OnBehalfOf Reference URI points at the UsernameToken's wsu:Id in the header, so
			// those two values must be changed together.
			string template = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:wsa=""http://www.w3.org/2005/08/addressing"">
  <soap:Header>
    <wsa:Action xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"" wsu:Id=""iF2x9uA9W1rO8zVxnV_6X4bWGckk"">http://docs.oasis-open.org/ws-sx/ws-trust/200512/RST/Issue</wsa:Action>
    <wsa:MessageID>urn:uuid:{5}</wsa:MessageID>
    <wsa:To soap:mustUnderstand=""1"">{6}</wsa:To>
    <wsse:Security xmlns:wsse=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"" soap:mustUnderstand=""1"">
      <wsu:Timestamp xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"" wsu:Id=""iHHqo9RfGQqZXBhuXUxTZGZoEvlc"">
        <wsu:Created>{0}Z</wsu:Created>
        <wsu:Expires>{1}Z</wsu:Expires>
      </wsu:Timestamp>
      <wsse:UsernameToken xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"" wsu:Id=""iA7TPCWEdE5l38Q0z1SNSU8z_zSg"">
        <wsse:Username>{2}</wsse:Username>
        <wsse:Password Type=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText"">{3}</wsse:Password>
      </wsse:UsernameToken>
    </wsse:Security>
  </soap:Header>
  <soap:Body xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"" wsu:Id=""i8ZlrxQI7mKby70RpUUoo6JDA8rk"">
    <wst:RequestSecurityToken xmlns:wst=""http://docs.oasis-open.org/ws-sx/ws-trust/200512/"">
      <wst:TokenType>{7}</wst:TokenType>
      <wst:RequestType>http://docs.oasis-open.org/ws-sx/ws-trust/200512/Issue</wst:RequestType>
      <wsp:AppliesTo xmlns:wsp=""http://schemas.xmlsoap.org/ws/2004/09/policy"">
        <wsa:EndpointReference xmlns:wsa=""http://www.w3.org/2005/08/addressing"">
          <wsa:Address>{4}</wsa:Address>
        </wsa:EndpointReference>
      </wsp:AppliesTo>
      <wst:OnBehalfOf>
        <wsse:SecurityTokenReference xmlns:wsse=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"">
          <wsse:Reference URI=""#iA7TPCWEdE5l38Q0z1SNSU8z_zSg"" ValueType=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#UsernameToken"" />
        </wsse:SecurityTokenReference>
      </wst:OnBehalfOf>
    </wst:RequestSecurityToken>
  </soap:Body>
</soap:Envelope>";
			// User name and password pass through SecurityElement.Escape so characters such as <
			// or & keep the XML well formed; placeholders 4 and 6 both take the endpoint, as the
			// AppliesTo address and the To header.
			string body = string.Format(template, live ? timestamps[0] : "1970-01-01T00:00:00.000", live ? timestamps[1] : "1970-01-01T00:05:00.000", System.Security.SecurityElement.Escape(userName), System.Security.SecurityElement.Escape(password), endpoint, live ? StringUtil.NewGuid2() : "00000000-0000-0000-0000-000000000000", endpoint, tokenType);
			ResponseSettings connection = ConnectionFactory3.eb((EvdeFenConnection)settings.GetStore());
			connection.aY(idpUrl);
			connection.Pj("application/soap+xml");
			connection.PL(true);
			// When ContainsItem finds Basic in the configured scheme, the connection gets "Basic"
			// and "Basic " plus Base64 of user:password; otherwise it gets "None" and null.
			bool w = !StringUtil.ContainsItem(authScheme, "Basic");
			if (!w) {
				connection.G("Basic");
				connection.w("Basic " + StringUtil.Base64Encode(userName + ":" + password));
			}
			else {
				connection.G("None");
				connection.w(null);
			}
			// Certificate values are set only when a client certificate is configured; a blank
			// subject is replaced by "*".
			w = StringUtil.IsBlank(clientCert);
			if (!w) {
				connection.aX(clientCert);
				connection.aN(clientCertPassword);
				connection.aM(StringUtil.IsBlank(clientCertSubject) ? "*" : clientCertSubject);
				connection.aV(clientCertType);
			}
	        string response = null;
	        string assertion = "";
			try {
				response = SendSoapRequest(body, connection);
	            InterchangeReader reader = new InterchangeReader();
				reader.RemoveKey(response);
	            // If the token path is missing, assertion stays empty and the blank check after
	            // the try throws with its own code.
	            w = !reader.IsPresent("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/BinarySecurityToken");
				if (!w) {
					reader.SetDelimiter("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/BinarySecurityToken");
					assertion = reader.GetQuoteChar();
				}
			}
			catch (Exception ex) {
	            string details = "";
				w = !StringUtil.IsBlank(response);
				if (!w) {
					details = StringUtil.GetExceptionMessage(ex);
				}
				else {
	                InterchangeReader reader = new InterchangeReader();
					reader.RemoveKey(response);
					w = !reader.IsPresent("/Envelope/Body/Fault/Code/Value");
					if (!w) {
						reader.SetDelimiter("/Envelope/Body/Fault/Code/Value");
						details = "Code: " + reader.GetQuoteChar();
						reader.SetDelimiter("/Envelope/Body/Fault/Reason/Text");
						details = details + ", Message:" + reader.GetQuoteChar();
					}
				}
				throw ErrorFactory.CreateError(0, "Failed to get SAMLResponse Assertion: '{0}'", details);
			}
			w = !StringUtil.IsBlank(assertion);
			if (!w) {
	            throw ErrorFactory.CreateError(327685, "Failed to get SAMLResponse Assertion: 'Assertion is null.'");
			}
			return assertion;
		}
		protected internal static string[] CreateTimestamps() {
	        string[] result = new string[2];
	        DateTimeValue created = DateTimeValue.j();
	        // Expires is created.n() plus a fixed offset; both are formatted to milliseconds with
	        // no zone, and the template appends Z.
	        DateTimeValue expires = new DateTimeValue(created.n() + 3000000000, false, false).du();
			result[0] = created.Rk("yyyy-MM-dd'T'HH:mm:ss.fff");
			result[1] = expires.Rk("yyyy-MM-dd'T'HH:mm:ss.fff");
			return result;
		}
		protected internal string SendSoapRequest(string requestBody, ResponseSettings connection) {
			HttpRequestHandler handler = new HttpRequestHandler(connection, false);
			string response = null;
			try {
	            handler.SetRequestBodyText(requestBody);
				response = new HttpCaller().j(handler);
			}
			finally {
				handler.ResetState();
			}
			return response;
		}
	}
}
