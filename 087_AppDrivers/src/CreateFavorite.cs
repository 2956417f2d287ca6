/*
 * Marks one status as a favorite for the authenticated account by POSTing its id to
 * favorites/create.json. Execute stores the context first, because both the RequestScope
 * constructor argument and AddFavorite read Context. Any exception is rethrown as a
 * CommandException built by ApiHelpers.rp, and the finally block calls W on the scope whenever l()
 * returns false. The reply is read only when TrySend returns true.
 */
using System;


namespace App.Drivers 
{ 
	internal class CreateFavorite: TwitterConnectorBase, IApiMethod
	{
		public void Execute(IRequestContext lp) 
		{
			Context = lp;
			RequestScope loutstream = new RequestScope(Context.dY());
			
			try 
			{
				//Now dispatch our procedure.
				this.AddFavorite(loutstream);
				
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
		
		private void AddFavorite(RequestScope b)
		{
			// properties
			QueryParameters prp = new QueryParameters();
			// Checked before Authenticate, so a missing id fails before any credential work is
			// done.
			this.RequireAttribute("id");
			
			// api spec
			string s1 = "https://api.twitter.com/1.1/favorites/create.json";
			
			// get authentication pre-requisites
			this.Authenticate();
			prp.V("id", Context.dH("id"));
			
			if (this.TrySend(b, "POST", s1, prp))
			{
				FetchFirstPage(b.Q(),  "/json");
			}
		}
		
		public	string	BuildDescription()
		{
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.qd("<rsb:info desc='Adds a favorite based on id.'>");
			
			sb.qd(TwitterConnectorBase.AuthInputs);
			sb.qd("<input name='id' desc='The id of the status you want to favorite.' required='true'/>");
			sb.qd("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
			
			sb.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
			sb.qd(TwitterConnectorBase.BuildStatusOutputs (""));
			
			sb.qd("</rsb:info>");
			
			string s = sb.ToString();
			return s;
		}
	}
}
