/*
 * Runs a query against a workbook's ranges or tables and turns the fetched rows into result rows.
 * Execute takes one of two paths. With the REST API it builds a range or table URL for one page of
 * rows and retries with a smaller page after a "413 Request Entity Too Large" error, keeping the
 * learned page size in a PagingState per connection. Otherwise it fills search-request properties
 * from the query's feed options. AppendRow adds accepted rows to the shared rows list, and
 * ProcessResults then maps those rows to columns and pushes them out, adding a rows@next
 * continuation value where one applies.
 */
using System;
using System.Data;

using System.Linq;

namespace DataProviderCore
{
	///<summary>The database query class for ExcelServices.</summary>
	internal class QueryOperation : TableMetadataBase, IDataSource, IFeedContext
	{
		///<summary>Gets the default text.</summary>
		///<returns>An empty string.</returns>
		public string GetDefaultText()
		{
			string s = "";
			return s;
		}


		///<summary>Executes the ADO query.</summary>
		///<param name="propList">The parameter properties.</param>
		public void Execute(ConnectionSettings propList)
		{
			// Initialize must run first: the connectionProps reads below depend on the state it
			// sets up.
			this.Initialize(propList);
			this.UseRestApi = ConnectionStringParser.oh(this.connectionProps.cM("useRESTAPI"), true);
			string tableName = this.GetQueryTableName();
			if (ConnectionStringParser.xf(connectionProps.cM("url")))
			{
				throw ErrorFactory.D("adoQuery", "The URL is required", new object[0]);
			}
			if (ConnectionStringParser.xf(tableName))
			{
				throw ErrorFactory.D("adoQuery", "The table name is required", new object[0]);
			}
			// A limit of 0 means unlimited, which is why the checks below test limit <= 0. MaxRows
			// then caps it: a query limit of 500 with MaxRows 200 gives 200, and no query limit
			// with MaxRows 200 also gives 200.
			this.limit = ((activeQuery.k().m() > -1) ? activeQuery.k().m() : 0);
			this.maxRows = ConnectionStringParser.oc(this.connection.vM("MaxRows"), 0);
			if (this.maxRows > 0)
			{
				if (this.limit > 0)
				{
					limit = ((maxRows < limit) ? maxRows : limit);
				}
				else
				{
					limit = maxRows;
				}
			}

			if (UseRestApi)
			{
				StateStore stateStore;
				string stateKey;
				PagingState pagingState;
				// Each pass sends one request. A 413 error shrinks the stored page size and loops
				// again, and the pass re-reads the state store so it picks up a PagingState
				// created in the catch block. Success breaks out of the loop.
				while (true)
				{

					stateStore = (StateStore)this.settings.Ko("statestore");
					stateKey = ((ConnectionHolder)(object)this.connection).GF();
					// The paging state is kept per connection key, so a page size learned on one
					// execution carries over to the next.
					pagingState = (PagingState)(object)stateStore.Ja(stateKey);
					if (pagingState != null)
					{
						this.pageSize = pagingState.GetSize();
					}
					else
					{
						// With no stored state the pageSize property is used, defaulting to 1000.
						// Zero is rejected because the page size is halved and divided later.
						pageSize = ConnectionStringParser.oc(this.connectionProps.cM("pageSize"), 1000);
						if (pageSize == 0)
						{
							throw new MetadataException("Excel Services Error", "PageSize has to be greater than 0");
						}
					}

					this.skipCount = ((this.activeQuery.k().e() > -1) ? this.activeQuery.k().e() : 0);
					// rows@next holds the row offset of the page to fetch, and is 0 on the first
					// page.
					int nextRow = ConnectionStringParser.oc(this.connectionProps.cM("rows@next"), 0);
					string[] array = null;
					if (TableNameHelper.IsRangeReference(tableName))
					{
						// Turns the address part of a range reference into its two corners:
						// "A1:C50" becomes "A1|C50" and then the array {"A1","C50"}.
						array = ConnectionStringParser.gS(ConnectionStringParser.dG(TableNameHelper.SplitSheetName(tableName)[1], ":", "|"), "|");
					}
					else
					{
						Annotations rangeMap = this.GetRangeMap();
						EntryEnumerator entries = rangeMap.U();
						string rangeName = null;
						while (entries.QG())
						{
							string text = entries.dZ().ToString();
							if (ConnectionStringParser.oa(text, tableName))
							{
								rangeName = rangeMap.q(text).ToString();
								break;
							}
						}
						if (rangeName == null)
						{
							throw new MetadataException("Query", "The table or spread sheet'" + tableName + "' does not exist.");
						}
						// A range-map entry whose value compares equal to the table name marks a
						// whole sheet. That leaves array null, and the row-bound checks below are
						// skipped.
						if (ConnectionStringParser.ov(rangeName, tableName))
						{
							this.isSheetTable = true;
						}
						else
						{
							array = ConnectionStringParser.gS(ConnectionStringParser.dG(TableNameHelper.SplitSheetName(rangeName)[1], ":", "|"), "|");
						}
					}
					if (!isSheetTable)
					{
						// The corners' digit parts give the row bounds, so {"A1","C50"} yields
						// firstRow 1 and lastRow 50.
						int firstRow = ConnectionStringParser.oc(SplitRange(array[0])[1], 0);
						int lastRow = ConnectionStringParser.oc(SplitRange(array[1])[1], 0);
						bool header = ConnectionStringParser.oh(this.connectionProps.cM("header"), true);
						// Returning here skips ProcessResults, so no rows are produced. Example:
						// skip 0, nextRow 49, firstRow 1, header on gives 50 >= 50, which stops.
						// Without a header the first data row is firstRow itself, so one is
						// subtracted.
						if (this.skipCount + nextRow + firstRow - (header ? 0 : 1) >= lastRow)
						{
							return;
						}
						if (!(limit <= 0 || nextRow < limit))
						{
							return;
						}
						// A page that covers the whole range is cut down. With "A1|C50" and
						// pageSize 1000, pageSize becomes 50.
						if (this.pageSize >= lastRow - firstRow)
						{
							pageSize = lastRow;
						}
					}

					string queryUrl = this.BuildQueryUrl(nextRow);
					// The built URL and the format are passed to the request through
					// connectionProps.
					this.connectionProps.Jh("queryURL", queryUrl);
					this.connectionProps.Jh("format", this.connectionProps.cM("format"));
					try
					{
						propList.Mo(new QuerySource(), this.connectionProps, this);
						break;
					}
					catch (MetadataException ex)
					{
						// A whole-sheet query or a page of one row cannot be split further, so the
						// error is rethrown.
						if (isSheetTable || pageSize == 1)
						{
							throw;
						}
						string message = ex.i();
						// There are three recovery cases. If the search has finished, fall back to
						// the low-water size. If a low water is known, make the failing size the
						// high water and bisect: low 1000 failing at 1500 gives size 1250. With no
						// state, store a new state at half size.
						if (message.Contains("413 Request Entity Too Large"))
						{
							if (pagingState != null && pagingState.IsLimitReached())
							{
								pagingState.SetSize(pagingState.GetLowWater());
							}
							else if (pagingState != null && pagingState.GetLowWater() != -1)
							{
								pagingState.SetHighWater(pageSize);
								pagingState.SetSize(pagingState.GetLowWater() + ((pagingState.GetHighWater() - pagingState.GetLowWater()) / 2));
							}
							else
							{
								stateStore.Md(stateKey, new PagingState(this.pageSize / 2));
							}
						}
						else
						{
							throw;
						}
					}
				}
				// Success grows the page for next time. With both bounds known, the success
				// becomes the low water and the size bisects again: low 1250, high 1500 gives
				// 1375. The search stops once the gap is under 50. Otherwise the size grows by
				// half, for example 1000 to 1500.
				if (pagingState != null)
				{
					if (!pagingState.IsLimitReached())
					{
						if (pagingState.GetHighWater() != -1 && pagingState.GetLowWater() != -1)
						{
							pagingState.SetLowWater(pageSize);
							pagingState.SetSize(pagingState.GetLowWater() + ((pagingState.GetHighWater() - pagingState.GetLowWater()) / 2));
							if (pagingState.GetHighWater() - pagingState.GetLowWater() < 50)
							{
								pagingState.SetLimitReached(true);
							}
						}
						else
						{
							pagingState.SetSize(this.pageSize + (this.pageSize / 2));
							pagingState.SetLowWater(this.pageSize);
						}
					}
				}
				else
				{
					// A first success sets the next size to 1.5 times the current one. A page size
					// of 1 goes to 2 instead, because 1 / 2 is 0 in integer division.
					PagingState newState = new PagingState(this.pageSize + ((pageSize == 1) ? 1 : (this.pageSize / 2)));
					newState.SetLowWater(this.pageSize);
					stateStore.Md(stateKey, newState);
				}
			}
			else
			{
				if (feedOptions == null)
				{
					feedOptions = new FeedOptions();
				}
				feedOptions.q(TableMetadataBase.GetConnectionInfo(propList, ((FilterContext)this.activeQuery.k()).D()));
				feedOptions.i(this.activeQuery.k());
				string selectColumns = (this.feedOptions == null) ? null : this.feedOptions.D();
				this.connectionProps.Jh("skip", (this.activeQuery.k().e() > -1) ? this.activeQuery.k().e().ToString() : "");
				string tableHref = ConnectionStringParser.r(this.connectionProps.cM("url"), this.ResolveTableName(tableName));
				// A select list with '*' becomes empty, so no column restriction is sent.
				if (!ConnectionStringParser.xf(selectColumns) && selectColumns.IndexOf('*') > -1)
				{
					selectColumns = "";
				}
				this.connectionProps.Jh("select", selectColumns);
				this.connectionProps.Jh("orderby", this.feedOptions.U());
				this.connectionProps.Jh("count", this.feedOptions.e());
				this.connectionProps.Jh("filter", this.feedOptions.A());
				this.connectionProps.Jh("tablehref", tableHref);
				this.connectionProps.Jh("entityset", ResolveTableName(tableName));
				this.connectionProps.Jh("urltype", "search");
				// rows@next has the form "nextpage|count", written by AppendRow. The first part
				// supplies the skip token and the second part the row count fetched so far.
				if (!ConnectionStringParser.xf(settings.KK("rows@next")))
				{
					string[] nextParts = ConnectionStringParser.Eq(settings.KK("rows@next"), true, "|");
					this.connectionProps.Jh("skiptoken", GetSkipToken(nextParts[0]));
					this.totalRows = ConnectionStringParser.oc(nextParts[1], 0);
				}
				// The query stops once the rows already fetched reach the limit.
				if (!(limit <= 0 || totalRows < limit))
				{
					return;
				}
				string cookies = this.connectionProps.cM("cookies");
				if (!ConnectionStringParser.xf(cookies))
				{
					// index + 9 skips the nine-character "SPOIDCRL=" prefix to get the cookie
					// value.
					int index = cookies.IndexOf("SPOIDCRL=");
					if (index > -1)
					{
						this.connectionProps.Jh("cookiename", "SPOIDCRL");
						this.connectionProps.Jh("cookievalue", StringSlicer.t(cookies, index + 9));
					}
				}
				propList.Mo(new SearchQueryRequest(), this.connectionProps, this);
			}
			ProcessResults();
		}

