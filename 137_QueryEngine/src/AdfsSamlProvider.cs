/*
 * Obtains a SAML assertion from the identity provider's IdP-initiated sign-on page for a given
 * relying party. The constructor reads the login URL, user name and password from the connection's
 * SSO settings. GetSamlResponse then uses a forms login when either credential is set, and a
 * Negotiate (integrated) login otherwise. Both paths request the URL built by GetSignOnUrl, follow
 * redirects, and pull the assertion out of the returned HTML. Both throw when no assertion is
 * found.
 */
using System;
using System.Security.Policy;

using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	class AdfsSamlProvider : AuthenticatorBase
	{
		private readonly string userName;
		private readonly string password;
		private readonly string loginUrl;
		private readonly string relyingParty;
		private readonly DataConnection connection;

		public AdfsSamlProvider(DataConnection connection, string relyingParty)
		{
			this.connection = connection;
			this.relyingParty = relyingParty;

			// The check runs before any SSO settings are read, so a missing relying party fails
			// without touching the settings.
			if (StringUtil.IsNullOrEmpty(relyingParty))
			{
				throw new WrappedException("[ADFS] Login failed: You must provide a relyingParty for authenticating with ADFS.");
			}

			CaseInsensitiveSettings settings = SsoSettingsReader.GetSettings((IResultSource)connection);
			this.loginUrl = SsoSettingsReader.GetLoginUrl(connection, settings, SsoAuthType.Adfs);
			this.userName = SsoSettingsReader.GetUserName((IResultSource)connection, settings);
			this.password = SsoSettingsReader.GetPassword((IResultSource)connection, settings);
		}

		public String GetSamlResponse(IDocumentEditor editor)
		{
			string response;
			// Either value being non-empty is enough to choose the forms login. For example, a
			// user name with an empty password still posts the form instead of falling back to
			// integrated login.
			if (!StringUtil.IsNullOrEmpty(this.userName) || !StringUtil.IsNullOrEmpty(this.password))
			{
				response = this.LoginWithForms();
			}
			else
			{
				response = this.LoginIntegrated();
			}
			return response;
		}

		private String LoginWithForms()
		{
			HttpRequest request = DbUtilities.GetHttpOptions(this.connection);
			// Authorization is cleared so only the form fields carry credentials. Cookies are
			// stored so the redirects that follow the post keep the session.
			request.SetAuthorization(null);
			request.SetContentType("application/x-www-form-urlencoded");
			request.SetUrl(this.GetSignOnUrl());
			request.SetFollowRedirects(true);
			request.SetStoreCookies(true);
			request.GetMaskedFields().Add("Password");
			ScriptRequest body = new ScriptRequest(request, false);

			body.AddField("UserName", userName);
			body.AddField("Password", password);
			body.AddField("AuthMethod", "FormsAuthentication");
			String html;

            try
            {
                html = new HttpClient2().Post(body);
            }
            finally
            {
                // Closing in finally releases the request body even when the post throws.
                body.Close();
            }

			String assertion = SsoSettingsReader.ExtractSamlFromHtml(html);
			String result;
			// An empty extraction result becomes an exception, so callers never receive an empty
			// assertion.
			if (StringUtil.IsNullOrEmpty(assertion)) { throw new CdcException("", "Failed to parse SAML assertion response."); }
			result = assertion;
			return result;
		}

		private String LoginIntegrated()
		{
			HttpRequest request = DbUtilities.GetHttpOptions(this.connection);
			request.SetUrl(this.GetSignOnUrl());

			String html = this.SendNegotiate(request);
			String assertion = SsoSettingsReader.ExtractSamlFromHtml(html);
			String result;

			if (StringUtil.IsNullOrEmpty(assertion)) { throw new CdcException("", "Failed to parse SAML assertion response."); }
			result = assertion;
			return result;
		}

		private String GetSignOnUrl()
		{
			// loginUrl is used exactly as configured, so a trailing slash on it produces a doubled
			// slash before adfs. The relying party is escaped because it is placed in the query
			// string.
			string url = this.loginUrl + "/adfs/ls/IdpInitiatedSignOn.aspx?loginToRp=" + StringUtil.EscapeUrl(this.relyingParty);
			return url;
		}

		private String SendNegotiate(HttpRequest request)
		{
			request.SetFollowRedirects(true);
			request.SetAuthScheme("Negotiate");
			request.SetUserAgent("Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 10.0; WOW64; Trident/7.0; .NET4.0C; .NET4.0E)");
			// UsePlatformSecurityAPI defaults to true when the connection option is empty.
			request.AddConfig("UsePlatformSecurityAPI=" + StringUtil.FromBool(StringUtil.ToBool(this.connection.GetOptionString("UsePlatformSecurityAPI"), true)));
			request.AddConfig("PreAuthenticate=true");

			ScriptRequest body = new ScriptRequest(request, false);
			String response;

            try
            {
                response = new HttpClient2().Get(body);
            }
            finally
            {
                body.Close();
            }

            string html = response;
			return html;
		}
	}
}
