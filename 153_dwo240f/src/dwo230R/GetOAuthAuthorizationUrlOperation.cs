/*
 * Builds the Box OAuth authorization URL and returns it in the url output. GetAuthorizationUrl
 * copies the input item, sets OAuth 2.0, hands authorize_url to the OAuth object and adds scope
 * gcm unless ImpersonateUserMode is ADMIN. It passes any grant_type through as a parameter, and
 * jcB.F produces the final URL.
 */
using MelmeTro;
using System.Web;
using System.Net.Security;

namespace dwo230R
{
	internal class GetOAuthAuthorizationUrlOperation : MelmeTro.RSBOperation
	{
		public void Exec(MelmeTro.RSBContext context)
		{
			jcd oauth = jcd.UC(context);
			context.SetOutput("url", GetAuthorizationUrl(oauth, context));
			context.PushItem();
		}//end exec

		public string GetAuthorizationUrl(jcd oauth, MelmeTro.RSBContext context)
		{
			MelmeTro.RSBItem item = context.CreateItem();
			KK.BU(context.GetInputItem(), item, false);
			oauth.v("2.0");
			oauth.C(context.GetInput("authorize_url"));

			if (!KK.Rd(context.GetInput("ImpersonateUserMode"), "ADMIN"))
			{
				oauth.DJ().W("scope", "gcm");
			}

			if (!KK.aG(context.GetInput("grant_type")))
			{
				oauth.DJ().W("grant_type", context.GetInput("grant_type"));
			}
			string url = jcB.F(oauth, context, true);
			return url;
		}
		public string Info()
		{
			string info = null;
			return info;
		}//end info
	}
}
