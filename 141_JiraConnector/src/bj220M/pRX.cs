/*
 * Builds a token with pRc.u and adds the stored OAuthRefreshToken as oauth_session_handle when
 * present. It then runs pDh.C and saves the resulting token values back through pRc.b.
 */
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace bj220M {
	internal class pRX : uz {
		public void xv(Jns context) {
			pDv token = pRc.u(context);
			if (!hh.gz(context.AJ("OAuthRefreshToken"))) {
				JyJ parameters = token.bW();
				parameters.f("oauth_session_handle", context.AJ("OAuthRefreshToken"));
				token.js(parameters);
			}
			pDh.C(token, context, true);
			pRc.b(context, token);
		}

		public string rK() {
			string result = null;
			return result;
		}

		public pRX() {
		}
	}
}
