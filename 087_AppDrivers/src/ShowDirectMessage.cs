/*
 * Fetches one direct message by id via GET direct_messages/show.json. RetrieveMessage checks the
 * id input before authenticating and forwards it, adding include_entities when bK returns false
 * for that input. It reads the single message object at the /json path. The declared outputs are
 * the message fields, its entities, and the sender and recipient user fields.
 */
using System;


namespace App.Drivers 
{ 
	internal class ShowDirectMessage:TwitterConnectorBase, IApiMethod
	{
		public void Execute(IRequestContext lp) 
		{
			Context = lp;
			RequestScope loutstream = new RequestScope(Context.dY());
			
			try 
			{
				//Now dispatch our procedure.
				this.RetrieveMessage(loutstream);
				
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

		private void RetrieveMessage(RequestScope b)
		{
			// parameter validation
			this.RequireAttribute("id");
			
			// get authentication pre-requisites
			this.Authenticate();
			
			string id = ApiHelpers.bE(Context.dH("id").Trim());
			string s1 = "https://api.twitter.com/1.1/direct_messages/show.json";
			// properties
			QueryParameters prp = new QueryParameters();
			// The id is read straight from Context and sent as typed.
			prp.V("id", Context.dH("id"));
			if (!ApiHelpers.bK(Context.dH("include_entities")))
				prp.V("include_entities", Context.dH("include_entities"));
			
			// GET is used since the call only reads, and the reply is parsed only when TrySend
			// returns true.
			if (this.TrySend(b, "GET", s1, prp))
			{
				FetchFirstPage(b.Q(),  "/json");
			}
		}
		
		public	string	BuildDescription()
		{
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.qd("<rsb:info desc='Retrieves direct messages that have been received by the authenticated author.'>");
			
			sb.qd(TwitterConnectorBase.AuthInputs);
			sb.qd("<input name='id' desc='The id of the direct message to get.' required='true' />");
			sb.qd("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
			
			sb.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
			sb.qd(TwitterConnectorBase.BuildDirectMessageOutputs (""));
			
			sb.qd(TwitterConnectorBase.BuildEntityOutputs(""));
			sb.qd(TwitterConnectorBase.BuildUserOutputs("sender_"));
			sb.qd(TwitterConnectorBase.BuildUserOutputs("recipient_"));
			sb.qd("</rsb:info>");
			
			string s = sb.ToString();
			return s;
		}
	}
}
