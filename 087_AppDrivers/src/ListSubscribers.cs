using System;

namespace App.Drivers {
  internal class ListSubscribers : TwitterConnectorBase, IApiMethod {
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
      base.Authenticate();
      string uri = "https://api.twitter.com/1.1/lists/subscribers.json";
      // list_id is read once into value. The other inputs are read again at each use.
      string value = base.Context.dH("list_id");
      QueryParameters oauthrequestinfo = new QueryParameters();

			bool flag = !ApiHelpers.bK(value);
      if(flag)
      {
        oauthrequestinfo.V("list_id", value);
      }

      flag = !ApiHelpers.bK(base.Context.dH("slug"));
      if(flag)
      {
        oauthrequestinfo.V("slug", base.Context.dH("slug"));
      }

      flag = !ApiHelpers.bK(base.Context.dH("owner_screen_name"));
      if(flag)
      {
        oauthrequestinfo.V("owner_screen_name", base.Context.dH("owner_screen_name"));
      }

      flag = !ApiHelpers.bK(base.Context.dH("owner_user_id"));
      if(flag)
      {
        // The caller's owner_user_id is sent under the remote name owner_id.
        oauthrequestinfo.V("owner_id", base.Context.dH("owner_user_id"));
      }

      flag = !ApiHelpers.bK(base.Context.dH("nextpagetoken"));
      if(flag)
      {
        oauthrequestinfo.V("cursor", base.Context.dH("nextpagetoken"));
      }
      else
      {
        // The nextpagetoken description says -1 begins paging. A call without a token therefore
        // starts from the first page.
        oauthrequestinfo.V("cursor", "-1");
      }

      // include_entities and skip_status are forwarded verbatim whenever bK is false. Values such
      // as "t" or "1" pass through unchanged, unlike the "true"-only checks in the status methods.
      flag = !ApiHelpers.bK(base.Context.dH("include_entities"));
      if(flag)
      {
        oauthrequestinfo.V("include_entities", base.Context.dH("include_entities"));
      }

      flag = !ApiHelpers.bK(base.Context.dH("skip_status"));
      if(flag)
      {
        oauthrequestinfo.V("skip_status", base.Context.dH("skip_status"));
      }

      flag = base.TrySend(ctx, "GET", uri, oauthrequestinfo);
      if(flag)
      {
        // The users array under "/json/users" is read, not the response root.
        base.FetchFirstPage(ctx.Q(), "/json/users");
      }
    }
		

    public string GetDescription()
    {
      DescriptionBuilder stringBuilder = new DescriptionBuilder();
      stringBuilder.qd("<rsb:info desc='Retrieves all the subscribers for a specified list. Returns 20 records per page.'>");
      stringBuilder.qd(TwitterConnectorBase.AuthInputs);
      stringBuilder.qd("<input name='list_id' desc='The numerical id of the list. Either the list_id or slug/owner must be specified.' />");
      stringBuilder.qd("<input name='slug' desc='You can identify a list by its slug instead of its numerical id. You must also specify the owner if specifying the slug.' />");
      stringBuilder.qd("<input name='owner_screen_name' desc='The screen name of the user who owns the list being requested by a slug.' />");
      stringBuilder.qd("<input name='owner_user_id' desc='The user ID of the user who owns the list being requested by a slug.' />");
      stringBuilder.qd("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use cursor. This breaks the results into pages. A single page contains 20 lists. Provide a value of -1 to begin paging. Provide values as returned in the response body&apos;s next_cursor and previous_cursor attributes to page back and forth in the list.' />");
      stringBuilder.qd("<input name='include_entities' desc='When set to either true, t or 1, each tweet will include a node called entities.' />");
      stringBuilder.qd("<input name='skip_status' desc='When set to either true, t or 1 statuses will not be included in the returned user objects.' />");
      stringBuilder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
      stringBuilder.qd(TwitterConnectorBase.BuildUserOutputs(""));
      stringBuilder.qd("</rsb:info>");
      string result = stringBuilder.ToString();
      return result;
    }
  }
}
