using System;
using System.Xml.XPath;

namespace CalendarEvents
{
	/// <summary>
	/// Query operation for one worksheet: uses the row (list) feed unless visapilink is given, in
	/// which case the query goes to the visualization endpoint instead.
	/// </summary>
	class SheetQueryCommand : SheetOperationBase, ICommand, IResponseReceiver, IOperationHandler
	{
		// Constructor
		public SheetQueryCommand()
		{
		}
		public static String CommandName = "sheetquery";
		// Operation entry point
		public void Execute(ContactWriter request)
		{
			if(StringUtil2.V())
			{
				StringUtil2.xx(request, null);
			}
			Context = request;

			// Read all parameters
			String query = request.kJ("query");
			String visApiLink = request.kJ("visapilink");
			// The token is read before choosing a path because both the list feed and the
			// visualization request send it.
			String authToken = GetAuthToken(request, SheetOperationBase.S);

			// 1. Send the request to the Google Sheets server
			if(StringUtil2.LC(visApiLink))
			{
				// With no visapilink the query string is optional and becomes the "sq" filter on
				// the list feed; empty means all rows.
				QueryListFeed(request, query, authToken);
			}
			// The query needs to be sent by Google Visualization API if the visapilink is specified
			// And the visapilink always goes with query together, otherwise an exception will be thrown here.
			else
			{
				if(!StringUtil2.LC(query))
				{
					QueryVisualizationApi(request, visApiLink, query, authToken);
				}else
				{
					// A visapilink without a query has nothing to send as "tq", so it is rejected
					// rather than sent empty.
					throw ErrorFactory2.A("QueryException", "The query string must be specified while visapilink is specified.");
				}
			}
		}
		private void QueryListFeed(ContactWriter request, String query, String authToken)
		{
			// Parse the spreadsheet and worksheet URL from the input
			String name      = request.kJ("name");
			String sheetname = request.kJ("sheetname");
			String reverse   = request.kJ("reverse").ToLower();
			String orderby   = request.kJ("orderby");
			String maxresults = request.kJ("maxresults");
			String start      = request.kJ("start");
			String id          = request.kJ("id");
			String rowid       = StringUtil2.Nl(request.kJ("rowid"), ""); // Row ID is used for deleting and updating rows
			String listfeed    = request.kJ("listfeed");
			String feedlink    = request.kJ("feedlink");

			// Check for a worksheet Id first (may not have been supplied)
			String feedUrl = "";
			// Precedence is listfeed, then rowid, then id, then name lookup; the first non-empty
			// input wins and the rest are ignored.
			if(!StringUtil2.LC(listfeed))
			{ // listfeed is already set
				feedUrl = listfeed;
			}
			else if(!StringUtil2.LC(rowid))
			{	// This is a filter using the rowid
				// A row ID is used as the full request URL, so it must already be an absolute row
				// entry link.
				feedUrl = rowid;
			}
			else if(!StringUtil2.LC(id))
			{ // Id is specified
				// Turns a worksheet ID into its list feed, e.g. ".../worksheets/KEY/WID" becomes
				// ".../list/KEY/WID/private/full".
				feedUrl = id.Replace("/worksheets/", "/list/") + "/private/full";
			}
			else
			{
				// The lookup needs a sheetname plus either a spreadsheet name or a feedlink;
				// anything less cannot identify one worksheet.
				if(StringUtil2.LC(sheetname) || (StringUtil2.LC(name) && StringUtil2.LC(feedlink)))
				{
					throw ErrorFactory2.A("QueryException", "You must specify (a) listfeed, (b) row Id, (c) Id, (d) both the name and sheetname, or (e) sheetname and feedlink.");
				}

				// Get a list of worksheets
				feedUrl = c(request, authToken);
				if(StringUtil2.LC(feedUrl))
				{
					throw ErrorFactory2.A("QueryException", "The specified spreadsheet or worksheet cannot be found.");
				}
			}

			// Add additional columns from the filter and order by fields
			if(StringUtil2.LC(rowid))
			{
				// The query params are only added when no row Id is given
				feedUrl = feedUrl + String.Concat("?start-index=", StringUtil2.Lu(start), "&reverse=", StringUtil2.Lu(reverse));
				// start-index and reverse are always sent, even when empty; the remaining
				// parameters are added only when supplied.
				if(!StringUtil2.LC(orderby))
				{
					feedUrl = feedUrl + "&orderby=" + StringUtil2.Lu(orderby);
				}
				if(!StringUtil2.LC(maxresults))
				{
					feedUrl = feedUrl + "&max-results=" + StringUtil2.Lu(maxresults);
				}
				if(!StringUtil2.LC(query))
				{
					// The query is URL-encoded through Lu so operators and spaces survive as one
					// parameter value.
					feedUrl = feedUrl + "&sq=" + StringUtil2.Lu(query);
				}
			}

			// Setup the progressive output parsing object
			feedParser = new FeedRequest(request);
			feedParser.A(this);
			feedParser.V(true);

			// Set the parsing for the result header.. optional

			ConnectionStringReader fields = new ConnectionStringReader();
			// A single row entry is returned as the document root, while a feed wraps entries in
			// "/feed", so the paths differ by this prefix.
			String prefix = StringUtil2.LC(request.kJ("rowid")) ? "/feed" : "";
			fields.B(prefix + "/entry@etag", "etag");
			fields.B(prefix + "/entry/link@href", "rowlink");
			fields.B(prefix + "/entry/id'", "rowid");
			// Registers the field mappings under the entry path so each entry is emitted as one
			// row.
			feedParser.u(fields, prefix + "/entry", true);

			// Tell to parse callback function as a repeatable unit.
			feedParser.B(true);

			responseBuffer = new ResponseBuffer();
			// The response arrives through OnResponseData, which feeds the parser as chunks come
			// in.
			SendRequestWithParams(GoogleServiceBase.GetMethod, null, authToken, feedUrl, "3.0", this);

			// Get problem with update progress callback.
			if(callbackError != null)
			{
				// Errors raised inside the callback cannot escape it, so they are stored there and
				// rethrown here once the request returns.
				throw callbackError;
			}

			// At the end of the operation you should check if there is an error in the parsing
			// If there is then you MUST throw the one created there to stop the operation properly.
			feedParser.x();
		}

