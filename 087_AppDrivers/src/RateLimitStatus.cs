using System;

namespace App.Drivers {
  internal class RateLimitStatus : TwitterConnectorBase, IApiMethod {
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
        // The jsonReader field is disposed at the end of every Execute, whether Run succeeded or
        // failed.
        this.jsonReader.Dispose();
      }
    }
		
    private void Run(RequestScope ctx)
    {
      base.Authenticate();
      string uri = "https://api.twitter.com/1.1/application/rate_limit_status.json";
      QueryParameters oauthrequestinfo = new QueryParameters();

			bool flag = !ApiHelpers.bK(base.Context.dH("resources"));
      if(flag)
      {
        oauthrequestinfo.V("resources", base.Context.dH("resources"));
      }
      try
      {
        // This call goes to Authorizer.H directly, not through TrySend. A failure is passed to
        // ThrowHttpError together with ApiHelpers.rp of the exception.
        Authorizer.H(ctx, "GET", uri, oauthrequestinfo, base.Context);
      }
      catch (Exception ex)
      {
        this.ThrowHttpError(ctx, ApiHelpers.rp(ex));
      }
      this.jsonReader.W("ReturnRawString=False");
      // Any exception from i, M or O is swallowed. successFlag then stays false, and ReadResources
      // is skipped.
      bool successFlag = false;
			
      try
      {
        this.jsonReader.i(true);
        this.jsonReader.M(ctx.Q());
        this.jsonReader.O("/json/resources");
        successFlag = true;
      }
      catch (Exception)
      {
      }
      
      flag = successFlag;
      if(flag)
      {
        this.ReadResources();
      }
    }
    private void ReadResources()
    {
      int num = this.jsonReader.i();
      // Indexes here are 1-based. With two groups holding 3 and 1 entries, the inner body runs
      // four times, the last path being "/json/resources/[2]/[1]".
      for (int i = 1; i <= num; i++)
      {
        this.jsonReader.O("/json/resources/[" + i + "]");
        int num2 = this.jsonReader.i();
        for (int j = 1; j <= num2; j++)
        {
          this.ReadLimits("/json/resources/[" + i + "]/[" + j + "]");
          // After ReadLimits, the entry path is given to O again, right before P is read for
          // api_request.
          this.jsonReader.O("/json/resources/[" + i + "]/[" + j + "]");
          base.Context.YN("api_request", this.jsonReader.P());
          base.Context.dE();
        }
      }
    }
		
    protected internal void ReadLimits(string path)
    {
      string value = ReadJsonString(path + "/remaining", this.jsonReader);
      // When ReadJsonString returns "null", that output is left unset for this entry.
      bool flag = !value.Equals("null");
      if(flag)
      {
        base.Context.YN("remaining_requests", value);
      }

      value = ReadJsonString(path + "/reset", this.jsonReader);
      flag = !value.Equals("null");
      if(flag)
      {
        // long.Parse throws on non-numeric text. ReadResources runs outside Run's try blocks, so
        // that error leaves Execute as a CommandException.
        long num = long.Parse(value);
        DateTime dateTime = new DateTime(1970 , 1 , 1, 0, 0, 0, 0);
        // The reset value is a count of seconds. "90" adds 90 seconds to the base built on the
        // previous line.
        dateTime = dateTime.AddSeconds((double) num);
        base.Context.YN("reset_time_seconds", value);
        // The raw seconds and the converted local time are both stored.
        base.Context.YN("reset_time", dateTime.ToLocalTime().ToString());
      }

      value = ReadJsonString(path + "/limit", this.jsonReader);
      flag = !value.Equals("null");
      if(flag)
      {
        base.Context.YN("limit", value);
      }
    }
		
    public string GetDescription()
    {
      DescriptionBuilder stringBuilder = new DescriptionBuilder();
      stringBuilder.qd("<rsb:info desc='Retrieves all the lists a user is subscribed to.'>");
      stringBuilder.qd(TwitterConnectorBase.AuthInputs);
      stringBuilder.qd("<input name='resources' desc='The resources you want to get the remaining rate limits for.' />");
      stringBuilder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
      stringBuilder.qd("<output name='api_request' desc='The api request the rate limit information returned goes with.'/>");
      stringBuilder.qd("<output name='remaining_requests' desc='The number of remaining available api requests.'/>");
      stringBuilder.qd("<output name='reset_time' desc='When your available api requests will reset.'/>");
      stringBuilder.qd("<output name='reset_time_seconds' desc='The time in seconds since 1/1/1970 when your remaining api requests will be reset.'/>");
      stringBuilder.qd("<output name='limit' desc='Your limit of total api requests per rate limit window.'/>");
      stringBuilder.qd("</rsb:info>");
      string result = stringBuilder.ToString();
      return result;
    }

    /// <summary>
    /// One reader per instance. It is created with the instance and disposed by Execute.
    /// </summary>
    private JsonPathReader jsonReader = new JsonPathReader();
  }
}
