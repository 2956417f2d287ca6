using System;

namespace App.Drivers {
  internal class MentionsTimeline : TwitterConnectorBase, IApiMethod, IPageable {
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
        // W is called on the scope only when l returns false. This happens after both normal and
        // failed runs.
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
      string uri = "https://api.twitter.com/1.1/statuses/mentions_timeline.json";
      QueryParameters oauthrequestinfo = new QueryParameters();
      // The caller's min_id goes out as since_id and is added only when bK returns false for it.
      bool flag = !ApiHelpers.bK(base.Context.dH("min_id"));
      if(flag)
      {
        oauthrequestinfo.V("since_id", base.Context.dH("min_id"));
      }

      // nextpagetoken is mapped to max_id as in the other timelines.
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
      // A value such as "True" or "1" is not "true", so trim_user is then omitted.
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
      // Every request asks for 200 items. No count input exists for this method.
      oauthrequestinfo.V("count", "200");
      flag = base.TrySend(ctx, "GET", uri, oauthrequestinfo);
      if(flag)
      {
        // Paged through this class, so SetNextPage supplies the next token.
        base.FetchPageWithCursor(ctx.Q(), "/json", this);
      }
    }

    
    public string GetDescription()
    {
      DescriptionBuilder stringBuilder = new DescriptionBuilder();
      stringBuilder.qd("<rsb:info desc='Shows recent mentions of a user in status updates / tweets. Can be used to return 800 results at a maximum.'>");
      stringBuilder.qd(TwitterConnectorBase.AuthInputs);
      stringBuilder.qd("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
      stringBuilder.qd("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
      stringBuilder.qd("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
      stringBuilder.qd("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
      stringBuilder.qd("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
      stringBuilder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
      stringBuilder.qd(TwitterConnectorBase.BuildStatusOutputs(""));
      stringBuilder.qd(TwitterConnectorBase.BuildEntityOutputs(""));
      // Author fields carry the "user_" prefix here, while HomeTimeline describes them as
      // "from_user_".
      stringBuilder.qd(TwitterConnectorBase.BuildUserOutputs("user_"));
      stringBuilder.qd("</rsb:info>");
      string result = stringBuilder.ToString();
      return result;
    }

    public void SetNextPage(IRequestContext id)
    {
      // For a last id of 700 from ApiHelpers.t, "699" is stored as "nextpage".
      id.dC().CY("nextpage", string.Concat(ApiHelpers.t(id.dC().Ea("id"), 0L) - 1L));
      id.dE();
    }
  }
}
