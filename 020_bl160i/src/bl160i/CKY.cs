using System;
using EvdeFen;

namespace bl160i {
	/// <summary>
	/// Executes any configured request against the Google Custom Search API.
	/// </summary>
	internal class CKY : mp, mU, VCK {

		public static readonly string E="application/json";

		mK request;
		mf handler;
		int count=0;
		int resultsSoFar=0;
		string url="";
    bool hasError=false;

		int limit=-1;

    /// <summary>
    /// A request is sent only for a "get" type; any other type returns an empty string. An LE marks
    /// hasError, and the result then comes from er.P(), which Uk later reads under
    /// /json/error/errors.
    /// </summary>
    string Send(mK er, string address, string requestType) {
      string res="";

		  try {
        hasError=false;
				if (Lg.m(requestType,"get")) {
			  	res=er.v(address);
        }
      }catch (LE) {
        hasError=true;        
        handler.O(this);
        res=er.P();
      }

      return res;
    }


    /// <summary>
    /// Called after each result.
    /// </summary>
    /// <param name="cn">Operation</param>
    public void Xi(Vsm cn) {
      count++;

      CEs cf=cn.eZ();

      // An error response is raised as a 500 on the first row callback, using the response message
      // when there is one.
      if (hasError && !( Lg.Qe(cf.Ub("message",0)))) {
        throw new LE("500",cn.eZ().Ub("message",0));
      }

      if (hasError && Lg.Qe(cf.Ub("message",0))) {
        throw new LE("500","An Unspecified error has occured.");
      }

			// A limit of -1 means no limit. Otherwise rows past the limit are not emitted; for
			// example limit 25 with resultsSoFar 20 emits rows 1-5 and drops the 6th.
			if (!(count+resultsSoFar>limit && limit!=-1)) {
        // The next-page link is built only when count equals the value from handler.I().O().
        if (handler.I().O()==count) {
					if (!( 
						(limit<=0 || count+resultsSoFar>=limit) && limit!=-1)) {

						if (this.url.Contains("start=")) {
							int x=int.Parse(N(this.url,"start"));

							this.url=Lg.cV(this.url,"start="+x,
								"start="+(resultsSoFar+count) );	
						}
						// Sets start to the absolute offset; for example resultsSoFar 10 with
						// count 10 gives start=20.
						this.url=w(this.url,"start",""+(resultsSoFar+count));

            //If total index is found, and it's still packets to get, return next start index
						if (!Lg.Qe(cn.eZ().Ub("totalResults",0)) && count+resultsSoFar<int.Parse(cn.eZ().Ub("totalResults",0)) && count+resultsSoFar<100) {
							// Format is "url|offset", for example "...&start=20|20".
							cn.Gi("rows@next",url+"|"+(count+resultsSoFar));
						}
					}

				}
			}
				
			if (!( limit>-1 && count+resultsSoFar>limit)) {
				cn.JA();
			}
		}
    
		/// <summary>
		/// Executes the request.
		/// </summary>
		/// <param name="a">Operation.</param>
    public void Uk(Vsm a) {

      request=new mK(a.ei());
      request.jv(E);

      this.url=a.ln("url");

			// Both connection values are required, and the 403 is thrown before any request is
			// made.
			if (Lg.Qe(a.ei().eq("CustomSearchId")) || Lg.Qe(a.ei().eq("ApiKey"))) {
				throw new LE("403","You have not entered all the required fields in the connection string, please refer to documentation to see which fields are required.");
			}

			this.url=w(this.url,"cx",a.ei().eq("CustomSearchId"));
			this.url=w(this.url,"key",a.ei().eq("ApiKey"));

      string requestType=a.ln("requesttype");
	
      string res="";
      handler=new mf(a);


		  if (requestType.Equals("GET")) {
        // limit and resultsSoFar stay at -1 and 0 unless supplied; non-numeric input makes
        // int.Parse throw.
        if (!(Lg.Qe(a.ln("limit")))) limit=int.Parse(a.ln("limit"));
        if (!(Lg.Qe(a.ln("resultsSoFar")))) resultsSoFar=int.Parse(a.ln("resultsSoFar"));

        res=Send(request,this.url,"GET");

        //Wrap a single JSON object in an array.
        if (!(Lg.Qe(res) || !(res.Trim()[0] == '{'))) {
          res = "[" + res + "]";
        }

        handler.O(this);
        handler.h(false);
        handler.e=true;
        handler.m("json");

        CJB aggregates=new CJB();

        // Aggregate xpaths and names are paired by index and lowercased.
        for (int k=0;k<a.lb("aggregatexpaths");k++) {
			    aggregates.v(a.GD("aggregatexpaths",k).ToLower(),a.GD("aggregatenames",k).ToLower());
		    }

        handler.T(aggregates);
    
      }
    
      if (hasError) {
        handler.d(res,"/json/error/errors");
      } else {
			  CJB mappings=new CJB();
			  mappings.v("/json/queries/nextPage/totalResults","totalResults");

			  handler.e=true;

			  int index=1;
			  // When isbyid is "true", only xpathbyid is used; otherwise the numbered XPaths
			  // entries are processed from 1 until the first empty one.
			  if (Lg.m((a.ln("isbyid")),"true")) {
				  handler.j(res, mappings, a.ln("xpathbyid"), true);
			  }else {
				  while (!(Lg.Qe (a.ln("XPaths"+index)))) {
					  handler.j(res, mappings, a.ln("xpaths"+index),true);
					  index++;
				}
			  }
      }
		}
		
