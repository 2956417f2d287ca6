/*
 * Renews the token from oauthrefreshtoken, then saves the outputs through lKj.SaveTokens.
 */
using melmetro;
using rsscommon;
using cy160x;

namespace cy160x
{
	internal class lKw : eZ
	{
		public void OU(lfc context)
		{
			lwV oauth = lKj.CreateOAuth(context);
			oauth.W(context.FB("oauthrefreshtoken"));
			// This must come after CreateOAuth, which sets its own endpoint through the same
			// oauth.e call.
			oauth.e("https://etws.etrade.com/oauth/renew_access_token");
			lwI.N(oauth, context, true, 0);
			lKj.SaveTokens(context, oauth);
		}

		public string wL()
		{
			string result = "";
			return result;
		}
	}
}
