/*
 * Translates attribute names for an OAuth operation in both directions. MapDocumentAttributes
 * copies caller settings such as Scope, CallbackURL, OAuthRefreshToken and Verifier onto
 * lower-case names, and upper-cases the mode, prompt, response type and access type values. It
 * also sets access_type to OFFLINE when OptionMatcher.g matches the mode against "APP".
 * MapLocationAttributes copies the returned token, refresh token, expiry and url values to
 * caller-facing names and clears the matching ggl:-prefixed attributes.
 */
using System;
using System.Xml.Serialization;
using CalendarEvents;

namespace CalendarEvents {
	class GoogleOAuthHandler : StoredProcedureOperation {
		protected internal override void MapDocumentAttributes(AttributeItemBase item) {
			if((!StringUtil2.LC(item.GetAttr("AuthMode")))) {
				item.SetAttr("authmode", item.GetAttr("AuthMode").ToUpper());
			}
			if((!StringUtil2.LC(item.GetAttr("Scope")))) {
				item.SetAttr("scope", item.GetAttr("Scope"));
			}
			if((!StringUtil2.LC(item.GetAttr("CallbackURL")))) {
				item.SetAttr("redirect_uri", item.GetAttr("CallbackURL"));
			}
			if((!StringUtil2.LC(item.GetAttr("ApprovalPrompt")))) {
				item.SetAttr("approval_prompt", item.GetAttr("ApprovalPrompt").ToUpper());
			}
			if((!StringUtil2.LC(item.GetAttr("ResponseType")))) {
				item.SetAttr("response_type", item.GetAttr("ResponseType").ToUpper());
			}
			if((!StringUtil2.LC(item.GetAttr("AccessType")))) {
				item.SetAttr("access_type", item.GetAttr("AccessType").ToUpper());
			}
			// Runs after the AuthMode copy, so a mode given under either name is seen. Because it
			// also runs after the AccessType copy, OFFLINE replaces any access type the caller
			// supplied.
			if((!StringUtil2.LC(item.GetAttr("authmode")))) {
				string authMode = item.GetAttr("authmode");
				if((OptionMatcher.g(authMode, "APP"))) {
					item.SetAttr("access_type", "OFFLINE");
				}
			}
			if((!StringUtil2.LC(item.GetAttr("OAuthRefreshToken")))) {
				item.SetAttr("refreshToken", item.GetAttr("OAuthRefreshToken"));
			}
			if((!StringUtil2.LC(item.GetAttr("Verifier")))) {
				item.SetAttr("code", item.GetAttr("Verifier"));
			}
		}
		
		protected internal override void MapLocationAttributes(AttributeItemBase item) {
			if((!StringUtil2.LC(item.GetAttr("authtoken")))) {
				item.SetAttr("OAuthAccessToken", item.GetAttr("authtoken"));
				item.ClearAttrs("ggl:authtoken");
			}
			if((!StringUtil2.LC(item.GetAttr("refresh_token")))) {
				item.SetAttr("OAuthRefreshToken", item.GetAttr("refresh_token"));
				item.ClearAttrs("ggl:refresh_token");
			}
			if((!StringUtil2.LC(item.GetAttr("expires_in")))) {
				item.SetAttr("ExpiresIn", item.GetAttr("expires_in"));
				item.ClearAttrs("ggl:expires_in");
			}
			if((!StringUtil2.LC(item.GetAttr("url")))) {
				item.SetAttr("URL", item.GetAttr("url"));
				item.ClearAttrs("ggl:url");
			}
		}
	}
}
