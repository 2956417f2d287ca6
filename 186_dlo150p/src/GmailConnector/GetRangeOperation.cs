/*
 * Three Google spreadsheet operations, each of which reads request inputs, works out a feed URL,
 * fetches it for the account in acctEmail and writes results back to the request context. The
 * range operation builds a rectangle of rows and columns from a reference such as A1:C4 or from
 * minrow/maxrow, and adds it to the URL as a query. It streams the response into an
 * XmlEventBuilder that has this instance as its item sink, and ReadCellEntry stores each cell's
 * text in CellValues under a key like "R3C2". After the fetch, Execute walks the rectangle and
 * emits one item per row. The two list operations read a whole feed and emit one item per entry,
 * and every class has a Describe method that returns its input/output markup.
 */
using System;

namespace GmailConnector
{

	/// <summary>
	/// Handles one request per Execute call, keeping per-request state in instance fields (bounds,
	/// flags, buffer, builder, pending error) that the streaming callbacks below read and update.
	/// </summary>
	internal class GetRangeOperation : GoogleSheetOperationBase, IOperation, ICellFeedHandler, IFeedHandler
	{
		public void Execute(IRequestContext context)
		{
			if(OperationHelper.S()){OperationHelper.KT(context, null);}

			this.w = context;

			string acctEmail = this.c(context, GoogleSheetOperationBase.cul);
			string range = context.tE("range");


			string minrow = context.tE("minrow");
			string maxrow = context.tE("maxrow");

			// Row 1 and column 1 are the starting corner unless a parsed range start replaces
			// them; in row mode, firstColumn stays 1.
			int firstRow = 1, firstColumn = 1;
			bool rowsGiven = false;
			this.ReturnFormulas = OperationHelper.j(context.tE("showformula"), false);
			// Row mode is taken when either minrow or maxrow passes this check, and in that case
			// any range input is not parsed at all.
			if(!OperationHelper.Bh(maxrow) || !OperationHelper.Bh(minrow))
			{
				rowsGiven = true;
				firstRow = OperationHelper.i(minrow, 1);
				this.MaxRow = OperationHelper.i(maxrow, -1);
			}
			else
			{
				if(!OperationHelper.Bh(range))
				{
					if(range.IndexOf(':') > -1)
					{
						// Only the first two parts of the split are used; for "B2:D5", B2 sets
						// firstRow/firstColumn and D5 sets MaxRow/MaxColumn.
						string[] cells = range.Split(':');
						char[] start = cells[0].ToUpper().ToCharArray();
						char[] end = cells[1].ToUpper().ToCharArray();
						// Both ends are validated before any conversion, so a malformed end such
						// as "B2:5D" stops here with the range-format error.
						this.ValidateCellReference(start);
						this.ValidateCellReference(end);
						firstRow = this.m(start);
						firstColumn = this.T(start);
						this.MaxRow = this.m(end);
						this.MaxColumn = this.T(end);
					}
					else
					{
						// A single reference such as "C7" becomes a one-cell rectangle, with the
						// max bounds equal to the start.
						this.ValidateCellReference(range.ToCharArray());
						firstRow = this.m(range.ToCharArray());
						firstColumn = this.T(range.ToCharArray());
						this.MaxRow = firstRow;
						this.MaxColumn = firstColumn;
					}
				}
				else
				{
					// With no range and no row inputs, the bounds stay open (-1), and
					// ReadCellEntry widens them from the cells that arrive, so the output runs
					// from A1 to the furthest returned cell.
					this.UseRowLimits = true;
				}
			}
			string url = "";
			string id  = context.tE("id");
			string name = context.tE("name");
			string sheetname= context.tE("sheetname");
			string cellsfeed = context.tE("cellsfeed");
			string feedlink = context.tE("feedlink");
			
			// URL sources in priority order: an explicit cellsfeed, then an id turned into a cells
			// feed, then a lookup by sheetname together with name or feedlink; anything else
			// fails.
			if(!OperationHelper.Bh(cellsfeed))
			{
				url = cellsfeed;
			}
			else if(!OperationHelper.Bh(id))
			{
				// For example, ".../worksheets/KEY/WID" becomes ".../cells/KEY/WID/private/full".
				url = id.Replace("/worksheets/", "/cells/") + "/private/full";
			}
			else if(!OperationHelper.Bh(sheetname) && (!OperationHelper.Bh(name) || !OperationHelper.Bh(feedlink)))
			{
				url = this.m(context, acctEmail);
				if(OperationHelper.Bh(url))
				{
					throw ErrorFactory.r("GetRangeException", "The specified spreadsheet or worksheet cannot be found.");
				}
			}
			else
			{
				throw ErrorFactory.r("GetRangeException", "You must specify (a) Id, (b) sheetname and name,  or (c) sheetname and feedlink.");
			}
			if(rowsGiven)
			{
				// A maxrow that, when converted, exceeds this.P is cut down to this.P, and MaxRow
				// is recomputed from the new value.
				if(OperationHelper.i(maxrow, 0) > OperationHelper.i(this.P, 0))
				{
					maxrow = this.P;
					this.MaxRow = OperationHelper.i(maxrow, -1);
				}
				// For example, minrow 2 and maxrow 10 give "?min-row=2&max-row=10"; if only one of
				// them is given, only that parameter is added.
				if(!OperationHelper.Bh(minrow) && !OperationHelper.Bh(maxrow))
				{
					url += "?min-row=" + minrow + "&max-row=" + maxrow;
				}
				else if(!OperationHelper.Bh(minrow))
				{
					url += "?min-row=" + minrow;
				}
				else
				{
					url += "?max-row=" + maxrow;
				}
				// MaxColumn is still -1 in row mode, so the column loop below would not run unless
				// ReadCellEntry widens it; setting this flag lets it do so.
				this.UseRowLimits = true;
			}
			else if(!OperationHelper.Bh(range))
			{
				url += "?range=" + OperationHelper.BX(range);
			}
			// OnDataReceived uses both eventBuilder and responseBuffer, so both must exist before
			// the request is started with this instance as its handler.
			this.eventBuilder = new XmlEventBuilder(context);
			this.eventBuilder.SetItemSink(this);
			this.eventBuilder.StartWithPaths(null, "/feed/entry/", true);
			this.eventBuilder.SetStreaming(true);
			this.responseBuffer = new ResponseBuffer();

			string httpError = null;
			try
			{
                httpError = this.D(DocsConstants.P, null,  acctEmail, url, "3.0", this);
			}
			catch(GoogleApiException exxx)
			{
				if(!OperationHelper.Bh(httpError))
				{
					throw new OperationException(httpError);
				}
				else
				{
					throw new OperationException(exxx);
				}
			}

			// A GoogleApiException raised inside OnDataReceived is stored there rather than thrown
			// from the callback, and it is rethrown here once the request call has returned.
			if(pendingError != null)
			{
				throw pendingError;
			}

			this.eventBuilder.CloseElement();

			// Cells that are missing from CellValues are output as "", so a 2x2 range such as
			// B2:C3 always yields two items with two values each. Each value is written under the
			// name this.j(b - 1) and keyed by a zero-based column index.
			for(int i = firstRow; i <= this.MaxRow; i++)
			{
				for(int b = firstColumn; b <= this.MaxColumn; b++)
				{
	
					string key= "R" + i + "C" + b;
					object value = this.CellValues.g(key);
					context.ps(this.j(b - 1), (value == null) ? "" : value.ToString());
				}
				context.pv("row: " + i, null);
			}
		}
		public void ReadCellEntry(IRequestContext context)
		{
			// The row and col attributes stay strings, and the key is built from them as they are;
			// it has to match the "R" + int + "C" + int form that Execute looks up, for example
			// "R3C2".
			AttributeRow request = context.lI();
			string row = request.GetAttr("gs:cell@row");
			string col = request.GetAttr("gs:cell@col");

			if(this.UseRowLimits)
			{
				// In open mode the bounds only grow: with a maximum of row 5, column 2, a cell at
				// row 7, column 4 moves it to 7 and 4.
				int r = OperationHelper.BM(row);
				int c = OperationHelper.BM(col);
				this.MaxRow = ((r > this.MaxRow) ? r : this.MaxRow);
				this.MaxColumn = ((c > this.MaxColumn) ? c : this.MaxColumn);
			}
			string key= "R" + row + "C" + col;
			string val = "";
			// In formula mode the inputValue is stored only when it passes this check; otherwise
			// val stays "", because the else branch runs only when formulas are off. With formulas
			// off, the gs:cell text is stored.
			if(!OperationHelper.Bh(request.GetAttr("gs:cell@inputValue")) && this.ReturnFormulas)
			{
				val = request.GetAttr("gs:cell@inputValue");
			}
			else if(!this.ReturnFormulas)
			{
				val = request.GetAttr("gs:cell");
			}

			this.CellValues.g(key, val);
			// Clears every attribute on the row once the cell has been recorded.
			request.ClearAttrs("*");
		}
		/// <summary>
		/// Accepts letters followed by digits, with no letter allowed after a digit. "AB12" passes
		/// and "1A" fails on 'A'. Input with no digits, such as "AB", and empty input both pass
		/// because nothing is rejected.
		/// </summary>
		private void ValidateCellReference(char[] chars)
		{
			bool t = true;

			for(int i = 0; i < chars.Length; i++)
			{
				char c = chars[i];
				if(t)
				{
					if(char.IsDigit(c))
					{
						t = false;
					}
					else if(!char.IsLetter(c))
					{
						throw ErrorFactory.r("GetRangeException", "The range format was invalid. Use the format A1:C4 to specify a range.");
					}
				}
				else if(!char.IsDigit(c))
				{
					throw ErrorFactory.r("GetRangeException", "The range format was invalid. Use the format A1:C4 to specify a range.");
				}
			}
		}
		/// <summary>
		/// These event callbacks do nothing; only OnDataReceived and ReadCellEntry act on the feed.
		/// </summary>
		public void OnRowBegin(int index, string name)
		{
		}

