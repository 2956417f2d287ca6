/*
 * Returns a block of worksheet cells as a grid. ExecuteQuery sets the bounds from minrow/maxrow or
 * from an A1-style range, or leaves them open. It picks the cells feed from cellsfeed, id or a
 * name lookup, adds the matching query string, and runs the request through g with this object as
 * callback. OnDataReceived passes received bytes through feedWriter to feedClient. ProcessCell
 * stores each cell's value in Cells under an "R{row}C{col}" key and, with open bounds, widens
 * MaxRow and MaxColumn. Afterwards the grid is written row by row from those keys.
 */
using System;

namespace App.Messaging
{
	internal class SheetRangeOperation: SheetsOperationBase, IOperation, IFeedCallback, IHttpCallback
	{
		/// <summary>
		/// Keyed by strings such as "R3C2"; filled by ProcessCell and read back by the grid loop.
		/// </summary>
		protected internal QueryParameters Cells = new QueryParameters();
		protected internal bool ShowFormula = false;
		protected internal bool UseRowLimits = false;
		/// <summary>
		/// -1 leaves the grid loops empty until a range sets the bounds or ProcessCell raises them
		/// under UseRowLimits.
		/// </summary>
		protected internal int MaxRow = -1;
		protected internal int MaxColumn = -1;
		private FeedWriter feedWriter = null;
		private FeedClient feedClient = null;
		private ConnectorException2 pendingError = null;

		public static string OperationName = "sheetrange";

