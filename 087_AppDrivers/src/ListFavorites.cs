/*
 * Pages through a user's favorites via GET favorites/list.json, with count fixed at 200. When
 * neither user_id nor screen_name is set, no user parameter is sent. FetchFavorites turns the
 * inputs into query parameters and hands the reply to FetchPageWithCursor. It passes this instance
 * as the IPageable, whose SetNextPageCursor derives the next page token from a row's id. Paging
 * moves backwards in time through max_id, not through a cursor value.
 */
using System;


namespace App.Drivers 
{ 
	internal class ListFavorites: TwitterConnectorBase, IApiMethod, IPageable
	{
		public void Execute(IRequestContext lp) 
		{
			Context = lp;
			RequestScope loutstream = new RequestScope(Context.dY());
			
			try 
			{
				this.FetchFavorites(loutstream);		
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
	
		private void FetchFavorites(RequestScope b)
		{
			// get authentication pre-requisites
			this.Authenticate();
			
			// properties
			string s1 =  "https://api.twitter.com/1.1/favorites/list.json";
			QueryParameters prp = new QueryParameters();
			if (!ApiHelpers.bK(Context.dH("min_id")))
				prp.V("since_id",Context.dH("min_id"));
			
			// Paging Params.
			if (!ApiHelpers.bK(Context.dH("nextpagetoken")))
			{
				// A page token wins over a caller's max_id. The two are never both sent, since
				// max_id is only consulted in the else branch.
				prp.V("max_id", Context.dH("nextpagetoken"));
			}
			else if (!ApiHelpers.bK(Context.dH("max_id")))
			{
				prp.V("max_id", Context.dH("max_id"));	
			}
						
			if (!ApiHelpers.bK(Context.dH("user_id")))
				prp.V("user_id",Context.dH("user_id"));
			
			// The value is read from the screen_name input and sent under that same name.
			if (!ApiHelpers.bK(Context.dH("screen_name")))
				prp.V("screen_name",Context.dH("screen_name"));
			
			// The string comparison is ordinal and case sensitive, so only the exact value "true"
			// is forwarded. "True" or "1" leaves include_entities out of the request.
			if (!ApiHelpers.bK(Context.dH("include_entities")) && Context.dH("include_entities").Equals("true"))
				prp.V("include_entities",Context.dH("include_entities"));
			
			prp.V("count", "200");
			
			if (this.TrySend(b, "GET", s1, prp))
			{
				this.FetchPageWithCursor(b.Q(),  "/json", this);
			}
		}
		
		
		public	string	BuildDescription()
		{
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.qd("<rsb:info desc='Retrieves the favorites for a given user or the authenticated user if none is specified.'>");
			
			sb.qd(TwitterConnectorBase.AuthInputs);
			sb.qd("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID.' />");
			sb.qd("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
			sb.qd("<input name='user_id' desc='The id of the user to return results for.' />");
			sb.qd("<input name='screen_name' desc='The screen name of the user to return results for.' />");
			sb.qd("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
			sb.qd("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
			
			sb.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
			sb.qd(TwitterConnectorBase.BuildEntityOutputs(""));
			sb.qd(TwitterConnectorBase.BuildStatusOutputs (""));
			
			sb.qd(TwitterConnectorBase.BuildUserOutputs("from_user_"));
			sb.qd(TwitterConnectorBase.BuildPlaceOutputs("place_"));
			sb.qd("</rsb:info>");

			
			string s = sb.ToString();
			return s;
		}
		
		public	void	SetNextPageCursor(IRequestContext b)
		{
			// max_id is inclusive, so the next token is one below the id. If ApiHelpers.t, given
			// 0L as its second argument, yields 1000 for the id, nextpage becomes "999". Fed back
			// as nextpagetoken, that keeps this row off the next page.
			b.dC().CY("nextpage", (ApiHelpers.t(b.dC().Ea("id"), 0L)-1).ToString());
			b.dE();
		}
	}
}