		public void OnAttributeBegin(string name, int index, string value)
		{
		}

		public void OnColumnBegin(int index, string name)
		{
		}

		public void OnDepthChange(int depth)
		{
		}

		public void OnElementEnd(int index, string name)
		{
		}

		public void OnTextValue(string name, string value)
		{
		}

		public void OnFlagsRead(string name, bool[] flags)
		{
		}

		public void OnBinaryData(byte[] data, string name, string type, string encoding, bool[] flags)
		{
		
		}

		public void OnCommentRead(string comment)
		{
		}

		public void OnTagOpen(string name, string prefix, string uri, string localName, string value, bool isEmpty)
		{
		}

		public void OnIndexRead(int index)
		{
		}

		public void OnNamedValue(string name, int index, string value)
		{
		}

		public void OnDataReceived(int type, long position, int length, byte[] data)
		{
			// Only chunks of type 1 are handled. Each is appended to responseBuffer, and what the
			// buffer's o() returns is passed to the event builder; all other types are ignored.
			if(type == 1)
			{
				try
				{
                    this.responseBuffer.X(data);
                    this.eventBuilder.WriteNode(this.responseBuffer.o());
				}
				catch(GoogleApiException ex)
				{
					// Only the last failure is kept, and Execute throws it after the request.
					this.pendingError = ex;
				}
			}
		}


