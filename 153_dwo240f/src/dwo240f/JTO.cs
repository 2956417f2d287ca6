/*
 * Obtains a SAML assertion from an SSO server in three HTTP exchanges that must run in order.
 * GetCookieName fetches a cookie name, CreateSession posts the user's credentials for a token and
 * expiry, and RequestSamlResponse sends an AuthnRequest to the login URL with that token in the
 * named cookie. All three reuse the http field, setting its URL and authorization value each time.
 * CI returns the assertion after passing it to LA.sj.
 */
using MelmeTro;
using System;
using System.Linq;
namespace dwo240f {
	internal class JTO : JTV {
		private readonly fk connection;
		private readonly RSBContext rsbContext;
		private readonly RSBItem item;
		private VJ http;
		private JAC cookies;
		private long expiry;
		public string CI(RSBContext context) {
			// GetCookieName runs first, so a missing AppName or AppPassword throws before any user
			// credentials are sent.
			string cookieName = this.GetCookieName();
			string token = this.CreateSession();
			string assertion = this.RequestSamlResponse(cookieName, token);
			string result = LA.sj(assertion);
			return result;
		}
		private string RequestSamlResponse(string cookieName, string token) {
			// Placeholders {1} to {4} take values[1] to values[4]: the instant, Destination,
			// AssertionConsumerServiceURL and Issuer.
			string template = "<samlp:AuthnRequest xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\" xmlns:saml=\"urn:oasis:names:tc:SAML:2.0:assertion\" Version=\"2.0\" IssueInstant=\"{1}\" Destination=\"{2}\" ProtocolBinding=\"urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST\" AssertionConsumerServiceURL=\"{3}\"><saml:Issuer>{4}</saml:Issuer></samlp:AuthnRequest>";
			string instant = Af.gI().DI("yyyy-MM-dd'T'HH:mm:ssZ");
			// A SamlInstant attribute is given to LA.LU together with the formatted current time.
			instant = LA.LU(this.item.GetAttr("SamlInstant"), instant);
			string[] values = new string[5];
			values[0] = LA.F();
			values[1] = instant;
			values[2] = this.item.GetAttr("SSOLoginUrl");
			// The SSOExchangeUrl connection property is given to LA.LU ahead of the ACSUrl
			// attribute.
			values[3] = LA.LU(this.connection.Wu("SSOExchangeUrl"), this.item.GetAttr("ACSUrl"));
			values[4] = this.item.GetAttr("url");
			string authnRequest = LA.EV(template, values);
			AWD deflater = new AWD();
			// The request XML passes through AWD and then LA.sx, and the result is URL-encoded by
			// LA.Gx into the SAMLRequest query parameter.
			deflater.K(0);
			deflater.Q(authnRequest);
			deflater.c();
			string encodedRequest = LA.sx(deflater.U());
			string url = this.item.GetAttr("SSOLoginUrl") + "?SAMLRequest=" + LA.Gx(encodedRequest);
			this.http.jQ(url);
			// Q gets null here, whereas the two earlier exchanges gave it a Basic credential.
			this.http.Q(null);
			// Sends the session token from CreateSession under the cookie name from GetCookieName.
			this.http.j(cookieName, token);
			Ju exchange = new Ju(this.http);
			string response = new JZ().gB(exchange);
			this.cookies = exchange.t();
			string assertion = JTN.d(response);
			return assertion;
		}
		private string CreateSession() {
			OD body = new OD();
			// The user's SSOUser and SSOPassword go in the JSON body, while the application name
			// and password go in the Basic header below.
			body.v("/json/username", this.item.GetAttr("SSOUser"), Wr<WP>.c);
			body.v("/json/password", this.item.GetAttr("SSOPassword"), Wr<WP>.c);
			this.http.jQ(JTO.GetBaseUrl(this.item.GetAttr("SSOLoginUrl")) + "/crowd/rest/usermanagement/1/session");
			this.http.Q("Basic " + LA.sW(LA.LU(this.item.GetAttr("AppName"), this.connection.Wu("SSOAppName")) + ":" + LA.LU(this.item.GetAttr("AppPassword"), this.connection.Wu("SSOAppPassword"))));
			Ju exchange = new Ju(this.http);
			exchange.c(body.ToString());
			string response = new JZ().gu(exchange);
			// long.Parse throws if expiry-date is null or not an integer, ending the login before
			// the token is read.
			this.expiry = long.Parse(this.GetJsonValue(response, "expiry-date"));
			string token = this.GetJsonValue(response, "token");
			return token;
		}
		private string GetCookieName() {
			// Each item attribute is paired through LA.LU with its SSO connection property.
			string appName = LA.LU(this.item.GetAttr("AppName"), this.connection.Wu("SSOAppName"));
			string appPassword = LA.LU(this.item.GetAttr("AppPassword"), this.connection.Wu("SSOAppPassword"));
			if (LA.Gh(appName)) {
				throw JTu.Q("CROWD", "AppName is required in SSOProperties when using CROWD auth scheme!");
			}
			if (LA.Gh(appPassword)) {
				throw JTu.Q("CROWD", "AppPassword is required in SSOProperties when using CROWD auth scheme!");
			}
			this.http.jQ(JTO.GetBaseUrl(this.item.GetAttr("SSOLoginUrl")) + "/crowd/rest/usermanagement/1/config/cookie");
			this.http.Q("Basic " + LA.sW(appName + ":" + appPassword));
			Ju exchange = new Ju(this.http);
			string response = new JZ().gB(exchange);
			string cookieName = this.GetJsonValue(response, "name");
			return cookieName;
		}
		private string GetJsonValue(string json, string name) {
			Wu parser = new Wu(this.rsbContext);
			parser.w(true);
			parser.i(null, "/json", true);
			parser.x(json);
			// The JSON is parsed under the /json path, and the named attribute is read from the
			// first resulting item.
			return parser.U().EN(0).GetAttr(name);
		}
		private static string GetBaseUrl(string url) {
			string baseUrl = "";
			try {
				LW uri = new LW(url);
				baseUrl = string.Concat(new object[]
				{
					uri.y(),
					"://",
					uri.S(),
					":",
					uri.R()
				});
			}
			catch (Exception) {
			}
			return baseUrl;
		}
	}
}
