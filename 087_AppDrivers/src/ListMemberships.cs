/*
 * Lists the lists a user has been added to, via GET lists/memberships.json with cursor paging.
 * FetchMemberships maps member_id and member_screen_name to the API's user_id and screen_name. It
 * always supplies a cursor and forwards filter_to_owned_lists as given. With neither member input
 * set, the request names no user.
 */
using System;


namespace App.Drivers 
{ 
	internal class ListMemberships: TwitterConnectorBase, IApiMethod
	{
		public void Execute(IRequestContext lp) 
		{
			Context = lp;
			RequestScope loutstream = new RequestScope(Context.dY());
			
			try 
			{
				this.FetchMemberships(loutstream);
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
		
		private void FetchMemberships(RequestScope b)
		{
			this.Authenticate();
			
			string s1 =  "https://api.twitter.com/1.1/lists/memberships.json";
			QueryParameters prp = new QueryParameters();
			// required by spec
			if (!ApiHelpers.bK(Context.dH("member_id")))
				prp.V("user_id",Context.dH("member_id"));
			if (!ApiHelpers.bK(Context.dH("member_screen_name")))
				prp.V("screen_name",Context.dH("member_screen_name"));
			// The page token is passed through as the cursor. Without one, the value -1 requests
			// the first page, matching the paging rule stated in BuildDescription.
			if (!ApiHelpers.bK(Context.dH("nextpagetoken")))
				prp.V("cursor",Context.dH("nextpagetoken"));
			else
				prp.V("cursor","-1");
			if (!ApiHelpers.bK(Context.dH("filter_to_owned_lists")))
				prp.V("filter_to_owned_lists", Context.dH("filter_to_owned_lists"));
				
			if (this.TrySend(b, "GET", s1, prp))
			{
				// The path "/json/lists" is passed because this endpoint wraps its results in a
				// lists array next to the cursor fields.
				FetchFirstPage(b.Q(),  "/json/lists");
			}
		}
		
		
		public	string	BuildDescription()
		{
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.qd("<rsb:info desc='Retrieves the lists a specified user is subscribed to in pages of 20 results per page.'>");
			
			sb.qd(TwitterConnectorBase.AuthInputs);
			sb.qd("<input name='member_id' desc='The ID of the user for whom to return results for.' />");
			sb.qd("<input name='member_screen_name' desc='The screen name of the user for whom to return results for.' />");
			sb.qd("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use cursor. This breaks the results into pages. A single page contains 20 lists. Provide a value of -1 to begin paging. Provide values as returned in the response body&apos;s next_cursor and previous_cursor attributes to page back and forth in the list.' />");
			sb.qd("<input name='filter_to_owned_lists' desc='When set to true, t or 1, will return just lists the authenticating user owns, and the user represented by user_id or screen_name is a member of.' />");			
			
			sb.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
			sb.qd(TwitterConnectorBase.BuildListOutputs (""));
			// BuildUserOutputs is called with "owner_", so the user fields describe each list's
			// owner and stay distinct from the list fields declared just before.
			sb.qd(TwitterConnectorBase.BuildUserOutputs("owner_"));
			sb.qd("</rsb:info>");
			
			string s = sb.ToString();
			return s;
		}
	}
}
