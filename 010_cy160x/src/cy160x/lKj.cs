/*
 * Sets up OAuth 1.0 and fetches access tokens. CreateOAuth sets the token endpoints, result texts,
 * callback and authorize parameters, and lKK and lKw reuse it as well. OU picks a mode by
 * AuthMode, and SaveTokens writes the tokens back to the context.
 */
using melmetro;
using rsscommon;
using cy160x;

namespace cy160x
{
	internal class lKj : eZ
	{
		public string wL()
		{
			string result = "";
			return result;
		}

		public static lwV CreateOAuth(lfc context)
		{
			lwV oauth = lwV.ej(context);
			oauth.S("1.0");
			oauth.e("https://etws.etrade.com/oauth/access_token");
			oauth.Q("https://us.etrade.com/e/t/etws/authorize");
			oauth.eV("Etrade Authorization Successful!");
			oauth.ex("Etrade Authorization Failed!");
			oauth.f("https://etws.etrade.com/oauth/request_token");
			oauth.h(context.FB("callbackurl"));
			lbu authorizeParams = new lbu();
			authorizeParams.a("token", "fromresponse");
			// The key parameter is the value of oauth.l() with = appended.
			authorizeParams.a("key", oauth.l() + "=");
			oauth.ee(authorizeParams);
			oauth.b("oob");
			return oauth;
		}

		public static void SaveTokens(lfc context, lwV oauth)
		{
			context.gO("OAuthAccessToken", oauth.rr());
			// The refresh output receives the same rr() value as the access token, and lKw passes
			// that value back through oauth.W. ExpiresIn is the fixed text 7200.
			context.gO("OAuthRefreshToken", oauth.rr());
			context.gO("OAuthAccessTokenSecret", oauth.rk());
			context.gO("ExpiresIn", string.Concat(7200));
			context.Fs();
		}

		public void OU(lfc context)
		{
			lwV oauth = lKj.CreateOAuth(context);
			string authMode = context.FB("AuthMode");
			// The first branch runs only when AuthMode passes the lcK.xn check and matches WEB. It
			// then sets AuthToken and AuthKey and calls lwI.N with 0; otherwise it calls lwI.N
			// with 1.
			bool flag = lcK.xn(authMode) || !lcK.Qj(authMode, "WEB");
			if (!flag)
			{
				oauth.W(context.FB("AuthToken"));
				oauth.j(context.FB("AuthKey"));
				lwI.N(oauth, context, true, 0);
			}
			else
			{
				lwI.N(oauth, context, true, 1);
			}
			lKj.SaveTokens(context, oauth);
		}
	}
}
