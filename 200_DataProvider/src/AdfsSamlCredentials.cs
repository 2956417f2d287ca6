/*
 * Obtains a SAML assertion from an ADFS IdP-initiated sign-on page for one relying party. The
 * constructor reads the sign-on host, user name and password from the connection settings.
 * GetAssertion chooses one of two paths: a form post that carries the user name and password, or a
 * Negotiate request that relies on the current Windows logon. Both paths build the same sign-on
 * URL and pull the SAML response out of the HTML that comes back.
 */
using System;
using EvdeFen.ODBCm;

namespace DataProvider {
		class AdfsSamlCredentials : ISsoProvider {

		private readonly String username;
		private readonly String password;
		private readonly String idpSts;
		private readonly String relyingParty;

		private readonly IPropertyStore connection;

		public AdfsSamlCredentials(IPropertyStore connection, String relyingParty) {
			this.connection = connection;
			this.relyingParty = relyingParty;
			if (StringUtil.vO(relyingParty)) {
				throw new ParseException("[ADFS] Login failed: You must provide a relyingParty for authenticating with ADFS.");
			}
			var settings = new ConnectionSettings2(connection);
			this.idpSts = settings.GetLoginUrl(SsoScheme.DIRECT);
			this.username = settings.GetUserName();
			this.password = settings.GetPassword();
		}

		public String GetAssertion(RequestContext context) {
			// The form login runs when StringUtil.vO is false for the user name or for the
			// password. The Negotiate path runs only when it is true for both.
			if (!StringUtil.vO(this.username) || !StringUtil.vO(this.password)) {
				return this.LoginWithForm();
			}
			return this.LoginWithCurrentUser();
		}

		private String LoginWithForm() {
			// log in, pass the form fields as an http post to get a saml assertion
			var request = ConnectionHelper.CreateHttpSettings(connection.GetConnection());
			// Clears any authorization on the settings built from the connection, so the
			// credentials reach the sign-on page only as posted form fields.
			request.SetAuthorization(null);
			request.SetContentType("application/x-www-form-urlencoded");
			request.SetUrl(this.GetSignOnUrl());
			request.SetFollowRedirects(1);
			request.SetEncodeSensitivePostData(true);
			request.GetSensitiveUrlParams().Add("Password");
			var httpRequest = new HttpRequest(request, false);
			httpRequest.AddFormField("UserName", this.username);
			httpRequest.AddFormField("Password", this.password);
			httpRequest.AddFormField("AuthMethod", "FormsAuthentication");
			String html;
			try {
				html = new ReplayListener().ba(httpRequest);
			}
			finally {
				// Reset is in the finally block so the request is reset even when the call throws.
				httpRequest.Reset();
			}
			var assertion = SchemeFactory.ExtractSamlResponse(html);
			// Throws instead of returning a value that StringUtil.vO flags, so callers never
			// receive it as an assertion.
			if (StringUtil.vO(assertion)) {
				throw new DetailedException("", "Failed to parse SAML assertion response.");
			}
			return assertion;
		}

		private String LoginWithCurrentUser() {
			// if the user is already logged in to a computer on the network we can
			// try to get a saml assertion directly without their credentials
			var request = ConnectionHelper.CreateHttpSettings(connection.GetConnection());
			request.SetUrl(this.GetSignOnUrl());
			var html = this.RequestWithNegotiate(request);
			var assertion = SchemeFactory.ExtractSamlResponse(html);
			if (StringUtil.vO(assertion)) {
				throw new DetailedException("", "Failed to parse SAML assertion response.");
			}
			return assertion;
		}

		private String GetSignOnUrl() {
			// the url to request the saml assertion from
			var url = idpSts + "/adfs/ls/IdpInitiatedSignOn.aspx?loginToRp=" + StringUtil.vH(relyingParty);
			return url;
		}

		private String RequestWithNegotiate(HttpRequest2 request) {
			// try to get saml assertion based on logged on user info
			request.SetFollowRedirects(1);
			request.SetAuthScheme("Negotiate");
			request.SetUserAgent("Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 10.0; WOW64; Trident/7.0; .NET4.0C; .NET4.0E)");
			request.AddInternalConfigLine("UsePlatformSecurityAPI=" + StringUtil.vI(StringUtil.tX(connection.GetOption("UsePlatformSecurityAPI"), true)));
			request.AddInternalConfigLine("PreAuthenticate=true");
			var httpRequest = new HttpRequest(request, false);
			String html;
			try {
				html = new ReplayListener().by(httpRequest);
			}
			finally {
				httpRequest.Reset();
			}
			return html;
		}
	}
}
