/*
 * Gets a SAML assertion through three HTTP calls that share one request field. GetAssertion first
 * reads the session cookie name from the server's usermanagement config endpoint, using the app
 * name and password. It then creates a session with the SSO user and password to get a token.
 * Finally it sends a SAML AuthnRequest to SSOLoginUrl with that token set under the cookie name
 * and extracts the SAML response from the returned HTML. The order matters: each step changes the
 * URL and authorization on the shared request and needs the results of the steps before it.
 */
using System;
using EvdeFen.ODBCm;

namespace DataProvider {
		class CrowdSamlCredentials : ISsoProvider {
		private readonly ConnectionContext connection;
		private readonly RequestContext context;
		private readonly AttributeCollection2 properties;
		HttpRequest2 request;
		CookieJar cookies;
		long sessionExpiry;

		public string GetAssertion(RequestContext requestContext) {

			var cookieName = GetCookieName();
			var token = CreateSession();
			var response = RequestAssertion(cookieName, token);

			var assertion = StringUtil.II(response);

			return assertion;
		}

		private string RequestAssertion(string cookieName, string token) {
			var template = "<samlp:AuthnRequest xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\" xmlns:saml=\"urn:oasis:names:tc:SAML:2.0:assertion\" Version=\"2.0\" IssueInstant=\"{1}\" Destination=\"{2}\" ProtocolBinding=\"urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST\" AssertionConsumerServiceURL=\"{3}\"><saml:Issuer>{4}</saml:Issuer></samlp:AuthnRequest>";
			var dateFormat = DateTimeParser.j().eJ("yyyy-MM-dd'T'HH:mm:ssZ");
			dateFormat = StringUtil.tQ(properties.Lf("SamlInstant"), dateFormat);
			// The array fills the template slots in order: {1} the issue instant, {2} SSOLoginUrl
			// as Destination, {3} the SSOExchangeUrl option combined with the ACSUrl property, and
			// {4} the url property as Issuer. The template has no {0} slot.
			var samlRequest = StringUtil.rb(template, new string[] { StringUtil.H(), dateFormat, properties.Lf("SSOLoginUrl"), StringUtil.tQ(connection.GetConnectionOption("SSOExchangeUrl"), properties.Lf("ACSUrl")), properties.Lf("url") });
			var builder = new SamlRequestBuilder();
			builder.r(0);
			builder.U(samlRequest);
			builder.C();
			var encoded = StringUtil.IB(builder.r());
			var loginUrl = properties.Lf("SSOLoginUrl") + "?SAMLRequest=" + StringUtil.vH(encoded);
			request.SetUrl(loginUrl);
			request.SetAuthorization(null);
			// The token from CreateSession goes under the cookie name from GetCookieName, which is
			// why both calls must come first.
			request.AddResponseHeader(cookieName, token);
			var httpRequest = new HttpRequest(request);
			var html = new RecordingListener().by(httpRequest);
			cookies = httpRequest.GetRequestCookies();
			var assertion = SchemeFactory.ExtractSamlResponse(html);
			return assertion;
		}

		private string CreateSession() {
			var body = new JsonBody();
			body.U("/json/username", properties.Lf("SSOUser"), JsonFieldNames<JsonNode>.ags);
			body.U("/json/password", properties.Lf("SSOPassword"), JsonFieldNames<JsonNode>.ags);
			request.SetUrl(GetBaseUrl(properties.Lf("SSOLoginUrl")) + "/crowd/rest/usermanagement/1/session");
			// This uses the same app name and password sources that GetCookieName checks. There is
			// no check here, so it relies on GetCookieName having run first.
			request.SetAuthorization("Basic " + StringUtil.IO(StringUtil.tQ(properties.Lf("AppName"), connection.GetConnectionOption("SSOAppName")) + ":" + StringUtil.tQ(properties.Lf("AppPassword"), connection.GetConnectionOption("SSOAppPassword"))));
			var httpRequest = new HttpRequest(request);
			httpRequest.SetBody(body.ToString());
			var response = new RecordingListener().ba(httpRequest);
			// long.Parse throws if expiry-date is missing or not numeric, which ends the login.
			sessionExpiry = long.Parse(ReadJsonValue(response, "expiry-date"));
			var token = ReadJsonValue(response, "token");
			return token;
		}

		private string GetCookieName() {
			var appName = StringUtil.tQ(properties.Lf("AppName"), connection.GetConnectionOption("SSOAppName"));
			var appPassword = StringUtil.tQ(properties.Lf("AppPassword"), connection.GetConnectionOption("SSOAppPassword"));
			if (StringUtil.vO(appName)) {
				throw ErrorMessages.CreateError("CROWD", "AppName is required in SSOProperties when using CROWD auth scheme!", new object[0]);
			}
			if (StringUtil.vO(appPassword)) {
				throw ErrorMessages.CreateError("CROWD", "AppPassword is required in SSOProperties when using CROWD auth scheme!", new object[0]);
			}
			request.SetUrl(GetBaseUrl(properties.Lf("SSOLoginUrl")) + "/crowd/rest/usermanagement/1/config/cookie");
			request.SetAuthorization("Basic " + StringUtil.IO(appName + ":" + appPassword));
			var httpRequest = new HttpRequest(request);
			var response = new RecordingListener().by(httpRequest);
			var name = ReadJsonValue(response, "name");
			return name;
		}

		/// <summary>
		/// Parses the response under the /json path and reads the named field from the first
		/// record. GetAt(0) assumes at least one record exists.
		/// </summary>
		private string ReadJsonValue(string json, string name) {
			var handler = new PagedJsonHandler(context);
			handler.o(true);
			handler.T((CookieJar)null, "/json", true);
			handler.T(json);
			var value = handler.C().GetAt(0).Lf(name);
			return value;
		}

		private static string GetBaseUrl(string url) {
			var baseUrl = "";
			try {
				var parts = new UrlParts(url);
				baseUrl = parts.GetScheme() + "://" + parts.GetHost() + ":" + parts.GetPort();
			}
			catch (Exception) {
			}
			return baseUrl;
		}
	}
}
