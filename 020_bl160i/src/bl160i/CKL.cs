using System;
using EvdeFen;

namespace bl160i {
	/// <summary>
	/// Search with the Web Search Widget
	/// </summary>
	internal class CKL : Caa, mp {
		mN parser;

    /// <summary>
    /// Executes the request.
    /// </summary>
    /// <param name="a">Operation.</param>
    public void Uk(Vsm a) {

			if (!Lg.I()) {
				Lg.XU(a,null);
			}

			this.a=a;

			mw cw=new mw(a);
      string refer=a.ln("referer");

			// cw.XD is called only when a referer is given and is not an empty string; otherwise
			// the request goes out without that call.
			if (refer!=null && !refer.Equals("")) {
				cw.XD(refer);
			}
			
			CJU q=new CJU();

			q.eZ("http://ajax.googleapis.com/ajax/services/search/web?");
			q.eZ("v=1.0&q="+Lg.Qx(a.ln("search")));
			// rsz takes the results input lowercased, so the LARGE or SMALL values listed in US
			// arrive as large or small; unlike search, it does not go through Lg.Qx.
			q.eZ("&rsz="+a.ln("results").ToLower());

			string start=a.ln("start");
			if (!Lg.Qe(start)) {
				q.eZ("&start="+Lg.Qx(start));
			}

			string safe=a.ln("safesearch");
			if (!Lg.Qe(safe)) {
				q.eZ("&safe="+safe.ToLower());
			}

			String apiKey=a.ln("apikey");
			if (!Lg.Qe(a.ln("apikey"))) {
				q.eZ("&key="+Lg.Qx(apiKey));
			}

			String res=cw.UR(q.ToString());
			
			parser=new mN();
			parser.d(true);

			parser.P("CacheContent=true");
			parser.O(res);

			//Get info on search.
			String estResults=get("/json/responseData/cursor/","estimatedResultCount");
			String curIndex=get("/json/responseData/cursor/","currentPageIndex");
			String moreResults=get("/json/responseData/cursor/","moreResultsUrl");

			String baseXP="/json/responseData/results";

			// If the results path cannot be selected, the exception is swallowed and size stays 0,
			// so an empty or error reply produces no rows instead of failing.
			int size=0;
			try {
				parser.y(baseXP);
				size=parser.T();
			}
			catch (Exception) {
				//Ignore error here.  Maybe there's no data.
			}

			for (int i=0;i<size;i++) {
				// Result positions in the path are 1-based: i=0 builds
				// /json/responseData/results/[1]/.
				String xp=baseXP+"/["+(i+1)+"]/";

				String group=get(xp,"GsearchResultClass");
				
				// A missing class comes back from get as an empty string and is skipped as well.
				// Skipped entries still use up a number, so row labels can jump, for example from
				// result 1 to result 3.
				if (!group.ToLower().Equals("GwebSearch".ToLower()))
					continue;

				String url=get(xp,"url");
				String type=get(xp,"titleNoFormatting");

				String unescapedUrl=get(xp,"unescapedUrl");
				String visibleUrl=get(xp,"visibleUrl");
				String cacheUrl=get(xp,"cacheUrl");
				String title=get(xp,"title");
				String content=get(xp,"content");

				a.Gi("unescapedurl",unescapedUrl);
				a.Gi("url",url);
				a.Gi("visibleurl",visibleUrl);
				a.Gi("cacheurl",cacheUrl);
				a.Gi("title",title);
				a.Gi("titlenoformatting",type);
				a.Gi("content",content);
				a.Gi("estimatedresultcount",estResults);
				a.Gi("currentpageindex",curIndex);
				a.Gi("moreresultsurl",moreResults);

				// The result url is reused as the rss:guid value.
				a.Gi("rss:guid",url);

				a.GZ("SearchWeb result "+(i+1),type);
			}
		}

