/*
 * Builds the auth settings for a connection. aj seeds them from context.ma(); C then sets the
 * Azure environment, applies tvk.J and the JSON error paths, and runs J before x. J may switch the
 * grant to SAML, x enforces the AzureADOpenID rules, and o creates a JWT from the certificate
 * properties.
 */
namespace cao220y {
	using System.Windows.Forms;

	internal class Cxs {
		private static string[] errorDescriptionPaths = new string[] { "/json/error_description" };
		private static string[] errorCodePaths = new string[] { "/json/error_codes" };

		public virtual sQO aj(sns context) {
			sQO settings = context.aG();
			tEv.Dt(context.ma(), settings, true);
			sQO result = C(context, settings);
			return result;
		}

		public virtual sQO C(sns context, sQO settings) {
			tOu connection = (tOu)context.Us("connection");
			string environment = tEv.AD(connection.sn("AzureEnvironment"), "GLOBAL");
			settings.eG("AzureEnvironment", environment);
			tvk.J(settings, connection);
			tEv.ta(settings, errorDescriptionPaths, errorCodePaths);

			J(context, settings);
			x(connection, settings);
			return settings;
		}

		public virtual string C() {
			string ret = null;
			return ret;
		}

		public virtual string ln() {
			string ret = null;
			return ret;
		}

		public virtual string lO() {
			string ret = null;
			return ret;
		}

		public virtual string J() {
			string ret = null;
			return ret;
		}

		public void J(sns context, sQO settings) {
			tOu connection = (tOu)context.Us("connection");
			// A successful COO.L call sets GrantType to saml_1 and merges its result into
			// settings; a failed call falls back to password.
			if (tEv.Ay(connection.sn(""), "AzurePassword")) {
				sQO samlResult = context.aG();
				sQO samlRequest = context.aG();
				tvk.J(samlRequest, connection);
				samlRequest.eG("user", connection.sn("user"));
				bool success = COO.L(samlRequest, samlResult, connection);
				if (success) {
					settings.eG("GrantType", "saml_1");
					tEv.Dt(samlResult, settings, false);
				} else {
					settings.eG("GrantType", "password");
				}
			}
		}

		public void x(tOu connection, sQO settings) {
			string authScheme = tEv.AD(settings.UK(""), connection.sn(""));
			if (tEv.Ay(authScheme, "AzureADOpenID")) {
				// AzureADOpenID requires the COu.J property, and a tmi with code 300 is thrown
				// without it; otherwise the scope falls back to openid offline_access.
				if (tEv.Un(connection.sn(COu.J))) {
					throw new tmi("300", "When connecting using the AzureADOpenID Authentication, the AzureTenant must be specified!");
				}

				string scope = connection.sn("scope");
				settings.eG("scope", tEv.AD(scope, "openid offline_access"));
				settings.eG("oauthendpointversion", "2.0");
			}
		}

		public static string o(tOu connection) {
			int certType = tEv.tI(connection.sn("OAuthJWTCertType"));
			string cert = connection.sn("");
			string certPassword = connection.sn("OAuthJWTCertPassword");
			string subject = tEv.AD(connection.sn("OAuthJWTSubject"), "*");
			// Throws tmi 300 before any JWT work when the certificate property is empty; the
			// subject falls back to "*".
			if (tEv.Un(cert)) {
				throw new tmi("300", "To connect with Azure AD Certificate Authentication, JWT connection properties are required.");
			}

			string token = null;
			var jwt = new tss((tsD)null, new object());
			jwt.B(2);
			jwt.L(certType, cert, certPassword, subject);
			token = jwt.J();

			// The signed token passes through tEv.tw, then UM, then Ue before it is returned.
			string result = tEv.Ue(tEv.UM(tEv.tw(token)));
			return result;
		}
	}
}