		/*
		 *  Post Process any retrieved columns of entries, into typed outputs
		 */
		public void NormalizeRowAttributes(ContactWriter request)
		{
			// Called once per parsed entry; renames the id attribute and records column order
			// before the row is written.
			AttributeItemBase row = request.kl();

			// AppendColumn for IUD
			if(!StringUtil2.LC(row.GetAttr("ggl:id")))
			{
				// The entry id is exposed as ggl:rowid so it can be passed back as the rowid input
				// for later updates or deletes.
				row.SetAttr("ggl:rowid", row.GetAttr("ggl:id"));
				row.ClearAttrs("ggl:id");
			}

			// Propogate the column ordering on the row through to the Top
			for(int i = 0; i < row.GetAttrCount("xml:repeatelementorder"); i++)
			{
				if(row.GetAttr("xml:repeatelementorder", i).StartsWith("gsx:"))
				{
					String column = row.GetAttr("xml:repeatelementorder", i);
					// Only "gsx:" elements are worksheet columns; the part after the colon is
					// appended, e.g. "gsx:price" gives "price".
					row.AppendAttr("ggl:columnorder", OptionMatcher.L(column, column.IndexOf(":") + 1));
				}
			}

			request.ka();
		}
		
		private void QueryVisualizationApi(ContactWriter request, String visApiLink, String query, String authToken)
		{
			// Acess the visualization api to query sheets
			// base url that is sent to the Google
			String baseUrl = visApiLink + "&tq=" + StringUtil2.Lu(query);
			// Get the result from google
			// Google treat the whole result as an object when using json format
			// So we need to do a little bit processing to get rid of the 'objects' 
			// in the result.
			String strResult = this.SendRequest(GoogleServiceBase.GetMethod, null, authToken, baseUrl);
			if(!StringUtil2.LC(strResult))
			{ // No need to continue if the the data is empty
				// Process the result to change the 'json' structure from object
				// to array.
				strResult = OptionMatcher.m(strResult, 39, strResult.Length - 2);
				// Parse the result to an 'array'
				String strProcessedResult = ConvertToJson(strResult);
				// Get the json from the string we've just create.
				try
				{
					// Setup json node for parsing response infomation
					jsonReader = new JsonReader();

					// Set the Json in order to get the available query count
					jsonReader.L(true);					
					jsonReader.u("CacheContent=true");
					jsonReader.u("ReturnRawString=false");
					// The rewritten text is loaded into the reader, which then answers path
					// lookups against it.
					jsonReader.H(strProcessedResult);

					// Test if the status: error
					String strStatus = GetJsonValue("/json/", "status");
					// The service reports query errors inside a normal response, so the status
					// field is checked before any table data is read.
					if(OptionMatcher.g(strStatus, "error"))
					{
						String strReason    = GetJsonValue("/json/errors/[1]/", "message");
						String strDetailMsg = GetJsonValue("/json/errors/[1]/", "detailed_message");
						throw new ConnectorException(strReason + ": " + strDetailMsg);
					}
					// Get query count
					jsonReader.Q("/json/table/cols/");
					XmlBuilder strbldrOutput = new XmlBuilder();
					int intCountOfQueryResult = jsonReader.u();
					String[] arrOfQueuryResultCols = new String[intCountOfQueryResult];
					for(int i = 0; i < intCountOfQueryResult; i ++)
					{
						// Spaces are removed from labels because each label becomes part of an
						// output name "gsx:<label>".
						arrOfQueuryResultCols[i] = (GetJsonValue("/json/table/cols/[" + (i + 1) + "]/", "label")).Replace(" ", "");
						strbldrOutput.XG(GetJsonValue("/json/table/cols/[" + (i + 1) + "]/", "id") + ":" + arrOfQueuryResultCols[i] + ", ");
					}
					// Trims the trailing ", "; with no columns the length stays 0 so the trim
					// never goes negative.
					String strBldrEntry = OptionMatcher.x(strbldrOutput, 0, strbldrOutput.L() > 0 ? strbldrOutput.L() - 2 : 0);

					// Assign the content of query result into output name value pair
					jsonReader.Q("/json/table/rows/");
					int intLenCountOfRows = jsonReader.u(); 
					for(int i = 0; i < intLenCountOfRows; i ++)
					{
						XmlBuilder strbldrContent = new XmlBuilder();						
						for(int j = 0; j < arrOfQueuryResultCols.Length; j ++)
						{
							// Get the formated value from data
							String strValue = GetJsonValue("/json/table/rows/[" + (i + 1) + "]/c/[" + (j + 1) + "]/", "f");
							// The formatted value "f" is preferred; the raw value "v" is used only
							// when no formatted value exists.
							if(StringUtil2.LC(strValue))
							{
								strValue = GetJsonValue("/json/table/rows/[" + (i + 1) + "]/c/[" + (j + 1) + "]/", "v");
							}
					
							// Assign the value to output name value pairs
							if(!StringUtil2.LC(strValue))
							{
								// Empty cells are left out of content, but a gsx output is still
								// written for them so every column appears in each row.
								strbldrContent.XG(arrOfQueuryResultCols[j] + ":" + strValue + ", ");
							}
							request.tD("gsx:" + arrOfQueuryResultCols[j], strValue);
						}
						request.tD("columnids", strBldrEntry);
						request.tD("content", OptionMatcher.x(strbldrContent, 0, strbldrContent.L() > 0 ? strbldrContent.L() - 2 : 0));
						WriteEntry("Google worksheet query result " + (i + 1), null);
					}
				}catch(Exception e)
				{
					// The cleaned response text is added to the message so parse failures can be
					// matched to the payload.
					throw new ConnectorException(e.Message + "\r\n" + strResult);
				}
			}
		}
		/// <summary>
		/// Returns an empty string when the path is missing or the lookup throws, so absent fields
		/// never stop the row loop.
		/// </summary>
		private String GetJsonValue(String xpath, String part)
		{
			String strVal = "";
			try
			{
				jsonReader.Q(xpath + part);
				strVal = jsonReader.L();
			}catch (Exception)
			{
			}
			return strVal;
		}
		/// <summary>
		/// Rewrites the returned object literal into JSON: single quotes become double quotes, and
		/// an empty first array item gets a "" placeholder.
		/// </summary>
		private String ConvertToJson(String google)
		{			
            XmlBuilder result = new XmlBuilder();
			// Split the object to get each node.
			String[] res = StringUtil2.NP(google.Replace("'", "\"").Replace("[,", "[\"\","), ",");
			AppendJsonNode(result, res[0]);
			for(int i = 1; i < res.Length; i ++)
			{
				result.XG(",");
				AppendJsonNode(result, res[i]);
			}
			return result.ToString();
		}
		/// <summary>
		/// Wraps a bare key in quotes, e.g. "{cols:[" becomes "{\"cols\":[", then recurses on the
		/// value after the colon for nested keys.
		/// </summary>
		private void AppendJsonNode(XmlBuilder strBldr, String googleNode)
		{
			// Decorate the key of the object to normal json format
			if(StringUtil2.LC(googleNode))
				return;	
			int sepIdx = googleNode.IndexOf(":");
			int lidx   = googleNode.IndexOf("\"");		
			// A quote before the first colon means the colon is inside a string value, so the
			// piece is copied unchanged.
			if((sepIdx > 0) && ((lidx >= 0)?(lidx > sepIdx):true))
			{
				for(int i = 0; i < sepIdx; i ++)
				{	
					// Leading brackets are copied unquoted; the key starts at the first
					// non-bracket character.
					if(!IsBracket(googleNode[i]))
					{
						strBldr.XG(OptionMatcher.m(googleNode, 0, i)).XG("\"")
							   .XG(OptionMatcher.m(googleNode, i,   sepIdx)).XG("\"")
							   .XG(":");
						AppendJsonNode(strBldr, OptionMatcher.L(googleNode, sepIdx + 1));
						break;
					}
				}
			}else
			{
				strBldr.XG(googleNode);
			}
		}
		private bool IsBracket(char ch)
		{
			bool isRtn = false;
			switch(ch)
			{
			case '{':
				isRtn =true;
				break;
			case '}':
				isRtn =true;
				break;
			case '[':
				isRtn =true;
				break;
			case ']':
				isRtn =true;
				break;
			}
			return isRtn;
		}

