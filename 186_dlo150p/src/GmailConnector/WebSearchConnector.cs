using System;
using System.Xml.XPath;
namespace GmailConnector
{
	  internal class WebSearchConnector : DocsConstants, IOperation
  {
    /// <summary>
    /// Holds the parsed response for the current Populate call. GetValue reads from it, so it must
    /// be loaded before any GetValue call.
    /// </summary>
    private JsonDocument document;
    public void Populate(IRequestContext sDParams)
    {
        HttpFetcher client;
        string referer;
        DescriptionBuilder sBuilder;
        string start;
        string safeSearch;
        string apiKey;
        string response;
        string estimatedCount;
        string currentPageIndex;
        string moreResultsUrl;
        string resultsPath;
        string resultPath;
        string resultUrl;
        int resultCount;
        int resultIndex;
        string title;
        if (OperationHelper.S())
        {
            OperationHelper.KT(sDParams, null);
        }
        this.w = sDParams;
        client = new HttpFetcher(sDParams);
        referer = sDParams.tE("referer");
        // A null or empty referer leaves the fetcher untouched; any other value is passed to CA
        // before the request is made.
        if (referer != null && !referer.Equals(""))
        {
            client.CA(referer);
        }
        sBuilder = new DescriptionBuilder();
        sBuilder.Dt("http://ajax.googleapis.com/ajax/services/search/web?");
        sBuilder.Dt("v=1.0&q=" + OperationHelper.BX(sDParams.tE("search")));
        // results is lowercased and appended without BX or a blank check, so LARGE becomes
        // rsz=large.
        sBuilder.Dt("&rsz=" + sDParams.tE("results").ToLower());
        start = sDParams.tE("start");
        if (!OperationHelper.Bh(start))
        {
            sBuilder.Dt("&start=" + OperationHelper.BX(start));
        }
        safeSearch = sDParams.tE("safesearch");
        if (!OperationHelper.Bh(safeSearch))
        {
            // safesearch is lowercased but not passed through BX, unlike start and apikey.
            sBuilder.Dt("&safe=" + safeSearch.ToLower());
        }
        apiKey = sDParams.tE("apikey");
        if (!OperationHelper.Bh(sDParams.tE("apikey")))
        {
            sBuilder.Dt("&key=" + OperationHelper.BX(apiKey));
        }
        response = client.Ds(sBuilder.ToString());
        this.document = new JsonDocument();
        this.document.S(true);
        this.document.j("CacheContent=true");
        this.document.F(response);
        // The three cursor values are read once and then copied onto every emitted row.
        estimatedCount = this.GetValue("/json/responseData/cursor/", "estimatedResultCount");
        currentPageIndex = this.GetValue("/json/responseData/cursor/", "currentPageIndex");
        moreResultsUrl = this.GetValue("/json/responseData/cursor/", "moreResultsUrl");
        resultsPath = "/json/responseData/results";
        resultCount = 0;
        // If selecting or counting the results array throws, resultCount stays 0 and no rows are
        // emitted.
        try
        {
            this.document.K(resultsPath);
            resultCount = this.document.V();
        }
        catch (Exception)
        {
        }
        resultIndex = 0;
        while (resultIndex < resultCount)
        {
            // Builds a one-based path with a trailing slash, such as
            // /json/responseData/results/[1]/ for resultIndex 0, so GetValue can append the
            // element name directly.
            resultPath = string.Concat(new object[]
            {
                resultsPath,
                "/[",
                resultIndex + 1,
                "]/"
            });
            // Only results whose GsearchResultClass equals GwebSearch, ignoring case, produce a
            // row. Other results are skipped but still advance resultIndex, so each row label
            // keeps that result's position in the array.
            if (this.GetValue(resultPath, "GsearchResultClass").ToLower().Equals("GwebSearch".ToLower()))
            {
                resultUrl = this.GetValue(resultPath, "url");
                title = this.GetValue(resultPath, "titleNoFormatting");
                sDParams.ps("unescapedurl", this.GetValue(resultPath, "unescapedUrl"));
                sDParams.ps("url", resultUrl);
                sDParams.ps("visibleurl", this.GetValue(resultPath, "visibleUrl"));
                sDParams.ps("cacheurl", this.GetValue(resultPath, "cacheUrl"));
                sDParams.ps("title", this.GetValue(resultPath, "title"));
                sDParams.ps("titlenoformatting", title);
                sDParams.ps("content", this.GetValue(resultPath, "content"));
                sDParams.ps("estimatedresultcount", estimatedCount);
                sDParams.ps("currentpageindex", currentPageIndex);
                sDParams.ps("moreresultsurl", moreResultsUrl);
                // rss:guid reuses the url value, and pv is called with a one-based label and the
                // unformatted title.
                sDParams.ps("rss:guid", resultUrl);
                sDParams.pv("SearchWeb result " + (resultIndex + 1), title);
            }
            resultIndex++;
        }
    }
    /// <summary>
    /// Returns the value at path + elementname. When the raw value from P is longer than two
    /// characters, it is passed to StringHelper.U with 1 and Length - 1 before Unescape; shorter
    /// values skip U. Any exception is swallowed and result is returned as it stands at that
    /// moment, which is the empty string if K or P throws.
    /// </summary>
    private string GetValue(string path, string elementname)
    {
        string result = "";
        try
        {
            this.document.K(path + elementname);
            result = this.document.P();
            if (result.Length > 2)
            {
                result = StringHelper.U(result, 1, result.Length - 1);
            }
            result = this.Unescape(result);
        }
        catch (Exception)
        {
        }
        return result;
    }
    /// <summary>
    /// A '\' or '%' followed by 'u' and four valid hex digits is decoded to one character;
    /// anything else is copied as-is.
    /// </summary>
    private string Unescape(string s)
    {
        DescriptionBuilder output = new DescriptionBuilder();
        int index = 0;
        while (index < s.Length)
        {
            if ((s[index] == '%' || s[index] == '\\') && index < s.Length - 2 && s[index + 1] == 'u' && index < s.Length - 5)
            {
                int digit1 = this.HexDigitValue(s[index + 2]);
                int digit2 = this.HexDigitValue(s[index + 3]);
                int digit3 = this.HexDigitValue(s[index + 4]);
                int digit4 = this.HexDigitValue(s[index + 5]);
                if (digit1 >= 0 && digit2 >= 0 && digit3 >= 0 && digit4 >= 0)
                {
                    // Each digit fills four bits, highest digit first: 0, 0, E, 9 give 0x00E9.
                    // Skipping 6 moves past the marker, the 'u' and the four digits.
                    output.Dt((char)(digit1 << 12 | digit2 << 8 | digit3 << 4 | digit4));
                    index += 6;
                    continue;
                }
            }
            output.Dt(s[index]);
            index++;
        }
        return output.ToString();
    }
    /// <summary>
    /// Maps one hex digit to its value from 0 to 15 in either letter case, so 'c' and 'C' both give
    /// 12. -1 marks a non-hex character, which makes Unescape copy the sequence unchanged.
    /// </summary>
    private int HexDigitValue(char c)
    {
        int result;
        if (c >= '0' && c <= '9')
        {
            result = c - '0';
        }
        else if (c >= 'a' && c <= 'f')
        {
            result = c - 'a' + 10;
        }
        else if (c >= 'A' && c <= 'F')
        {
            result = c - 'A' + 10;
        }
        else
        {
            result = -1;
        }
        return result;
    }
    /// <summary>
    /// Lists the inputs search, results, start, safesearch, apikey and referer, and every output
    /// Populate writes except rss:guid.
    /// </summary>
    public string Describe()
    {
        DescriptionBuilder sBuilder = new DescriptionBuilder();
        sBuilder.Dt("<rsb:info desc='Search using the Google web search.'>");
        sBuilder.Dt(DocsConstants.g);
        sBuilder.Dt(DocsConstants.y);
        sBuilder.Dt("<input name=search                  desc='The search terms.' required=true />");
        sBuilder.Dt("<input name=results                 desc='The size of the results returned.  SMALL contains 4 results, LARGE contains 8 results.' required=true values='LARGE,SMALL' default='LARGE' />");
        sBuilder.Dt("<input name=start                   desc='The start index of the search results to return.' />");
        sBuilder.Dt("<input name=safesearch              desc='Restrict search results based on Google&apos;s safe search.' default='ACTIVE' values='ACTIVE,MOMDERATE,OFF' />");
        sBuilder.Dt("<input name=apikey                  desc='The API key affiliated with your search requests.' />");
        sBuilder.Dt("<input name=referer                 desc='The referer URL associated with your API key.' />");
        sBuilder.Dt("<output name=cacheurl               desc='The cached URL of the search result.' />");
        sBuilder.Dt("<output name=content                desc='The content of the search result.' />");
        sBuilder.Dt("<output name=title                  desc='The formatted title of the search result.' />");
        sBuilder.Dt("<output name=titlenoformatting      desc='The unformatted title of the search result.' />");
        sBuilder.Dt("<output name=unescapedurl           desc='The unescaped URL of the search result.' />");
        sBuilder.Dt("<output name=url                    desc='The URL of the search result with the query string properly URL escaped.' />");
        sBuilder.Dt("<output name=visibleurl             desc='The URL of the search result displayed to the user.' />");
        sBuilder.Dt("<output name=estimatedresultcount   desc='The estimated count of the results returned.' />");
        sBuilder.Dt("<output name=currentpageindex       desc='The current page index.' />");
        sBuilder.Dt("<output name=moreresultsurl         desc='The url to get more results.' />");
        sBuilder.Dt("</rsb:info>");
        return sBuilder.ToString();
    }
  }
}
