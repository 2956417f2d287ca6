/*
 * Runs a Google Custom Search query: Execute builds a request URL from the command's inputs, hands
 * that URL, or one URL per page, to myService.XI, and passes each result to ParseFeed, which turns
 * the Atom entries into output rows. The inputs search, id and apikey raise SearchCustomException
 * when LC returns true for them. The other inputs add a parameter only when LC returns false.
 * GetSchema describes the same inputs and the columns link, updated, title and summary that
 * ParseFeed writes.
 */
namespace CalendarEvents
{
    using System;

    internal class CustomSearch : GoogleServiceBase, ICommand
    {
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
			

			// The base URL already carries alt=atom, so every later parameter is joined with "&".
			// The Atom format is what ParseFeed expects when it looks for /feed and entry
			// elements.
			string requestUrl = "https://www.googleapis.com/customsearch/v1?alt=atom";
			
			// search
			string search = rsRequest.kJ("search");
			// The required inputs are checked in the order search, id, apikey, so a call that
			// lacks several of them reports only the first.
			flag = StringUtil2.LC(search);
			if(flag)
			{
				throw ErrorFactory2.A("SearchCustomException", "The search input must be specified.");
			}
			requestUrl += "&q=" + StringUtil2.Lu(search);
			
			// id
			string searchId = rsRequest.kJ("id");
			flag = StringUtil2.LC(searchId);
			if(flag)
			{
				throw ErrorFactory2.A("SearchCustomException", "The search engine Id must be specified.");
			}
			requestUrl += "&cx=" + StringUtil2.Lu(searchId);
			
			// key
			string apiKey = rsRequest.kJ("apikey");
			flag = StringUtil2.LC(rsRequest.kJ("apikey"));
			if(flag)
			{
				throw ErrorFactory2.A("SearchCustomException", "The API key must be specified.");
			}
			requestUrl += "&key=" + StringUtil2.Lu(apiKey);
			
			// includeTerms
			string includeTerms = rsRequest.kJ("includeterms");
			flag = StringUtil2.LC(includeTerms);
			if(!flag)
			{
				requestUrl += "&exactTerms=" + StringUtil2.Lu(includeTerms);
			}
			
			// excludeTerms
			string excludeTerms = rsRequest.kJ("excludeterms");
			flag = StringUtil2.LC(excludeTerms);
			if(!flag)
			{
				requestUrl += "&excludeTerms=" + StringUtil2.Lu(excludeTerms);
			}
			
			// linksite
			string linkSite = rsRequest.kJ("linksite");
			flag = StringUtil2.LC(linkSite);
			if(!flag)
			{
				requestUrl += "&linkSite=" + StringUtil2.Lu(linkSite);
			}
			
			// relatedsite
			string relatedSite = rsRequest.kJ("relatedsite");
			flag = StringUtil2.LC(relatedSite);
			if(!flag)
			{
				requestUrl += "&relatedSite=" + StringUtil2.Lu(relatedSite);
			}
			
			// filetype
			string fileType = rsRequest.kJ("filetype");
			flag = StringUtil2.LC(fileType);
			if(!flag)
			{
				requestUrl += "&fileType=" + StringUtil2.Lu(fileType);
			}
			
			// geoLocation
			string geoLocation = rsRequest.kJ("geolocation");
			flag = StringUtil2.LC(geoLocation);
			if(!flag)
			{
				requestUrl += "&gl=" + StringUtil2.Lu(geoLocation);
			}
			
			// safe
			string safe = rsRequest.kJ("safe");
			flag = StringUtil2.LC(safe);
			if(!flag)
			{
				requestUrl += "&safe=" + StringUtil2.Lu(safe);
			}
			
			// siteSearch
			string siteSearch = rsRequest.kJ("sitesearch");
			flag = StringUtil2.LC(siteSearch);
			if(!flag)
			{
				requestUrl += "&siteSearch=" + StringUtil2.Lu(siteSearch);
			}
			
			// siteSearchFilter
			string siteSearchFilter = rsRequest.kJ("sitesearchfilter");
			flag = StringUtil2.LC(siteSearchFilter);
			if(!flag)
			{
				// Any value that g does not match with "include" becomes siteSearchFilter=e, so
				// both "exclude" and an unrecognised word produce e. A value for which LC is true
				// adds no parameter at all.
				flag = OptionMatcher.g(siteSearchFilter, "include");
				if(flag)
				{
					requestUrl += "&siteSearchFilter=i";
				}
				else
				{
					requestUrl += "&siteSearchFilter=e";
				}
			}
			
			int num = StringUtil2.Nv(rsRequest.kJ("num"), 10);
			// Only 1 to 100 is accepted; 0, a negative number or 101 throws before any URL is
			// passed to XI.
			flag = num > 0 && num <= 100;
			if(!flag)
			{
				throw ErrorFactory2.A("SearchCustomException", "The Num parameter must between 1 and 100");
			}
			
