/*
 * Obtains a SAML assertion from an IdP-initiated sign-on page on a configured base URL. The
 * constructor requires a relying party and loads the base URL, user and password through JTB. CI
 * posts a login form when either credential is present, and otherwise sends a Negotiate request
 * with no form. Both paths hand the response to JTN.d and throw an RSBException when LA.Gh flags
 * the result.
 */
using MelmeTro;
namespace dwo240f {
	internal class JTW : JTV {
		private readonly string user;
		private readonly string password;
		private readonly string baseUrl;
		private readonly string relyingParty;
		private readonly gOZ connection;
		public JTW(gOZ connection, string relyingParty) {
			this.connection = connection;
			this.relyingParty = relyingParty;

			// Checked before JTB is created, so a missing relying party fails without loading any
			// settings.
			if (LA.Gh(relyingParty)) {
				throw new EM("[ADFS] Login failed: You must provide a relyingParty for authenticating with ADFS.");
			}

			JTB ssoSettings = new JTB(connection);
			this.baseUrl = ssoSettings.Q(JTA.W);
			this.user = ssoSettings.a();
			this.password = ssoSettings.R();
		}
		public string CI(RSBContext context) {
			// Either value alone selects the form post; for example, a user without a password
			// still posts the form.
			bool hasCredentials = !LA.Gh(this.user) || !LA.Gh(this.password);
			string assertion;
			if (hasCredentials) {
				assertion = this.LoginWithForm();
			} else {
				assertion = this.LoginWithNegotiate();
			}
			return assertion;
		}
		private string LoginWithForm() {
			VJ request = IO.QM(this.connection.LV());
			request.Q(null);
			request.Wv("application/x-www-form-urlencoded");
			request.jQ(this.GetSignOnUrl());
			request.We(1);
			request.WD(true);
			request.QR().Add("Password");
			// The form fields are added in the order UserName, Password, AuthMethod.
			Ju exchange = new Ju(request, false);
			exchange.c("UserName", this.user);
			exchange.c("Password", this.password);
			exchange.c("AuthMethod", "FormsAuthentication");
			string response;
			try {
				response = (new Vg()).gu(exchange);
			} finally {
				// exchange.v() runs in finally, whether gu returns or throws.
				exchange.v();
			}
			string assertion = JTN.d(response);
			if (LA.Gh(assertion)) {
				throw new MelmeTro.RSBException("", "Failed to parse SAML assertion response.");
			}
			return assertion;
		}
		private string LoginWithNegotiate() {
			VJ request = IO.QM(this.connection.LV());
			request.jQ(this.GetSignOnUrl());
			string response = this.SendNegotiateRequest(request);
			string assertion = JTN.d(response);
			if (LA.Gh(assertion)) {
				throw new MelmeTro.RSBException("", "Failed to parse SAML assertion response.");
			}
			return assertion;
		}
		private string GetSignOnUrl() {
			// The relying party is passed through LA.Gx before being appended as loginToRp.
			string url = this.baseUrl + "/adfs/ls/IdpInitiatedSignOn.aspx?loginToRp=" + LA.Gx(this.relyingParty);
			return url;
		}
		private string SendNegotiateRequest(VJ request) {
			request.We(1);
			request.e("Negotiate");
			request.xW("Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 10.0; WOW64; Trident/7.0; .NET4.0C; .NET4.0E)");
			// LA.LS is given the connection's UsePlatformSecurityAPI value with true as the
			// default, and its result is passed to LA.Gi.
			request.Wj("UsePlatformSecurityAPI=" + LA.Gi(LA.LS(this.connection.EA("UsePlatformSecurityAPI"), true)));
			request.Wj("PreAuthenticate=true");
			Ju exchange = new Ju(request, false);
			string response;
			try {
				response = (new Vg()).gB(exchange);
			} finally {
				// As in LoginWithForm, exchange.v() runs even when gB throws.
				exchange.v();
			}
			return response;
		}
	}
}
