/*
 * Deletes one status by sending a POST to a URL built from the required id, then hands the
 * response root to FetchFirstPage. Execute binds the request context, runs Run inside a
 * RequestScope and turns any failure into a CommandException.
 */
using System;

namespace App.Drivers {
  internal class DestroyStatus : TwitterConnectorBase, IApiMethod {
    public void Execute(IRequestContext req)
    {
      // Run reads base.Context directly, so the context is assigned before the scope is built and
      // before Run is called.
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
        // This runs whether Run succeeded or threw, and W is called on the scope only when l
        // returns false.
        bool flag = o_Context.l();
        if(!flag)
        {
          o_Context.W();
        }
      }
    }
		
    private void Run(RequestScope ctx)
    {
      base.RequireAttribute("id");
      // An id of "123" gives .../statuses/destroy/123.json. The same id is also added below as a
      // parameter.
      string uri = "https://api.twitter.com/1.1/statuses/destroy/" + base.Context.dH("id") + ".json";
      base.Authenticate();
      QueryParameters oauthrequestinfo = new QueryParameters();
      oauthrequestinfo.V("id", base.Context.dH("id"));
      string text2 = base.Context.dH("trim_user");
      // Only the exact, case-sensitive "true" is forwarded. "True" or "false" add no trim_user at
      // all.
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
      stringBuilder.qd("<rsb:info desc='Deletes a status/tweet.'>");
      stringBuilder.qd(TwitterConnectorBase.AuthInputs);
      stringBuilder.qd("<input name='id' desc='The numerical ID of the desired status to delete.' required='true'/>");
      stringBuilder.qd("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID.' values='true,false' default='false' />");
      stringBuilder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
      stringBuilder.qd(TwitterConnectorBase.BuildStatusOutputs(""));
      stringBuilder.qd("</rsb:info>");
      string result = stringBuilder.ToString();
      return result;
    }
  }
}