		/// <summary>
		/// Any exception while selecting or reading the field yields an empty string, so callers
		/// get "" instead of an error for a missing field. Values longer than two characters pass
		/// through CJw.N(ret,1,Length-1) before unescaping.
		/// </summary>
		String get(String xpath, String name) {
			String ret="";
			try {
				parser.y(xpath+name);
				ret=parser.N();
				if (ret.Length>2) { 
					ret=CJw.N(ret,1,ret.Length-1);
				}
				ret=unescapeUnicode(ret);
			}
			catch (Exception) {
				//Ignore errors from empty search results.
			}
			
			return ret;
		}

		string unescapeUnicode(String val) {
			CJU b=new CJU();

			for (int i=0;i<val.Length;i++) {
				if ((val[i]=='%' || val[i]=='\\') && i<(val.Length-2)) {
					if (val[i+1]=='u' && i<(val.Length-5)) {
						int b1=getHexValue(val[i+2]);
						int b2=getHexValue(val[i+3]);
						int b3=getHexValue(val[i+4]);
						int b4=getHexValue(val[i+5]);
						// If any digit is not hex, nothing is decoded and the % or \ is copied
						// through as a plain character.
						if (b1>=0 &&  b2>=0 && b3>=0 && b4>=0) {
							b.eZ((char)( (b1<<12) | (b2<<8) | (b3<<4) | (b4) ));
							i+=5;
							continue;
						}
					}
				}

				b.eZ(val[i]);
			}

			return b.ToString();
		}
		/// <summary>
		/// Maps one hex digit of either case to 0-15 and anything else to -1; for example 'c' gives
		/// 0x63-0x61+10 = 12.
		/// </summary>
		int getHexValue(char val) {
			int ret=0;
			if (val>=0x30 && val <=0x39) {
				ret=val-0x30;
			}else if (val>=0x061 && val<=0x66) {
				ret=(val-0x61)+10;
			}else if (val>=0x41 && val<=0x46) {
				ret=(val-0x41)+10;
			}
			else {
				ret=-1;
			}
			
			return ret;
		}
		/// <summary>
		/// Provides the RSB info
		/// </summary>
    /// <returns>Returns the info definition for the operation.</returns>
    public string US() {
			// Input names here match the a.ln keys read in Uk, and output names match the a.Gi
			// keys it sets, so a rename must be made in both places.
			CJU ret=new CJU();

			ret.eZ("<rsb:info desc='Search using the Google web search.'>");

			ret.eZ(Caa.K);
			ret.eZ(Caa.I);
			
			ret.eZ("<input name=search                  desc='The search terms.' required=true />"); 
			ret.eZ("<input name=results                 desc='The size of the results returned.  SMALL contains 4 results, LARGE contains 8 results.' required=true values='LARGE,SMALL' default='LARGE' />");
			ret.eZ("<input name=start                   desc='The start index of the search results to return.' />"); 
			ret.eZ("<input name=safesearch              desc='Restrict search results based on Google&apos;s safe search.' default='ACTIVE' values='ACTIVE,MOMDERATE,OFF' />"); 
			ret.eZ("<input name=apikey                  desc='The API key affiliated with your search requests.' />");
			ret.eZ("<input name=referer                 desc='The referer URL associated with your API key.' />");

			ret.eZ("<output name=cacheurl               desc='The cached URL of the search result.' />"); 
			ret.eZ("<output name=content                desc='The content of the search result.' />"); 
			ret.eZ("<output name=title                  desc='The formatted title of the search result.' />"); 
			ret.eZ("<output name=titlenoformatting      desc='The unformatted title of the search result.' />"); 
			ret.eZ("<output name=unescapedurl           desc='The unescaped URL of the search result.' />");
			ret.eZ("<output name=url                    desc='The URL of the search result with the query string properly URL escaped.' />"); 
			ret.eZ("<output name=visibleurl             desc='The URL of the search result displayed to the user.' />");
			ret.eZ("<output name=estimatedresultcount   desc='The estimated count of the results returned.' />");
			ret.eZ("<output name=currentpageindex       desc='The current page index.' />");
			ret.eZ("<output name=moreresultsurl         desc='The url to get more results.' />");

			ret.eZ("</rsb:info>");

			string res=ret.ToString();

			return res;
		}




	}
}
