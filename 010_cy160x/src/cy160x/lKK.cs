using melmetro;
using rsscommon;
using cy160x;

namespace cy160x
{
	internal class lKK : eZ
	{
		public string wL()
		{
			string result = "";
			return result;
		}

		public void OU(lfc context)
		{
			// This returns the authorization URL along with the request token and secret, which
			// the later access-token step needs.
			lwV oauth = lKj.CreateOAuth(context);
			context.gO("url", lwI.p(oauth, context, true));
			context.gO("token", oauth.rr());
			context.gO("secret_key", oauth.rk());
			context.Fs();
		}
	}
}
