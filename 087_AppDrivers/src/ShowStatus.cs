using System;

namespace App.Drivers {
  internal class ShowStatus : TwitterConnectorBase, IApiMethod {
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
          o_Context.W();
        }
      }
    }
		
    private void Run(RequestScope ctx)
    {
      // The id check comes before Authenticate, so a missing id fails before authentication is
      // attempted.
      base.RequireAttribute("id");
      base.Authenticate();
      string text = base.Context.dH("id");
      // An id of "77" gives .../statuses/show/77.json. The id appears only in the path.
      string uri = "https://api.twitter.com/1.1/statuses/show/" + text + ".json";
      QueryParameters oauthrequestinfo = new QueryParameters();
      string text2 = base.Context.dH("trim_user");
      string text3 = base.Context.dH("include_entities");
      // Each flag must equal "true" exactly. "True", "1" or "false" leave it out.
      bool flag = text2.Equals("true");
      if(flag)
      {
        oauthrequestinfo.V("trim_user", text2);
      }
      flag = text3.Equals("true");
      if(flag)
      {
        oauthrequestinfo.V("include_entities", text3);
      }
      flag = base.TrySend(ctx, "GET", uri, oauthrequestinfo);
      if(flag)
      {
        // The response root is read as one item. This class does not implement IPageable.
        base.FetchFirstPage(ctx.Q(), "/json");
      }
    }

    public string GetDescription()
    {
      DescriptionBuilder stringBuilder = new DescriptionBuilder();
      stringBuilder.qd("<rsb:info desc='Shows a single status message.'>");
      stringBuilder.qd(TwitterConnectorBase.AuthInputs);
      stringBuilder.qd("<input name='id' desc='The id of the status to retrieve.' required='true' />");
      stringBuilder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
      stringBuilder.qd("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID.' values='true,false' default='false' />");
      stringBuilder.qd("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
      stringBuilder.qd(TwitterConnectorBase.BuildStatusOutputs(""));
      stringBuilder.qd(TwitterConnectorBase.BuildEntityOutputs(""));
      stringBuilder.qd(TwitterConnectorBase.BuildUserOutputs("from_user_"));
      stringBuilder.qd("</rsb:info>");
      string result = stringBuilder.ToString();
      return result;
    }
  }
}
