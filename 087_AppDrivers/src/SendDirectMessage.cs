/*
 * Sends a direct message from the authenticated account by POSTing text and a recipient to
 * direct_messages/new.json. Send checks text, authenticates and requires at least one recipient
 * input. It maps recipient_id and recipient_screen_name to the API's user_id and screen_name
 * before sending.
 */
using System;


namespace App.Drivers 
{ 
	internal class SendDirectMessage: TwitterConnectorBase, IApiMethod
	{
		public void Execute(IRequestContext lp) 
		{
			Context = lp;
			RequestScope loutstream = new RequestScope(Context.dY());
			
			try 
			{
				this.Send(loutstream);		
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
	
		
		private void Send(RequestScope b)
		{
			// parameter validation
			this.RequireAttribute("text");
			
			// get authentication pre-requisites
			this.Authenticate();
			
			// properties
			// id must be either user_id or screen_name
			string s1 = "https://api.twitter.com/1.1/direct_messages/new.json";
			QueryParameters prp = new QueryParameters();
			
			// Throws only when bK returns true for both recipient inputs, so one of them is
			// enough. When both are given, both are sent.
			if (ApiHelpers.bK(Context.dH("recipient_id"))&&ApiHelpers.bK(Context.dH("recipient_screen_name")))
				throw ErrorHelper.F("Direct Message Send", "Either a recipient_id or recipient_screen_name must be specified when sending a direct message.");
			
			if (!ApiHelpers.bK(Context.dH("recipient_id")))
				prp.V("user_id",Context.dH("recipient_id"));
			if (!ApiHelpers.bK(Context.dH("recipient_screen_name")))
				prp.V("screen_name",Context.dH("recipient_screen_name"));
			// text is added without a bK test because RequireAttribute("text") has already passed
			// at the top of Send.
			prp.V("text", Context.dH("text"));
			
			if (this.TrySend(b, "POST", s1, prp))
			{
				FetchFirstPage(b.Q(),  "/json");
			}
		}
		
		public	string	BuildDescription()
		{
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.qd("<rsb:info desc='Sends a direct message from the authenticated user.'>");
			
			sb.qd(TwitterConnectorBase.AuthInputs);
			sb.qd("<input name='recipient_screen_name' desc='The Twitter screen name to send the message to.' />");
			sb.qd("<input name='recipient_id' desc='The Twitter id to send the message to.' />");
			sb.qd("<input name='text' required='true' desc='The text of the message to send.' />");
			
			sb.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
			sb.qd(TwitterConnectorBase.BuildDirectMessageOutputs (""));
			
			// The user fields are declared twice, under sender_ and recipient_, so both parties of
			// the message get their own output columns.
			sb.qd(TwitterConnectorBase.BuildUserOutputs("sender_"));
			sb.qd(TwitterConnectorBase.BuildUserOutputs("recipient_"));
			sb.qd(TwitterConnectorBase.BuildEntityOutputs(""));
			
			
			sb.qd("</rsb:info>");
			
			string s = sb.ToString();
			return s;
		}
	}
}
