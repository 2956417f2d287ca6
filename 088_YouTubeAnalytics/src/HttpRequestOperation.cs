/*
 * Performs one REST call for the request's 'url'. 'Bearer ' plus the '_connection' context's
 * 'oauthaccesstoken' value is passed to httpClient.o, and 'requesttype' selects GET, POST, PUT or
 * DELETE. The GET branch also configures the JsonPager: 'limit' and 'resultsSoFar' set the row
 * bounds, aggregate xpaths and names are paired, nextPageToken is mapped to '__nextPageToken__',
 * and 'jsonPath' replaces the default row path. Every branch ends in jsonPager.c with the
 * response. HandlePageResponse keeps a running count and writes 'rows@next' as the next URL, '|',
 * and the total.
 */
using System;


namespace YouTubeAnalytics
{
  #region HttpRequestOperation
  internal class HttpRequestOperation : ICommand, IPageHandler, IRowCallback
  {
    #region Public Fields
    public static string JsonContentType = "application/json";
    #endregion
    #region Internal Fields
    internal RestClient httpClient;
    internal JsonPager jsonPager;
    #endregion
    #region Private Fields
    /// <summary>
    /// -1 means no limit. Only the GET branch changes it, from 'limit'.
    /// </summary>
    internal int maxResults = -1;
    /// <summary>
    /// Incremented on each HandlePageResponse call and added to resultsSoFar for every limit test.
    /// </summary>
    internal int pageNumber = 0;
    /// <summary>
    /// Count carried over from earlier pages through 'resultsSoFar'. It also forms the number after
    /// '|' in 'rows@next'.
    /// </summary>
    internal int resultsSoFar = 0;
    /// <summary>
    /// Starts as the request 'url' and gains or updates a '&amp;pageToken=' parameter when a token
    /// arrives.
    /// </summary>
    internal string nextPageUrl = "";
    #endregion

    #region ICommand Members
    /// <summary>
    /// Example: with limit 10 and resultsSoFar 0, calls 1 to 10 reach xb and the 11th does not,
    /// because 11 &gt; 10. With limit -1, every call reaches xb.
    /// </summary>
    public void HandlePageResponse(CommandRequest request) {

        this.pageNumber = this.pageNumber + 1;
        if (!(this.pageNumber + this.resultsSoFar > this.maxResults && this.maxResults != -1))
        {
            // A next link is considered only when the count equals jsonPager.V().s(). The inner
            // test skips it once the limit is reached, for example at limit 10 with 10 counted, or
            // at limit 0.
            if (this.jsonPager.V().s() == this.pageNumber)
            {
                if (!((this.maxResults <= 0 || this.pageNumber + this.resultsSoFar >= this.maxResults) && this.maxResults != -1))
                {
                    // '__nextPageToken__' is the name Execute maps nextPageToken to; an empty
                    // token means no further page link.
                    string pageToken = request.xR().bS("__nextPageToken__#1");
                    if (!StringHelper.Uf(pageToken))
                    {
                        string tokenParameter = "&pageToken=";
                        // With '&pageToken=' already present, TextHelper.B gets 0 and the index
                        // just past that text, and the new token is appended. Otherwise
                        // '&pageToken=' and the token are appended to the URL.
                        if (this.nextPageUrl.Contains(tokenParameter))
                        {
                            this.nextPageUrl = TextHelper.B(this.nextPageUrl, 0, this.nextPageUrl.IndexOf(tokenParameter) + tokenParameter.Length) + pageToken;
                        }
                        else
                        {
                            this.nextPageUrl = this.nextPageUrl + tokenParameter + pageToken;
                        }

                        // Example value: the URL, then '|25'. SelectOperation.Execute passes this
                        // key's value with '|' to StringHelper.I and uses element 0 as nextLink
                        // and element 1 as rowCount.
                        request.yH("rows@next", this.nextPageUrl + "|" + (this.pageNumber + this.resultsSoFar));
                    }
                }
            }

            request.xb();
        }

    }
    public void Execute(CommandRequest request) {
      ILanguageService languageService = (ILanguageService)request.xJ("language.service");
      IRequestContext connection = languageService.xx("_connection");
      
      // A new RestClient for each Execute, built from request.xy(), with JsonContentType passed to
      // V.
      this.httpClient = new RestClient(request.xy());
      this.httpClient.V(JsonContentType);
      this.httpClient.o("Bearer " + connection.bS("oauthaccesstoken"));

      this.nextPageUrl = request.xF("url");
      string requestType = request.xF("requesttype");
      string response = "";
      this.jsonPager = new JsonPager(request);
      JsonObject pagingPaths = new JsonObject();
      // Default row path for non-GET responses. The GET branch replaces it with the request's
      // 'jsonPath'.
      string jsonPath = "/json";

      if (requestType.Equals("GET")) {
      if (!StringHelper.Uf(request.xF("limit"))) {
      // int.Parse throws FormatException if 'limit' or 'resultsSoFar' is not an integer.
      this.maxResults = int.Parse(request.xF("limit"));
      }
      if (!StringHelper.Uf(request.xF("resultsSoFar"))) {
      this.resultsSoFar = int.Parse(request.xF("resultsSoFar"));
      }

      response = this.httpClient.w(this.nextPageUrl);
      this.jsonPager.d(this);
      this.jsonPager.j(false);

      this.jsonPager.cga = true;
      this.jsonPager.o("json");

      JsonObject aggregates = new JsonObject();
      // 'aggregatexpaths' and 'aggregatenames' are paired by index, so entry i of one belongs with
      // entry i of the other.
      for (int index = 0; index < request.xW("aggregatexpaths"); ++index) {
      	aggregates.N((request.yR("aggregatexpaths", index)), (request.yR("aggregatenames", index)));
      }
      this.jsonPager.f(aggregates);

      // Only the GET branch adds this mapping; POST, PUT and DELETE pass an empty paging object.
      pagingPaths.N("nextPageToken", "__nextPageToken__");
      jsonPath = request.xF("jsonPath");

      }
      else if (requestType.Equals("POST")) {
      this.httpClient.Q(JsonContentType);
      this.httpClient.X(request.xF("postdata"));
      response = this.httpClient.d(this.nextPageUrl);
      }
      else if (requestType.Equals("PUT")) {
      this.httpClient.Q(JsonContentType);
      this.httpClient.X(request.xF("postdata"));
      this.httpClient.t(this.nextPageUrl);
      response = this.httpClient.p();
      }
      else if (requestType.Equals("DELETE")) {
      response = this.httpClient.Y(this.nextPageUrl);
      }

	    // All branches share this call. An unrecognised 'requesttype' sends no HTTP request and
	    // passes an empty response.
	    this.jsonPager.c(response, pagingPaths, jsonPath, true);
		}

    public string GetDescription() {
      TextBuilder description = new TextBuilder();
      description.ix("<rsb:info                     desc='Executes a request against Hubspot.'>");
      description.ix("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
      description.ix("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
      description.ix("</rsb:info>");

      string result = description.ToString();
      return result;
    }
    #endregion

    #region IRowCallback Members

    /// <summary>
    /// No per-row work is done here.
    /// </summary>
    public void OnRowRetrieved(IRequestContext row) {
    }
    #endregion
  }
  #endregion
}
