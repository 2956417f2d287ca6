/*
 * Sends the YouTube REST request described by the input context and feeds the JSON response to a
 * hbh result mapper, with ProcessPage handling paging. ExecuteRequest sets up the HTTP client with
 * a bearer token from the connection and sends a GET, POST, PUT or DELETE. For GET it also maps
 * the page info and the next page token. ProcessPage reads that token back and publishes a
 * rows@next value so that a further request can continue. A failed GET is only flagged, and it is
 * thrown on the next ProcessPage call.
 */
namespace Configuration
{
internal class YouTubeRestConnector : IN, bI, CF
{
    /// <summary>
    /// -1 means no limit; for GET requests it is read from the limit input, and ResultsSoFar from
    /// resultsSoFar.
    /// </summary>
    internal int MaxResults = -1;
    internal int PageIndex = 0;
    internal int ResultsSoFar = 0;
    internal mivaVik ApiClient;
    internal hbh ResultMapper;
    /// <summary>
    /// RequestUrl is static and holds the URL of the most recent request; each instance pages
    /// with its own copy and keeps its own failure state.
    /// </summary>
    public static string RequestUrl = "";
    public static string JsonContentType = "application/json";
    private bool requestFailed = false;
    private string requestUrl = "";
    public void ProcessPage(hth rowData)
    {
        if (requestFailed)
        {
            // Exception occurred during the initiation of rows. Throw it now.
            throw new htW(rowData.YO().aO("error_code"), rowData.YO().aO("error_message"));
        }
        // PageIndex counts the pages this instance has handled and is added to ResultsSoFar when
        // compared with MaxResults.
        PageIndex++;
        // Get the next page token to fetch the next page
        if (PageIndex + ResultsSoFar <= MaxResults || MaxResults == -1)
        {
            // A next-page link is produced only when the mapper's b() count equals PageIndex, and
            // only while the running total stays below a positive MaxResults or there is no limit.
            if (ResultMapper.b().w() == PageIndex)
            {
                if (MaxResults > 0 && PageIndex + ResultsSoFar < MaxResults || MaxResults == -1)
                {
                    string nextPageToken = rowData.YO().aO("__nextPageToken__#1");
                    if (!hUd.xU(nextPageToken))
                    {
                        string pageToken = "&pageToken=";
                        // Everything after an existing pageToken parameter is replaced, so tokens
                        // don't pile up; ...&pageToken=AAA becomes ...&pageToken=BBB.
                        if (requestUrl.Contains(pageToken))
                        {
                            requestUrl = requestUrl.Substring(0, requestUrl.IndexOf(pageToken) + pageToken.Length) + nextPageToken;
                        }
                        else
                        {
                            requestUrl = requestUrl + pageToken + nextPageToken;
                        }
                        // The URL and the running count are joined by |; after page 1 with
                        // ResultsSoFar 2 the count part is 3.
                        rowData.eM("rows@next", requestUrl + "|" + (PageIndex + ResultsSoFar));
                    }
                }
            }
            rowData.Ya();
        }
    }
    public void ExecuteRequest(hth evdefenContext)
    {
        // Initialize HTTP connection
        hKb evalManager = (hKb)evdefenContext.Yq("language.service");
        hlW connection = evalManager.YY("_connection");
        ApiClient = new mivaVik(evdefenContext.Ye());
        ApiClient.w(JsonContentType);
        // Every request authenticates with the connection's oauthaccesstoken as a Bearer header.
        ApiClient.b("Bearer " + connection.aO("oauthaccesstoken"));
        requestUrl = evdefenContext.YB("url");
        // The static copy is overwritten by each later request on any instance.
        RequestUrl = requestUrl;
        requestFailed = false;
        string cmdType = evdefenContext.YB("requesttype");
        string responseString = "";

        ResultMapper = new hbh(evdefenContext);

        hOs columnMap = new hOs();

        // Initialize the XPath and XPath->column name map
        string xPath = evdefenContext.YB("relativexPath");
        string xPathMap = evdefenContext.YB("elementMap");
        hOJ<string> XPathMapping = new hOJ<string>();

        // Handle operation type by using the proper details
        if (cmdType.Equals("GET"))
        {
            // int.Parse throws on a non-numeric limit or resultsSoFar input.
            if (!hUd.xU(evdefenContext.YB("limit")))
                MaxResults = int.Parse(evdefenContext.YB("limit"));
            if (!hUd.xU(evdefenContext.YB("resultsSoFar")))
                ResultsSoFar = int.Parse(evdefenContext.YB("resultsSoFar"));

            try
            {
                responseString = ApiClient.p(requestUrl);
            }
            catch (htW)
            {
                // The error is not rethrown here; the flag sends ApiClient.I() to the mapper below
                // and makes ProcessPage throw.
                requestFailed = true;
            }
            ResultMapper.y(this);
            ResultMapper.K(false);
            ResultMapper.ccz = true;
            ResultMapper.l("json");

            hOs aggregates = new hOs();
            // aggregatexpaths and aggregatenames are paired by index, each path mapped to its
            // name.
            for (int i = 0; i < evdefenContext.Yx("aggregatexpaths"); i++)
            {
                aggregates.y(evdefenContext.eO("aggregatexpaths", i), evdefenContext.eO("aggregatenames", i));
            }
            ResultMapper.v(aggregates);
            // These mappings expose paging fields as extra columns; ProcessPage reads the token
            // back under __nextPageToken__#1.
            columnMap.y(xPathMap + "pageInfo/resultsPerPage", "__resultsPerPage__");
            columnMap.y(xPathMap + "pageInfo/totalResults", "__totalResults__");
            columnMap.y(xPathMap + "nextPageToken", "__nextPageToken__");
        }
        else if (cmdType.Equals("POST"))
        {
            ApiClient.F(JsonContentType);
            ApiClient.v(evdefenContext.YB("postdata"));
            responseString = ApiClient.m(requestUrl);
        }
        else if (cmdType.Equals("PUT"))
        {
            ApiClient.F(JsonContentType);
            ApiClient.v(evdefenContext.YB("postdata"));
            ApiClient.I(requestUrl);
            responseString = ApiClient.p();
        }
        else if (cmdType.Equals("DELETE"))
        {
            responseString = ApiClient.E(requestUrl);
        }

        // relativexPath is split on ";" and each path is prefixed with elementMap.
        foreach (string path in hUd.EO(xPath, ";"))
        {
            XPathMapping.Add(xPathMap + path);
        }
        // On failure the mapper receives ApiClient.I() instead of a response body.
        if (requestFailed)
            ResultMapper.T(ApiClient.I());
        else
            ResultMapper.u(responseString, columnMap, XPathMapping, true);
    }
    public string GetDescription()
    {
        // Returns a fixed info block that declares wildcard inputs and outputs.
        hdO formatter = new hdO();
        formatter.aN("<rsb:info                     desc='Executes a request against Hubspot.'>");
        formatter.aN("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
        formatter.aN("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
        formatter.aN("</rsb:info>");
        return formatter.ToString();
    }
    /// <summary>
    /// Configuration changes are ignored.
    /// </summary>
    public void OnConfigChanged(hlW config)
    {
    }
}
}
