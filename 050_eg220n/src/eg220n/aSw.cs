using System;
using cTm = EvdeFen.Raldebex.GoogleCalendar.cbX;
using cay = eb102w.cay;
using EBv = eb102w.EBv;
using cPh = MelmeTro.cPh;
using DFw = MelmeTro.DFw;
using EvdeFen.Raldebex.GoogleCalendar;

namespace eg220n {
	/// <summary>
	/// Sends one HTTP request to the calendar API and feeds the JSON response to the parser,
	/// tracking paging and the row limit.
	/// </summary>
	internal class aSw : cVw, cPa, caa, cEJ, cTP {
		private cwS responseStream;
		private bool hasMore;
		private string tableName;
	
		// This method is main entry point for requests. It accepts all attributes
		// and elements.
		public void Tn(bmV request)
		{	
			// buffer for the whole response
			responseStream = new cwS("UTF8", this);
			
			String accessToken = request.dG("oauthaccesstoken");
			if (cwn.sH(accessToken))
			{
				// Checked before any request so a missing token fails early with a translatable
				// message.
				throw aSS.i("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
			}
			
			/////////////////// variables ///////////////////
			// set paging stuff
			limit = cwn.sH(request.dG("limit")) ? -1 : cwn.sW(request.dG("limit"));
			previousResults = cwn.sH(request.dG("resultssofar"))?0:cwn.sW(request.dG("resultssofar"));
			cay https = new cay(request.ES());

			// create the https object
			https.g("Bearer " + accessToken);
			
			// set the content type
			https.km("application/json"); 
			
			// store also original table name
			tableName = request.dG("tableName");
			
			// Set if debug limit
			if (cwn.ii(request.dG("verbosity"), 0) < 3)	https.vC(10000);

			// create and configure HTTP request
			httpRequest = new caT(https);
			httpRequest.B(request.dG("postdata"));
			httpRequest.H(this);
		
			// initialize json parser and handler
			jsonParser = new cPh(request);
			jsonParser.g(this);
			jsonParser.K(true);
			jsonParser.B("|");
			jsonParser.a(cPh.dgy);

			// set paging and default attribute processing
			ConfigureParser(request);

			/////////////////// call stores service ///////////////////
			// make the request
			try{
				// execute HTTP method (verb) based on table
				httpRequest.w(request.dG("requesttype"));
			}
			catch(cXD error){
				HandleError(error);
			}
			finally{
				httpRequest.Y();
			}
			
			// raise eventually callback exception in main thread
			if (this.callbackError!=null)
			{
				// Errors raised inside the data callback are stored and thrown here on the calling
				// thread.
				throw (cXD)this.callbackError;
			}
			
			// this will call tr/c back again for next token
			jsonParser.i();
			// Zero rows parsed means the repeat element held nothing, so the raw JSON is parsed
			// again at "/json" to read nextPageToken.
			if(jsonParser.g() == 0)
			{
				hasMore = true;
				jsonParser.g(null);
				// ajson for get all children
				if (cwn.se(contentType, "application/json", true))
				{
					jsonParser.i(responseBuffer.N(), "/json");
				}
				// The next token is taken from the first row of that parse.
				if (jsonParser.B().Xb() > 0)
				{
					var firstRow = jsonParser.B().Wb(0);
					this.nextPageToken = firstRow.rm("nextpagetoken");
				}
			}
			else
			{
				// Any rows parsed mean paging is handled per row in CC.
				hasMore = false;
			}
		}
	
		// try to catch 404s of ids because they contain /
		private void HandleError(cXD error) {
			var response = responseBuffer.N();
			if
			(
						httpRequest.j() == 404 && response != null && response.Contains("Not Found")
				|| 	httpRequest.j() == 400 && response != null && response.Contains("Invalid resource id value.")
				||	httpRequest.j() == 403 && response != null && cwn.@is(tableName, "AccessControlRules")
			)
            {
				throw new EaT("A row with that key was not found");
			}
			else if (httpRequest.j() == 401 && response != null && response.Contains("Request had invalid authentication credentials. Expected OAuth 2 access token, login cookie or other valid authentication credential"))
			{
				throw new cTh("401", cwn.aF(error));
			}
			else
			{
				throw error;
			}
		}
		
		// This method configures the cPh JSON parser to understand our JSON.
		private void ConfigureParser(bmV request) {
			int idx;
			bZR noopAggregates = new bZR();
			bZR aggregates = new bZR();
			for (idx = 0; idx < request.dS("aggregatexpaths"); ++idx) {
				aggregates.U(request.Jn("aggregatexpaths", idx), request.Jn("aggregatenames", idx));
			}

			bZR commaSeparated = new bZR();
			for (idx = 0; idx < request.dS("commaseparatedxpaths"); ++idx) {
				commaSeparated.U(request.Jn("commaseparatedxpaths", idx), request.Jn("commaseparatednames", idx));
			}

			jsonParser.L(commaSeparated);
			
			/////////////////// set aggregates for nextPageToken ///////////////////
			jsonParser.t(aggregates);				
			
			// This sets the appropriate properties on the parser.
			jsonParser.c(true);
			jsonParser.H(true);

			// we need that the repeateElement based on a XPath (/json) for the size attribute
			EDh<string> repeatElements = new EDh<string>();
			for (idx = 0; idx < request.dS("repeatElementXPath"); ++idx) {
				repeatElements.Add(request.Jn("repeatElementXPath", idx));
			}
			// add noop aggregates for repeating element to know which part of the payload we are in
				noopAggregates.U("/json/nextPageToken", "_nextPageToken_");
		
			// Fire it up!
			jsonParser.c(noopAggregates, repeatElements, true);
		}
		
		// This method returns the Update Aggregate (if one was found) as a set of
		// ReturnParams
		public void CC(bmV request)
		{
			byX current = request.EG();
			
			// count response rows
			pageResults++;
			
			// get set on first call
			
			if(pageCount == 0)pageCount = jsonParser.g();
			
			// Example: limit 25, 20 earlier rows; rows 1-5 of this page pass, row 6 does not.
			var withinLimit = limit >= pageResults + previousResults // limit not exceeded
			||	limit == -1;  // no limit
			if (withinLimit)
			{
				// check if we should advance to next page
				if (pageResults == pageCount && limit != (pageResults + previousResults) )
				{
					var pageToken = current.rm("_nextPageToken_");
					if (!cwn.sH(pageToken))
					{
						// get next page token by paging over it
						request.Ju("rows@next", (pageResults + previousResults) + "|" + pageToken);
					}
				}
				hasMore = false;
				request.Sn();
			}
		}
		
		public string c() {
			var token = nextPageToken;
			return token;
		}
		
		public void CI(EDh<byX> fE) {
		}

		// Not used
		public void uo(int a, string s)
		{
		}
		
		// Not used
		public void nA(string hdr, int seq, string value)
		{
		}
		
		// Not used
		public void ul(int h, string status)
		{
		}

		// Not used
		public void lF(int a)
		{
		}

		// Not used
		public void uC(int h, string status)
		{
		}

		// This method is called for each HTTP response
		// header, one at a time.
		public void uI(string k, string v)
		{
			// must be in json
			if (k.ToLower().Equals("content-type"))
			{
				jsonParser.f(v);
				// for fallback
				contentType = v;
			}
		}

		// Not used
		public void nW(int h, string method, string uri)
		{
		}
		
		// Not used
		public void uJ(string hdr, bool[] skip)
		{
		}
		
		// Not used
		public void o(string hdr, string hname, string value, string part, string name, bool isFile)
		{
		}
		
		// Not used
		public void P(byte[] data, string hdr, string hname, string value, bool[] skip)
		{
		}
		
		// Not used
		public void lm(string uri)
		{
		}
		
		// Not used
		public void lT(int total)
		{
		}

		// Not used
		public void nv(string method, int idx, string value)
		{
		}

		// This method is the callback for input. It is called
		// for each type of request (write() pertains to incoming data)
		public void nk(int type, long total, int position, byte[] data)
		{
			// DATA
			if (type == 1)
			{
				try{
					// we dont need the whole response for paging
					if (responseBuffer.p() < 1024)
					{
						responseBuffer.s(data);
					}
					// for later fallback
					responseStream.D(data, 0, data.Length);
				}catch(Exception e){
					callbackError = e;
				}
			}
		}

		public bool H() {
			var more = hasMore;
			return more;
		}
		
		public void un(char[] c, int offset, int len)
		{
			// parse json here
			jsonParser.Y(new string(c, offset, len));
		}

		// This method returns the timestamp string used by this service in its filters.
		public string Tz()
		{
			var tsString = "";
			return tsString;
		}
		
		private cPh jsonParser = null;
		private Exception callbackError = null;
		private int limit = -1; // limit, -1 = unlimited
		private int pageCount = 0; // child count of the current page
		private int pageResults = 0; // results from this page
		private int previousResults = 0; // results from other pages
		private cTR responseBuffer = new cTR();
		private String nextPageToken = "";
		private caT httpRequest = null;
		private string contentType = "";
	}

}
