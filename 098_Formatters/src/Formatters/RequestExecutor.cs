/*
 * Performs one HTTP call to HubSpot from attributes set by the other commands and turns the JSON
 * reply into rows. ExecuteRequest joins the paired paramnames and paramvalues into the URL query
 * string and insists on an access_token parameter unless told otherwise. It then sends GET, POST,
 * PUT or DELETE and hands the body to a ResultFormatter with fixed paging columns and any
 * aggregate xpaths. The instance is given to the formatter as its handler. ApplyResponseMessage
 * then finishes rows after success, or keeps a message in lasterror, which HandleError returns
 * when the call fails.
 */
using System;

namespace Formatters {
internal class RequestExecutor : ICommand, IRequestHandler2 {
    /// <summary>
    /// Set only once the HTTP call returns without throwing. It decides whether the body is scraped
    /// and whether ApplyResponseMessage finishes rows or records errors.
    /// </summary>
    bool pushedData = false;
    /// <summary>
    /// Error text gathered while the error body is parsed. An empty value means no message was
    /// found.
    /// </summary>
    string lasterror = "";
    /// <summary>
    /// The formatter for the current parse. It is replaced for the success body or for the error
    /// body.
    /// </summary>
    ResultFormatter rsbScraper = null;

    public void ExecuteRequest(ConnectionHandle context) {
      HttpRequestClient scraper = new HttpRequestClient(context.GetLogger());

      string url = context.Get("url");

      // Defaults to true, so a token is required unless the caller passes false.
      bool requireAccessToken = HttpUtil.ToBool(context.Get("requireaccesstoken"), true);

      // Append inputs in paramnames# paramvalues# to request url.
      if (context.GetAttrCount("paramnames") != context.GetAttrCount("paramvalues")) {
        throw ErrorMessages.CreateError("ExecuteRequest", "The number of input parameter names must match the number of parameter values.", new object[0]);
      }

      // requiresauthentication defaults to true, which makes this start false. Only a false input
      // satisfies the check in advance; otherwise an access_token name must appear among the
      // parameters.
      bool requiresauth = !HttpUtil.ToBool(context.Get("requiresauthentication"), true);
      for (int x = 0; x < context.GetAttrCount("paramnames"); x++) {
        // Adds '?' before the first parameter if the URL has none; otherwise '&' goes before each
        // parameter, the first included, unless the URL already ends in "?" or "&".
        if (url.IndexOf("?") == -1 && x == 0) {
          url = url + "?";
        } else {
          // For example, "base?" with a=1 then b=2 gives "base?a=1&b=2". A URL already ending in
          // "&", as Settings updates use, gets no extra separator.
          if ((x != 0 || !url.EndsWith("?")) && !url.EndsWith("&")) {
            url = url + "&";
          }
        }

        if (context.GetAttr("paramnames", x).Equals("access_token")) {
          requiresauth = true;
        }

        url = url + HttpUtil.Trim(context.GetAttr("paramnames", x)) + "=" + HttpUtil.Trim(context.GetAttr("paramvalues", x));
      }

      // With both inputs at their defaults and no access_token parameter, nothing is sent.
      if (requireAccessToken && !requiresauth) {
        throw new ConnectorException("Unable to request data from HubSpot. Please make sure the OAuth Access Token is specified.");
      }

      string requesttype = context.Get("requesttype");

      string xmlresults = "";
      try {
        // requesttype must match exactly in upper case. Any other value sends nothing and leaves
        // the result empty.
        if (requesttype.Equals("GET")) {
          xmlresults = scraper.Get(url);
        } else if (requesttype.Equals("POST")) {
          // POST and PUT take their body from postdata and its type from contenttype. PUT sets the
          // URL separately before sending.
          scraper.SetContentType(context.Get("contenttype"));
          scraper.SetPostDataFile(context.Get("postdata"));
          xmlresults = scraper.Post(url);
        } else if (requesttype.Equals("PUT")) {
          scraper.SetContentType(context.Get("contenttype"));
          scraper.SetPostDataFile(context.Get("postdata"));
          scraper.SetRequestUrl(url);
          xmlresults = scraper.Put();
        } else if (requesttype.Equals("DELETE")) {
          xmlresults = scraper.Delete(url);
        }

        pushedData = true;
      } catch (Exception e) {
        // The error body is parsed first. A message found there becomes the exception text;
        // otherwise the caught exception's text is used.
        lasterror = this.HandleError(context, scraper.GetResponseText());
        if (!HttpUtil.IsUnset(lasterror)) {
          throw new ConnectorException(lasterror);
        }
        throw new ConnectorException(HttpUtil.ToStr(e));
      }

      if (pushedData) {
        NameMap columns = new NameMap();
        // Maps fixed top-level JSON paths to attribute names. Both hasMore spellings land in
        // has-more, the name QueryExecutor reads for paging.
        columns.AddOrUpdate("/json/total_count", "total_count");
        columns.AddOrUpdate("/json/offset", "offset");
        columns.AddOrUpdate("/json/total", "total");
        columns.AddOrUpdate("/json/has-more", "has-more");
        columns.AddOrUpdate("/json/hasMore", "has-more");
        columns.AddOrUpdate("/json/vid-offset", "vid-offset");
        columns.AddOrUpdate("/json/time-offset", "time-offset");

        NameMap watch = new NameMap();
        // aggregatexpaths and aggregatenames are paired by index.
        for (int x = 0; x < context.GetAttrCount("aggregatexpaths"); x++) {
          watch.AddOrUpdate(context.GetAttr("aggregatexpaths", x), context.GetAttr("aggregatenames", x));
        }

        this.rsbScraper = new ResultFormatter(context);
        this.rsbScraper.SetRsbProperties(this);
        this.rsbScraper.AddColumns(watch);
        if (!HttpUtil.IsUnset(context.Get("aggregateformat"))) {
          this.rsbScraper.AddOrUpdate(context.Get("aggregateformat"));
        }
        this.rsbScraper.SetScrapingMode(ResultFormatter.JsonMode);
        // Parses the body as JSON and takes items at repeatelement.
        this.rsbScraper.WatchAndScrapeRSB(xmlresults, columns, context.Get("repeatelement"), true);
      }
    }

