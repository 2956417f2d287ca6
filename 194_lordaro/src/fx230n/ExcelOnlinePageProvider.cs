/*
 * Serves the rows of one Excel Online worksheet, page by page. When the parent page provider is
 * static, Execute(scope) hands the whole job to a WorksheetReader. Otherwise it reuses a paginated
 * row iterator kept in the shared state store under "iterator", or builds one on the first call
 * from a range URL that CalculateRange computes. The private Execute() then reads at most PageSize
 * rows from that iterator, maps and emits each one, and reports to the parent where the next page
 * starts. A RequestException removes the stored iterator from shared state.
 */
using System;

namespace fx230n
{
    internal class ExcelOnlinePageProvider : GraphTableDocument, IScopedTask
    {
        /// <summary>
        /// Paginated row iterator, kept in the state store so that later pages continue from the
        /// same instance.
        /// </summary>
        private RowIterator Iter;
        /// <summary>
        /// Column count from CountColumns, passed to MapRow; a negative value makes header rows be
        /// skipped rather than mapped.
        /// </summary>
        private int length;
        private PageProvider parent;
        private SharedState State;
        /// <summary>
        /// Row index passed to MapRow; it starts at the page offset and grows by one for each row
        /// read.
        /// </summary>
        private int currentIteration = 0;
        /// <summary>
        /// Row offset of the current page, parsed from rows@next; the next offset reported to the
        /// parent is this plus PageSize.
        /// </summary>
        private int offset = 0;

