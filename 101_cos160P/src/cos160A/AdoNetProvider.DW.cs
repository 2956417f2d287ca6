/*
 * Validates the OAuth settings for an access-token request and passes them on. SW calls Q on the
 * command and then GetOAuthAccessToken. GetOAuthAccessToken checks the attributes held on H and
 * copies AuthToken, AuthSecret and CallbackUrl from cfi onto H when they are supplied. It then
 * clears cfh and hands H to cmd.od with a new MiM. VX returns a fixed rsb:info text describing the
 * action.
 */
using System;

namespace cos160A {
	internal class MGb : MGO /* Action */, Ca {
		  public void SW(MKX cmd) {
				Q(cmd);
				GetOAuthAccessToken(cmd);
		  }

		  public void GetOAuthAccessToken(MKX cmd) {
				// GrantType falls back to an empty string, so the Equals call below is never made
				// on null.
				string grantType = this.H.GetAttr("GrantType") != null ? this.H.GetAttr("GrantType") : "";

				if (!MEO.Ms(this.H.GetAttr("version")) && this.H.GetAttr("version") == "1.0" && MEO.Ms(this.H.GetAttr("OAuthRequestTokenUrl"))) {
					throw MXG.T("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[0]);
				}

				if (MEO.Ms(this.H.GetAttr("OAuthAccessTokenUrl"))) {
					throw MXG.T("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", new object[0]);
				}

				// For the Refresh grant, the access-token URL on H is replaced by
				// OAuthRefreshTokenURL read from m, not from H. The comparison with Refresh is
				// case-sensitive.
				if (grantType.Equals("Refresh") && !MEO.Ms(m.GetAttr("OAuthRefreshTokenURL"))) {
					this.H.SetAttr("OAuthAccessTokenUrl", m.GetAttr("OAuthRefreshTokenURL"));
				}

				// The client id and secret check is skipped whenever MNl.T(grantType, "PASSWORD")
				// is true.
				if (!MNl.T(grantType, "PASSWORD") && (MEO.Ms(this.H.GetAttr("OAuthClientId")) || MEO.Ms(this.H.GetAttr("OAuthClientSecret")))) {
					throw MXG.T("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[0]);
				}

				if (!MEO.Ms(this.H.GetAttr("authmode"))) {
					String mode = this.H.GetAttr("authmode");
					// Any authmode other than web, in any letter case, is rewritten as App. For
					// example, WEB becomes Web and desktop becomes App.
					if (mode.ToLower().Equals("web")) {
						this.H.SetAttr("authmode", "Web");
					}
					else {
						this.H.SetAttr("authmode", "App");
					}
				}

				if (!MEO.Ms(cfi.Wr("AuthToken"))) {
					this.H.SetAttr("AuthToken", cfi.Wr("AuthToken"));
				}

				if (!MEO.Ms(cfi.Wr("AuthSecret"))) {
					this.H.SetAttr("AuthSecret", cfi.Wr("AuthSecret"));
				}

				if (!MEO.Ms(cfi.Wr("CallbackUrl"))) {
					this.H.SetAttr("CallbackUrl", cfi.Wr("CallbackUrl"));
				}

				cfh.Clear();
				cmd.od(new MiM(), this.H);
		  }

		  public string VX() {
				var sb = new MUM();
				sb.hC("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
				sb.hC("<input name='*'               desc='Inputs may vary for various operations.' />");
				sb.hC("<output name='id'             desc='Id of the returned entity.' />");
				sb.hC("<output name='*'              desc='Entities may be returned with many values.' />");
				sb.hC("</rsb:info>");

				var results = sb.ToString();
			 	return results;
		  }
	}
}
