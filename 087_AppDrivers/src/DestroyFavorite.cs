/*
 * Removes one status from the authenticated account's favorites by POSTing its id to
 * favorites/destroy.json. It follows the same Execute, validate, authenticate and send sequence as
 * the create operation. RemoveFavorite checks the id input before Authenticate and forwards it
 * unchanged as the only request parameter.
 */
using System;


namespace App.Drivers 
{ 
	internal class DestroyFavorite: TwitterConnectorBase, IApiMethod
	{
		public void Execute(IRequestContext lp) 
		{
			Context = lp;
			RequestScope loutstream = new RequestScope(Context.dY());
			
			try 
			{
				//Now dispatch our procedure.
				this.RemoveFavorite(loutstream);
				
			}
			catch (System.Exception e) 
			{
				throw new CommandException(ApiHelpers.rp(e));
			}
			finally 
			{
				// Runs both on success and after the rethrow, and W is called only when l() on the
				// scope returns false.
				if (!loutstream.l()) 
				{
					loutstream.W();
				}
			}			
		}
		
		private void RemoveFavorite(RequestScope b)
		{
			// properties
			QueryParameters prp = new QueryParameters();
			this.RequireAttribute("id");
			
			// api spec
			string s1 = "https://api.twitter.com/1.1/favorites/destroy.json";
			
			// get authentication pre-requisites
			this.Authenticate();
			prp.V("id", Context.dH("id"));
			
			// POST is used because the endpoint changes state. FetchFirstPage runs only when
			// TrySend returns true, so nothing is read from b otherwise.
			if (this.TrySend(b, "POST", s1, prp))
			{
				FetchFirstPage(b.Q(),  "/json");
			}
		}
		
		public	string	BuildDescription()
		{
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.qd("<rsb:info desc='Removes a favorite based on id.'>");
			
			sb.qd(TwitterConnectorBase.AuthInputs);
			sb.qd("<input name='id' desc='The id of the status you want to remove from your favorites.' required='true'/>");
			sb.qd("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
			
			sb.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
			sb.qd(TwitterConnectorBase.BuildStatusOutputs (""));
			
			sb.qd("</rsb:info>");
			
			string s = sb.ToString();
			return s;
		}
	}
}