		public void ExecuteQuery(OperationContext m)
		{
			if (FormatHelpers.Y())
			{
				FormatHelpers.li(m, null);
			}

			cfh = m;

			string url = ((ConnectorBase)this).i(m, SheetsOperationBase.ServiceName);
			string range = m.we("range");
			string minRow = m.we("minrow"), maxRow = m.we("maxrow");
			int col = 1, row = 1;
			bool rows = false;

			ShowFormula = FormatHelpers.O(m.we("showformula"), false);

			// Row mode is taken unless jY holds for both maxrow and minrow, and it takes
			// precedence over range.
			if (!(FormatHelpers.jY(maxRow) && FormatHelpers.jY(minRow)))
			{
				rows = true;       // retrieving by rows
				row = FormatHelpers.H(minRow, 1);
				MaxRow = FormatHelpers.H(maxRow, -1);
			}
			else if (!FormatHelpers.jY(range))
			{

				if (range.IndexOf(':') > -1)
				{
					string[] values = range.Split(':');
					char[] first = values[0].ToUpper().ToCharArray();
					char[] last = values[1].ToUpper().ToCharArray();

					// Both ends are checked before parsing; the first part of the range gives the
					// start row and column, the second the end bounds.
					ValidateCellReference(first);
					ValidateCellReference(last);
					row = ParseDigits(first);
					col = ColumnLettersToNumber(first);
					MaxRow = ParseDigits(last);
					MaxColumn = ColumnLettersToNumber(last);
				}
				else
				{
					ValidateCellReference(range.ToCharArray());
					row = ParseDigits(range.ToCharArray());
					col = ColumnLettersToNumber(range.ToCharArray());
					// A single cell makes start and end equal, so the grid is one cell.
					MaxRow = row;
					MaxColumn = col;
				}
			}
			else
			{
				// With neither rows nor range, the bounds start at -1 and grow from the cells
				// received.
				UseRowLimits = true;
			}


			string feedUrl = "";
			string id = m.we("id");
			string name = m.we("name"), worksheet = m.we("sheetname");
			string cellsfeed = m.we("cellsfeed"), feedlink = m.we("feedlink");

			if (!FormatHelpers.jY(cellsfeed))
			{
				feedUrl = cellsfeed;     // if the link is specified, use it
			}
			else if (!FormatHelpers.jY(id))
			{
				// For example, an id ending ".../worksheets/k/w" becomes
				// ".../cells/k/w/private/full".
				feedUrl = id.Replace("/worksheets/", "/cells/") + "/private/full";
			}
			else if (!(FormatHelpers.jY(worksheet) || (FormatHelpers.jY(name) && FormatHelpers.jY(feedlink))))
			{
				feedUrl = ResolveCellsFeedUrl(m, url);
				if (FormatHelpers.jY(feedUrl))
				{
					throw ErrorFactory2.Y(@"GetRangeException", "The specified spreadsheet or worksheet cannot be found.");;
				}
			}
			else {
				throw ErrorFactory2.Y(@"GetRangeException", "You must specify (a) Id, (b) sheetname and name,  or (c) sheetname and feedlink.");;
			}


			if (rows)
			{
				// With only one of minrow or maxrow, only that parameter is sent. UseRowLimits is
				// set afterwards, so ProcessCell raises MaxRow from the value parsed from maxrow
				// to the largest row received.
				if (!FormatHelpers.jY(minRow) && !FormatHelpers.jY(maxRow)) feedUrl = feedUrl + "?min-row=" + minRow + "&max-row=" + maxRow;
				else if (!FormatHelpers.jY(minRow)) feedUrl = feedUrl + "?min-row=" + minRow;
				else feedUrl = feedUrl + "?max-row=" + maxRow;

				UseRowLimits = true;
			}
			else if (!FormatHelpers.jY(range))
			{
				feedUrl = feedUrl + "?range=" + FormatHelpers.jC(range);
			}

			feedClient = new FeedClient(m);
			feedClient.k(this);
			feedClient.V(null, "/feed/entry/", true);
			feedClient.l(true);

			feedWriter = new FeedWriter();

			string eMsg = null;
			try
			{
				eMsg = g(ConnectorBase.o, null, url, feedUrl, "3.0", this);
			}
			catch (ConnectorException2 e)
			{
				// A ConnectorException2 from the request is rethrown wrapped in a
				// ConnectorException.
				if (!FormatHelpers.jY(eMsg)) throw new ConnectorException(eMsg);
				else throw new ConnectorException(e);
			}

			if (pendingError != null) throw pendingError;

			feedClient.b();


			// once everything is processed, output it grid style
			for (int r = row; r <= MaxRow; ++r)
			{
				for (int c = col; c <= MaxColumn; ++c)
				{
					// Each position is looked up by its "R{r}C{c}" key; for example, r=3, c=2
					// gives "R3C2". A cell the feed never sent is written as an empty string.
					string cell = "R" + r + "C" + c;
					object value = Cells.l(cell);
					// NumberToColumnLetters is given c - 1, while the Cells keys use c itself.
					m.vL(NumberToColumnLetters(c - 1), value == null ? "" : value.ToString());

				}
				m.vI("row: " + r, null);
			}
		}


		public void ProcessCell(OperationContext m)
		{
			AttributeBag attrs = m.Ca();
			string cellRow = attrs.GetAttr("gs:cell@row");
			string cellCol = attrs.GetAttr("gs:cell@col");

			// Under open bounds, each cell raises MaxRow and MaxColumn to its parsed row and
			// column when these are larger, so the grid covers every received cell.
			if (UseRowLimits)
			{
				int rowNumber = FormatHelpers.jB(cellRow);
				int colNumber = FormatHelpers.jB(cellCol);
				MaxRow = rowNumber > MaxRow ? rowNumber : MaxRow;
				MaxColumn = colNumber > MaxColumn ? colNumber : MaxColumn;
			}

			string cell = "R" + cellRow + "C" + cellCol;
			string value = "";

			// With ShowFormula, inputValue is used when present and an empty string otherwise;
			// without ShowFormula, the gs:cell text is used.
			if (!FormatHelpers.jY(attrs.GetAttr("gs:cell@inputValue")) && ShowFormula)
			{
				value = attrs.GetAttr("gs:cell@inputValue");
			}
			else if (!ShowFormula)
			{
				value = attrs.GetAttr("gs:cell");
			}

			Cells.D(cell, value);
			attrs.ClearAttrs("*");
		}


