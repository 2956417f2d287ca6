using System;
using System.Collections.Generic;
using rtm032f;
namespace rto200H
{
/// <summary>
/// Produces one output row holding an authorization URL, token and secret_key, taken from a JKW
/// built over the context. The callback address is adjusted first, and then JKh.c builds the URL.
/// The client id and secret are checked only after that, so a missing pair throws after the URL is
/// built but before any row is written.
/// </summary>
internal class JNN : TK
{
		public virtual string PG()
		{
			string result = "";
			return result;
		}

		public virtual void PY(drp context)
		{
			JKW oauth = new JKW(context);

			string callbackUrl;
			string state;
			string authUrl;

			// A truthy "IsEvdeFenOAuth" connection property selects the fixed-provider branch;
			// the callback is stashed under "state" and the callback address is replaced.
			if(Object.Equals(oA.PP(context.Ak("IsEvdeFenOAuth"),false), true))
			{
				oauth.Tj().x("state", oA.Pw(oauth.E(), "http://localhost:33333/"));
				oauth.D("https://oauth.provider.example/oauth/");
			}
			else
			{
				// The callback gets the stored state appended: callback cb and state s1 give
				// cb?state=s1. The state entry is then removed from Tj whether or not it was
				// appended.
				callbackUrl = oauth.E();
				state = (string) oauth.Tj().m("state");

				if(false == (oA.GK(callbackUrl) || oA.GK(state)))
				{
					oauth.D((callbackUrl + ("?state=" + state)));
				}

				oauth.Tj().Remove("state");
			}

			authUrl = JKh.c(oauth, context, true);

			if(false == ((false == oA.GK(context.Ak("oauth_client_id"))) && (false == oA.GK(context.Ak("oauth_client_secret")))))
			{
				throw JNA.s("GetUserAuthorizationURL", "The OAuthClientId and OAuthClientSecret connection properties must be specified.");
			}

			context.TS("url", authUrl);
			context.TS("token", oauth.y());
			context.TS("secret_key", oauth.Z());
			context.du();
		}
}


}
