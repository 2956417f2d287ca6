using System;

namespace App.Drivers {
  internal class ListStatuses : TwitterConnectorBase, IApiMethod, IPageable {
    
    public void Execute(IRequestContext req)
    {
      base.Context = req;
      RequestScope o_Context = new RequestScope(base.Context.dY());
      
      try
      {
        // Every exception from Run, including one from Authenticate, leaves Execute as a
        // CommandException built from ApiHelpers.rp.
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
      // RequireAttribute is used for none of the list identifiers. Any combination of them,
      // including none, is sent as given.
      base.Authenticate();
      string uri = "https://api.twitter.com/1.1/lists/statuses.json";
      QueryParameters oauthrequestinfo = new QueryParameters();
      bool flag = !ApiHelpers.bK(base.Context.dH("list_id"));
      if(flag)
      {
        oauthrequestinfo.V("list_id", base.Context.dH("list_id"));
      }

      flag = !ApiHelpers.bK(base.Context.dH("slug"));
      if(flag)
      {
        oauthrequestinfo.V("slug", base.Context.dH("slug"));
      }

      flag = !ApiHelpers.bK(base.Context.dH("owner_user_id"));
      if(flag)
      {
        // The input is named owner_user_id, but the parameter sent is owner_id.
        oauthrequestinfo.V("owner_id", base.Context.dH("owner_user_id"));
      }

      flag = !ApiHelpers.bK(base.Context.dH("owner_screen_name"));
      if(flag)
      {
        oauthrequestinfo.V("owner_screen_name", base.Context.dH("owner_screen_name"));
      }

      flag = !ApiHelpers.bK(base.Context.dH("min_id"));
      if(flag)
      {
        oauthrequestinfo.V("since_id", base.Context.dH("min_id"));
      }
      // A nextpagetoken replaces any max_id input. max_id is read only when bK returns true for
      // the token.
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
      flag = base.Context.dH("trim_user").Equals("true");
      if(flag)
      {
        oauthrequestinfo.V("trim_user", base.Context.dH("trim_user"));
      }

      flag = base.Context.dH("include_retweets").Equals("true");
      if(flag)
      {
        // include_retweets is renamed to include_rts. Like trim_user, it is sent only when its
        // value is exactly "true".
        oauthrequestinfo.V("include_rts", base.Context.dH("include_retweets"));
      }

      string text = base.Context.dH("include_entities");
      flag = text.Equals("true");
      if(flag)
      {
        oauthrequestinfo.V("include_entities", text);
      }
      // The count is fixed for every call, whatever the caller asks for.
      oauthrequestinfo.V("count", "400");
      flag = base.TrySend(ctx, "GET", uri, oauthrequestinfo);
      if(flag)
      {
        // The whole response root is handed over for paging, with this instance supplying
        // SetNextPage.
        base.FetchPageWithCursor(ctx.Q(), "/json", this);
      }
    }

    public string GetDescription()
    {
      DescriptionBuilder stringBuilder = new DescriptionBuilder();
      stringBuilder.qd("<rsb:info desc='Shows mentions of a user in status updates / tweets.'>");
      stringBuilder.qd(TwitterConnectorBase.AuthInputs);
      stringBuilder.qd("<input name='list_id' desc='The numerical id of the list.'/>");
      stringBuilder.qd("<input name='slug' desc='An alternative to the id when specifying a list. If using the slug, either the owner_id or owner_screen_name must also be input.' />");
      stringBuilder.qd("<input name='owner_user_id' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");
      stringBuilder.qd("<input name='owner_screen_name' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");
      stringBuilder.qd("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
      stringBuilder.qd("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
      stringBuilder.qd("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
      stringBuilder.qd("<input name='include_retweets' desc='When set to true, the timeline will contain native retweets (if they exist) in addition to the standard stream of tweets. The output format of retweeted tweets is identical to the representation you see in home_timeline. Default false.' values='true,false' default='false' />");
      stringBuilder.qd("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
      stringBuilder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
      stringBuilder.qd(TwitterConnectorBase.BuildStatusOutputs(""));
      stringBuilder.qd("</rsb:info>");
      string result = stringBuilder.ToString();
      return result;
    }

    
    public void SetNextPage(IRequestContext id)
    {
      // If ApiHelpers.t gives 42 for the last id, "nextpage" becomes "41", which keeps the
      // inclusive max_id from repeating item 42.
      id.dC().CY("nextpage", string.Concat(ApiHelpers.t(id.dC().Ea("id"), 0L) - 1L));
      id.dE();
    }
  }
}
