/*
 * Produces an OAuth 2.0 authorization URL. r configures the Qoj object from the authorize_url,
 * ImpersonateUserMode and grant_type inputs, Qan.D builds the URL, and Exec returns it as the url
 * output in one row.
 */
namespace dwo220T
{
	internal class Qdd : MelmeTro.RSBOperation
	{
		public void Exec(MelmeTro.RSBContext context)
		{
			Qoj oauth = Qoj.oE(context);
			context.SetOutput("url", r(oauth, context));
			context.PushItem();
		}

		public string r(Qoj oauth, MelmeTro.RSBContext context)
		{
			MelmeTro.RSBItem item = context.CreateItem();
			Wv.OA(context.GetInputItem(), item, false);
			oauth.iu("2.0");
			oauth.mA(context.GetInput("authorize_url"));
			// ADMIN impersonation adds the gcm scope parameter.
			if (Wv.wq(context.GetInput("ImpersonateUserMode"), "ADMIN"))
			{
				oauth.oc().U("scope", "gcm");
			}
			if (!Wv.gm(context.GetInput("grant_type")))
			{
				oauth.oc().U("grant_type", context.GetInput("grant_type"));
			}
			string result = Qan.D(oauth, context, true);
			return result;
		}

		public string Info()
		{
			string result = null;
			return result;
		}
	}
}