        public void Execute(IExecutionScope scope)
        {
            Setup(scope);
            IScopedTask request;
            MetadataRow node = Tables.Get(0);
            // The parent provider must be in the scope under PageProvider. A static provider means
            // no paging, so the whole sheet goes through WorksheetReader.
            this.parent = (PageProvider)Scope.Get("PageProvider");
            if (this.parent is StaticPageProvider)
            {
                Scope.Run(new WorksheetReader(), Options);
            }
            else
            {
                State = (SharedState)scope.Get("statestore");
                IteratorHolder pageIterator = (IteratorHolder)State.Get("iterator");
                if (pageIterator != null) // Get iterator from state
                {
                    this.Iter = pageIterator.Iterator;
                }
                // This branch runs when no iterator exists yet, or when a follow-up page was
                // requested through rows@next. If a stored iterator exists and rows@next is blank,
                // neither branch runs and no rows are emitted.
                if (this.Iter == null || !Utils.IsNullOrBlank(Options.Get("rows@next"))) // Get first iterator
                {
                    if (Iter != null)
                    {
                        if (Iter.HasNext())
                        {
                            // Resume at the requested offset. For example, rows@next "200" sets
                            // both offset and currentIteration to 200, so row numbering in MapRow
                            // continues from there.
                            offset = Utils.ParseInt(Options.Get("rows@next"));
                            currentIteration = offset;
                            Execute();
                        }
                    }
                    else
                    {
                        // First call: build the worksheet endpoint, read the total row count and
                        // the headers, then assemble the range URL for the paged request.
                        string endpoint = Endpoint(null) + "/items/" + WorkbookId + "/workbook/worksheets/";
                        int TotalRows = GetRowCount(Scope, Options, endpoint, SheetId);
                        // Compute column headers
                        string lastcolumn = node.Get("other:lastColumn");
                        HeaderRow = HeaderReader.Read();
                        this.ComputeHeaders();
                        // The header row index falls back to 1 when other:headerindex gives no
                        // number.
                        HeaderIndex = Utils.ToInt(node.Get("other:headerindex"), 1);
                        length = this.CountColumns();
                        UrlBuilder stringBuilder = new UrlBuilder();
                        stringBuilder.Append(endpoint).Append(SheetId);
                        string a = CalculateRange(lastcolumn, node);
                        BuildRangeUrl(stringBuilder, a, length, lastcolumn, TotalRows.ToString(), node);
                        Options.Put("url", stringBuilder.ToString());
                        // Each fetched row carries its JSON rowIndex under the name __startrow.
                        Options.Put("elementmap:path#", "json/rowIndex");
                        Options.Put("elementmap:name#", "__startrow");
                        request = new GraphRequest();
                        this.PrepareRequest(Options, this.CurrentTable);
                        Iter = Scope.Fetch(request, Options); // Paginated HTTPRequest
                        // Prefetch one page ahead. The sleep between pages scales with PageSize; a
                        // PageSize of 100 gives 500.
                        Iter.SetPrefetch(1);
                        // Page timeout in seconds
                        Iter.SetTimeout(Utils.ToInt(Options.Get("Timeout"), 60));
                        Iter.SetSleep(PageSize * 5);

                        // Store the iterator so that later Execute(scope) calls driven by
                        // rows@next find it in state instead of fetching again.
                        IteratorHolder atomic = new IteratorHolder();
                        atomic.Iterator = Iter;
                        State.Put("iterator", atomic);
                        Execute();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the Excel address to request, either from UserRange or from the query's LIMIT and
        /// OFFSET. It returns an empty string when neither applies or when the paging already
        /// carries its own range. With a header row, the UserRange object itself is moved down one
        /// row so that the header is left out of the address.
        /// </summary>
        protected internal string CalculateRange(string lastColumn, MetadataRow node)
        {
            string s = "";
            if (HasHeaderRow)
            {
                if (UserRange != null)
                {
                    UserRange.SetStartRow(UserRange.GetStartRow() + 1);
                    s = UserRange.ToAddress();
                }
                if (UserRange == null && Query.GetPaging().GetRange() == null)
                {
                    int limit = Query.GetPaging().GetLimit();
                    int rowOffset = Query.GetPaging().GetOffset();
                    // Both set: a row-only address. For example, offset 10 and limit 20 give
                    // "10:30".
                    if (rowOffset > 0 && limit > 0)
                    {
                        limit = WithMaxRange(limit + rowOffset);
                        s = string.Concat(rowOffset, ":", limit);
                    }
                    else
                    {
                        if (rowOffset > 0)
                        {
                            // Offset only: from the offset to the table's other:RowCount value,
                            // for example "10:250".
                            s = string.Concat(rowOffset, ":", this.CurrentTable.Get("other:RowCount"));
                        }
                        else
                        {
                            // Limit only: columns A to the node's other:lastcolumn, starting at
                            // the header row. For example, HeaderIndex 1, limit 50 and column F
                            // give "A1:F51".
                            if (limit > 0)
                            {
                                object[] arrayOfObject = new object[5]
                                {
                                    "A",
                                    HeaderIndex,
                                    ":",
                                    node.Get("other:lastcolumn"),
                                    WithMaxRange(HeaderIndex + limit)
                                };
                                s = string.Concat(arrayOfObject);
                            }
                        }
                    }
                }
            }
            else
            {
                if (UserRange != null)
                {
                    s = UserRange.ToAddress();
                }
                else
                {
                    // Without a header row, the address always starts at A1 and only its end row
                    // is derived.
                    if (Query.GetPaging().GetRange() == null)
                    {
                        int limit = Query.GetPaging().GetLimit();
                        int rowOffset = Query.GetPaging().GetOffset();
                        if (rowOffset > 0 || limit > 0)
                        {
                            if (rowOffset > 0 && limit > 0)
                            {
                                // Both set: the end row is offset plus limit. For example, limit
                                // 30 and offset 100 end at row 130.
                                limit += rowOffset;
                            }
                            else
                            {
                                if (rowOffset > 0)
                                {
                                    // Offset only: read to the end, using other:RowCount, or
                                    // 400000 when it is missing. For example, RowCount 250 and
                                    // column D give "A1:D250".
                                    limit = Utils.ToInt(this.CurrentTable.Get("other:RowCount"), 400000);
                                }
                            }
                            limit = WithMaxRange(limit);
                            s = "A1:" + lastColumn + limit;
                        }
                    }
                }
            }
            return s;
        }

        /// <summary>
        /// Caps a row number at 400000 and logs an info message when it had to be reduced. For
        /// example, 450000 becomes 400000, while 1200 is returned unchanged.
        /// </summary>
        private int WithMaxRange(int r)
        {
            int a;
            if (r > 400000) // 400000 is the maximum Range supported by Excel Online
            {
                if (Settings != null && Settings.GetLogger() != null)
                {
                    Settings.GetLogger().Log(2, LogCategory.Info, "The LIMIT and OFFSET of " + r + " exceeds the maximum Range supported by Excel Online. Setting Range to 400000 instead.", new object[0]);
                }
                a = 400000;
            }
            else
            {
                a = r;
            }
            return a;
        }

        /// <summary>
        /// Reads one page: takes at most PageSize rows from the iterator, emits those that MapRow
        /// accepts and skips the rest.
        /// </summary>
        private void Execute()
        {
            int iterations = 0;
            try
            {
                while (Iter.HasNext() && iterations < PageSize) // Process page
                {
                    DataMap node_ = Iter.Next();
                    iterations++;
                    if (HasHeaderRow)
                    {
                        // With a negative column count, header rows are dropped instead of mapped.
                        if (IsHeaderRow(node_) && length < 0)
                        {
                            Iter.Skip();
                        }
                        else
                        {
                            if (MapRow(node_, currentIteration, length, HeaderIndex))
                            {
                                Iter.Emit(Scope);
                            }
                            else
                            {
                                Iter.Skip();
                            }
                        }
                        // With a header row, the index is advanced after mapping, so the first row
                        // of a page uses the page offset itself.
                        currentIteration++;
                    }
                    else
                    {
                        // Without a header row, the index is advanced before mapping, so numbering
                        // starts one past the offset.
                        currentIteration++;
                        if (MapRow(node_, currentIteration, length, HeaderIndex))
                        {
                            Iter.Emit(Scope);
                        }
                        else
                        {
                            Iter.Skip();
                        }
                    }

                    // A full page means more rows may follow, so report offset plus PageSize; for
                    // example, offset 200 and PageSize 100 give "300". A short page reports
                    // nothing.
                    if (iterations == PageSize)
                    {
                        parent.SetNextOffset(Utils.ToText(offset + PageSize));
                    }
                }
            }
            catch (RequestException)
            {
                // Drop the iterator from shared state before rethrowing, so that a later call does
                // not find it there.
                State.Remove("iterator");
                throw;
            }
        }

        public string GetLabel()
        {
            return null;
        }
    }
}
