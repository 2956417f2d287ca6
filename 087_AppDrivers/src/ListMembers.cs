/*
 * Retrieves the members of one list from lists/members.json using cursor paging. FetchMembers
 * identifies the list either by list_id or by slug with an owner, and forwards only the inputs for
 * which bK returns false. It always sends a cursor, starting at -1 when no page token is given.
 * The reply is handed to FetchFirstPage with the path "/json/users", where this endpoint returns
 * its member records.
 */
using System;


namespace App.Drivers 
{ 
	internal class ListMembers: TwitterConnectorBase, IApiMethod
	{
		public void Execute(IRequestContext lp) 
		{
			Context = lp;
			RequestScope loutstream = new RequestScope(Context.dY());
			
			try 
			{
				this.FetchMembers(loutstream);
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
		
		private void FetchMembers(RequestScope b)
		{
			this.Authenticate();
			
			string s1 =  "https://api.twitter.com/1.1/lists/members.json";
			// required by spec
			string s_id = Context.dH("list_id");
			// No local check ensures the list is identified. When list_id, slug and both owner
			// inputs are absent, only the cursor and any flags are sent.
			QueryParameters prp = new QueryParameters();
			// id is required. Either s_id or owner_screen_name/slug combo.
			if (!ApiHelpers.bK(s_id))
				prp.V("list_id",s_id);
			if (!ApiHelpers.bK(Context.dH("slug")))
				prp.V("slug", Context.dH("slug"));
			if (!ApiHelpers.bK(Context.dH("owner_screen_name")))
				prp.V("owner_screen_name", Context.dH("owner_screen_name"));	
			// The owner_user_id input is sent under the API name owner_id.
			if (!ApiHelpers.bK(Context.dH("owner_user_id")))
				prp.V("owner_id", Context.dH("owner_user_id"));
			// -1 asks for the first page of a cursored result. Later pages use the cursor value
			// the caller passes back as nextpagetoken.
			if (!ApiHelpers.bK(Context.dH("nextpagetoken")))
				prp.V("cursor", Context.dH("nextpagetoken"));
			else
				prp.V("cursor", "-1");
			// include_entities and skip_status are forwarded as given with no value check, so
			// inputs such as t or 1 reach the service unchanged.
			if (!ApiHelpers.bK(Context.dH("include_entities")))
				prp.V("include_entities", Context.dH("include_entities"));
			if (!ApiHelpers.bK(Context.dH("skip_status")))
				prp.V("skip_status", Context.dH("skip_status"));
			if (this.TrySend(b, "GET", s1, prp))
			{
				FetchFirstPage(b.Q(),  "/json/users");
			}
		}
		
		
		public	string	BuildDescription()
		{
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.qd("<rsb:info desc='Retrieves all the subscribers for a specified list. Returns 20 results per page.'>");
			
			sb.qd(TwitterConnectorBase.AuthInputs);
			sb.qd("<input name='list_id' desc='The numerical id of the list. Either the list_id or slug/owner must be specified.' />");
			sb.qd("<input name='slug' desc='You can identify a list by its slug instead of its numerical id. You must also specify the owner if specifying the slug.' />");
			sb.qd("<input name='owner_screen_name' desc='The screen name of the user who owns the list being requested by a slug.' />");
			sb.qd("<input name='owner_user_id' desc='The user ID of the user who owns the list being requested by a slug.' />");
			sb.qd("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use cursor. This breaks the results into pages. A single page contains 20 members.' />");
			sb.qd("<input name='include_entities' desc='When set to either true, t or 1, each tweet will include a node called entities.' />");
			sb.qd("<input name='skip_status' desc='When set to either true, t or 1 statuses will not be included in the returned user objects.' default='true' />");
			
			sb.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
			sb.qd(TwitterConnectorBase.BuildUserOutputs (""));
			
			sb.qd("</rsb:info>");
			
			string s = sb.ToString();
			return s;
		}
	}
}
