/*
 * Pages backwards through the direct messages received by the authenticated account, via GET
 * direct_messages.json with a fixed count of 200. ListReceived builds since_id, max_id,
 * include_entities and skip_status from the inputs. It then passes the reply to
 * FetchPageWithCursor with this instance as the IPageable. SetNextPageCursor derives the following
 * token from a message id.
 */
using System;


namespace App.Drivers 
{ 
	internal class ReceivedDirectMessages: TwitterConnectorBase, IApiMethod, IPageable
	{
		public void Execute(IRequestContext lp) 
		{
			Context = lp;
			RequestScope loutstream = new RequestScope(Context.dY());
			
			try 
			{
				this.ListReceived(loutstream);		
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
		
		private void ListReceived(RequestScope b)
		{
			// get authentication pre-requisites
			this.Authenticate();
			
			// properties
			string s1 =  "https://api.twitter.com/1.1/direct_messages.json";
			QueryParameters prp = new QueryParameters();
			// min_id is the caller-facing name for since_id, the lower bound that keeps only
			// messages newer than that id.
			if (!ApiHelpers.bK(Context.dH("min_id")))
				prp.V("since_id",Context.dH("min_id"));
			
			// Paging Params.
			if (!ApiHelpers.bK(Context.dH("nextpagetoken")))
			{
				// Only reached when there is a page token. A caller's max_id is then ignored,
				// because the else branch that reads it is skipped.
				prp.V("max_id", Context.dH("nextpagetoken"));
			}
			else if (!ApiHelpers.bK(Context.dH("max_id")))
			{
				prp.V("max_id", Context.dH("max_id"));	
			}
						
			if (!ApiHelpers.bK(Context.dH("include_entities")))
				prp.V("include_entities",Context.dH("include_entities"));
			
			if (!ApiHelpers.bK(Context.dH("skip_status")))
				prp.V("skip_status",Context.dH("skip_status"));
			
			// 200 is sent on every call, so page size is not an input of this operation.
			prp.V("count", "200");
			
			if (this.TrySend(b, "GET", s1, prp))
			{
				this.FetchPageWithCursor(b.Q(),  "/json", this);
			}
		}
		
		public	string	BuildDescription()
		{
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.qd("<rsb:info desc='Retrieves direct messages that have been received by the authenticated author.'>");
			
			sb.qd(TwitterConnectorBase.AuthInputs);
			sb.qd("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
			sb.qd("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
			sb.qd("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
			sb.qd("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
			sb.qd("<input name='skip_status' desc='When set to either true, t or 1 statuses will not be included in the returned user objects.' />");
			
			sb.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
			sb.qd(TwitterConnectorBase.BuildDirectMessageOutputs (""));
			
			sb.qd(TwitterConnectorBase.BuildEntityOutputs(""));
			sb.qd(TwitterConnectorBase.BuildUserOutputs("sender_"));
			sb.qd(TwitterConnectorBase.BuildUserOutputs("recipient_"));
			sb.qd("</rsb:info>");
			
			string s = sb.ToString();
			return s;
		}
		
		public	void	SetNextPageCursor(IRequestContext b)
		{
			// Because max_id includes its own id, the token is the id minus one. If t turns the id
			// into 5000, nextpage becomes "4999".
			b.dC().CY("nextpage", (ApiHelpers.t(b.dC().Ea("id"), 0L)-1).ToString());
			b.dE();
		}
	}
}
