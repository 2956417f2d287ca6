/*
 * Obtains a SAML assertion through a user session on the /crowd/rest usermanagement endpoints.
 * GetSamlResponse runs three steps in a fixed order on one shared HttpRequest. First it fetches
 * the session cookie name using the application credentials. Next it creates a user session to get
 * a token and its expiry. Last it sends a deflated, Base64 AuthnRequest to the SSO login URL with
 * that cookie and reads the assertion from the HTML. Each step overwrites the shared request's URL
 * and authorization, and the last step keeps the response context.
 */
using System;
using System.Security.Policy;

using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	class CrowdSamlProvider : AuthenticatorBase
	{
		private readonly DataConnection connection;
		private readonly IDocumentEditor editor;
		private readonly IDocumentNode properties;

		/// <summary>
		/// Shared by all three steps. Each step resets the URL and Authorization, so the order of
		/// the steps decides what every request carries.
		/// </summary>
		private HttpRequest request;
		private ConnectionContext3 context;
		/// <summary>
		/// Parsed from the session response's expiry-date field.
		/// </summary>
		private Int64 expiry;

		public String GetSamlResponse(IDocumentEditor target)
		{
			string cookieName = this.GetCookieName();
			// The cookie name is fetched first. GetCookieName is where the app name and password
			// are checked, and CreateSession reuses them without checking.
			string token = this.CreateSession();
			string response = this.RequestSamlResponse(cookieName, token);
			string result = StringUtil.Normalize(response);
			return result;
		}

		private String RequestSamlResponse(String cookieName, String token)
		{
			String template = "<samlp:AuthnRequest xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\" xmlns:saml=\"urn:oasis:names:tc:SAML:2.0:assertion\" Version=\"2.0\" IssueInstant=\"{1}\" Destination=\"{2}\" ProtocolBinding=\"urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST\" AssertionConsumerServiceURL=\"{3}\"><saml:Issuer>{4}</saml:Issuer></samlp:AuthnRequest>";
			// IssueInstant defaults to the current time, but a SamlInstant property overrides it.
			String instant = TimeValueBox.Now().Format("yyyy-MM-dd'T'HH:mm:ssZ");
			instant = StringUtil.Coalesce(this.properties.Get("SamlInstant"), instant);
			string format = template;
			// Array entries fill placeholders by position. Index 1 is the instant, 2 the
			// SSOLoginUrl destination, 3 the ACS URL (the SSOExchangeUrl option first, the ACSUrl
			// property otherwise) and 4 the issuer from the url property.
			String authnRequest = StringUtil.Format(format, new String[] { StringUtil.NewId(), instant, this.properties.Get("SSOLoginUrl"), StringUtil.Coalesce(this.connection.GetOptionString("SSOExchangeUrl"), this.properties.Get("ACSUrl")), this.properties.Get("url") });

			DeflateWriter writer = new DeflateWriter();
			writer.SetLevel(0);
			writer.Write(authnRequest);
			// The writer is closed before ToArray so the deflate stream is complete when it is
			// encoded.
			writer.Close();

			String encoded = StringUtil.ToBase64(writer.ToArray());

			// The Base64 text is URL-escaped because it can contain +, / and =.
			String url = this.properties.Get("SSOLoginUrl") + "?SAMLRequest=" + StringUtil.EscapeUrl(encoded);
			this.request.SetUrl(url);
			// Clears the Basic app credentials left by the earlier steps, so only the session
			// cookie built from the token identifies the user.
			this.request.SetAuthorization(null);
			this.request.AddSessionHeaders(cookieName, token);
			ScriptRequest body = new ScriptRequest(this.request);
			String html = new HttpClient2().Get(body);
			this.context = body.GetContext();
			String assertion = SsoSettingsReader.ExtractSamlFromHtml(html);
			return assertion;
		}

		private String CreateSession()
		{
			ExpressionBuilder json = new ExpressionBuilder();
			json.Set("/json/username", this.properties.Get("SSOUser"), TypeMap<TypeKind>.String);
			json.Set("/json/password", this.properties.Get("SSOPassword"), TypeMap<TypeKind>.String);

			this.request.SetUrl(GetBaseUrl(this.properties.Get("SSOLoginUrl")) + "/crowd/rest/usermanagement/1/session");
			// Uses the same lookup order as GetCookieName: properties first, connection options
			// second.
			this.request.SetAuthorization("Basic " + StringUtil.EncodeBase64(StringUtil.Coalesce(this.properties.Get("AppName"), this.connection.GetOptionString("SSOAppName")) + ":" + StringUtil.Coalesce(this.properties.Get("AppPassword"), this.connection.GetOptionString("SSOAppPassword"))));

			ScriptRequest body = new ScriptRequest(this.request);
			body.SetBody(json.ToString());
			String response = new HttpClient2().Post(body);

			// Int64.Parse throws when expiry-date is missing or not numeric, which aborts the
			// login before the token is used.
			this.expiry = Int64.Parse(this.ReadJsonField(response, "expiry-date"));
			String token = this.ReadJsonField(response, "token");
			return token;
		}

		private String GetCookieName()
		{
			String appName = StringUtil.Coalesce(this.properties.Get("AppName"), this.connection.GetOptionString("SSOAppName"));
			String appPassword = StringUtil.Coalesce(this.properties.Get("AppPassword"), this.connection.GetOptionString("SSOAppPassword"));

			if (StringUtil.IsNullOrEmpty(appName)) { throw ErrorMessageProvider.CreateError("CROWD", "AppName is required in SSOProperties when using CROWD auth scheme!", new object[0]); }
			if (StringUtil.IsNullOrEmpty(appPassword)) { throw ErrorMessageProvider.CreateError("CROWD", "AppPassword is required in SSOProperties when using CROWD auth scheme!", new object[0]); }

			this.request.SetUrl(GetBaseUrl(this.properties.Get("SSOLoginUrl")) + "/crowd/rest/usermanagement/1/config/cookie");
			this.request.SetAuthorization("Basic " + StringUtil.EncodeBase64(appName + ":" + appPassword));

			ScriptRequest body = new ScriptRequest(this.request);
			String response = new HttpClient2().Get(body);
			String name = this.ReadJsonField(response, "name");
			return name;
		}

		/// <summary>
		/// Each call parses the whole JSON again and reads the field from the first row mapped
		/// under the /json root.
		/// </summary>
		private String ReadJsonField(String json, String field)
		{
			JsonResponseReader reader = new JsonResponseReader(this.editor);
			reader.SetIncludeRoot(true);
			reader.MapPath(null, "/json", true);
			reader.LoadJson(json);

			String value = reader.GetResult().GetRow(0).Get(field);
			return value;
		}

		private static String GetBaseUrl(String url)
		{
			String baseUrl = "";

			try
			{
				UrlParts parts = new UrlParts(url);
				baseUrl = parts.GetScheme() + "://" + parts.GetHost() + ":" + parts.GetPort();
			}
			catch (Exception)
			{
			}

			string result = baseUrl;

			return result;
		}
	}
}
