/*
 * Exchanges a refresh token for a new access token. Exec posts a form-encoded refresh_token grant
 * with the client id and secret to access_token_url and parses the JSON reply with this operation
 * given to the parser. jt then copies access_token, refresh_token and expires_in into the
 * OAuthAccessToken, OAuthRefreshToken and ExpiresIn outputs and pushes the item.
 */
using System;
using System.Web;
using System.Net.Security;

namespace dwo230R
{
	internal class RefreshOAuthAccessTokenOperation : MelmeTro.RSBOperation, Qx
	{
		public void Exec(MelmeTro.RSBContext context)
		{
			string tokenUrl = context.GetInput("access_token_url");
			string refreshToken = context.GetInput("refresh_token");
			string clientId = context.GetInput("client_id");
			string clientSecret = context.GetInput("client_secret");
			// Each value is percent-encoded and null becomes empty. For example, a token a+b is
			// sent as refresh_token=a%2Bb.
			string body = "grant_type=refresh_token&refresh_token=" + Uri.EscapeDataString(refreshToken ?? "")
				+ "&client_id=" + Uri.EscapeDataString(clientId ?? "")
				+ "&client_secret=" + Uri.EscapeDataString(clientSecret ?? "");

			jO request = new jO(context.GetInputItem(), Wa.Qb(context));
			request.pB().Add("client_id");
			request.pB().Add("client_secret");
			request.pB().Add("refresh_token");
			request.pB().Add("code");
			request.Vh(true);

			if (!request.pp().Contains("access_token"))
			{
				request.pp().Add("access_token");
			}
			if (!request.pp().Contains("refresh_token"))
			{
				request.pp().Add("refresh_token");
			}
			request.VO(true);
			request.L("application/json");
			jQ client = new jQ(request);
			// The body is set on the client before the URL is set on the request. The call itself
			// is made on the line below with POST, and its returned text is what gets parsed.
			client.Q(body);
			request.FW(tokenUrl);
			string response = new je().X(client, "POST");
			Gj parser = new Gj(context);
			parser.UE(this);
			parser.C(response, "/json");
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
			MelmeTro.RSBItem item = context.GetOutputItem();
			context.SetOutput("OAuthAccessToken", item.GetAttr("access_token"));
			context.SetOutput("OAuthRefreshToken", item.GetAttr("refresh_token"));
			string expiresIn = item.GetAttr("expires_in");
			// A missing expires_in becomes an empty ExpiresIn rather than null.
			context.SetOutput("ExpiresIn", expiresIn == null ? "" : expiresIn);
			context.PushItem();
		}//end JT

	}
}