		// Unused parsing event handler functions
		public void OnFieldStart(int pt, String value)
		{
		}

		public void OnNamedAttribute(String n, int pt, String value)
		{
		}

		public void OnElementValue(int pt, String value)
		{
		}

		public void OnIndex(int nestedLevel)
		{
		}

		public void OnStringValue(int pt, String value)
		{
		}

		public void OnPair(String n, String v)
		{
		}

		public void OnBoolList(String names, bool[] b)
		{
		}

		public void OnBinaryPayload(byte[] b, String name, String fName, String tName, bool[] forUpdate)
		{
		}

		public void OnText(String id)
		{
		}

		public void OnFullRecord(String name, String lastFetchedTag, String addTag, String updTag, String delTag, bool q)
		{
		}

		public void OnCount(int nestolev)
		{
		}

		public void OnNamedValue(String n, int pt, String value)
		{
		}
		// Parsing handler

		public void OnResponseData(int part, long contentLength, int lastFetchedNestLevel,  // Parsing Data Handler
					byte [] rdbuff)
		{
			// Only part 1 holds body data; other parts are ignored.
			if(part == 1)
			{
				try
				{
					responseBuffer.m(rdbuff);
					feedParser.j(responseBuffer.u());
				}catch(ServiceException e)
				{
					callbackError = e;
				}
			}
		}