		// general information about this command
		public string Describe()
		{
			// Joins the shared description constants with this operation's inputs and outputs;
			// output names are column letters (a, b, ... aa).
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.Dt("<rsb:info desc='Get a specified range of cells from a Google worksheet.'>");
			sb.Dt(DocsConstants.g);
			sb.Dt(DocsConstants.J);
			sb.Dt(DocsConstants.F);
			sb.Dt(DocsConstants.l);
			sb.Dt(DocsConstants.y);

			sb.Dt("<input name=name        desc='The spreadsheet name.' />");
			sb.Dt("<input name=sheetname   desc='The worksheet name.' default='sheet1' />");

			sb.Dt("<input name=id          desc='The ID of this worksheet. This can be obtained from the googleSheetListWorksheets operation. If you know the ID, enter it to avoid the extra requests to the server. If left empty, the spreadsheet and worksheet names are required.' />");
			sb.Dt("<input name=cellsfeed   desc='The cells feed of the worksheet. This can be obtained from the googleSheetListWorksheets operation. If you know the cellsfeed, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; or id are required.'/>");
			sb.Dt("<input name=range       desc='The cell range you want to get (i.e. &apos;A1:C4&apos;, &apos;A1&apos). If the range is not specified, all cells will be returned.' />");
			sb.Dt("<input name=minrow      desc='Specifies a minumum row number to return.'/>");
			sb.Dt("<input name=maxrow      desc='Specifies a maximum row number to return.'/>");
			sb.Dt("<input name=showformula desc='Whether to return the formula in a cell, or the cell&apos;s value.' ");
			sb.Dt(DocsConstants.csz);
			sb.Dt("<output name=*          desc='Values of the cells within the specified range. Names of the output parameters will be the columns (i.e. a,b,c...aa,ab,ab...).' />");
			sb.Dt("</rsb:info>");
			string df = sb.ToString();
			return df;
		}

