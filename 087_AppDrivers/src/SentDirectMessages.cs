/*
 * Pages backwards through the direct messages the authenticated account has sent, via GET
 * direct_messages/sent.json with count fixed at 200. ListSent maps min_id to since_id and forwards
 * include_entities as given. It takes max_id from the page token when one exists, and from the
 * max_id input otherwise. The reply goes to FetchPageWithCursor with this instance, whose
 * SetNextPageCursor yields the next token.
 */
using System;


namespace App.Drivers 
{ 
	internal class SentDirectMessages: TwitterConnectorBase, IApiMethod, IPageable
	{
		public void Execute(IRequestContext lp) 
		{
			Context = lp;
			RequestScope loutstream = new RequestScope(Context.dY());
			
			try 
			{
				this.ListSent(loutstream);		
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
		
		private void ListSent(RequestScope b)
		{
			// get authentication pre-requisites
			this.Authenticate();
			
			// properties
			string s1 =  "https://api.twitter.com/1.1/direct_messages/sent.json";
			QueryParameters prp = new QueryParameters();
			if (!ApiHelpers.bK(Context.dH("min_id")))
				prp.V("since_id",Context.dH("min_id"));
			
			// Paging Params.
			if (!ApiHelpers.bK(Context.dH("nextpagetoken")))
			{
				prp.V("max_id", Context.dH("nextpagetoken"));
			}
			else if (!ApiHelpers.bK(Context.dH("max_id")))
			{
				prp.V("max_id", Context.dH("max_id"));	
			}
						
			// Unlike the favorites listing, any value that bK does not flag is forwarded, so false
			// or 1 reach the service as typed.
			if (!ApiHelpers.bK(Context.dH("include_entities")))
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
			sb.qd("<rsb:info desc='Retrieves direct messages that have been sent by the authenticated author.'>");
			
			sb.qd(TwitterConnectorBase.AuthInputs);
			sb.qd("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
			sb.qd("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
			sb.qd("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
			sb.qd("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
			
			sb.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
			sb.qd(TwitterConnectorBase.BuildDirectMessageOutputs (""));
			
			sb.qd(TwitterConnectorBase.BuildUserOutputs("sender_"));
			sb.qd(TwitterConnectorBase.BuildUserOutputs("recipient_"));
			sb.qd(TwitterConnectorBase.BuildEntityOutputs(""));
			
			
			sb.qd("</rsb:info>");
			
			string s = sb.ToString();
			return s;
		}
		
		public	void	SetNextPageCursor(IRequestContext b)
		{
			// The id value is converted by ApiHelpers.t with 0L as its second argument, reduced by
			// one and stored under nextpage. If t yields 7301, the token is "7300", so the
			// inclusive max_id of the next call starts just below that message.
			b.dC().CY("nextpage", (ApiHelpers.t(b.dC().Ea("id"), 0L)-1).ToString());
			b.dE();
		}
	}
}
