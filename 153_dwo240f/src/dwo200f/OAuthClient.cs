/*
 * Generic OAuth client that resolves settings, prepares the request item and hands it to a token
 * operation. GetAccessToken and RefreshAccessToken differ only in the operation they pass to
 * Execute. Execute runs LoadConnectionSettings, then PrepareRequest, then settles the grant type.
 * After that it validates the URLs and client credentials, copies selected context inputs onto the
 * item and calls the operation through the context. Subclasses override the two virtual steps, and
 * the public fields carry values between them.
 */
using System;
using MelmeTro;

namespace dwo200f
{
	internal class OAuthClient
	{
		public string CallbackUrl = null;

		public string ClientId = null;

		public string ClientSecret = null;

		public string GrantType = null;

		public string Version = null;

		public string AuthorizationUrl = null;

		public string AccessTokenUrl = null;

		public string RequestTokenUrl = null;

		public string RefreshTokenUrl = null;

		public string EmbeddedClientSecret = null;

		public string EmbeddedClientId = null;

		public string CredentialSource = ddW.M;

		public bool UseCallback = false;

		public void GetAccessToken(RSBContext context, RSBItem item)
		{
			this.Execute(context, item, new dUq());
		}

		public void RefreshAccessToken(RSBContext context, RSBItem item)
		{
			this.Execute(context, item, new dUj());
		}

		protected internal virtual void LoadConnectionSettings(RSBContext context, RSBItem item)
		{
			ro connection = (ro)context.GetObject("connection");
			if (!Hv.xz(connection.QC("OAuthVersion")))
			{
				this.Version = connection.QC("OAuthVersion");
			}
			if (!Hv.xz(connection.QC("OAuthAuthorizationUrl")))
			{
				this.AuthorizationUrl = connection.QC("OAuthAuthorizationUrl");
			}
			if (!Hv.xz(connection.QC("OAuthAccessTokenUrl")))
			{
				this.AccessTokenUrl = connection.QC("OAuthAccessTokenUrl");
			}
			if (!Hv.xz(connection.QC("OAuthRequestTokenUrl")))
			{
				this.RequestTokenUrl = connection.QC("OAuthRequestTokenUrl");
			}
			if (!Hv.xz(connection.QC("OAuthRefreshTokenURL")))
			{
				this.RefreshTokenUrl = connection.QC("OAuthRefreshTokenURL");
			}
			// The AzurePassword auth scheme forces the Password grant and ignores OAuthGrantType.
			if (!Hv.xz(connection.QC("AuthScheme")) && Hv.of("AzurePassword", connection.QC("AuthScheme")))
			{
				this.GrantType = "Password";
			}
			else if (!Hv.xz(connection.QC("OAuthGrantType")))
			{
				this.GrantType = connection.QC("OAuthGrantType");
			}
		}

		protected internal virtual void PrepareRequest(RSBContext context, RSBItem item)
		{
			item.SetAttr("version", this.Version);
			item.SetAttr("OAuthAuthorizationUrl", this.AuthorizationUrl);
			item.SetAttr("OAuthAccessTokenUrl", this.AccessTokenUrl);
			item.SetAttr("oauthversion", this.Version);
			item.SetAttr("useEvdeFenCallback", this.UseCallback + string.Empty);
			// ClientId, ClientSecret and CallbackUrl are read back from the item after this call,
			// so the credential check in Execute sees whatever it left in client_id and
			// client_secret.
			ddW.q((ro)context.GetObject("connection"), item, this.EmbeddedClientId, this.EmbeddedClientSecret, this.CredentialSource);
			this.ClientId = item.GetAttr("client_id");
			this.ClientSecret = item.GetAttr("client_secret");
			this.CallbackUrl = item.GetAttr("callback_url");
			item.SetAttr("callbackurl", this.CallbackUrl);
		}

		protected internal void Execute(RSBContext context, RSBItem item, RSBOperation operation)
		{
			this.LoadConnectionSettings(context, item);
			this.PrepareRequest(context, item);
			// A granttype input overrides the settings value first, then the item's granttype
			// attribute does. The result is written back so the operation receives it.
			if (!Hv.xz(context.GetInput("granttype")))
			{
				this.GrantType = context.GetInput("granttype");
			}
			else if (!Hv.xz(item.GetAttr("granttype")))
			{
				this.GrantType = item.GetAttr("granttype");
			}
			item.SetAttr("granttype", this.GrantType);
			if (!Hv.xz(this.Version))
			{
				// string.Equals is exact, so only Version 1.0 triggers the request-token URL
				// check.
				if (this.Version.Equals("1.0") && Hv.xz(this.RequestTokenUrl))
				{
					throw dat.QF("GetOAuthAccessToken", "The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", new object[0]);
				}
			}
			if (Hv.xz(this.AccessTokenUrl))
			{
				throw dat.QF("GetOAuthAccessToken", "The OAuthAccessTokenURL must be specified.", new object[0]);
			}
			// For the exact REFRESH grant, the refresh URL replaces the token URL that
			// PrepareRequest put on the item.
			if ("REFRESH".Equals(this.GrantType) && !Hv.xz(this.RefreshTokenUrl))
			{
				item.SetAttr("OAuthAccessTokenUrl", this.RefreshTokenUrl);
			}
			// Grants matching PASSWORD or SAML_1 may run without client id and secret, while every
			// other grant needs both.
			if (!Hv.of(this.GrantType, "PASSWORD") && !Hv.of(this.GrantType, "SAML_1") && (Hv.xz(this.ClientId) || Hv.xz(this.ClientSecret)))
			{
				throw dat.QF("GetOAuthAccessToken", "The OAuthClientId and OAuthClientSecret values must be specified.", new object[0]);
			}
			if (!Hv.xz(context.GetInput("authmode")))
			{
				string input = context.GetInput("authmode");
				// Any authmode other than web, in any letter case, becomes App.
				if (input.ToLower().Equals("web"))
				{
					item.SetAttr("authmode", "Web");
				}
				else
				{
					item.SetAttr("authmode", "App");
				}
			}
			if (!Hv.xz(context.GetInput("Verifier")))
			{
				item.SetAttr("verifier", context.GetInput("Verifier"));
			}
			if (!Hv.xz(context.GetInput("AuthToken")))
			{
				item.SetAttr("AuthToken", context.GetInput("AuthToken"));
			}
			if (!Hv.xz(context.GetInput("AuthSecret")))
			{
				item.SetAttr("AuthSecret", context.GetInput("AuthSecret"));
			}
			if (!Hv.xz(context.GetInput("State")))
			{
				item.SetAttr("State", context.GetInput("State"));
			}
			if (!Hv.xz(context.GetInput("OAuthVersion")))
			{
				item.SetAttr("OAuthVersion", context.GetInput("OAuthVersion"));
			}
			context.Call(operation, item);
		}
	}
}
