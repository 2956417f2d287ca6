/*
 * Obtains a Box OAuth access token through either a JWT flow or the authorization-code flow, then
 * pushes the token, its expiry and, outside JWT, the refresh token. CreateOAuth prepares an OAuth
 * 2.0 authorization-code object from the context. Exec adds scope gcm unless ImpersonateUserMode
 * is ADMIN. It then either fills the JWT settings from a JSON config or from separate inputs and
 * calls jcB.R, or calls jcB.T with mode 1 for authmode APP and 0 otherwise. SetTokenOutputs writes
 * the results last.
 */
using MelmeTro;
using System;
using System.Web;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace dwo230R
{
	internal class GetOAuthAccessTokenOperation : MelmeTro.RSBOperation, Qx
	{
		private bool useJwt = false;
		/// <summary>
		/// skipRefreshToken is true on the JWT path, so no OAuthRefreshToken output is written
		/// there. ExpiresIn becomes empty when the expires_in value's string form is null.
		/// </summary>
		public static void SetTokenOutputs(MelmeTro.RSBContext context, jcd oauth, bool skipRefreshToken)
		{
			context.SetOutput("OAuthAccessToken", oauth.z());
			string expiresIn = oauth.DJ().S("expires_in").ToString();
			context.SetOutput("ExpiresIn", (expiresIn == null ? "" : expiresIn));
			bool skip = skipRefreshToken;

			if (!skip)
			{
				context.SetOutput("OAuthRefreshToken", oauth.DJ().S("refresh_token").ToString());
			}
			context.PushItem();
		}

		public jcd CreateOAuth(MelmeTro.RSBContext context)
		{
			jcd oauth = jcd.UC(context);
			MelmeTro.RSBItem inputItem = context.GetInputItem();
			oauth.v("2.0");
			oauth.yW("authorization_code");
			oauth.nl("Box Authorization Successful!");
			oauth.nv("Box Authorization Failed!");
			jcd result = oauth;
			return result;
		}
		public void Exec(MelmeTro.RSBContext context)
		{
			MelmeTro.RSBItem item = context.CreateItem();
			KK.BU(context.GetInputItem(), item, false);
			jcd oauth = this.CreateOAuth(context);

			// Any ImpersonateUserMode other than ADMIN gets scope gcm added to the OAuth
			// parameters.
			if (!KK.Rd(context.GetInput("ImpersonateUserMode"), "ADMIN"))
			{
				oauth.DJ().W("scope", "gcm");
			}
			this.useJwt = KK.Rk(context.GetInput("oauth_use_jwt"), false);

			if (this.useJwt)
			{
				oauth.KQ(true);
				oauth.nn(30);
				oauth.U("https://api.box.com/oauth2/token");
				oauth.nt(context.GetInput("jwt_cert_store_type"));
				oauth.nJ(context.GetInput("jwt_cert_subject"));
				oauth.KC(true);
				oauth.KW(context.GetInput("client_id"));
				oauth.nx("https://api.box.com/oauth2/token");

				// Claims and headers are filled separately and attached to the OAuth object only
				// after either branch has set the kid header.
				jNy claims = new jNy();
				jNy headers = new jNy();
				claims.W("box_sub_type", KK.Rx(context.GetInput("OAuthJWTSubjectType"), ""));
				claims.W("jti", KK.M());
				string certStore = KK.Rx(context.GetInput("jwt_cert_store"), "");
				bool isJson = KK.Rk(context.GetInput("is_jwt_json"), false);

				// With is_jwt_json, jwt_cert_store is handed to jRm as a configuration source. The
				// client id, secret, private key, enterprise id and public key id all come from
				// its settings, replacing the client_id given to KW above.
				if (isJson)
				{
					jRm config = new jRm(context, certStore);
					Nmy<string, string> settings = config.W();
					oauth.R(settings.b("clientId"));
					oauth.F(settings.b("clientSecret"));
					oauth.nM(settings.b("privateKey"));
					oauth.nC(settings.b(""));
					oauth.KR(settings.b("enterpriseId"));
					oauth.KW(settings.b("clientId"));
					headers.W("kid", settings.b("publicKeyId"));
				}
				else
				{
					// Otherwise jwt_cert_store itself becomes the key material, and the password,
					// subject, client id and public key id each come from their own inputs.
					oauth.nM(certStore);
					oauth.nC(context.GetInput("jwt_cert_store_password"));
					oauth.KR(context.GetInput("jwt_subject"));
					oauth.KW(context.GetInput("client_id"));
					headers.W("kid", KK.Rx(context.GetInput("OAuthJWTPublicKeyId"), ""));
				}
				oauth.KF(claims);
				oauth.KS(headers);
				oauth.nK("RS256");
				jcB.R(oauth, context, true);
			}
			else
			{
				// After upper-casing, only APP selects mode 1, so app and App select it too; WEB
				// or any other value uses mode 0.
				string authMode = KK.Rx(context.GetInput("authmode"), "WEB").ToUpper();

				if (KK.aG(authMode) || !authMode.Equals("APP"))
				{
					jcB.T(oauth, context, true, 0);
				}
				else
				{
					jcB.T(oauth, context, true, 1);
				}

			}

			GetOAuthAccessTokenOperation.SetTokenOutputs(context, oauth, this.useJwt);
		}//end exec

		public string Info()
		{
			string info = null;
			return info;
		}

		public void jx(BmU<MelmeTro.RSBItem> items)
		{
		}

		public void jt(MelmeTro.RSBContext context)
		{
		}
	}
}
