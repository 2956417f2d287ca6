/*
 * Fetches every list a user subscribes to from lists/list.json with a GET. FetchLists
 * authenticates and rejects calls that name no subscriber when no user token is present. It
 * forwards subscriber_id and subscriber_screen_name as user_id and screen_name, and reads the
 * whole reply as one page.
 */
using System;
using System.Collections.Generic;


namespace App.Drivers 
{ 
	internal class ListAllLists: TwitterConnectorBase, IApiMethod
	{
		public void Execute(IRequestContext lp) 
		{
			Context = lp;
			RequestScope loutstream = new RequestScope(Context.dY());
			
			try 
			{
				this.FetchLists(loutstream);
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
		
		private void FetchLists(RequestScope b)
		{
			this.Authenticate();
			
			string s1 =  "https://api.twitter.com/1.1/lists/list.json";
			// without a user token, a subscriber must be named.
			if (ApiHelpers.bK(Context.dH("subscriber_screen_name"))&&ApiHelpers.bK(Context.dH("subscriber_id"))&&(ApiHelpers.bK(Context.dH("token"))||ApiHelpers.bK(Context.dH("secret_key"))))
				throw ErrorHelper.F("List All", "Either a screen name or user Id must be specified to call this operation with app-only authentication.");
			
			// Reached only when bK is false for at least one subscriber input, or for both token
			// and secret_key. For example, with a token and secret_key and no subscriber, the
			// request goes out with no parameters.
			QueryParameters prp = new QueryParameters();
			if (!ApiHelpers.bK(Context.dH("subscriber_id")))
				prp.V("user_id",Context.dH("subscriber_id"));
			if (!ApiHelpers.bK(Context.dH("subscriber_screen_name")))
				prp.V("screen_name",Context.dH("subscriber_screen_name"));
			
			// Both user_id and screen_name are sent when both inputs are given, and no precedence
			// is applied here.
			if (this.TrySend(b, "GET", s1, prp))
			{
				FetchFirstPage(b.Q(),  "/json");
			}
		}
		
		
		public	string	BuildDescription()
		{
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.qd("<rsb:info desc='Retrieves all the lists a user is subscribed to.'>");
			
			sb.qd(TwitterConnectorBase.AuthInputs);
			sb.qd("<input name='subscriber_id' desc='The ID of the user for whom to return results for.' />");
			sb.qd("<input name='subscriber_screen_name' desc='The screen name of the user for whom to return results for.' />");
			
			sb.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
			sb.qd(TwitterConnectorBase.BuildListOutputs (""));
			sb.qd(TwitterConnectorBase.BuildUserOutputs("user_"));
			sb.qd("</rsb:info>");
			
			string s = sb.ToString();
			return s;
		}
	}
}
