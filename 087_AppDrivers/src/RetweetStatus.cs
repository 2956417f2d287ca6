using System;

namespace App.Drivers {
  internal class RetweetStatus : TwitterConnectorBase, IApiMethod {
    public void Execute(IRequestContext req)
    {
      base.Context = req;
      RequestScope o_Context = new RequestScope(base.Context.dY());
			
      try
      {
        this.Run(o_Context);
      }
      catch (Exception ex)
      {
        throw new CommandException(ApiHelpers.rp(ex));
      }
      finally
      {
        bool flag = o_Context.l();
        if(!flag)
        {
          // W runs on the scope only when l returns false.
          o_Context.W();
        }
      }
    }
		
    private void Run(RequestScope ctx)
    {
      // The id check runs before the URI is built and before Authenticate.
      base.RequireAttribute("id");
      // An id of "55" gives .../statuses/retweet/55.json. Unlike DestroyStatus, the id is not
      // added as a parameter.
      string uri = "https://api.twitter.com/1.1/statuses/retweet/" + base.Context.dH("id") + ".json";
      base.Authenticate();
      QueryParameters oauthrequestinfo = new QueryParameters();
      string text2 = base.Context.dH("trim_user");
      // trim_user is the only optional parameter, and it is sent only when its value is exactly
      // "true".
      bool flag = text2.Equals("true");
      if(flag)
      {
        oauthrequestinfo.V("trim_user", text2);
      }
      flag = base.TrySend(ctx, "POST", uri, oauthrequestinfo);
      if(flag)
      {
        base.FetchFirstPage(ctx.Q(), "/json");
      }
    }
	
    public string GetDescription()
    {
      DescriptionBuilder stringBuilder = new DescriptionBuilder();
      stringBuilder.qd("<rsb:info desc='Updates an authors status. Authentication required.'>");
      stringBuilder.qd(TwitterConnectorBase.AuthInputs);
      stringBuilder.qd("<input name='id' desc='The id of the status to retweet.' required='true'/>");
      stringBuilder.qd("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID.' values='true,false' default='false' />");
      stringBuilder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
      stringBuilder.qd(TwitterConnectorBase.BuildStatusOutputs(""));
      stringBuilder.qd("</rsb:info>");
      string result = stringBuilder.ToString();
      return result;
    }
  }
}
