namespace CalendarEvents
{
    using System;

    internal class WebSearch : GoogleServiceBase, ICommand
    {
        JsonReader rs;
        public void Execute(ContactWriter rsRequest)
        {
            bool flag = false;
 
            if (StringUtil2.V())
            {
                StringUtil2.xx(rsRequest, null);
            }
            this.Context = rsRequest;
            
            //START CUSTOMCODE - set your variables here

			UrlFetcher myService = new UrlFetcher(rsRequest);
			
			// referer
			string referer = rsRequest.kJ("referer");
			// referer is checked directly for null or "" rather than with LC, and only a non-empty
			// value is passed to myService.GD.
			flag = referer == null || referer.Equals("");
			if(!flag)
			{
				myService.GD(referer);
			}
			
			// build url
			XmlBuilder requestUrl = new XmlBuilder();
			requestUrl.XG("http://ajax.googleapis.com/ajax/services/search/web?");
			requestUrl.XG("v=1.0&");
			
			requestUrl.XG("q=" + StringUtil2.Lu(rsRequest.kJ("search")));
			// results is appended lowercased and without Lu, so the schema's LARGE becomes
			// rsz=large. safesearch below is handled the same way.
			requestUrl.XG("&rsz=" + rsRequest.kJ("results").ToLower());

			string start = rsRequest.kJ("start");
			flag = StringUtil2.LC(start);
			if(!flag)
			{
				requestUrl.XG("&start=" + StringUtil2.Lu(start));
			}
			
			string safe = rsRequest.kJ("safesearch");
			flag = StringUtil2.LC(safe);
			if(!flag)
			{
				requestUrl.XG("&safe=" + safe.ToLower());
			}
			
			string key = rsRequest.kJ("apikey");
			flag = StringUtil2.LC(rsRequest.kJ("apikey"));
			if(!flag)
			{
				requestUrl.XG("&key=" + StringUtil2.Lu(key));
			}
			
			// send the request
			string response = myService.XI(requestUrl.ToString());
			
			rs = new JsonReader();
			rs.L(true);
			rs.u("CacheContent=true");
			rs.H(response);
			
			// find actual search results
			string estimatedCount = FindValue("/json/responseData/cursor/", "estimatedResultCount");
			string pageIndex = FindValue("/json/responseData/cursor/", "currentPageIndex");
			string moreResultUrl = FindValue("/json/responseData/cursor/", "moreResultsUrl");
			
			// Loop each result
			string currentResult = "/json/responseData/results";
			int size = 0;
			
			// If locating or counting the results throws, size stays 0 and Execute writes no rows
			// instead of failing.
			try
			{
				rs.Q(currentResult);
				size = rs.u();
			}
			catch(Exception)
			{
			}
			
			for(int i = 0; i <  size; i++)
			{
				// The path uses the 1-based position i + 1 and ends in "/" so FindValue can append
				// a field name, e.g. /json/responseData/results/[1]/url.
				string searchResult = currentResult + "/[" + (i+1) + "]/";
				
				// get next level
				if(FindValue(searchResult, "GsearchResultClass").ToLower().Equals("GwebSearch".ToLower()))
				{
					string url = FindValue(searchResult, "url");
					string titleNoFormatting = FindValue(searchResult, "titleNoFormatting");
					
					rsRequest.tD("unescapedurl", FindValue(searchResult, "unescapedUrl"));
					rsRequest.tD("url", url);
					rsRequest.tD("visibleurl", FindValue(searchResult, "visibleUrl"));
					rsRequest.tD("cacheurl", FindValue(searchResult, "cacheUrl"));
					rsRequest.tD("title", FindValue(searchResult, "title"));
					rsRequest.tD("titlenoformatting", titleNoFormatting);
					rsRequest.tD("content", FindValue(searchResult, "content"));
					rsRequest.tD("estimatedresultcount", estimatedCount);
					rsRequest.tD("currentpageindex", pageIndex);
					rsRequest.tD("moreresultsurl", moreResultUrl);
					
					// cacheAttributes
					rsRequest.tD("rss:guid", url);
					
					// The label number is the result's array position, so a skipped non-web result
					// leaves a gap, e.g. "SearchWeb result 1" followed by "SearchWeb result 3".
					rsRequest.tY("SearchWeb result " + (i+1), titleNoFormatting);
				}
			}
			
			//END CUSTOMCODE
        }
        //START CUSTOM CODE - add custom methods here
        
