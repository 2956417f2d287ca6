/*
 * Streams worksheet rows to the results grid one page at a time. With a shared page state, the
 * work is handed to WorksheetRowsProvider. Otherwise, the first call builds a worksheet range URL
 * from the header row and the query's range, limit and offset, creates an iterator over it, and
 * keeps the iterator in the request state store. Later calls carrying a rows@next token resume
 * that iterator. PushRows pushes or skips each row according to header and range checks, and sets
 * the next token after every full page.
 */
using System;

namespace EvdeFen.Raldebex.ExcelOnline {
	internal class WorksheetDataProvider : ExcelOnlineProviderBase, IPageProvider {
		private RowIterator iterator;
		private int startRow;
		private IPageState pageState;
		private RequestState stateStore;
		/// <summary>
		/// Position of the next row across pages; pageStart is the offset given by rows@next.
		/// </summary>
		private int rowIndex = 0;
		private int pageStart = 0;

		// Gets the rows for the results grid
		public void GetData(QueryEngine context) {
			Initialize(context);
			ColumnInfo firstColumn = columns.GetColumn(0);
			pageState = (IPageState)engine.Get("PageProvider");
			if (pageState is SharedPageState) {
				engine.Execute(new WorksheetRowsProvider(), request);
			} else {
				stateStore = (RequestState)context.Get("statestore");
				IteratorHolder holder = (IteratorHolder)stateStore.Get("iterator");
				if (holder != null) {
					iterator = holder.Iterator;
				}
				if (iterator != null) {
					// rows@next holds the row offset of the page to push, as set by PushRows.
					if (!String.IsNullOrEmpty(request.GetString("rows@next")) && iterator.HasNext()) {
						pageStart = StringUtility.ToInt(request.GetString("rows@next"));
						rowIndex = pageStart;
						PushRows();
					}
				} else {
					// Generate a base request url to get worksheet structure
					string statusRequestUrl = GetDriveUrl(null) + "/items/" + workbookId + "/workbook/worksheets/";
					int headerRow = GetHeaderRow(engine, request, statusRequestUrl, worksheetId);
					// Gets the last column in the worksheet
					string maxCol = firstColumn.GetProperty("other:lastColumn");
					criteria = parsedQuery.GetCriteria();
					SetRange();
					headerIndex = StringUtility.ToInt(firstColumn.GetProperty("OTHER:HEADERINDEX"), 1);
					startRow = GetStartRow();
					// Executes the request to get the header row index and data width
					TextBuilder sb = new TextBuilder();
					sb.Append(statusRequestUrl).Append(worksheetId);
					string rowRange = GetRowRange(maxCol, firstColumn);
					AppendRange(sb, rowRange, startRow, maxCol, "" + headerRow, firstColumn);
					request.Put("url", sb.ToString());
					request.Put("elementmap:path#", "json/rowIndex");
					request.Put("elementmap:name#", "__startrow");
					IPageProvider provider = new RawPageProvider();
					PrepareRequest(request, tableInfo);
					iterator = engine.CreateIterator(provider, request);
					// Rows are handed over one at a time while up to five pages are prefetched.
					iterator.SetBatchSize(1);
					iterator.SetTimeout(StringUtility.ToInt(request.GetString("Timeout"), 60));
					iterator.SetPrefetchSize(PageSize * 5);
					holder = new IteratorHolder();
					holder.Iterator = iterator;
					// Stored so that later calls for the same request resume this iterator instead
					// of starting the query again.
					stateStore.Put("iterator", holder);
					PushRows();
				}
			}
		}

		/// <summary>
		/// With a header row, an explicit range is moved down one row (this changes the shared
		/// range) to leave out the header. With headerIndex 1, last column "D" and LIMIT 10, it
		/// gives "A1:D11". OFFSET 5 with LIMIT 10 gives the row-only range "5:15". Without a
		/// header, OFFSET 5 with LIMIT 10 gives "A1:" + lastColumn + "15".
		/// </summary>
		protected internal string GetRowRange(string lastColumn, ColumnInfo column) {
			string rowRange = "";
			if (Header) {
				if (range != null) {
					range.SetFirstRow(range.GetFirstRow() + 1);
					rowRange = range.GetAddress();
				}
				if (range == null && query.GetSelect().GetRange() == null) {
					int limit = query.GetSelect().GetLimit();
					int offset = query.GetSelect().GetOffset();
					if (offset > 0 && limit > 0) {
						limit = ClampRowCount(limit + offset);
						rowRange = offset + ":" + limit;
					} else if (offset > 0) {
						rowRange = offset + ":" + tableInfo.GetProperty("other:RowCount");
					} else if (limit > 0) {
						rowRange = "A" + headerIndex + ":" + column.GetProperty("other:lastcolumn") + ClampRowCount(headerIndex + limit);
					}
				}
			} else {
				if (range != null) {
					rowRange = range.GetAddress();
				} else if (query.GetSelect().GetRange() == null) {
					int limit = query.GetSelect().GetLimit();
					int offset = query.GetSelect().GetOffset();
					if (offset > 0 || limit > 0) {
						if (offset > 0 && limit > 0) {
							limit += offset;
						} else if (offset > 0) {
							limit = StringUtility.ToInt(tableInfo.GetProperty("other:RowCount"), 400000);
						}
						limit = ClampRowCount(limit);
						rowRange = "A1:" + lastColumn + limit;
					}
				}
			}
			return rowRange;
		}

		private int ClampRowCount(int rowCount) {
			int result;
			// A row count of 400010 is logged and lowered to 400000.
			if (rowCount > 400000) {
				string logFile = settings.Get("logfile");
				if (!String.IsNullOrEmpty(logFile)) {
					Logger.Get(logFile).Log(2, "The LIMIT and OFFSET of " + rowCount + " exceeds the maximum Range supported by Excel Online. Setting Range to 400000 instead.");
				}
				result = 400000;
			} else {
				result = rowCount;
			}
			return result;
		}

		// Paginates to the next "page" of data in the worksheet
		private void PushRows() {
			int count = 0;
			try {
				while (iterator.HasNext() && count < PageSize) {
					Row r = iterator.Next();
					count++;
					if (Header) {
						if (IsHeaderRow(r) && startRow < 0) {
							iterator.Skip();
						} else if (IsInRange(r, rowIndex, startRow, headerIndex)) {
							iterator.PushTo(engine);
						} else {
							iterator.Skip();
						}
						rowIndex++;
					} else {
						// Without a header, rowIndex is raised before the range check, so rows are
						// numbered from 1.
						rowIndex++;
						if (IsInRange(r, rowIndex, startRow, headerIndex)) {
							iterator.PushTo(engine);
						} else {
							iterator.Skip();
						}
					}
					if (count == PageSize) {
						pageState.SetNextPageToken(StringUtility.ValueOf(pageStart + PageSize));
					}
				}
			} catch (ProviderException) {
				// The iterator is dropped on failure so the next call builds a new one instead of
				// resuming a broken one.
				stateStore.Remove("iterator");
				throw;
			}
		}

		public string Field1Value() {
			string s = null;
			return s;
		}
	}
}
