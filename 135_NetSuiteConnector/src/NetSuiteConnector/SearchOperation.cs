/*
 * Runs a SELECT against a record search and turns the returned records into result rows. Execute
 * registers table metadata, builds a column map from each column's internal and search names, and
 * sets paging and count options on Record. It then either fetches the further page named by
 * rows@next or builds and sends a new search request. Returned records reach PendingRecords
 * through ReceiveRecord; WriteResults maps each onto the output columns, while count-only mode
 * writes a single count row instead. The fields tableName, columnMaps, dateColumns and countMode
 * carry state from Execute into the row-writing methods.
 */
namespace NetSuiteConnector
{
    using System;
    using System.Data;
    using System.Data.Common;

    internal class SearchOperation : NetSuiteRequest, IRecordHandler, IResultSink
    {
        public string GetDescription()
        {
            string description = "";
            return description;
        }

        public void Execute(ConfigSource request)
        {
            Initialize(request);
            string searchXml = "";
            nsVersion = NetSuiteRequest.GetNsVersionFromConnection(Connection);
            SearchQueryBuilder builder = new SearchQueryBuilder();
            builder.LoadSettings(Connection);
            // Only SELECT is accepted; the error carries the statement text.
            if (Query.GetKind() != OperationKind.Select)
            {
                throw ErrorMessages2.CreateException("500", "Unsupported request: {0}.", new object[] { Query.GetText() });
            }
            builder.RegisterSearchMetadata(Query.GetSelect().GetTableRef().GetQualifiedName(), TypeMapper.GetTableMetadata((Connection)request.GetObject("connection"), null, null, Query.GetTable().GetTableName(), true, true));
            builder.RegisterRecordType(Query.GetSelect().GetTableRef().GetQualifiedName(), TypeMapper.GetRecordType(request, ((StatementMetadata)Query.GetSelect()).GetTableName()));
            tableName = Query.GetTable().GetTableName();
            bool listAndRetrieve = false;
            // ListAndRetrieve mode sets bodyfieldsonly to false on new searches, except in
            // count-only mode.
            if (!StringUtil.IsNullOrEmptyText(Connection.GetStringProperty(ProviderConstants2.AggregateColumnModeSetting)))
            {
                string mode = Connection.GetStringProperty(ProviderConstants2.AggregateColumnModeSetting);
                if (TextSlicer.SameText(mode, "ListAndRetrieve"))
                {
                    listAndRetrieve = true;
                }
            }
            LookupTable<string, ColumnDefinition2> columnMap = new LookupTable<string, ColumnDefinition2>();
            Record.Set("connectionobject", Connection.GetUserConnectionId());
            Record.Set("query:table", tableName);
            // The map is stored per table name so WriteChildColumns can find it through the
            // tableName set above.
            ColumnDefinition2[] columns = TypeMapper.GetColumns(request, tableName);
            MapSearchColumns(columns, columnMap);
            columnMaps.Put(tableName, columnMap);
            Record.Set("limit", string.Concat(Query.GetSelect().GetLimit()));
            // Page size comes from the PageSize property, or 100 when that is empty; count-only
            // mode overrides it with 10.
            if (!StringUtil.IsNullOrEmptyText(Connection.GetStringProperty(ProviderConstants2.PageSizeSetting)))
            {
                Record.Set("pagesize", Connection.GetStringProperty(ProviderConstants2.PageSizeSetting));
            }
            else
            {
                Record.Set("pagesize", string.Concat(100));
            }
            countMode = builder.GetCountMode();
            if (countMode.Equals("CountOnly"))
            {
                Record.Set("pagesize", "10");
            }
            // rows@next continues an earlier search: it holds the search id and page index joined
            // by '|', in the form WriteRow writes, so abc|2 fetches search abc with pageindex 2.
            if (!StringUtil.IsNullOrEmptyText(request.GetParameter("rows@next")))
            {
                string nextPage = request.GetParameter("rows@next");
                string searchId = StringUtil.Split(nextPage, '|')[0];
                string pageIndex = StringUtil.Split(nextPage, '|')[1];
                FetchNextPage(searchId, pageIndex);
            }
            else
            {
                if (listAndRetrieve && !countMode.Equals("CountOnly"))
                {
                    Record.Set("bodyfieldsonly", "false");
                }
                IRecordHandler handler = new SearchRequest();
                // The namespace carries the version read from the connection, matching the version
                // in the search element.
                string searchNamespace = string.Format("urn:sales_{0}.transactions.webservices.netsuite.com", new object[] { nsVersion });
                string criteriaXml = "";
                string columnsXml = "";
                string searchName = request.GetParameter("SearchName");
                // A SearchName parameter is handed to the builder and also becomes the xsi:type of
                // searchRecord.
                if (!StringUtil.IsNullOrEmptyText(searchName))
                {
                    builder.SetDefaultSearchName(searchName);
                }
                builder.Prepare((StatementMetadata)Query.GetSelect());
                criteriaXml = builder.GetCriteriaXml();
                dateColumns = GetDateColumns(columns);
                string savedSearch = "";
                // The saved-search id is XML-escaped before it is placed in the attribute.
                if (!StringUtil.IsNullOrEmptyText(request.GetParameter("savedsearchid")))
                {
                    savedSearch = " platformSearch:savedSearchId=\"" + StringUtil.EscapeXml(request.GetParameter("savedsearchid")) + "\"";
                }
                // columnsXml stays empty, so the request carries only the criteria produced by
                // Prepare.
                searchXml = string.Format("<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n{4}{5}  </searchRecord>\r\n</search>", new object[] { nsVersion, searchNamespace, searchName, savedSearch, criteriaXml, columnsXml });
                Record.Set("query", searchXml);
                // Cleared before sending; this instance is the sink, so returned records come back
                // through ReceiveRecord.
                PendingRecords.Clear();
                ExecuteSync(handler, request, Record, this);
            }
            // Count-only mode writes one row whose count is totalrecords of the first returned
            // record, or 0 when nothing came back.
            if (countMode.Equals("CountOnly"))
            {
                if (PendingRecords.Size() > 0)
                {
                    SearchRow first = PendingRecords.Get(0);
                    request.SetValue("count", first.Get("totalrecords"));
                }
                else
                {
                    request.SetValue("count", "0");
                }
                request.CommitRow();
            }
            else
            {
                WriteResults();
            }
        }