		/// <summary>
		/// Cell text keyed "R{row}C{col}", filled by ReadCellEntry and read back by Execute's
		/// rectangle loop.
		/// </summary>
		protected internal JsonObject CellValues = new JsonObject();

		protected internal bool ReturnFormulas= false;


		/// <summary>
		/// When set, ReadCellEntry widens MaxRow and MaxColumn to include each cell it receives.
		/// </summary>
		protected internal bool UseRowLimits = false;


		/// <summary>
		/// A value of -1 means the bound is not known yet; a loop from 1 to -1 runs zero times.
		/// </summary>
		protected internal int MaxRow = -1;


		protected internal int MaxColumn = -1;
		private ResponseBuffer responseBuffer = null;
		private XmlEventBuilder eventBuilder = null;
		/// <summary>
		/// Holds a failure from the streaming callback until Execute can rethrow it.
		/// </summary>
		private GoogleApiException pendingError = null;
			public static string OperationName= "sheetrange";
	}

	/// <summary>
	/// Fetches the account's spreadsheet feed once and emits one item per entry.
	/// </summary>
	internal class ListSpreadsheetsOperation : GoogleSheetOperationBase, IOperation
	{
		public void Execute(IRequestContext context)
		{
			if(OperationHelper.S()){OperationHelper.KT(context, null);}

			this.w = context;
			
			string acctEmail = this.c(context, GoogleSheetOperationBase.cul);
			// Built from cuk followed by "spreadsheets/private/full".
			string getSpreadsheetsURI =  GoogleSheetOperationBase.cuk + "spreadsheets/private/full";
			string gsFeed = this.W(DocsConstants.P, null,  acctEmail, getSpreadsheetsURI, "3.0");
			XPathRowReader reader = new XPathRowReader(context, gsFeed);

			int count = 0;
			string key = "/feed/entry";
			// count tracks only the nodes that are entries, so the XPath "/feed/entry[count]"
			// selects the nth entry even when other nodes come between them.
			for(int j = 1; j <= reader.GetNodeCount(); j++)
			{
				if(reader.GetNamespaceAt(j-1).ToLower().Equals("entry"))
				{
					count++;
					string name = reader.ReadValue(key + "[" + count + "]/title", null);
					string weblink = reader.ReadValue(key + "[" + count + "]/link[@rel='alternate']", "href");
					string id = reader.ReadValue(key + "[" + count + "]/id", null);

					// The alternate link fills rss:link, rss:guid and weblink alike.
					context.ps("rss:link",  weblink);
					context.ps("rss:guid", weblink);
					context.ps("weblink",  weblink);
					context.ps("author_name", reader.ReadValue(key + "[" + count + "]/author/name", null));
					context.ps("author_email", reader.ReadValue(key + "[" + count + "]/author/email", null));
					context.ps("id", id);
                    context.ps("feedlink", reader.ReadValue(key + "[" + count + "]/content", "src"));
                    context.ps("name", name);
					context.ps("updated", reader.ReadValue(key + "[" + count + "]/updated", null));

					context.pv("Google spreadsheet " + name, null);
				}
				// Each read uses an absolute XPath, and the reader's path is reset to "//" after
				// every node whether or not it was an entry.
				reader.SetXPath("//");
			}
		}

