/*
 * Handles the two token steps of the authorization flow. RA builds settings from the call's inputs
 * and derives the access-token, authorize and request-token addresses from company_name. It copies
 * the optional callback, mode, token, key and verifier inputs, then starts Nvt for
 * oauthGetAccessToken or NvG for oauthGetUserAuthorizationURL. Rx renames the oauth: fields of the
 * reply to that operation's output names and emits one row.
 */
using System;

namespace dfo150w {
	internal class Nqv : Nqd, kd, qR {
		private NAM context;
		private NLP connection;
		private string operationName;

		public string AP() {
			string info = "";
			return info;
		}

		public void RA(NAM call) {
			this.context = call;
			base.L = call.xL();
			NtP.Av(call.xA(), base.L, false);
			Njk service = (Njk)call.LO("language.service");
			this.connection = service.xI("_connection");
			Nqt.r(call, base.L);
			// company_name must be set by the steps above, because it forms the host of all three
			// addresses.
			base.L.AO("access_token_url", "https://" + base.L.Lx("company_name") + ".freshbooks.com/oauth/oauth_access.php");
			base.L.AO("authorize_url", "https://" + base.L.Lx("company_name") + ".freshbooks.com/oauth/oauth_authorize.php");
			base.L.AO("request_token_url", "https://" + base.L.Lx("company_name") + ".freshbooks.com/oauth/oauth_request.php");
			if (!NtP.FH(call.xE("callbackurl"))) {
				base.L.AO("callback_url", call.xE("callbackurl"));
			}

			if (!NtP.FH(call.xE("authmode"))) {
				base.L.AO("authmode", call.xE("authmode"));
			}

			if (!NtP.FH(call.xE("authtoken"))) {
				base.L.AO("token", call.xE("authtoken"));
			}

			if (!NtP.FH(call.xE("authkey"))) {
				base.L.AO("token_secret", call.xE("authkey"));
			}

			if (!NtP.FH(call.xE("verifier"))) {
				base.L.AO("verifier", call.xE("verifier"));
			}

			// Any other Operation value starts no request.
			this.operationName = call.xE("Operation");
			if (this.operationName.Equals("oauthGetAccessToken")) {
				call.Nw((kd)new Nvt(), base.L, (qR)this);
			} else if (this.operationName.Equals("oauthGetUserAuthorizationURL")) {
				call.Nw((kd)new NvG(), base.L, (qR)this);
			}
		}

		public void Rx(NLP row) {
			if (this.operationName.Equals("oauthGetAccessToken")) {
				// The output fields are added only when the reply holds a token or URL, but the
				// row is emitted either way.
				if (!NtP.FH(row.Lx("oauth:token"))) {
					row.AO("oauthaccesstoken", row.Lx("oauth:token"));
					row.AO("oauthaccesstokensecret", row.Lx("oauth:token_secret"));
					row.AO("expiresin", "31536000");
				}
			} else if (this.operationName.Equals("oauthGetUserAuthorizationURL")) {
				if (!NtP.FH(row.Lx("oauth:url"))) {
					row.AO("URL", row.Lx("oauth:url"));
					row.AO("AuthToken", row.Lx("oauth:token"));
					row.AO("AuthKey", row.Lx("oauth:token_secret"));
				}
			}

			this.context.xI();
		}
	}
}