        private string FindValue(string parentNode, string curNode)
        {
        	// The local rs shadows the field, so this.rs is the reader and rs is the text. It
        	// starts as "", so an exception returns an empty string without running UnIcode.
        	string rs = "";

        	try
        	{
        		this.rs.Q(parentNode + curNode);
        		rs = this.rs.L();
				// Values of two characters or fewer, other than an empty quoted string, are returned as read.
				if(rs.Length > 2 || rs.Equals("\"\""))
				{
					// strip the enclosing quotes
					rs = OptionMatcher.m(rs, 1, rs.Length - 1);
				}
				rs = UnIcode(rs);
			}
			catch(Exception)
			{
			}
			return rs;
        }
        
        // convert unicode character (%uxxxx) to string
        private string UnIcode(string text)
        {
			XmlBuilder result = new XmlBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                // An escape needs '%' or '\', then 'u' and four hex digits. The i < text.Length -
                // 5 test keeps i + 5 inside the text, so a sequence cut off at the end is copied
                // as is.
                if ((text[i] == '%' || text[i] == '\\') && i < text.Length - 2)
                {
                    if (text[i + 1] == 'u' && i < text.Length - 5)
                    {
                        int d1 = HexValue(text[i + 2]);
                        int d2 = HexValue(text[i + 3]);
                        int d3 = HexValue(text[i + 4]);
                        int d4 = HexValue(text[i + 5]);

                        // If any of the four digits is not hex, the '%' or '\' is copied as is and
                        // scanning resumes at the next character.
                        if (d1 >= 0 && d2 >= 0 && d3 >= 0 && d4 >= 0)
                        {
                            result.XG((char)((d1 << 12) | (d2 << 8) | (d3 << 4) | d4));
                            i += 5;
                            continue;
                        }
                    }
                }
                result.XG(text[i]);
            }

			return result.ToString();
        }

        private int HexValue(char ch)
        {
            // Returns 0 to 15 for a hex digit of either case and -1 otherwise, e.g. 'c' and 'C'
            // give 12 and 'g' gives -1. UnIcode treats any -1 as not an escape.
            int value = -1;
            if (ch >= '0' && ch <= '9')
            {
                value = (ch - '0');
            }
            else if (ch >= 'a' && ch <= 'f')
            {
                value = (ch - 'a' + 10);
            }
            else if (ch >= 'A' && ch <= 'F')
            {
                value = (ch - 'A' + 10);
            }
            return value;
        }
        
        public string GetSchema()
        {
            XmlBuilder sb = new XmlBuilder();
            sb.XG("<rsb:info desc='Search using the Google web search.'>");
            sb.XG(GoogleServiceBase.NamespaceDeclaration);
            sb.XG(GoogleServiceBase.CommonInputsDesc);
            sb.XG("<input name=search                  desc='The search terms.' required=true />");
            sb.XG("<input name=results                 desc='The size of the results returned.  SMALL contains 4 results, LARGE contains 8 results.' required=true values='LARGE,SMALL' default='LARGE' />");
            sb.XG("<input name=start                   desc='The start index of the search results to return.' />");
            sb.XG("<input name=safesearch              desc='Restrict search results based on Google&apos;s safe search.' default='ACTIVE' values='ACTIVE,MOMDERATE,OFF' />");
            sb.XG("<input name=apikey                  desc='The API key affiliated with your search requests.' />");
            sb.XG("<input name=referer                 desc='The referer URL associated with your API key.' />");
            sb.XG("<output name=cacheurl               desc='The cached URL of the search result.' />");
            sb.XG("<output name=content                desc='The content of the search result.' />");
            sb.XG("<output name=title                  desc='The formatted title of the search result.' />");
            sb.XG("<output name=titlenoformatting      desc='The unformatted title of the search result.' />");
            sb.XG("<output name=unescapedurl           desc='The unescaped URL of the search result.' />");
            sb.XG("<output name=url                    desc='The URL of the search result with the query string properly URL escaped.' />");
            sb.XG("<output name=visibleurl             desc='The URL of the search result displayed to the user.' />");
            sb.XG("<output name=estimatedresultcount   desc='The estimated count of the results returned.' />");
            sb.XG("<output name=currentpageindex       desc='The current page index.' />");
            sb.XG("<output name=moreresultsurl         desc='The url to get more results.' />");
            sb.XG("</rsb:info>");

            string strXml = sb.ToString();
            return strXml;
        }
        // END CUSTOM CODE
    }
}
