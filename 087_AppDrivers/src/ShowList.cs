/*
 * Fetches a single list via GET lists/show.json, identified either by its id or by a slug plus an
 * owner. FetchList forwards each of the four identifying inputs for which bK returns false,
 * renaming id to list_id and owner_user_id to owner_id. It hands the reply to FetchFirstPage at
 * /json. The declared outputs combine the list fields with owner_ user fields.
 */
using System;


namespace App.Drivers 
{ 
	internal class ShowList: TwitterConnectorBase, IApiMethod
	{
		public void Execute(IRequestContext lp) 
		{
			Context = lp;
			RequestScope loutstream = new RequestScope(Context.dY());
			
			try 
			{
				this.FetchList(loutstream);
			}
			catch (System.Exception e) 
			{
				throw new CommandException(ApiHelpers.rp(e));
			}
			finally 
			{
				if (!loutstream.l()) 
				{
					loutstream.W();
				}
			}			
		}
		
		private void FetchList(RequestScope b)
		{
			this.Authenticate();
			
			string s1 =  "https://api.twitter.com/1.1/lists/show.json";
			// No input is required locally, so with none of the four set the request is sent with
			// an empty parameter set.
			QueryParameters prp = new QueryParameters();
			if (!ApiHelpers.bK(Context.dH("id")))
				prp.V("list_id",Context.dH("id"));
			// A slug names a list only relative to its owner, which is why the owner inputs are
			// forwarded alongside it.
			if (!ApiHelpers.bK(Context.dH("slug")))
				prp.V("slug",Context.dH("slug"));
			if (!ApiHelpers.bK(Context.dH("owner_user_id")))
				prp.V("owner_id",Context.dH("owner_user_id"));
			if (!ApiHelpers.bK(Context.dH("owner_screen_name")))
				prp.V("owner_screen_name",Context.dH("owner_screen_name"));
			
			if (this.TrySend(b, "GET", s1, prp))
			{
				FetchFirstPage(b.Q(),  "/json");
			}
		
		}
		
		
		public	string	BuildDescription()
		{
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.qd("<rsb:info desc='Retrieves a list specified by the list id or slug/full_name.'>");
			
			sb.qd(TwitterConnectorBase.AuthInputs);
			sb.qd("<input name='id' desc='The ID of the list.' />");
			sb.qd("<input name='slug' desc='An alternative to the id when specifying a list. If using the slug, either the owner_id or owner_screen_name must also be input.' />");
			sb.qd("<input name='owner_user_id' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");
			sb.qd("<input name='owner_screen_name' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");
			sb.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
			sb.qd(TwitterConnectorBase.BuildListOutputs (""));
			sb.qd(TwitterConnectorBase.BuildUserOutputs("owner_"));
			sb.qd("</rsb:info>");
			
			string s = sb.ToString();
			return s;
		}
	}
}