		/// <summary>
		/// Overridden replace function.  Handles supported in terms of how an integer, string, and boolean are properly formated.
		/// </summary>
    /// <param name="address">The initial URL</param>
    /// <param name="key">The key used in replacing a portion of the URL</param>
    /// <param name="value">The new value</param>
    /// <returns>A new Url with the specific key value.</returns>
    public static string w(string address, string key, string value) {
			return r(address,key,value, 0);
		}

    /// <summary>
    /// Overridden replace function.  Handles supported in terms of how an integer, string, and boolean are properly formated.
    /// </summary>
    /// <param name="address">The initial URL</param>
    /// <param name="key">The key used in replacing a portion of the URL</param>
    /// <param name="value">The new value</param>
    /// <param name="dataType">The datatype used in formatting the query.</param>
    /// <returns>A new Url with the specific key value.</returns>
    public static string r(string address, string key, string value, int dataType) {
			string result="";

			// dataType 1 wraps the value in single quotes, 2 in double quotes, and 0 leaves it
			// bare.
			if (dataType==1) {
				value="'"+value+"'";
			}
			if (dataType==2) {
				value='"'+value+'"';
			}

			// Only the first "key=" occurrence is replaced. Its value runs to the next '&' or to
			// the end of the string.
			if (address.Contains(key+"=")) {
				int begin=address.IndexOf(key+"=")+key.Length+1;
				
				int end=0;
				for(int m=begin;m<address.Length;m++) {
					if (address[m]=='&') {
						end=m;
						break;
					}
				}

				if (end==0) {
					end=address.Length;
				}

				String old=CJw.N(address,begin,end);

				address=Lg.cV(address,key+"="+old,key+"="+Lg.Qx(value));
			}
			else {
				// The separator depends on whether a query string already exists; for example "a"
				// becomes "a?k=v" and "a?x=1" becomes "a?x=1&k=v".
				if (address.Contains("?")) {
					address=address+"&"+key+"="+Lg.Qx(value);
				}
				else {
					address=address+"?"+key+"="+Lg.Qx(value);
				}
			}

			result=address;

			return result;
		}

		/// <summary>
		/// Finds a property value that may be set in the URL request.
		/// </summary>
		/// <param name="s">The URL of the request.</param>
		/// <param name="name">The name of the component</param>
    /// <returns>Empty if nothing was found, else the found value.</returns>
    public static string N(string s, string name) {
			string ret="";

			// Without '?' there is no query, so the result is empty.
			if (!s.Contains("?")) {
				return "";
			}

			string query=Lg.UI(s,"?")[1];

			string[] pairs=Lg.UI(query,"&");

			// The first pair whose name matches wins, and later duplicates are ignored.
			foreach (string pair in pairs) {
				string[] parts=Lg.UI(pair,"=");
				if (Lg.m(name,parts[0])) {
					ret=parts[1];
					break;
				}
			}

			return ret;
		}


		/// <summary>
		/// Provides the RSB info
		/// </summary>
    /// <returns>A string representation of the info definition.</returns>
    public string US() {
			CJU V=new CJU();
			V.eZ("<rsb:info                     desc='Executes a request against Googlesearch.'>");

			V.eZ("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			V.eZ("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");

			V.eZ("</rsb:info>");

			string res=V.ToString();

			return res;
		}

    /// <summary>
    /// Called after each page.
    /// </summary>
    /// <param name="data">JSON data.</param>
    public void qU(CEs data) {
        
    }

    /// <summary>
    /// Results for each called page.
    /// </summary>
    /// <param name="res">Results.</param>
    public void XZ(VUL<CEs> res) {
    }


	}
}
