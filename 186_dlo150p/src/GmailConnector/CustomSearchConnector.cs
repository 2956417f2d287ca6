/*
 * Builds a query URL for a custom search service from the request's named inputs, fetches one or
 * more Atom feed pages with HttpFetcher, and passes each feed entry's fields back through the
 * request context. Populate checks the three required inputs, appends the optional filters, and
 * decides on paging from the 'num' input. Each fetched page goes straight to ParseFeed, which goes
 * through the feed's children and calls ps for four fields of every entry, then tf. Describe
 * returns the matching input and output descriptions as an rsb:info block.
 */
using System;
using System.Xml.XPath;
namespace GmailConnector
{
	  /// <summary>
	  /// Implements IOperation through Populate and Describe; the w field assigned in Populate is
	  /// inherited rather than declared here.
	  /// </summary>
	  internal class CustomSearchConnector : DocsConstants, IOperation
  {
    public void Populate(IRequestContext sDParams)
    {
        HttpFetcher client;
        string url;
        string search;
        string engineId;
        string apiKey;
        string includeTerms;
        string excludeTerms;
        string linkSite;
        string relatedSite;
        string fileType;
        string geoLocation;
        string safe;
        string siteSearch;
        string siteSearchFilter;
        int count;
        int page;
        int start;
        string pageUrl;
        if (OperationHelper.S())
        {
            OperationHelper.KT(sDParams, null);
        }
        this.w = sDParams;
        client = new HttpFetcher(sDParams);
        // alt=atom requests the Atom form of the results, which is the /feed-rooted shape with
        // entry children that ParseFeed goes through.
        url = "https://www.googleapis.com/customsearch/v1?alt=atom";
        // The three required inputs are checked in order: search, id, apikey. The first one for
        // which Bh is true ends the call with a SearchCustomException before any request is made.
        search = sDParams.tE("search");
        if (OperationHelper.Bh(search))
        {
            throw ErrorFactory.r("SearchCustomException", "The search input must be specified.", new object[0]);
        }
        // Every user-supplied value goes through BX before it is appended; only the fixed
        // siteSearchFilter letters and the numeric num and start values are appended directly.
        url = url + "&q=" + OperationHelper.BX(search);
        engineId = sDParams.tE("id");
        if (OperationHelper.Bh(engineId))
        {
            throw ErrorFactory.r("SearchCustomException", "The search engine Id must be specified.", new object[0]);
        }
        url = url + "&cx=" + OperationHelper.BX(engineId);
        apiKey = sDParams.tE("apikey");
        if (OperationHelper.Bh(sDParams.tE("apikey")))
        {
            throw ErrorFactory.r("SearchCustomException", "The API key must be specified.", new object[0]);
        }
        url = url + "&key=" + OperationHelper.BX(apiKey);
        // Each optional filter is appended only when Bh is false for its value, so a blank input
        // leaves that query parameter out of the URL.
        includeTerms = sDParams.tE("includeterms");
        if (!OperationHelper.Bh(includeTerms))
        {
            url = url + "&exactTerms=" + OperationHelper.BX(includeTerms);
        }
        excludeTerms = sDParams.tE("excludeterms");
        if (!OperationHelper.Bh(excludeTerms))
        {
            url = url + "&excludeTerms=" + OperationHelper.BX(excludeTerms);
        }
        linkSite = sDParams.tE("linksite");
        if (!OperationHelper.Bh(linkSite))
        {
            url = url + "&linkSite=" + OperationHelper.BX(linkSite);
        }
        relatedSite = sDParams.tE("relatedsite");
        if (!OperationHelper.Bh(relatedSite))
        {
            url = url + "&relatedSite=" + OperationHelper.BX(relatedSite);
        }
        fileType = sDParams.tE("filetype");
        if (!OperationHelper.Bh(fileType))
        {
            url = url + "&fileType=" + OperationHelper.BX(fileType);
        }
        geoLocation = sDParams.tE("geolocation");
        if (!OperationHelper.Bh(geoLocation))
        {
            url = url + "&gl=" + OperationHelper.BX(geoLocation);
        }
        safe = sDParams.tE("safe");
        if (!OperationHelper.Bh(safe))
        {
            url = url + "&safe=" + OperationHelper.BX(safe);
        }
        siteSearch = sDParams.tE("sitesearch");
        if (!OperationHelper.Bh(siteSearch))
        {
            url = url + "&siteSearch=" + OperationHelper.BX(siteSearch);
        }
        siteSearchFilter = sDParams.tE("sitesearchfilter");
        if (!OperationHelper.Bh(siteSearchFilter))
        {
            // Any non-blank sitesearchfilter value that StringHelper.V does not match with
            // "include" sends 'e', so every other value is treated as exclude.
            if (StringHelper.V(siteSearchFilter, "include"))
            {
                url = url + "&siteSearchFilter=i";
            }
            else
            {
                url = url + "&siteSearchFilter=e";
            }
        }
        // OperationHelper.i is given the raw 'num' input and 10. Its result must lie between 1 and
        // 100 inclusive, tested here as <= 0 or >= 101, before any fetch happens.
        count = OperationHelper.i(sDParams.tE("num"), 10);
        if (count <= 0 || count >= 101)
        {
            throw ErrorFactory.r("SearchCustomException", "The Num parameter must between 1 and 100", new object[0]);
        }
        // Below 10 results, a single request with an explicit num is enough; from 10 up, results
        // are fetched in pages of at most ten.
        if (count < 10)
        {
            url = url + "&num=" + count;
            this.ParseFeed(sDParams, client.Ds(url));
        }
        else
        {
            page = 0;
            // (count + 9) / 10 is count/10 rounded up. For count 25 it gives 3 pages, starting at
            // 1, 11 and 21; for count 10 it gives one page starting at 1.
            while (page < (count + 9) / 10)
            {
                start = page * 10 + 1;
                pageUrl = url + "&start=" + start;
                // count - start + 1 is the number of results still wanted. num is added only when
                // fewer than ten remain: for 25 the last page asks for 5, while for 30 every page
                // leaves num out.
                if (count - start + 1 < 10)
                {
                    pageUrl = pageUrl + "&num=" + (count - start + 1);
                }
                // ParseFeed runs on each page before the next one is fetched, so if a later fetch
                // throws, the ps and tf calls for earlier pages have already been made.
                this.ParseFeed(sDParams, client.Ds(pageUrl));
                page++;
            }
        }
    }
    /// <summary>
    /// The URL string is handed to a new CacheContext through qB, after q(true) and the
    /// CacheContent=true option. The outer loop then compares xML.a(num) with "entry" for each num
    /// below xML.T(), after qD("/feed").
    /// </summary>
    protected internal void ParseFeed(IRequestContext sDParams, string urlString)
    {
        CacheContext xML = new CacheContext();
        xML.q(true);
        xML.qL("CacheContent=true");
        xML.qB(urlString);
        xML.qD("/feed");
        int num = 0;
        while (num < xML.T())
        {
            if (xML.a(num).Equals("entry"))
            {
                // The selector is one-based while num is zero-based, so the child at index 0 is
                // selected as [1].
                xML.qD("./[" + (num + 1) + "]");
                for (int i = 0; i < xML.T(); i++)
                {
                    string name = xML.a(i);
                    string value = xML.qq(i);
                    // Only the id, updated, title and summary children are passed on, and id goes
                    // out under the name link; any other child name is ignored.
                    if (name.Equals("id"))
                    {
                        sDParams.ps("link", value);
                    }
                    else if (name.Equals("updated"))
                    {
                        sDParams.ps("updated", value);
                    }
                    else if (name.Equals("title"))
                    {
                        sDParams.ps("title", value);
                    }
                    else if (name.Equals("summary"))
                    {
                        sDParams.ps("summary", value);
                    }
                }
                // tf is called once per entry, after that entry's fields. The qD("..") that
                // follows pairs with the "./[n]" call, so the outer loop's T and a are called
                // again after the return step.
                sDParams.tf();
                xML.qD("..");
            }
			num++;
        }
    }
    /// <summary>
    /// Returns the operation's self-description. It starts with the DocsConstants fragments g, y
    /// and cta, followed by one line per input and one per output; the four outputs are the names
    /// ParseFeed passes to ps.
    /// </summary>
    public string Describe()
    {
        DescriptionBuilder sBuilder = new DescriptionBuilder();
        sBuilder.Dt("<rsb:info desc='Search custom web site using the Google custom search.'>");
		sBuilder.Dt(DocsConstants.g);
		sBuilder.Dt(DocsConstants.y);
		sBuilder.Dt(DocsConstants.cta);
		sBuilder.Dt("<input name=search            desc='The search expression. You can use the boolean AND, OR, etc query term.' req=true/>");
		sBuilder.Dt("<input name=id                desc='The custom search engine ID to scope this search query. You can get it from http://www.google.com/cse' req=true/>");
		sBuilder.Dt("<input name=includeterms      desc='Identifies a phrase that all documents in the search results must contain.'/>");
		sBuilder.Dt("<input name=excludeterms      desc='Identifies a word or phrase that should not appear in any documents in the search results.'/>");
		sBuilder.Dt("<input name=linksite          desc='Specifies that all search results should contain a link to a particular URL.'/>");
		sBuilder.Dt("<input name=relatedsite       desc='A URL to a page to which all search results should be related.'/>");
		sBuilder.Dt("<input name=filetype          desc='Restricts results to files of a specified extension.' values='pdf,xls,ppt,doc,wps,swf,txt'/>");
		sBuilder.Dt("<input name=geolocation       desc='The geolocation parameter value is a two-letter country code. The gl parameter boosts search results whose country of origin matches the parameter value. See the Country Codes page https://developers.google.com/custom-search/docs/xml_results#countryCodes for a list of valid values.'/>");
		sBuilder.Dt("<input name=num               desc='Number of search results to return. Default is 10, max is 100.'/>");
		sBuilder.Dt("<input name=safe              desc='You can specify the search safety level. Possible values are: high - enables highest level of safe search filtering. medium - enables moderate safe search filtering. off - disables safe search filtering. If safe is not specified, a value of off is assumed.' values='high,medium,off'/>");
		sBuilder.Dt("<input name=sitesearch        desc='Restricts results to URLs from a specified site.'/>");
		sBuilder.Dt("<input name=sitesearchfilter  desc='Specifies whether to include or exclude results from the site named in the sitesearch parameter. Supported values are: include: include content from site, exclude: exclude content from site' values='include,exclude'/>");
		sBuilder.Dt("<output name=link             desc='The cached URL of the search result.' />");
		sBuilder.Dt("<output name=updated          desc='The update time of the search result.' />");
		sBuilder.Dt("<output name=title            desc='The title of the search result.' />");
		sBuilder.Dt("<output name=summary          desc='The summary of the search result.' />");
        sBuilder.Dt("</rsb:info>");
        return sBuilder.ToString();
    }
  }
}