    public string HandleError(ConnectionHandle context, string responseBody) {
      try {
        // Builds a new formatter over the error body, rooted at /json. Its exceptions are
        // swallowed, so HandleError always returns lasterror, which stays empty if no message
        // turned up.
        this.rsbScraper = new ResultFormatter(context);
        this.rsbScraper.SetRsbProperties(this);
        this.rsbScraper.WatchAndScrapeRSB(responseBody, new NameMap(), "/json", true);
      } catch (Exception) {
      }
      return this.lasterror;
    }

    public void ApplyResponseMessage(ConnectionHandle context) {
      // After success each call finishes a row. Before success, it records any message as the
      // error.
      if (pushedData) {
        context.FinishPush();
      } else {
        if (!HttpUtil.IsUnset(context.GetReq().GetAttr("message"))) {
          this.lasterror = context.GetReq().GetAttr("message");
        }
      }
    }

    public string GetInfoXml() {
      LogBuilder sb = new LogBuilder();
      sb.AddRaw("<rsb:info                            desc='Executes a request against a given HubSpot url and returns the results.'>");
      sb.AddRaw("<input name='requiresauthentication' desc='A boolean stating if the request requires authentication.' default='true' />");
      sb.AddRaw("<input name='url'                    desc='The url to execute against.' />");
      sb.AddRaw("<input name='requesttype'            desc='The type of request to perform.' values='GET,PUT,POST,DELETE' default='GET' />");
      sb.AddRaw("<input name='postdata'               desc='Any postdata to submit to HubSpot. This should be JSON formatted.' />");
      sb.AddRaw("<input name='contenttype'            desc='The content type of the post data.' default='application/json' />");
      sb.AddRaw("<input name='repeatelement'          desc='An xpath at which the elements to be pushed are located.' required='true' />");
      sb.AddRaw("<input name='paramnames#'            desc='Input parameter names to include in the request url.' />");
      sb.AddRaw("<input name='paramvalues#'           desc='Input parameter values to include in the request url.' />");
      sb.AddRaw("<input name='aggregatexpaths#'       desc='A list of xpaths to aggregates that should be pushed.' />");
      sb.AddRaw("<input name='aggregatenames#'        desc='A list of names for aggregates to push.' />");
      sb.AddRaw("<input name='aggregateformat'        desc='The format for aggregate columns.' default='json' />");
      sb.AddRaw("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
      sb.AddRaw("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
      sb.AddRaw("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
      sb.AddRaw("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
      sb.AddRaw("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
      sb.AddRaw("");
      sb.AddRaw("<output name='hubspot:*'            desc='Output will be dependent upon the request.' />");
      sb.AddRaw("</rsb:info>");
      return sb.ToString();
    }
  }
}
