using System;

namespace App.Drivers {
  internal class HomeTimeline : TwitterConnectorBase, IApiMethod, IPageable {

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
        // Only ApiHelpers.rp of the caught exception reaches the CommandException. The original
        // exception is not attached as an inner exception.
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
      base.Authenticate();
      string uri = "https://api.twitter.com/1.1/statuses/home_timeline.json";
      QueryParameters oauthrequestinfo = new QueryParameters();
      // since_id is added only when bK returns false for min_id. The input is named min_id, but
      // the remote parameter is since_id.
      bool flag = !ApiHelpers.bK(base.Context.dH("min_id"));
      if(flag)
      {
        oauthrequestinfo.V("since_id", base.Context.dH("min_id"));
      }
      // nextpagetoken wins over max_id. With nextpagetoken "500" and max_id "900", only max_id=500
      // is sent.
      flag = !ApiHelpers.bK(base.Context.dH("nextpagetoken"));
      if(flag)
      {
        oauthrequestinfo.V("max_id", base.Context.dH("nextpagetoken"));
      }
      else
      {
        flag = !ApiHelpers.bK(base.Context.dH("max_id"));
        if(flag)
        {
          oauthrequestinfo.V("max_id", base.Context.dH("max_id"));
        }
      }
      // trim_user and include_entities are forwarded only when they equal "true" exactly. Any
      // other value sends nothing.
      flag = base.Context.dH("trim_user").Equals("true");
      if(flag)
      {
        oauthrequestinfo.V("trim_user", base.Context.dH("trim_user"));
      }
      string text = base.Context.dH("include_entities");
      flag = text.Equals("true");
      if(flag)
      {
        oauthrequestinfo.V("include_entities", text);
      }
      string text2 = base.Context.dH("contributor_details");
      // Because this is written as "true".Equals(value), a null value yields false here instead of
      // Equals being called on null.
      flag = "true".Equals(text2);
      if(flag)
      {
        oauthrequestinfo.V("contributor_details", text2);
      }
      string text3 = base.Context.dH("exclude_replies");
      flag = "true".Equals(text3);
      if(flag)
      {
        oauthrequestinfo.V("exclude_replies", text3);
      }
      // The page size is fixed. No count input is read by this method.
      oauthrequestinfo.V("count", "200");
      flag = base.TrySend(ctx, "GET", uri, oauthrequestinfo);
      if(flag)
      {
        base.FetchPageWithCursor(ctx.Q(), "/json", this);
      }
    }
      

    public string GetDescription()
    {
      DescriptionBuilder stringBuilder = new DescriptionBuilder();
      stringBuilder.qd("<rsb:info desc='Retrieves a timeline of status updates for the authenticating user and that users friends. Returns up to 800 results at a maximum.'>");
      stringBuilder.qd(TwitterConnectorBase.AuthInputs);
      stringBuilder.qd("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
      stringBuilder.qd("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
      stringBuilder.qd("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
      stringBuilder.qd("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
      stringBuilder.qd("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
      stringBuilder.qd("<input name='contributor_details' desc='The parameter enhances the contributors element of the status response.' values='true,false' default='false' />");
      stringBuilder.qd("<input name='exclude_replies' desc='This parameter will prevent replies from appearing in the returned timeline.' values='true,false' default='true' />");
      stringBuilder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
      stringBuilder.qd(TwitterConnectorBase.BuildStatusOutputs(""));
      stringBuilder.qd(TwitterConnectorBase.BuildEntityOutputs(""));
      stringBuilder.qd(TwitterConnectorBase.BuildUserOutputs("from_user_"));
      stringBuilder.qd("</rsb:info>");
      string result = stringBuilder.ToString();
      return result;
    }
    
    public void SetNextPage(IRequestContext id)
    {
      // If ApiHelpers.t yields 1000 for the current id, "999" is stored. The max_id description
      // says it is inclusive ("less than or equal to"), so reusing 1000 would return that item
      // again.
      id.dC().CY("nextpage", string.Concat(ApiHelpers.t(id.dC().Ea("id"), 0L) - 1L));
      id.dE();
    }
  }
}
