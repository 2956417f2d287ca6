/*
 * H is the shared token flow. It takes settings from oauth.Do, the pe connection from the input
 * and a resource from the virtual VM. When BW.FY matches connection.Rb to AzureMSI, the settings
 * go to input.AD with a tFv; otherwise a tCp client is configured by grant type and started with
 * O.
 */
using System.Security.Cryptography.X509Certificates;

namespace rso200w {
	internal class tyG : vq {
		public void H(ipA input, tvs oauth) {
			ieB settings = oauth.Do(input);
			pe connection = (pe)input.hn("connection");
			string resource = VM(connection, oauth);

			if (BW.FY(connection.Rb(""), "AzureMSI")) {
				settings.sW("Resource", resource);
				input.AD(new tFv(), settings);
			} else {
				// The grant type falls back from the GrantType setting to the connection's
				// OAuthGrantType.
				string grantType = settings.WR("GrantType");
				if (BW.wy(grantType)) {
					grantType = connection.Rb("OAuthGrantType");
				}

				tCp client = new tCp(resource, settings);

				// Unless the grant type is CLIENT or SAML_1, the client takes l and c from
				// oauth.Et and oauth.ED; for SAML_1 with no oauthclientid in either place, oauth.p
				// supplies one.
				if (BW.wy(grantType) || !((BW.FY(grantType, "CLIENT")) || (BW.FY(grantType, "SAML_1")))) {
					client.l = oauth.Et();
					client.c = oauth.ED();
				} else {
					if (BW.FY(grantType, "SAML_1") && BW.wy(settings.WR("oauthclientid")) && BW.wy(connection.Rb("oauthclientid"))) {
						settings.sW("oauthclientid", oauth.p());
					}
				}

				client.e = BW.FK(settings.WR("iscdataapp"), BW.FK(settings.WR("UseEvdeFenCallback"), false));


				if (BW.FY(grantType, "SAML_1")) {
					// user and password are copied only where settings lack them, and this must
					// precede tFy.Y, which receives settings; an empty assertion throws Ge before
					// client.O is reached.
					if (BW.wy(settings.WR("user")) && !BW.wy(connection.Rb("user"))) {
						settings.sW("user", connection.Rb("user"));
					}
					if (BW.wy(settings.WR("password")) && !BW.wy(connection.Rb("password"))) {
						settings.sW("password", connection.Rb("password"));
					}
					string assertion = tFy.Y(settings, settings, connection);
					if (BW.wy(assertion)) {
						throw new Ge("WSTrustAuth", "Failed to get ws-trust assertion.");
					}
					settings.sW("verifier", BW.mv(assertion));
				}
				client.O(input, settings);
			}
		}
		public virtual string VM(pe connection, tvs oauth) {
			string resource = oauth.O();
			return resource;
		}
		public virtual void qn(ipA input) {
		}
		public string IE() {
			string result = "";
			return result;
		}
	}
}
