using System;

namespace App.Drivers {
  internal class StatusRetweets : TwitterConnectorBase, IApiMethod {
    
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
          // W is called on the scope only when l returns false.
          o_Context.W();
        }
      }
    }
		
    private void Run(RequestScope ctx)
    {
      // Here Authenticate runs before the id check, the reverse of ShowStatus and RetweetStatus.
      base.Authenticate();
      base.RequireAttribute("id");
      // An id of "9" gives .../statuses/retweets/9.json.
      string uri = "https://api.twitter.com/1.1/statuses/retweets/" + base.Context.dH("id") + ".json";
      QueryParameters oauthrequestinfo = new QueryParameters();

      // count is forwarded as given whenever bK is false. No range check is made on it in this
      // method.
      bool flag = !ApiHelpers.bK(base.Context.dH("count"));
      if(flag)
      {
        oauthrequestinfo.V("count", base.Context.dH("count"));
      }
      // trim_user goes out only when its value equals "true" exactly.
      flag = base.Context.dH("trim_user").Equals("true");
      if(flag)
      {
        oauthrequestinfo.V("trim_user", base.Context.dH("trim_user"));
      }
      flag = base.TrySend(ctx, "GET", uri, oauthrequestinfo);
      if(flag)
      {
        base.FetchFirstPage(ctx.Q(), "/json");
      }
    }

    public string GetDescription()
    {
      DescriptionBuilder stringBuilder = new DescriptionBuilder();
      stringBuilder.qd("<rsb:info desc='Shows retweets of a given status update / tweet.'>");
      stringBuilder.qd(TwitterConnectorBase.AuthInputs);
      stringBuilder.qd("<input name='id' desc='Id of the tweet.' required='true' />");
      stringBuilder.qd("<input name='count' desc='Specifies the number of records to retrieve. Must be less than or equal to 200.' />");
      stringBuilder.qd("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
      stringBuilder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
      stringBuilder.qd(TwitterConnectorBase.BuildStatusOutputs(""));
      stringBuilder.qd(TwitterConnectorBase.BuildEntityOutputs(""));
      stringBuilder.qd(TwitterConnectorBase.BuildUserOutputs("user_"));
      stringBuilder.qd("</rsb:info>");
      string result = stringBuilder.ToString();
      return result;
    }
  }
}
