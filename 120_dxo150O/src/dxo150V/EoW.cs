/*
 * Remaps attribute names for OAuth operations around the shared stored-procedure flow of Eou. The
 * nz override runs before the call is handed off and turns user-facing names into lower-case or
 * underscored keys. The nq override runs when results come back and lifts raw result keys into
 * named outputs.
 */
using MelmeTro;

namespace dxo150V
{
	internal class EoW : Eou
	{
		protected internal override void nz(EBS item) {
			string authMode;
			// AuthMode, ApprovalPrompt, ResponseType and AccessType are stored upper-cased.
			// CallbackURL is copied as is, to redirect_uri.
			if (!EXS.Ul(item.GetAttr("AuthMode"))) {
				item.SetAttr("authmode", item.GetAttr("AuthMode").ToUpper());
			}
			if (!EXS.Ul(item.GetAttr("CallbackURL"))) {
				item.SetAttr("redirect_uri", item.GetAttr("CallbackURL"));
			}
			if (!EXS.Ul(item.GetAttr("ApprovalPrompt"))) {
				item.SetAttr("approval_prompt", item.GetAttr("ApprovalPrompt").ToUpper());
			}
			if (!EXS.Ul(item.GetAttr("ResponseType"))) {
				item.SetAttr("response_type", item.GetAttr("ResponseType").ToUpper());
			}
			if (!EXS.Ul(item.GetAttr("AccessType"))) {
				item.SetAttr("access_type", item.GetAttr("AccessType").ToUpper());
			}
			// This reads the authmode key written above. It must stay after the AccessType copy so
			// that APP mode overrides any access_type the caller gave with OFFLINE.
			if (!EXS.Ul(item.GetAttr("authmode"))) {
				authMode = item.GetAttr("authmode");
				if (Emi.X(authMode, "APP")) {
					item.SetAttr("access_type", "OFFLINE");
				}
			}
			if (!EXS.Ul(item.GetAttr("OAuthRefreshToken"))) {
				item.SetAttr("refreshToken", item.GetAttr("OAuthRefreshToken"));
			}
		}

		protected internal override void nq(EBS item) {
			if (!EXS.Ul(item.GetAttr("authtoken"))) {
				// V is the operation saved by Eou.so. AuthToken is only surfaced for
				// xeroGetUserAuthorizationURL, but ClearAttrs on the xero:-prefixed name runs for
				// every operation.
				if (Emi.X(V, "xeroGetUserAuthorizationURL")) {
					item.SetAttr("AuthToken", item.GetAttr("authtoken"));
				}
				item.ClearAttrs("xero:authtoken");
			}
			if (!EXS.Ul(item.GetAttr("authkey"))) {
				item.SetAttr("AuthKey", item.GetAttr("authkey"));
				item.ClearAttrs("xero:authkey");
			}
			if (!EXS.Ul(item.GetAttr("refresh_token"))) {
				item.SetAttr("OAuthRefreshToken", item.GetAttr("refresh_token"));
				item.ClearAttrs("xero:refresh_token");
			}
			if (!EXS.Ul(item.GetAttr("expires_in"))) {
				item.SetAttr("ExpiresIn", item.GetAttr("expires_in"));
				item.ClearAttrs("xero:expires_in");
			}
			if (!EXS.Ul(item.GetAttr("url"))) {
				item.SetAttr("URL", item.GetAttr("url"));
				item.ClearAttrs("xero:url");
			}
		}
	}
}