		public string GetDescription()
		{
			XmlBuilder desc = new XmlBuilder();

			desc.XG("<rsb:info desc='Query rows in a Google worksheet.'>");
			desc.XG(GoogleServiceBase.NamespaceDeclaration); // Standard Google input options
			desc.XG(SheetOperationBase.cye); // Standard Google output options

			// Expected Google connection parameters:
			desc.XG(GoogleServiceBase.AuthTokenInputDesc);
			desc.XG(GoogleServiceBase.EmailInputDesc);
			desc.XG(GoogleServiceBase.PasswordInputDesc);
			desc.XG(GoogleServiceBase.MaxResultsInputDesc);
			desc.XG(GoogleServiceBase.CommonInputsDesc);

			desc.XG("<input name=listfeed      desc='The listfeed of the worksheet that you are updating. This can be obtained from the googleSheetListWorksheets operation. If you know the listfeed, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; or id are required.'/>");
			desc.XG("<input  name=name         desc='The spreadsheet name.' />");
			desc.XG("<input  name=sheetname    desc='The worksheet name.'  default='sheet1' />");
			desc.XG("<input  name=id           desc='The ID of the worksheet that you are searching. This can be obtained from the googleSheetListWorksheets operation. If you know the feed link, enter it to avoid the extra trips to the server. If left empty, both the spreadsheet and worksheet names or visapilink are required.'/>");
			desc.XG("<input  name=rowid        desc='The ID of the row in the worksheet that you are searching.' />");
			desc.XG("<input  name=visapilink   desc='The Google visualization API link for the worksheet. This can be obtained from the googleSheetListWorksheets operation. If visapilink is specified, you can query sheets by similar SQL language and the query string must be specified.'/>");
			desc.XG("<input  name=query        desc='The query string that specifies the columns to query, the binary operators and the values. Supported binary operators include; &apos;=&apos;, &apos;&lt;&gt;&apos;, &apos;&lt;&apos;, &apos;&gt;&apos;, &apos;and&apos; and &apos;or&apos;. Leave it empty to get all rows. If visapilink is specified. This must be specified and you can query sheets by similar SQL language. e.g. \"select *\", \"select A, B where A = 100\". You can get columns by specifying column id, e.g. \"A\", \"B\", \"C\", \"D\"... or \"*\". More language detail you can obtain from \"http://code.google.com/apis/chart/interactive/docs/querylanguage.html\".' />");
			desc.XG("<input  name=start        desc='The index of the first result to return.' default='1' />");
			desc.XG("<input  name=reverse      desc='Enter &apos;TRUE&apos; if you want results sorted in descending order by row number. Otherwise, they will be returned in ascending order.' default='FALSE' values='FALSE,TRUE' />");
			desc.XG("<input  name=orderby      desc='Enter column name if you want results ordered by that column. By default, results are returned in the same order as they appear in the worksheet.' />");
			desc.XG(GoogleServiceBase.ShareAuthTokenInputDesc);

			// Output capabilties
			desc.XG("<output name=content      desc='The contents of the row (expect the first column).'/>");
			desc.XG("<output name=rowlink      desc='The link for the particular row. This can be used for updating/deleting the row.'/>");
			desc.XG("<output name=title        desc='The contents of the first column of the row.'/>");
			desc.XG("<output name=updated      desc='Date and time the row was last updated.'/>");
			desc.XG("<output name=columnids    desc='Each column id and column label [id:label]. This only be output when the visapilink is specified.'/>");
			desc.XG("<output name=columnOrder# desc='List of columns in order that the appear in the spreadsheet.' />");
			desc.XG("<output name=gsx:*        desc='Other output determined by the column headers in the worksheet.'/>");
			desc.XG("</rsb:info>");

			String s = desc.ToString();
			return s;
		}

		/*
		 *	Defined attributes
		 */

		// Buffer for the received response data
		private ResponseBuffer responseBuffer = null;
		
		// Progressive parser of the received feed
		private FeedRequest feedParser = null;
		
		// Exception generated during any callback
		private ServiceException callbackError = null;

		// Reader of the visualization API result
		private JsonReader jsonReader;
	}
}
