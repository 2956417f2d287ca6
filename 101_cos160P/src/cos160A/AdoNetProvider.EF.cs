/*
 * Validates the OAuth settings for the authorization-URL step and passes them on. SW calls Q and
 * then GetOAuthAuthorizationUrl, which throws on a missing token URL or client credentials. It
 * copies a supplied CallbackUrl from cfi onto H, clears cfh and hands H to cmd.od with a new MiW.
 */
using System;
using System.Data.Common;

namespace cos160A {
	internal class MGF : MGO /* Action */, Ca {
		  public void SW(MKX cmd) {
				Q(cmd);
				GetOAuthAuthorizationUrl(cmd);
		  }

		  public void GetOAuthAuthorizationUrl(MKX cmd) {
				if (!MEO.Ms(this.H.GetAttr("version")) && this.H.GetAttr("version") == "1.0" && MEO.Ms(this.H.GetAttr("OAuthRequestTokenUrl"))) {
					throw MXG.T("GetOAuthAuthorizationURL", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[0]);
				}

				if (MEO.Ms(this.H.GetAttr("OAuthAccessTokenUrl"))) {
					throw MXG.T("GetOAuthAuthorizationURL", "The OAuthAccessTokenURL must be specified.", new object[0]);
				}

				// Client id and secret are required on every call here. Unlike the access-token
				// action, no grant type is exempt, and the id is read under the OAuthClientID key.
				if (MEO.Ms(this.H.GetAttr("OAuthClientID")) || MEO.Ms(this.H.GetAttr("OAuthClientSecret"))) {
					throw MXG.T("GetOAuthAuthorizationURL", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[0]);
				}

				if (!MEO.Ms(cfi.Wr("CallbackUrl"))) {
					this.H.SetAttr("CallbackUrl", cfi.Wr("CallbackUrl"));
				}

				cfh.Clear();
				cmd.od(new MiW(), this.H);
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