		// general information about this command
		public string Describe()
		{
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.Dt("<rsb:info desc='List the spreadsheets in a Google Spreadsheets account.'>");
			sb.Dt(DocsConstants.g);
			sb.Dt(DocsConstants.J);
			sb.Dt(DocsConstants.F);
			sb.Dt(DocsConstants.l);
			sb.Dt(DocsConstants.y);
			sb.Dt(DocsConstants.csz);
			
			sb.Dt("<output name=author_email  desc='The email of the author of this spreadsheet.'/>");
			sb.Dt("<output name=author_name   desc='The name of the author of this spreadsheet.'/>");
			sb.Dt("<output name=id            desc='The assigned ID of the spreadsheet.'/>");
            sb.Dt("<output name=feedlink      desc='The feed link to work for worksheets of the spreadsheet.'/>");
			sb.Dt("<output name=name          desc='The name of this spreadsheet.'/>");
			sb.Dt("<output name=updated       desc='The last updated date and time of this spreadsheet.'/>");
			sb.Dt("<output name=weblink       desc='Link to the spreadsheet.'/>");
			sb.Dt("</rsb:info>");
			string df = sb.ToString();
			return df;
		}

			public static string OperationName = "sheetlistspreadsheets";
	}

	/// <summary>
	/// Lists the worksheets of one spreadsheet, found by feedlink, id or name in that priority
	/// order.
	/// </summary>
	internal class ListWorksheetsOperation : GoogleSheetOperationBase, IOperation
	{
		public void Execute(IRequestContext context)
		{
			if(OperationHelper.S()){OperationHelper.KT(context, null);}

			this.w = context;
			
			string acctEmail = this.c(context, GoogleSheetOperationBase.cul);
			
			string feedlink = context.tE("feedlink");
			string id = context.tE("id");
			string name = context.tE("name");
			string getWorksheetsURI ;
			if(!OperationHelper.Bh(feedlink))
			{
				getWorksheetsURI = feedlink;
			}
			else if(!OperationHelper.Bh(id))
			{
				// Builds a worksheets feed URL from cuk, from id starting after its last '/', and
				// from "/private/full".
				getWorksheetsURI = GoogleSheetOperationBase.cuk + "worksheets/" + StringHelper.c(id, id.LastIndexOf("/") + 1) + "/private/full";
			}
			else if(!OperationHelper.Bh(name))
			{
				getWorksheetsURI =  this.S(context, acctEmail);
				if(OperationHelper.Bh(getWorksheetsURI))
				{
					throw ErrorFactory.r("ListWorksheetsException", "The specified spreadsheet or worksheet cannot be found.");
				}
			}
			else
			{
				throw ErrorFactory.r("ListWorksheetsException", "The feed link, Id, or name must be specified.");
			}
			
			string gsFeed = this.W(DocsConstants.P, null,  acctEmail, getWorksheetsURI, "3.0");
			XPathRowReader reader = new XPathRowReader(context, gsFeed);
			
			string key = "/feed/entry";
			int count =0;
			// Uses the same entry-counting walk as the spreadsheet listing, so count is the
			// entry's 1-based position.
			for(int j = 1; j <= reader.GetNodeCount(); j++)
			{
				if(reader.GetNamespaceAt(j-1).ToLower().Equals("entry"))
				{
					count++;
					string sheetname = reader.ReadValue(key + "[" + count + "]/title", null);
					// id is overwritten with each entry's own id, so the input id is not used
					// after the URL has been built.
					id =  reader.ReadValue(key + "[" + count + "]/id", null);
					context.ps("id",  id);
					context.ps("rss:guid",  id);
					context.ps("sheetname",  sheetname);
					context.ps("listfeed", reader.ReadValue(key + "[" + count + "]/content", "src"));
					// The cellsfeed written here can be passed as the cellsfeed input of the range
					// operation, which skips the id and name lookups.
					context.ps("cellsfeed", reader.ReadValue(key + "[" + count + "]/link[@rel='http://schemas.google.com/spreadsheets/2006#cellsfeed']", "href"));
					context.ps("updated", reader.ReadValue(key + "[" + count + "]/updated", null));
					context.ps("rowcount", reader.ReadValue(key + "[" + count + "]/gs:rowCount", null));
					context.ps("colcount", reader.ReadValue(key + "[" + count + "]/gs:colCount", null));
					context.ps("visapilink", reader.ReadValue(key + "[" + count + "]/link[@rel='http://schemas.google.com/visualization/2008#visualizationApi']", "href"));
					context.ps("editlink", reader.ReadValue(key + "[" + count + "]/link[@rel='edit']", "href"));

					context.pv("Google worksheet #" + count, sheetname);
				}
				reader.SetXPath("//");
			}
		}

