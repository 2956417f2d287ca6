/*
 * Exchanges a refresh token for new OAuth tokens. DD posts a form body with grant_type,
 * refresh_token, client_id and client_secret, each URL-escaped and null turned into an empty
 * value, to access_token_url. It parses the JSON reply at /json, and Hw copies access_token,
 * refresh_token and expires_in into one output row.
 */
namespace rxo200P
{
	internal class Wjc : qL, WV
	{
		public void DD(iVj request)
		{
			string accessTokenUrl = request.Lu("access_token_url");
			string refreshToken = request.Lu("refresh_token");
			string clientId = request.Lu("client_id");
			string clientSecret = request.Lu("client_secret");
			string body = string.Concat(new string[]
			{
				"grant_type=refresh_token&refresh_token=",
				System.Uri.EscapeDataString(refreshToken ?? ""),
				"&client_id=",
				System.Uri.EscapeDataString(clientId ?? ""),
				"&client_secret=",
				System.Uri.EscapeDataString(clientSecret ?? "")
			});
			Wi http = new Wi(request.Ky());
			http.n("application/json");
			iP client = new iP(http);
			client.t(body);
			http.Av(accessTokenUrl);
			string response = new iN().m(client, "POST");
			Wg parser = new Wg(request);
			parser.F(this);
			parser.F(response, "/json");
		}

		public string Dx()
		{
			string result = null;
			return result;
		}

		public void Hy(ked<iBq> rows)
		{
		}

		public void Hw(iVj request)
		{
			iBq row = request.Ka();
			request.Rv("OAuthAccessToken", row.bP("access_token"));
			request.Rv("OAuthRefreshToken", row.bP("refresh_token"));
			string value = row.bP("expires_in");
			// A missing expires_in is emitted as an empty string.
			request.Rv("ExpiresIn", value ?? "");
			request.KP();
		}
	}
}