		void ValidateCellReference(char[] cellRange)
		{
			// Checks the letters-then-digits form: letters are allowed until the first digit,
			// after which only digits are. For example, "B12" passes and "2B" fails at B. Strings
			// with only letters, only digits, or no characters also pass.
			bool firstOne = true;
			for (int ix = 0; ix < cellRange.Length; ix++)
			{
				if (firstOne)
				{
					if (char.IsDigit(cellRange[ix]))
					{
						firstOne = false;
					}
					else if (!char.IsLetter(cellRange[ix]))
					{
						throw ErrorFactory2.Y(@"GetRangeException", "The range format was invalid. Use the format A1:C4 to specify a range.");;
					}
				}
				else
				{
					if (!char.IsDigit(cellRange[ix]))
					{
						throw ErrorFactory2.Y(@"GetRangeException", "The range format was invalid. Use the format A1:C4 to specify a range.");;
					}
				}
			}
		}


		/// <summary>
		/// These callback members have empty bodies; only OnDataReceived acts.
		/// </summary>
		public void OnStatus(int l, string v)
		{
		}

		public void OnError(string u, int l, string v)
		{
		}

		public void OnWarning(int l, string v)
		{
		}

		public void OnClose(int l)
		{
		}

		public void OnInfo(int l, string v)
		{
		}

		public void OnMessage(string u, string l)
		{
		}

		public void OnOptions(string s, bool[] f)
		{
		}

		public void OnBinary(byte[] x, string u, string m, string d, bool[] f)
		{
		}

		public void OnStart(string m)
		{
		}

		public void OnRequest(string m, string e, string k, string i, string u, bool w)
		{
		}

		public void OnEnd(int w)
		{
		}

		public void OnProgress(string u, int l, string v)
		{
		}


		public void OnDataReceived(int l, long g, int b, byte[] x)
		{
			// Only calls with l equal to 1 are acted on. A ConnectorException2 here is stored in
			// pendingError rather than thrown, and ExecuteQuery throws it after g returns.
			if (l == 1)
			{
				try
				{
					feedWriter.m(x);
					feedClient.j(feedWriter.O());
				}
				catch (ConnectorException2 e)
				{
					pendingError = e;
				}
			}
		}



		/// <summary>
		/// Get ODBMS object information.
		/// </summary>
		public string GetDescription()
		{
			XmlBuilder _builder = new XmlBuilder();
			_builder.wN("<rsb:info desc='Get a specified range of cells from a Google worksheet.'>");
			_builder.wN(ConnectorBase.P);
			_builder.wN(ConnectorBase.cfk);
			_builder.wN(ConnectorBase.F);
			_builder.wN(ConnectorBase.cfl);
			_builder.wN(ConnectorBase.L);
			_builder.wN("<input name=name        desc='The spreadsheet name.' />");
			_builder.wN("<input name=sheetname   desc='The worksheet name.' default='sheet1' />");
			_builder.wN("<input name=id          desc='The ID of this worksheet. This can be obtained from the googleSheetListWorksheets operation. If you know the ID, enter it to avoid the extra requests to the server. If left empty, the spreadsheet and worksheet names are required.' />");
			_builder.wN("<input name=cellsfeed   desc='The cells feed of the worksheet. This can be obtained from the googleSheetListWorksheets operation. If you know the cellsfeed, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; or id are required.'/>");
			_builder.wN("<input name=range       desc='The cell range you want to get (i.e. &apos;A1:C4&apos;, &apos;A1&apos). If the range is not specified, all cells will be returned.' />");
			_builder.wN("<input name=minrow      desc='Specifies a minumum row number to return.'/>");
			_builder.wN("<input name=maxrow      desc='Specifies a maximum row number to return.'/>");
			_builder.wN("<input name=showformula desc='Whether to return the formula in a cell, or the cell&apos;s value.' Values='TRUE,FALSE' default='FALSE' />");
			_builder.wN(ConnectorBase.X);
			_builder.wN("<output name=*          desc='Values of the cells within the specified range. Names of the output parameters will be the columns (i.e. a,b,c...aa,ab,ab...).' />");
			_builder.wN("</rsb:info>");
			string _s = _builder.ToString();
			return _s;
		}
	}
}