		// general information about this command
		public string Describe()
		{
			// Describes the name, feedlink and id inputs and the per-worksheet outputs, along with
			// the shared description constants.
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.Dt("<rsb:info desc='List the worksheets in a Google spreadsheet.'>");
			sb.Dt(DocsConstants.g);
			sb.Dt(DocsConstants.J);
			sb.Dt(DocsConstants.F);
			sb.Dt(DocsConstants.l);
			sb.Dt(DocsConstants.y);
			sb.Dt("<input  name=name           desc='The spreadsheet name. If left blank the feedlink or id is required.' />");
			sb.Dt("<input  name=feedlink       desc='The feed link of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.' />");
			sb.Dt("<input  name=id             desc='The ID of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.'/>");
			sb.Dt(DocsConstants.csz);
			
			sb.Dt("<output name=colcount       desc='Indicates the number of columns in the worksheet, including columns that contain only empty cells.'/>");
			sb.Dt("<output name=id             desc='The ID of the worksheet.' />");
			sb.Dt("<output name=rowcount       desc='Indicates the number of total rows in the worksheet, including rows that contain only empty cells.'/>");
			sb.Dt("<output name=sheetname      desc='The name of the worksheet.'/>");
			sb.Dt("<output name=updated        desc='The date and time the worksheet was last updated.'/>");
			sb.Dt("<output name=listfeed       desc='The list feed link of the worksheet.'/>");
			sb.Dt("<output name=cellsfeed      desc='The cells feed link of the worksheet.'/>");
			sb.Dt("<output name=visfeedlink    desc='The Google visualization API link for the worksheet.'/>");
			sb.Dt("<output name=editlink       desc='The edit URL of the worksheet contained within the spreadsheet.'/>");
			sb.Dt("</rsb:info>");
			string df = sb.ToString();
			return df;
		}
		
			public static string OperationName = "sheetlistworksheets";
	}
}