			// Fewer than ten results go out as a single URL with num set explicitly, e.g. num=7
			// appends &num=7.
			flag = num < 10;
			if(flag)
			{
				requestUrl += "&num=" + num;
				ParseFeed(rsRequest, myService.XI(requestUrl));
			}
			else
			{
				// Larger counts are split into pages of ten, (num + 9) / 10 of them. For num=25
				// that is 34 / 10 = 3 pages, with start 1, 11 and 21.
				for(int page = 0; page < (num + 9) / 10; page++)
				{
					int start = page * 10 + 1;
					
					string pageUrl = requestUrl + "&start=" + start;

					// Only a short final page gets its own num. For num=25 the third page has 25 -
					// 21 + 1 = 5 left and appends &num=5. Full pages carry no num parameter, and
					// neither does any page when num is a multiple of ten.
					if(num - start + 1 < 10)
					{
						pageUrl += "&num=" + (num - start + 1);
					}
					
					ParseFeed(rsRequest, myService.XI(pageUrl));
				}
			}
			
			//END CUSTOMCODE

        }
        //START CUSTOM CODE - add custom methods here
        protected internal void ParseFeed(ContactWriter rsRequest, string s)
        {
			// The reader gets its g, hO and hn calls on the response text s before the first hg.
			// The loops below then use B() as a child count and T(i) as a child name.
			XmlDocumentReader myRs = new XmlDocumentReader();
			myRs.g(true);
			myRs.hO("CacheContent=true");
			myRs.hn(s);
			
			myRs.hg("/feed");
			for(int i = 0; i < myRs.B(); i++)
			{
				if(myRs.T(i).Equals("entry"))
				{
					// The path uses i + 1 because the loop index is 0-based while the path
					// position is 1-based and counts every child, not only entries. If the first
					// two children are title and id, the first entry is at i=2 and its path is
					// "./[3]".
					myRs.hg("./[" + (i+1) + "]");
					
					for(int l = 0; l < myRs.B(); l++)
					{
						string fieldName = myRs.T(l);
						string fieldValue = myRs.B(l);
						if(fieldName.Equals("id"))
						{
							// The entry's id is written under the column name link. Fields other
							// than id, updated, title and summary are not written.
							rsRequest.tD("link", fieldValue);
						}
						else if(fieldName.Equals("updated"))
						{
							rsRequest.tD("updated", fieldValue);
						}
						else if(fieldName.Equals("title"))
						{
							rsRequest.tD("title", fieldValue);
						}
						else if(fieldName.Equals("summary"))
						{
							rsRequest.tD("summary", fieldValue);
						}
					}
					
					// ka is called once per entry, after all of its fields. hg("..") then reverses
					// the earlier "./[n]" step, so the outer loop's next T(i) and B() are read at
					// the level where it started.
					rsRequest.ka();
					myRs.hg("..");
				}
			}
        }
        public string GetSchema()
        {
            XmlBuilder sb = new XmlBuilder();
            sb.XG("<rsb:info desc='Search custom web site using the Google custom search.'>");
            sb.XG(GoogleServiceBase.NamespaceDeclaration);
            sb.XG(GoogleServiceBase.CommonInputsDesc);
            sb.XG(GoogleServiceBase.ApiKeyInputDesc);

			sb.XG("<input name=search            desc='The search expression. You can use the boolean AND, OR, etc query term.' req=true/>");
			sb.XG("<input name=id                desc='The custom search engine ID to scope this search query. You can get it from http://www.google.com/cse' req=true/>");
			sb.XG("<input name=includeterms      desc='Identifies a phrase that all documents in the search results must contain.'/>");
			sb.XG("<input name=excludeterms      desc='Identifies a word or phrase that should not appear in any documents in the search results.'/>");
			sb.XG("<input name=linksite          desc='Specifies that all search results should contain a link to a particular URL.'/>");
			sb.XG("<input name=relatedsite       desc='A URL to a page to which all search results should be related.'/>");
			sb.XG("<input name=filetype          desc='Restricts results to files of a specified extension.' values='pdf,xls,ppt,doc,wps,swf,txt'/>");
			sb.XG("<input name=geolocation       desc='The geolocation parameter value is a two-letter country code. The gl parameter boosts search results whose country of origin matches the parameter value. See the Country Codes page https://developers.google.com/custom-search/docs/xml_results#countryCodes for a list of valid values.'/>");
			sb.XG("<input name=num               desc='Number of search results to return. Default is 10, max is 100.'/>");
			sb.XG("<input name=safe              desc='You can specify the search safety level. Possible values are: high - enables highest level of safe search filtering. medium - enables moderate safe search filtering. off - disables safe search filtering. If safe is not specified, a value of off is assumed.' values='high,medium,off'/>");
			sb.XG("<input name=sitesearch        desc='Restricts results to URLs from a specified site.'/>");
			sb.XG("<input name=sitesearchfilter  desc='Specifies whether to include or exclude results from the site named in the sitesearch parameter. Supported values are: include: include content from site, exclude: exclude content from site' values='include,exclude'/>");



			// These output names are the same keys ParseFeed passes to tD, with link filled from
			// each entry's id.
			sb.XG("<output name=link             desc='The cached URL of the search result.' />");
			sb.XG("<output name=updated          desc='The update time of the search result.' />");
			sb.XG("<output name=title            desc='The title of the search result.' />");
			sb.XG("<output name=summary          desc='The summary of the search result.' />");
			
			sb.XG("</rsb:info>");

            string strXml = sb.ToString();
            return strXml;
        }
        // END CUSTOM CODE
    }
}
