using System;

namespace App.Drivers {
  internal class SearchTweets : TwitterConnectorBase, IApiMethod, IPageable {
    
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
          // W is called on the scope only when l returns false, after success or failure.
          o_Context.W();
        }
      }
    }

    
    private void Run(RequestScope ctx)
    {
      // searchterms is checked before Authenticate, so a missing value stops the call before
      // authentication.
      base.RequireAttribute("searchterms");
      base.Authenticate();
      // Every input is read once up front, then tested with bK below. nextpagetoken is the
      // exception and is read again where it is used.
      string text = base.Context.dH("searchterms");
      string text2 = base.Context.dH("include_entities");
      string text3 = base.Context.dH("min_id");
      string text4 = base.Context.dH("max_id");
      string text5 = base.Context.dH("until");
      string text6 = base.Context.dH("geocode");
      string text7 = base.Context.dH("show_user");
      string text8 = base.Context.dH("result_type");
      string text9 = base.Context.dH("locale");
      string text10 = base.Context.dH("lang");
      string uri = "https://api.twitter.com/1.1/search/tweets.json";
      QueryParameters oauthrequestinfo = new QueryParameters();

      bool flag = !ApiHelpers.bK(text);
      if(flag)
      {
        oauthrequestinfo.V("q", text);
      }

      // include_entities is passed through as given, not only when it is "true" as in the timeline
      // methods.
      flag = !ApiHelpers.bK(text2);
      if(flag)
      {
        oauthrequestinfo.V("include_entities", text2);
      }

      flag = !ApiHelpers.bK(text3);
      if(flag)
      {
        oauthrequestinfo.V("since_id", text3);
      }

      // With nextpagetoken "300" and max_id "800", only max_id=300 is sent.
      flag = !ApiHelpers.bK(base.Context.dH("nextpagetoken"));
      if(flag)
      {
        oauthrequestinfo.V("max_id", base.Context.dH("nextpagetoken"));
      }
      else
      {
        flag = !ApiHelpers.bK(text4);
        if(flag)
        {
          oauthrequestinfo.V("max_id", text4);
        }
      }
      flag = !ApiHelpers.bK(text5);
      if(flag)
      {
        oauthrequestinfo.V("until", text5);
      }

      flag = !ApiHelpers.bK(text6);
      if(flag)
      {
        oauthrequestinfo.V("geocode", text6);
      }

      flag = !ApiHelpers.bK(text7);
      if(flag)
      {
        oauthrequestinfo.V("show_user", text7);
      }

      flag = !ApiHelpers.bK(text8);
      if(flag)
      {
        oauthrequestinfo.V("result_type", text8);
      }

      flag = !ApiHelpers.bK(text9);
      if(flag)
      {
        oauthrequestinfo.V("locale", text9);
      }

      flag = !ApiHelpers.bK(text10);
      if(flag)
      {
        oauthrequestinfo.V("lang", text10);
      }
      // Each search request asks for 100 results.
      oauthrequestinfo.V("count", "100");
      flag = base.TrySend(ctx, "GET", uri, oauthrequestinfo);
      if(flag)
      {
        // Results are paged from the statuses array, with this instance supplying SetNextPage.
        base.FetchPageWithCursor(ctx.Q(), "/json/statuses", this);
      }
    }

    public string GetDescription()
    {
      DescriptionBuilder stringBuilder = new DescriptionBuilder();
      stringBuilder.qd("<rsb:info desc='Searches for status messages.'>");
      stringBuilder.qd(TwitterConnectorBase.AuthInputs);
      stringBuilder.qd("<input name='searchterms' desc='The query you need to search.' required='true' />");
      stringBuilder.qd("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
      stringBuilder.qd("<input name='max_id' desc='Returns results with an ID less than (that is, older than) the specified ID.' />");
      stringBuilder.qd("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
      stringBuilder.qd("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID.' />");
      stringBuilder.qd("<input name='geocode' desc='Returns tweets by users located within a given radius of the given latitude/longitude. The location is preferentially taking from the Geotagging API, but will fall back to their Twitter profile. The parameter value is specified by \"latitude,longitude,radius\", where radius units must be specified as either \"mi\" (miles) or \"km\" (kilometers). E.g. 37.781157,-122.398720,1mi' />");
      stringBuilder.qd("<input name='result_type' desc='Specifies what type of search results you would prefer to receive. The current default is \"mixed.\" Valid values include:    * mixed: Include both popular and real time results in the response.  *recent: return only the most recent results in the response  * popular: return only the most popular results in the response.' default='mixed' values='mixed,recent,popular' />");
      stringBuilder.qd("<input name='show_user' desc='When true, prepends : to the beginning of the tweet. This is useful for readers that do not display Atom&apos;s author field. The default is false.' default='false' values='true,false' />");
      stringBuilder.qd("<input name='until' desc='Returns tweets generated before the given date. Date should be formatted as YYYY-MM-DD.' />");
      stringBuilder.qd("<input name='locale' desc='Specify the language of the query you are sending (only ja is currently effective). This is intended for language-specific clients and the default should work in the majority of cases.' />");
      stringBuilder.qd("<input name='lang' desc='Specify the iso language code of the intended results. For example: en, fr, sp.' />");
      stringBuilder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);
      stringBuilder.qd(TwitterConnectorBase.BuildStatusOutputs(""));
      stringBuilder.qd(TwitterConnectorBase.BuildEntityOutputs(""));
      stringBuilder.qd(TwitterConnectorBase.BuildUserOutputs("from_user_"));
      // This description also lists AuthOutputs, which the other status methods here do not add.
      stringBuilder.qd(TwitterConnectorBase.AuthOutputs);
      stringBuilder.qd("</rsb:info>");
      string result = stringBuilder.ToString();
      return result;
    }
    
    public void SetNextPage(IRequestContext id)
    {
      // If ApiHelpers.t yields 10 for the last id, "9" is stored under "nextpage".
      id.dC().CY("nextpage", string.Concat(ApiHelpers.t(id.dC().Ea("id"), 0L) - 1L));
      id.dE();
    }
  }
}