		///<summary>Pushes the collected rows to the result set.</summary>
		private void ProcessResults()
		{
			try
			{
				// dictionary maps column names to value positions. dictionary2 is the reverse map,
				// used only on the search path to look values up by column name.
				Attachment results = settings.dn();
				bool ignoreCalcError = ConnectionStringParser.oh(settings.KK("IgnoreCalcError"), true);
				KeyedValueMap<string, int> dictionary = new KeyedValueMap<string, int>();
				KeyedValueMap<int, string> dictionary2 = new KeyedValueMap<int, string>();
				results.cJ(true);
				string tableName = this.GetQueryTableName();
				ColumnDescriptor[] columns = AuthHelpers.g(connection, this.connection.MZ(), this.connection.vG(), tableName);
				if (UseRestApi)
				{
					bool flag = ConnectionStringParser.oh(connectionProps.cM("header"), true);
					// When header is on for a whole-sheet table, row 0 is the header row and is
					// not emitted.
					int i = (flag && isSheetTable) ? 1 : 0;
					while (i < rows.q())
					{
						DeferredActionQueue values = new DeferredActionQueue();
						ResultRow row = (ResultRow)rows.e(i);
						int j = 0;
						while (j < columns.Length)
						{
							ColumnDescriptor column = columns[j];
							// The name map is filled only on the first row processed. Later rows
							// reuse it.
							if (i == 0 || (flag && isSheetTable && i == 1))
							{
								dictionary.D(column.X(), j);
							}

							int columnType = column.L();
							string name;
							string name2;
							// Value field names depend on the column index and the format: column
							// 2 reads "_2_v" and "_2_fv", or "c_2_v" and "c_2_fv" for atom. Column
							// 0 under atom uses "c_v".
							if (j == 0)
							{
								name = "_0_v";
								name2 = "_0_fv";
								if (connectionProps.cM("format").Equals("atom"))
								{
									name = "c_v";
									name2 = "c_fv";
								}
							}
							else
							{
								name = "_" + j + "_v";
								name2 = "_" + j + "_fv";
								if (connectionProps.cM("format").Equals("atom"))
								{
									name = "c_" + j + "_v";
									name2 = "c_" + j + "_fv";
								}
							}
							string value = row.H(name);
							// The formatted-value field is used when the raw value is missing or
							// the column type is 5 or 6.
							if (value == null || columnType == 5 || columnType == 6)
							{
								value = row.H(name2);
							}
							// When IgnoreCalcError is on (the default), "#REF!" cells become null.
							if (ignoreCalcError && value != null && ConnectionStringParser.ov(value, "#REF!"))
							{
								value = null;
							}
							values.P(j, value);
							j++;
						}
						if (dictionary != null && values != null)
						{
							// The last row of a range query carries an extra rows@next column. Its
							// value is totalRows plus that row's rows@next offset, and Execute
							// reads it back as the next offset.
							if (i == rows.q() - 1 && !isSheetTable)
							{
								dictionary.D("rows@next", dictionary.X());
								values.D(dictionary.X());
								int nextRow = ConnectionStringParser.oc(row.H("rows@next"), 0);
								values.t(dictionary.D("rows@next"), "" + (totalRows + nextRow));
							}
							results.cl(dictionary);
							results.cS(values);
							this.settings.dF();
						}
						i++;
					}
				}
				else
				{
					int k = 0;
					string text = null;
					while (k < this.rows.q())
					{
						DeferredActionQueue values = new DeferredActionQueue();
						ResultRow row = (ResultRow)rows.e(k);
						for (int i = 0; i < columns.Length; i++)
						{
							ColumnDescriptor column = columns[i];
							if (k == 0)
							{
								dictionary.D(column.X(), i);
								dictionary2.D(i, column.X());
								text = row.H("count");
								if (ConnectionStringParser.xf(text))
								{
									text = row.H("odata:count");
								}
							}
							values.Add(row.f(dictionary2.D(i), 1));
						}
						// A count value is appended as an extra column only when the query also
						// names a count alias.
						if (!ConnectionStringParser.xf(text) && !ConnectionStringParser.xf(this.GetCountAlias()))
						{
							if (k == 0) dictionary.D(this.GetCountAlias(), dictionary.X());
							values.Add(text);
						}
						// On the search path the continuation string from AppendRow is appended to
						// the last row as-is.
						if (k == rows.q() - 1 && row.H("rows@next") != null)
						{
							string nextIndex = dictionary.X();
							dictionary.D("rows@next", nextIndex);
							values.Add(row.H("rows@next"));
						}
						if (dictionary != null && values != null)
						{
							results.cl(dictionary);
							results.cS(values);
							this.settings.dF();
						}
						k++;
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure while building rows is rethrown as a MetadataException.
				throw new MetadataException("Query", ErrorFormatter.e(ex));
			}
		}

		///<summary>Gets the alias of the count column.</summary>
		///<returns>The alias of the count column.</returns>
		private string GetCountAlias()
		{
			// Returns the lowercased U() value of the first FilterLeaf whose D() matches "count"
			// through ov. It returns null when there is no active query, no such leaf, or the leaf
			// has no U() value.
			if (this.activeQuery == null)
			{
				return null;
			}
			FilterTree<FilterNode> filters = this.activeQuery.k().Eb();
			using (FilterEnumerator<FilterNode> enumerator = filters.k())
			{
				while (enumerator.MoveNext())
				{
					FilterNode current = enumerator.Current;
					if (current is FilterLeaf)
					{
						string text = current.D();
						if (!ConnectionStringParser.xf(text) && ConnectionStringParser.ov(text, "count"))
						{
							string result;
							if (!ConnectionStringParser.xf(current.U()))
							{
								result = current.U().ToLower();
								return result;
							}
						}
					}
				}
			}
			return null;
		}

		///<summary>Process the result.</summary>
		///<param name="result">The ADO query results.</param>
		public void AppendRow(Attachment result)
		{
			ResultRow row = ((Column)(object)result).k();
			int rowCount = 0;
			if (UseRestApi)
			{
				// On the REST path the count includes the page offset, so the limit applies across
				// all pages and not just the current one.
				rowCount = totalRows + ConnectionStringParser.oc((string)settings.Ko("rows@next"), 0);
			}
			else
			{
				rowCount = totalRows;
			}
			// Whole-sheet tables accept one row beyond the limit (<=). This matches ProcessResults
			// dropping the first row of such a table when header is on.
			if (limit <= 0 || (isSheetTable ? (rowCount <= limit) : (rowCount < limit)))
			{
				totalRows++;
				if (!UseRestApi)
				{
					if (IsFirstPage)
					{
						if (result.dE())
						{
							Annotations properties = (Annotations)(object)result.dp();
							string[] names = result.dS();
							for (int i = 0; i < names.Length; i++)
							{
								string name = names[i];
								if (name.StartsWith("content_properties_"))
								{
									// Properties named "content_properties_x" are copied under "x"
									// by stripping the 19-character prefix. This happens only on
									// the first page.
									properties.k(StringSlicer.t(name, 19), properties.q(name));
								}
							}
						}
						this.IsFirstPage = false;
					}
					string nextPage = result.cM("meta:nextpage");
					if (!ConnectionStringParser.xf(nextPage))
					{
						// The "nextpage|totalRows" format stored here is split back into its two
						// parts by Execute.
						result.Jh("rows@next", nextPage + "|" + totalRows);
					}
				}
				rows.Add(row);
			}
		}

		///<summary>Extracts the skip token part of a URL.</summary>
		///<param name="url">Query String.</param>
		///<returns>The skip token part of the query string.</returns>
		private static string GetSkipToken(string url)
		{
			string result = "";
			// The token is taken from "$skiptoken=" to the end of the URL, with the key text
			// included.
			int index = url.IndexOf("$skiptoken=");
			result = StringSlicer.t(url, index);
			return result;
		}

		///<summary>Builds the URL for the next page of the query.</summary>
		///<param name="startRow">The number of rows to skip.</param>
		private string BuildQueryUrl(int startRow)
		{
			string result = null;
			// The settings' tableName takes precedence over the query's table name.
			string text = settings.KK("tableName");
			if (text == null)
			{
				text = GetQueryTableName();
			}
			if (TableNameHelper.IsRangeReference(text))
			{
				string[] array = TableNameHelper.SplitSheetName(text);
				// A range reference is rebuilt as "sheet!range" so it can match keys in the range
				// map.
				text = array[0] + "!" + array[1];
			}
			Annotations rangeMap = this.GetRangeMap();
			string rangeName = null;
			if (rangeMap != null && rangeMap.D() > 0)
			{
				EntryEnumerator entries = rangeMap.U();
				while (entries.QG())
				{
					string key = entries.dZ().ToString();
					if (ConnectionStringParser.oa(key, text))
					{
						rangeName = rangeMap.q(key).ToString();
						break;
					}
				}
				if (!ConnectionStringParser.xf(rangeName))
				{
					string[] array = TableNameHelper.SplitSheetName(rangeName);
					// A mapped entry with a range part gets a Ranges URL limited to the current
					// page. One without a range part is requested as a whole table through Tables.
					if (array[1] != null)
					{
						array[0] = TableNameHelper.EncodeTableName(array[0], true);
						string range = this.AdjustRange(startRow, ConnectionStringParser.dG(array[1], ":", "|"));
						result = ConnectionStringParser.xm(connectionProps.cM("url") + "/Model/Ranges({0})?$format={1}", new string[] { TableNameHelper.EncodeTableName(array[0] + "!" + ConnectionStringParser.xx(range), false), connectionProps.cM("format") });
					}
					else
					{
						result = ConnectionStringParser.xm(connectionProps.cM("url") + "/Model/Tables({0})?$format={1}", new string[] { TableNameHelper.EncodeTableName(text, true), connectionProps.cM("format") });
					}
				}
			}
			// When no mapped range matched, a range reference is paged directly. A plain sheet
			// name is paged over the default window A1:Z100.
			if (result == null)
			{
				if (!ConnectionStringParser.xf(text) && TableNameHelper.IsRangeReference(text))
				{
					string[] array = TableNameHelper.SplitSheetName(text);
					array[0] = TableNameHelper.EncodeTableName(array[0], true);
					string range = this.AdjustRange(startRow, ConnectionStringParser.dG(array[1], ":", "|"));
					result = ConnectionStringParser.xm(connectionProps.cM("url") + "/Model/Ranges({0})?$format={1}", new string[] { TableNameHelper.EncodeTableName(array[0] + "!" + ConnectionStringParser.xx(range), false), connectionProps.cM("format") });
				}
				else
				{
					string encodedName = TableNameHelper.EncodeTableName(text, true);
					string range = this.AdjustRange(startRow, "A1|Z100");
					result = ConnectionStringParser.xm(connectionProps.cM("url") + "/Model/Ranges({0})?$format={1}", new string[] { TableNameHelper.EncodeTableName(encodedName + "!" + ConnectionStringParser.xx(range), false), connectionProps.cM("format") });
				}
			}
			return result;
		}

		///<summary>Adjust the query to account for the offset and limit.</summary>
		///<param name="offset">The number of rows to skip.</param>
		///<param name="range">The excel range query.</param>
		///<returns>The adjusted query.</returns>
		private string AdjustRange(int offset, string range)
		{
			// Example: "A1|C50" with offset 0, header on, skip 0, pageSize 20 and no limit gives
			// startRow 2 and endRow 21, so "A2|C21".
			string[] bounds = ConnectionStringParser.gS(range, "|");
			string[] start = SplitRange(bounds[0]);
			string[] end = SplitRange(bounds[1]);
			int firstRow = ConnectionStringParser.oc(start[1], -1);
			int lastRow = ConnectionStringParser.oc(end[1], -1);
			string startColumn = start[0];
			string endColumn = end[0];
			int startRow = firstRow + offset;
			int endRow = 0;
			bool header = ConnectionStringParser.oh(this.connectionProps.cM("header"), true);
			if (header)
			{
				startRow++;
			}
			if (this.skipCount > 0)
			{
				startRow += this.skipCount;
			}
			// With a limit set, a page that would run past the last row ends at the last row.
			if (limit > 0 && startRow + pageSize > lastRow)
			{
				endRow = lastRow;
			}
			else
			{
				int rowCount = pageSize;
				if (limit > 0)
				{
					// The remaining rows under the limit can shrink the page. With limit 10 and
					// offset 0 the example above ends at row 11.
					rowCount = limit - offset;
				}
				endRow = startRow + ((rowCount < pageSize) ? rowCount : pageSize) - 1;
				if (endRow >= lastRow)
				{
					endRow = lastRow;
				}
			}
			return string.Concat(new object[]
			{
				startColumn,
				startRow,
				"|",
				endColumn,
				endRow
			});
		}

		///<summary>Splits a range into alphabetic and numeric characters. </summary>
		///<param name="range">An excel range.</param>
		private static string[] SplitRange(string range)
		{
			// Keeps ASCII letters and digits and drops everything else, so "$B$12" becomes
			// {"B","12"}. A null input returns null.
			if (range == null)
			{
				return null;
			}
			CharAccumulator letters = new CharAccumulator();
			CharAccumulator digits = new CharAccumulator();
			for (int i = 0; i < range.Length; i++)
			{
				char c = range[i];
				if (c >= 'a' && c <= 'z')
				{
					letters.ch(c);
				}
				else if (c >= 'A' && c <= 'Z')
				{
					letters.ch(c);
				}
				else if (c >= '0' && c <= '9')
				{
					digits.ch(c);
				}
			}
			return new string[]
			{
				letters.ToString(),
				digits.ToString()
			};
		}

		///<summary>The rows collected for the current query.</summary>
		private DeferredActionQueue rows = new DeferredActionQueue();

		///<summary>The feed options for the current query.</summary>
		private FeedOptions feedOptions = null;

		///<summary>The total number of records retrieved with the current query.</summary>
		private int totalRows = 0;

		///<summary>The holder for the limit specified on the query.</summary>
		private int limit = 0;

		///<summary>The holder for the skip specified on the query.</summary>
		private int skipCount = 0;

		///<summary>Flag for when using the REST API to make calls.</summary>
		internal bool UseRestApi = false;

		///<summary>Flag for when it is the first time to execute the query.</summary>
		internal bool IsFirstPage = true;

		///<summary>The max number of rows to retrieve per request.</summary>
		private int pageSize = 1000;

		///<summary>Flag indicating when dealing with a table that specifies a sheet.</summary>
		private bool isSheetTable = false;

		///<summary>The max rows to retrieve.</summary>
		private int maxRows = 0;
	}


	/// <summary>
	/// Holds the adaptive page size between REST requests. lowWater is the largest size known to
	/// succeed and highWater the smallest known to fail, with -1 meaning unknown. limitReached ends
	/// the bisection once the bounds are close.
	/// </summary>
	internal sealed class PagingState : PagingStateBase
	{
		private int size = 0;
		private int lowWater = -1;
		private int highWater = -1;
		private bool limitReached = false;
		public PagingState(int size)
		{
			this.size = size;
		}

		public int GetSize()
		{
			int result = size;
			return result;
		}

		public int GetLowWater()
		{
			int result = lowWater;
			return result;
		}

		public int GetHighWater()
		{
			int result = highWater;
			return result;
		}

		public bool IsLimitReached()
		{
			bool result = limitReached;
			return result;
		}

		public void SetSize(int value)
		{
			size = value;
		}

		public void SetLowWater(int value)
		{
			lowWater = value;
		}

		public void SetHighWater(int value)
		{
			highWater = value;
		}

		public void SetLimitReached(bool value)
		{
			limitReached = value;
		}

		public void ResetState()
		{
		}
	}
}
