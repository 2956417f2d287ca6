/*
 * Carries out INSERT and UPDATE statements against a record table by turning statement rows into
 * record lists and handing them to add, upsert or update writers. Execute reads table metadata and
 * connection settings, builds rows either from the statement's own values or from a source query,
 * and sorts them into records to add and records to update. Rows that share an internal id or key
 * are merged into one record, with their child-list values stacked by position. This instance is
 * passed to the record builders, and ReceiveRecord adds each record it is given to the inherited
 * PendingRecords list. WriteAffectedRows then emits that list as output rows after an affected-row
 * count, through the request that Execute stores in requestContext first.
 */
namespace NetSuiteConnector
{
    using System;
    using System.Data.Common;

    internal class RecordWriteOperation : NetSuiteRequest, IRecordHandler, IResultSink
    {
        /// <summary>
        /// Request given to Execute; WriteAffectedRows sets values and commits rows on it, so
        /// Execute must assign it before any output is written.
        /// </summary>
        private ConfigSource requestContext;

        public string GetDescription()
        {
            string description = "";
            return description;
        }

        public void Execute(ConfigSource request)
        {
            requestContext = request;
            Initialize(request);
            IRecordHandler writer = null;
            IRecordHandler updateWriter = null;
            // Plain inserts go to an add-list writer; updates, and inserts when the UseUpserts
            // setting is true, go to an upsert-list writer, so with upserts enabled an insert may
            // change existing records. Any other statement kind is rejected with the statement
            // text in the error.
            bool useUpserts = Connection.GetBoolSetting("UseUpserts", false);
            if (Query.GetKind() == OperationKind.Insert && !useUpserts)
            {
                writer = new AddListRequest();
            }
            else if (Query.GetKind() == OperationKind.Update || (Query.GetKind() == OperationKind.Insert && useUpserts))
            {
                writer = new UpsertListRequest();
            }
            else
            {
                throw ErrorMessages2.CreateException("500", "Unsupported request: {0}.", new object[] { Query.GetText() });
            }
            string listName = "";
            // Address rows cannot be written directly; the error points to the per-record address
            // child tables instead.
            if (StringUtil.EqualsIgnoreCase("Address", Query.GetTable().GetTableName()))
            {
                throw ErrorMessages2.CreateException("500", "Address is not available for insert/update/delete operations. Use the appropriate child tables such as Customer_addressbookList to insert/update/delete addressses.", new object[] { Query.GetText() });
            }
            RecordMetadata table = TypeMapper.GetTableMetadata((Connection)request.GetObject("connection"), null, null, Query.GetTable().GetTableName(), true, true);
            // Hidden tables are rejected before any row is read, and the error names the table.
            if (table.IsHidden())
            {
                throw ErrorMessages2.CreateException("Insert", "The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.", new object[] { table.GetName() });
            }
            // Filled by ReadBulkResults when there is a source query, and passed unchanged to
            // every record builder below.
            LookupTable<int, int> positions = new LookupTable<int, int>();
            bool isCustomTable = StringUtil.ToBool(table.GetAttribute("other:iscustomtable"), false);
            bool isBulk = false;
            // A table with a listname attribute is written as a list inside its parent record;
            // custom tables searched with GetList use customValueList instead. An empty listName
            // means whole records are written.
            if (!StringUtil.IsNullOrEmptyText(table.GetAttribute("other:listname")))
            {
                listName = table.GetAttribute("other:listname");
            }
            else if (isCustomTable && "GetList".Equals(table.GetAttribute("other:searchname")))
            {
                listName = "customValueList";
            }
            string internalId = "";
            if (isCustomTable)
            {
                internalId = StringUtil.ValueOrDefault(table.GetAttribute("other:internalid"), "");
            }
            string namespaceUri = StringUtil.ValueOrDefault(table.GetAttribute("other:namespaceuri"), "");
            ItemList2<ColumnDefinition2> columns = new ItemList2<ColumnDefinition2>();
            ItemList2<string> columnNames = new ItemList2<string>();
            LookupTable<string, string> aggregates = new LookupTable<string, string>();
            // LoadColumns fills all three collections; aggregates later feeds BuildSearchResults
            // and CollectAggregateColumns.
            LoadColumns(columns, columnNames, aggregates, request, table.GetName());
            bool useAsync = false;
            // Asynchronous services are used only when the connection property is non-empty and
            // reads as true.
            if (!StringUtil.IsNullOrEmptyText(Connection.GetStringProperty(ProviderConstants2.UseAsyncServicesSetting)))
            {
                useAsync = StringUtil.ToBool(Connection.GetStringProperty(ProviderConstants2.UseAsyncServicesSetting), false);
            }
            SearchRow[] rows = new SearchRow[1];
            ColumnDescriptor source = null;
            string sourceName = null;
            ExpressionList<Formula> sourceColumns = null;
            // Without a source query the statement supplies its values directly: one row is built
            // from the statement, and async mode is switched off even if it is configured.
            if ((Query.GetKind() == OperationKind.Insert && Query.GetInsert().GetSource() == null) || (Query.GetKind() == OperationKind.Update && Query.GetUpdate().GetSource() == null))
            {
                useAsync = false;
                SearchQueryBuilder builder = new SearchQueryBuilder();
                builder.RegisterSearchMetadata(Query.GetTable().GetTableRef().GetQualifiedName(), TypeMapper.GetTableMetadata((Connection)Connection, null, null, Query.GetTable().GetTableName(), true, true));
                builder.RegisterRecordType(Query.GetTable().GetTableRef().GetQualifiedName(), TypeMapper.GetRecordType(request, Query.GetTable().GetTableName()));
                builder.LoadSettings(Connection);
                rows[0] = builder.CreateRequest(Query.GetTable(), Context);
            }
            else
            {
                // With a source query each source row becomes one row to write, and isBulk is set,
                // which later stops Execute from writing its own output rows.
                if (Query.GetKind() == OperationKind.Insert)
                {
                    source = Query.GetInsert().GetSource().GetTableRef();
                    sourceColumns = Query.GetInsert().GetSource().GetColumns();
                    sourceName = source.GetName();
                }
                else
                {
                    source = Query.GetUpdate().GetSource().GetTableRef();
                    sourceColumns = Query.GetUpdate().GetSource().GetColumns();
                    sourceName = source.GetName();
                }
                rows = ReadBulkResults(source, positions, true, sourceColumns, Query.GetTable().GetColumns());
                isBulk = true;
            }
            // In async mode the add and upsert writers are swapped for their async forms and
            // updates use the standard writer; otherwise updates use the extended writer.
            if (useAsync)
            {
                updateWriter = new StandardRecordWriter();
                if (writer is AddListRequest)
                {
                    writer = new AsyncAddListRequest();
                }
                if (writer is ExtendedRecordWriter)
                {
                    writer = new StandardRecordWriter();
                }
                if (writer is UpsertListRequest)
                {
                    writer = new AsyncUpsertListRequest();
                }
            }
            else
            {
                updateWriter = new ExtendedRecordWriter();
            }
            int listSize = 1;
            // A custom table with no list name is sent as a CustomRecord insert of all rows at
            // once, skipping the add/update sorting below.
            if (isCustomTable && listName.Equals(""))
            {
                BuildInsertRequest(Query.GetTable().GetColumns(), "CustomRecord", namespaceUri, table.GetName(), internalId, rows, writer, this, StringUtil.IsNullOrEmptyText(listName), positions, useAsync, isBulk, rows.Length);
            }
            else
            {
                string recordName = table.GetName();
                // For list tables the record name is the table name up to the first underscore, so
                // Customer_addressbookList resolves the model of Customer; the list name is also
                // stored on Record.
                if (!StringUtil.IsNullOrEmptyText(listName))
                {
                    Record.Set("listnames", listName);
                    if (table.GetName().IndexOf('_') > -1)
                    {
                        recordName = table.GetName().Substring(0, table.GetName().IndexOf('_'));
                    }
                }
                QueryNode model = null;
                if (isCustomTable)
                {
                    model = FindRecordModel("customList");
                }
                else
                {
                    model = FindRecordModel(recordName);
                }
                ItemList2<SearchRow> updateRecords = new ItemList2<SearchRow>();
                ItemList2<SearchRow> addRecords = new ItemList2<SearchRow>();
                LookupTable<string, SearchRow> existing = new LookupTable<string, SearchRow>();
                // One search result is built per row; the steps below pair results with rows by
                // position.
                ItemList2<SearchRow> results = BuildSearchResults(aggregates, rows, model, listName);
                ItemList2<string> internalIds = new ItemList2<string>();
                int keyIndex = -1;
                // List tables send every built result as an addition, so no existing records are
                // looked up.
                if (!StringUtil.IsNullOrEmptyText(listName))
                {
                    addRecords = results;
                }
                else
                {
                    // Each row is classified: a row with an internalid becomes an update, a row
                    // with an externalid or tranid is matched by that key, and any other row is a
                    // new record.
                    ItemList2<string> keyValues = new ItemList2<string>();
                    string[] keyColumns = new string[] { "externalid", "tranid" };
                    if (!isCustomTable)
                    {
                        for (int i = 0; i < rows.Length; i++)
                        {
                            SearchRow row = rows[i];
                            // Duplicate internal ids are kept once; all rows sharing an id are
                            // merged into a single record later.
                            if (!StringUtil.IsNullOrEmptyText(row.Get("internalid")))
                            {
                                if (!internalIds.Contains(row.Get("internalid")))
                                {
                                    internalIds.Add(row.Get("internalid"));
                                }
                            }
                            else if (!((keyIndex == -1 || StringUtil.IsNullOrEmptyText(row.Get(keyColumns[keyIndex]))) && StringUtil.IsNullOrEmptyText(row.Get("externalid")) && StringUtil.IsNullOrEmptyText(row.Get("tranid"))))
                            {
                                // keyIndex is fixed by the first keyed row: both externalid and
                                // tranid are scanned and the last non-empty one wins, so a row
                                // holding both adds both values and sets keyIndex to 1 (tranid).
                                // Later rows contribute only their value in that column.
                                if (keyIndex != -1)
                                {
                                    if (!internalIds.Contains(row.Get(keyColumns[keyIndex])))
                                    {
                                        keyValues.Add(row.Get(keyColumns[keyIndex]));
                                    }
                                }
                                else
                                {
                                    for (int k = 0; k < keyColumns.Length; k++)
                                    {
                                        if (!StringUtil.IsNullOrEmptyText(row.Get(keyColumns[k])))
                                        {
                                            keyIndex = k;
                                            keyValues.Add(row.Get(keyColumns[k]));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A new record receives all values of the result at its position
                                // among new rows rather than its row index; e.g. the third new row
                                // takes results[2] even if it is row 7.
                                addRecords.Add(row);
                                if (results.Size() >= addRecords.Size())
                                {
                                    SearchRow added = addRecords.Last();
                                    SearchRow result = results.Get(addRecords.Size() - 1);
                                    string[] resultNames = result.GetNames();
                                    for (int m = 0; m < resultNames.Length; m++)
                                    {
                                        for (int n = 0; n < result.CountOf(resultNames[m]); n++)
                                        {
                                            added.SetAt(resultNames[m], result.GetAt(resultNames[m], n), n);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (listName.Equals("customValueList"))
                    {
                        internalIds.Add(internalId);
                    }
                    // Rows with internal ids or key values are grouped by that value and merged
                    // onto records; with internal ids the existing records are fetched first.
                    if (internalIds.Size() > 0 || isCustomTable || keyIndex > -1)
                    {
                        ItemList2<string> childColumns = new ItemList2<string>();
                        if (internalIds.Size() > 0)
                        {
                            // childColumns is passed in to be filled; MergeRecords treats the
                            // names it holds as list columns whose values are appended, and looks
                            // records up in the returned table by group key.
                            existing = BuildSearchCriteria(columns, model, table, internalIds, childColumns, this, listName, isCustomTable);
                        }
                        else
                        {
                            CollectValueListColumns(isCustomTable, null, childColumns, columns, model, listName);
                        }
                        // Maps each id or key value to its rows, kept in statement order.
                        LookupTable<string, ItemList2<SearchRow>> groups = new LookupTable<string, ItemList2<SearchRow>>();
                        for (int i = 0; i < rows.Length; i++)
                        {
                            SearchRow row = rows[i];
                            if (isCustomTable)
                            {
                                ItemList2<SearchRow> values = null;
                                if (groups.Size() > 0)
                                {
                                    values = groups.Get("customList");
                                }
                                else
                                {
                                    values = new ItemList2<SearchRow>();
                                    groups.Put("customList", values);
                                }
                                SearchRow value = Context.NewRow();
                                value.Set("value", row.Get("value"));
                                value.Set("isinactive", row.Get("isinactive"));
                                value.Set("abbreviation", row.Get("abbreviation"));
                                values.Add(value);
                            }
                            else
                            {
                                // A row is grouped by internalid when its id was collected, and
                                // also by the key column when a key is in use.
                                GroupRecord(i, internalIds, "internalid", row, groups, results);
                                if (keyIndex > -1)
                                {
                                    GroupRecord(i, keyValues, keyColumns[keyIndex], row, groups, results);
                                }
                            }
                        }
                        // The key column name is what newly created merged records get their group
                        // key stored under.
                        MergeRecords(existing, groups, childColumns, keyIndex > -1 ? keyColumns[keyIndex] : "internalid");
                    }
                }
                // Merged records with internal ids become updates; merged keyed records are sent
                // through the add or upsert writer chosen earlier.
                if (internalIds.Size() > 0)
                {
                    updateRecords = CollectRecords(existing);
                }
                else if (keyIndex > -1)
                {
                    ItemList2<SearchRow> found = CollectRecords(existing);
                    foreach (SearchRow foundRecord in found)
                    {
                        addRecords.Add(foundRecord);
                    }
                }
                // Aggregate columns are collected only for whole-record writes, across both the
                // update and add batches.
                if (listName.Equals(""))
                {
                    CollectAggregateColumns(aggregates, table.GetName(), this, columnNames, columns, updateRecords, addRecords);
                }
                else if (updateRecords != null && updateRecords.Size() == 1)
                {
                    SearchRow listRecord = updateRecords.ItemAt(0);
                    string[] listColumns = listRecord.Match(listName + "_*");
                    foreach (string listColumn in listColumns)
                    {
                        int count = listRecord.CountOf(listColumn);
                        if (count > listSize)
                        {
                            listSize = count;
                        }
                    }
                }
                // Cleared once before both batches, so it collects the records reported for
                // additions and for updates together.
                PendingRecords.Clear();
                // Additions use the writer chosen above and updates the separate update writer;
                // both builders receive this instance, whose ReceiveRecord appends to
                // PendingRecords.
                BuildRecordList(columns, model, addRecords, namespaceUri, isCustomTable ? StringUtil.ValueOrDefault(table.GetAttribute("other:internalid"), "") : "", "", writer, table.GetName(), this, StringUtil.IsNullOrEmptyText(listName), sourceName, positions, useAsync, isBulk, rows.Length);
                BuildRecordList(columns, model, updateRecords, namespaceUri, isCustomTable ? StringUtil.ValueOrDefault(table.GetAttribute("other:internalid"), "") : "", "", updateWriter, table.GetName(), this, StringUtil.IsNullOrEmptyText(listName), sourceName, positions, useAsync, isBulk, rows.Length);
            }
            // Output rows are written here only for statements without a source query.
            if (!isBulk)
            {
                WriteAffectedRows(!StringUtil.IsNullOrEmptyText(listName), string.Concat(listSize));
            }
        }

        /// <summary>
        /// Folds each group of rows into one record in existing, creating the record when none was
        /// fetched. List columns are appended after the values the record already holds, one block
        /// of slots per row, while plain columns are overwritten by any non-null differing value,
        /// so the last row in a group wins. Example: a record with 2 addressbook entries and a
        /// group whose rows carry 1 and 3 entries gets them at positions 2 and 3 to 5.
        /// </summary>
        private void MergeRecords(LookupTable<string, SearchRow> existing, LookupTable<string, ItemList2<SearchRow>> groups, ItemList2<string> childColumns, string keyColumn)
        {
            string[] names = null;
            ConnectionStringCursor keys = groups.Keys();
            while (keys.MoveNext())
            {
                string key = (string)keys.GetCurrent();
                ItemList2<SearchRow> group = groups.Get(key);
                SearchRow target = existing.Get(key);
                if (target == null)
                {
                    // A new record copies the schema of the group's first row and stores the group
                    // key in keyColumn, so it can be written like a fetched one.
                    target = Context.NewRow();
                    if (group.ItemAt(0).HasSchema())
                    {
                        target.SetHasSchema(true);
                        target.SetSchema(group.ItemAt(0).GetSchema());
                    }
                    target.Set(keyColumn, key);
                    existing.Put(key, target);
                }
                int offset = 0;
                // The start offset is the largest count over the child columns already on the
                // record, so appended values never overwrite existing entries.
                for (int i = 0; i < childColumns.Size(); i++)
                {
                    if (target.CountOf(childColumns.Get(i)) > offset)
                    {
                        offset = target.CountOf(childColumns.Get(i));
                    }
                }
                for (int g = 0; g < group.Size(); g++)
                {
                    SearchRow row = group.Get(g);
                    int rowWidth = 1;
                    // Names are read from the first row and re-read only for rows without a
                    // schema; rows with a schema reuse the last names read, including across
                    // groups.
                    if (names == null)
                    {
                        names = row.GetNames();
                    }
                    else if (!row.HasSchema())
                    {
                        names = row.GetNames();
                    }
                    for (int i = 0; i < names.Length; i++)
                    {
                        // childColumns holds lower-case names, so each row name is lowered before
                        // the check.
                        if (childColumns.Contains(names[i].ToLower()))
                        {
                            if (row.CountOf(names[i]) > rowWidth)
                            {
                                rowWidth = row.CountOf(names[i]);
                            }
                            for (int j = 0; j < row.CountOf(names[i]); j++)
                            {
                                target.SetAt(names[i], row.GetAt(names[i], j), offset + j);
                            }
                            continue;
                        }
                        if (row.Get(names[i]) != null && !row.Get(names[i]).Equals(target.Get(names[i])))
                        {
                            target.Set(names[i], row.Get(names[i]));
                        }
                    }
                    // Each row advances the offset by its widest child column, at least 1, keeping
                    // different rows' child values in separate slots.
                    offset += rowWidth;
                }
            }
        }

        /// <summary>
        /// Adds the row to the group for its value in keyColumn. Rows with an empty key are
        /// skipped, and when grouping by internalid so are rows whose id is not in keys. If the
        /// result at the same index has the same key as its first value, all its values are copied
        /// onto the row before it joins the group.
        /// </summary>
        private void GroupRecord(int index, ItemList2<string> keys, string keyColumn, SearchRow row, LookupTable<string, ItemList2<SearchRow>> groups, ItemList2<SearchRow> results)
        {
            if (!((!keys.Contains(row.Get(keyColumn)) && keyColumn.Equals("internalid")) || StringUtil.IsNullOrEmptyText(row.Get(keyColumn))))
            {
                ItemList2<SearchRow> group = new ItemList2<SearchRow>();
                if (groups.ContainsKey(row.Get(keyColumn)))
                {
                    group = groups.Get(row.Get(keyColumn));
                }
                if (results.Size() > index)
                {
                    SearchRow result = results.Get(index);
                    if (result.GetAt(keyColumn, 0).Equals(row.Get(keyColumn)))
                    {
                        string[] names = result.GetNames();
                        for (int i = 0; i < names.Length; i++)
                        {
                            for (int j = 0; j < result.CountOf(names[i]); j++)
                            {
                                row.SetAt(names[i], result.GetAt(names[i], j), j);
                            }
                        }
                    }
                }
                group.Add(row);
                groups.Put(row.Get(keyColumn), group);
            }
        }

        private void WriteAffectedRows(bool isList, string listSize)
        {
            requestContext.SetValue("@affectedrows", string.Concat(PendingRecords.Size()));
            requestContext.CommitRow();
            for (int i = 0; i < PendingRecords.Size(); i++)
            {
                SearchRow row = PendingRecords.Get(i);
                requestContext.CurrentRow().SetHasSchema(true);
                if (i == 0)
                {
                    requestContext.CurrentRow().SetSchema(row.GetSchema());
                }
                requestContext.CurrentRow().SetValues(row.GetValues());
                if (!StringUtil.IsNullOrEmptyText(row.Get("baseref_internalid")))
                {
                    requestContext.SetValue("internalid", row.Get("baseref_internalid"));
                }
                if (isList)
                {
                    requestContext.SetValue("listid", listSize);
                }
                requestContext.CommitRow();
            }
        }

        public void ReceiveRecord(SearchRow row)
        {
            // Records accumulate until the next Clear in Execute.
            PendingRecords.Add(row);
        }

        public RecordWriteOperation()
        {
        }
    }
}