        private void FetchNextPage(string searchId, string pageIndex)
        {
            Record.Set("searchid", searchId);
            Record.Set("pageindex", pageIndex);
            PendingRecords.Clear();
            ExecuteSync(new SearchPageRequest(), Context, Record, this);
        }

        /// <summary>
        /// Each pending record becomes one output row, always written with child index 0.
        /// </summary>
        private void WriteResults()
        {
            for (int i = 0; i < PendingRecords.Size(); i++)
            {
                WriteRow(PendingRecords.Get(i), 0);
                Context.CommitRow();
            }
        }

        /// <summary>
        /// Fills the current output row from one record in passes, later passes overwriting earlier
        /// ones: single-valued fields with _searchvalue removed (amount_searchvalue becomes
        /// amount), then searchRow_ fields with that 10-character prefix removed, then internal and
        /// external ids, then mapped child columns, then trimmed dateColumns values, then count and
        /// paging values.
        /// </summary>
        private void WriteRow(SearchRow row, int index)
        {
            string[] names = row.Match("*");
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                // Fields holding more than one value are skipped in this pass.
                if (row.CountOf(name) == 1)
                {
                    string value = row.Get(name);
                    string column = name;
                    if (column.Contains("_searchvalue"))
                    {
                        column = column.Replace("_searchvalue", "");
                    }
                    Context.SetValue(column, value);
                }
            }
            names = row.Match("searchRow_*");
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                string column = TextSlicer.From(name, 10);
                string value = row.Get(name);
                // A type value with a colon keeps the part after it with its first letter
                // lowercased and an underscore prepended, so x:SalesOrder gives _salesOrder;
                // _customTransaction and _journalEntry are then shortened to _custom and _journal.
                if (column.Equals("type") && value.IndexOf(':') > -1)
                {
                    int colon = value.IndexOf(':');
                    value = "_" + StringUtil.ToLowerText(TextSlicer.Slice(value, colon + 1, colon + 2)) + TextSlicer.From(value, value.IndexOf(':') + 2);
                    if (value.Equals("_customTransaction"))
                    {
                        value = "_custom";
                    }
                    else if (value.Equals("_journalEntry"))
                    {
                        value = "_journal";
                    }
                }
                Context.SetValue(column, value);
            }
            if (!StringUtil.IsNullOrEmptyText(row.Get("internalid_searchvalue_internalid")))
            {
                Context.SetValue("internalid", row.Get("internalid_searchvalue_internalid"));
            }
            if (!StringUtil.IsNullOrEmptyText(row.Get("externalid_searchvalue_internalid")))
            {
                Context.SetValue("externalid", row.Get("externalid_searchvalue_internalid"));
            }
            WriteChildColumns(row, tableName, index);
            // Each column in dateColumns is cut to its first 10 characters when non-empty.
            StringEnumerator<ColumnDefinition2> dates = dateColumns.Enumerate();
            try
            {
                while (dates.MoveNext())
                {
                    ColumnDefinition2 dateColumn = dates.Current;
                    string dateValue = Context.CurrentRow().Get(dateColumn.GetName());
                    if (!StringUtil.IsNullOrEmptyText(dateValue))
                    {
                        Context.SetValue(dateColumn.GetName(), TextSlicer.Slice(dateValue, 0, 10));
                    }
                }
            }
            finally
            {
                if (dates != null)
                {
                    dates.Dispose();
                }
            }
            if (countMode.Equals("InlineCount"))
            {
                Context.SetValue("count", row.Get("totalrecords"));
            }
            // rows@next is written only when both searchid and pageindex are present, in the
            // searchid|pageindex form that Execute splits.
            if (!(StringUtil.IsNullOrEmptyText(row.Get("searchid")) || StringUtil.IsNullOrEmptyText(row.Get("pageindex"))))
            {
                Context.SetValue("rows@next", row.Get("searchid") + "|" + row.Get("pageindex"));
            }
        }

        /// <summary>
        /// Copies each mapped key found on the record into its output column, reading the value at
        /// position index + 1 when the record holds at least index + 1 values; values of columns
        /// with data type code 5 are cut to 10 characters.
        /// </summary>
        private void WriteChildColumns(SearchRow row, string table, int index)
        {
            LookupTable<string, ColumnDefinition2> columnMap = columnMaps.Get(table);
            ConnectionStringCursor keys = columnMap.Keys();
            while (keys.MoveNext())
            {
                string key = (string)keys.GetCurrent();
                ColumnDefinition2 column = columnMap.Get(key);
                if (row.CountOf(key) >= index + 1)
                {
                    string value = row.GetAt(key, index + 1);
                    if (column.GetDataType() == 5 && !StringUtil.IsNullOrEmptyText(value))
                    {
                        value = TextSlicer.Slice(value, 0, 10);
                    }
                    Context.SetValue(column.GetName(), value);
                }
            }
        }

        /// <summary>
        /// Builds the key each column is read under. A non-empty internal column name differing
        /// from the column's lower-cased name is used directly, lowered, with commas and dots
        /// turned into underscores. Otherwise a search column that differs from the internal name
        /// gives searchColumn_searchvalue, plus _internalid when the internal name's suffix is
        /// internalid; e.g. column entity_internalid with internal name entity.internalid and
        /// search column entity maps to entity_searchvalue_internalid. Columns matching neither
        /// rule are left unmapped.
        /// </summary>
        private void MapSearchColumns(ColumnDefinition2[] columns, LookupTable<string, ColumnDefinition2> columnMap)
        {
            for (int i = 0; i < columns.Length; i++)
            {
                ColumnDefinition2 column = columns[i];
                string internalName = StringUtil.ValueOrDefault(column.GetAttribute("other:internalcolumnname"), "") ?? "";
                internalName = internalName.ToLower();
                string searchColumn = StringUtil.ValueOrDefault(column.GetAttribute("other:searchcolumn"), "");
                internalName = internalName.Replace(',', '_');
                internalName = internalName.Replace('.', '_');
                string originalName = internalName;
                string suffix = "";
                // The suffix is the text after the first underscore, taken only when that
                // underscore is neither first nor last.
                if (internalName.IndexOf('_') > 0 && internalName.IndexOf('_') < internalName.Length - 1)
                {
                    suffix = TextSlicer.From(internalName, internalName.IndexOf('_') + 1);
                }
                if (!internalName.Equals("") && !internalName.Equals(column.GetName().ToLower()))
                {
                    columnMap.Put(internalName, column);
                }
                else
                {
                    if (!(StringUtil.IsNullOrEmptyText(searchColumn) || TextSlicer.SameText(originalName, searchColumn) || (!TextSlicer.SameText(suffix, "internalid") && !suffix.Equals(""))))
                    {
                        columnMap.Put(searchColumn + "_searchvalue" + (suffix.Equals("") ? "" : ("_" + suffix)), column);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the columns whose data type code is 5; WriteRow trims their values to 10
        /// characters.
        /// </summary>
        private ItemList<ColumnDefinition2> GetDateColumns(ColumnDefinition2[] columns)
        {
            ItemList<ColumnDefinition2> result = new ItemList<ColumnDefinition2>();
            ColumnDefinition2[] all = columns;
            for (int i = 0; i < all.Length; i++)
            {
                ColumnDefinition2 column = all[i];
                if (column.GetDataType() == 5)
                {
                    result.Add(column);
                }
            }
            return result;
        }

        public void ReceiveRecord(SearchRow row)
        {
            PendingRecords.Add(row);
        }

        /// <summary>
        /// Column maps keyed by table name, filled in Execute and read by WriteChildColumns.
        /// </summary>
        private LookupTable<string, LookupTable<string, ColumnDefinition2>> columnMaps = new LookupTable<string, LookupTable<string, ColumnDefinition2>>();
        private ItemList<ColumnDefinition2> dateColumns = new ItemList<ColumnDefinition2>();
        private string tableName = "";
        private string nsVersion = "";
        /// <summary>
        /// Taken from the builder; CountOnly and InlineCount change what Execute and WriteRow
        /// write.
        /// </summary>
        private string countMode = "";
    }
}
