/*
 * Imports rows into a remote table by resolving exactly one table description, building column
 * lists, and turning source rows into insert and update record payloads. Source rows come either
 * from one session value row or from a temp select table, depending on the query's mode. For
 * list-backed tables, existing parent records are searched first, and child values are merged into
 * them before update payloads are built. With one source row a single command runs and its results
 * are copied back through ReportResults; otherwise inserts and updates go through ExecuteBatch.
 * Import sets the context field that ReportResults later reads, so Import must run first.
 */
using System;

namespace NetSuiteConnector
{
    /// <summary>
    /// Passes itself as the handler to the loader and command calls; any record handed to AddRecord
    /// is appended to QueryResults, which Import clears before each such call.
    /// </summary>
    internal class RecordImporter : NetSuiteQueryProcessor, IConnectorCommand, IRecordResultHandler
    {
    /// <summary>
    /// Kept from Import so ReportResults can write result attributes back to the same request.
    /// </summary>
    private RequestContext context;

    public string GetEmptyText()
    {
        string text = "";
        return text;
    }

    public void Import(RequestContext context)
    {
        // Stored before anything else so that ReportResults, reached later in this call, has the
        // request to write into.
        this.context = context;
        this.Initialize(context);
        ILanguageService languageService = (ILanguageService)context.oc("language.service");
        SearchRecord query = languageService.ou("_query");
        // Add is the default command; it may become upsert here, or update or an async variant
        // further down.
        IConnectorCommand command = new AddListCommand();
        // Both calls read the same useupserts setting, and the second supplies false as its
        // default, so upsert is chosen only when the setting is given and reads as true.
        if (!ValueHelper.sR(ConnectionSettings.nQ("useupserts")) && ValueHelper.I(ConnectionSettings.nQ("useupserts"), false))
        {
            command = new UpsertListOperation();
        }
        string tableName = context.oS("table");
        string listName = "";
        RequestRecord.bu("tablename", tableName);
        RequestRecord.bu("connectionobject", ConnectionFactory.I(context));
        // Cleared so the count checks below see only what this table search returns.
        QueryResults.Clear();
        ((IRecordLoader)context).un(new CustomFieldSearch(), RequestRecord, this);
        // Exactly one matching table is required: zero results and more than one result each abort
        // the import with an error.
        if (QueryResults.I() == 0)
        {
            throw ErrorFactory.I("Insert", "A table could not be found that matches {0}.", new object[] { context.oS("tablename") });
        }
        if (QueryResults.I() > 1)
        {
            throw ErrorFactory.I("Insert", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[] { context.oS("tablename") });
        }
        SearchRecord table = (SearchRecord)QueryResults.P(0);
        tableName = table.nQ("tablename");
        // Hidden tables are refused before any rows are built.
        if (ValueHelper.I(table.nQ("ishidden"), true))
        {
            throw ErrorFactory.I("Insert", "The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.", new object[] { tableName });
        }
        bool isCustomTable = ValueHelper.I(table.nQ("iscustomtable"), false);
        // The table's own listname wins; otherwise a custom table whose searchname is GetList uses
        // customValueList; otherwise listName stays empty, which later selects the plain record
        // path.
        if (!ValueHelper.sR(table.nQ("listname")))
        {
            listName = table.nQ("listname");
        }
        else if (isCustomTable && table.nQ("searchname").Equals("GetList"))
        {
            listName = "customValueList";
        }
        string customRecordId = "";
        if (isCustomTable)
        {
            customRecordId = ((SearchRecord)QueryResults.P(0)).nQ("internalid");
        }
        RequestRecord.bu("limit", query.nQ("limit"));
        string namespaceUri = table.nQ("namespaceuri");
        ColumnList insertRecords = new ColumnList();
        ColumnList updateRecords = new ColumnList();
        ColumnList columns = new ColumnList();
        ColumnList aggregateColumns = new ColumnList();
        ColumnMap columnMap = new ColumnMap();
        LoadColumnList(columns, aggregateColumns, columnMap, this, tableName);
        // None uses the single session value row and one command at the end; any other mode reads
        // rows from the temp select table and sends batches.
        TempTableManager.FieldType mode = TempTableManager.K(query);
        SearchRecord[] rows = new SearchRecord[1];
        SearchRecord valueRow = Session.ot();
        // valueRow is filled before the mode is checked, so it is built even when the temp table
        // supplies the rows.
        ValueHelper.mF(Session.Vz(), valueRow, false);
        if (mode == TempTableManager.FieldType.None)
        {
            rows[0] = valueRow;
        }
        else
        {
            rows = GetTempTableRecords(query.nQ("TempSelectTable"));
        }
        // listCount starts at 1 and only grows when exactly one existing record is updated through
        // a list; it is reported as the list id.
        int listCount = 1;
        // A custom table with no list name is written as a plain CustomRecord and is never
        // searched for existing rows.
        if (isCustomTable && listName.Equals(""))
        {
            insertRecords = BuildInsertRecords(columns, "CustomRecord", namespaceUri, table.nQ("tablename"), customRecordId, rows);
        }
        else
        {
            string baseTableName = tableName;
            if (!ValueHelper.sR(listName))
            {
                RequestRecord.bu("listnames", listName);
                // Only names containing an underscore get a separate base name for the
                // configuration lookup; others keep the full table name.
                if (tableName.IndexOf('_') > -1)
                {
                    baseTableName = StringHelper.s(tableName, 0, tableName.IndexOf('_'));
                }
            }
            ConfigNode tableNode = null;
            // Custom tables load the shared customList node rather than a node for their own name.
            if (isCustomTable)
            {
                tableNode = LoadTable("customList");
            }
            else
            {
                tableNode = LoadTable(baseTableName);
            }
            ColumnList updateRows = new ColumnList();
            ColumnList insertRows = new ColumnList();
            ColumnMap existingRows = new ColumnMap();
            ColumnList listRows = BuildUpdateRecords(columnMap, rows, tableNode, listName);
            // Without a list name every built row is treated as an insert, and nothing is searched
            // for.
            if (ValueHelper.sR(listName))
            {
                insertRows = listRows;
            }
            else
            {
                ColumnList parentIds = new ColumnList();
                if (!isCustomTable)
                {
                    // Rows are split on their internalid: those that pass the check are collected
                    // once each as parent ids to search, and the rest become insert rows.
                    for (int i = 0; i < rows.Length; i++)
                    {
                        SearchRecord row = rows[i];
                        if (!ValueHelper.sR(row.nQ("internalid")))
                        {
                            if (!parentIds.Contains(row.nQ("internalid")))
                            {
                                parentIds.Add(row.nQ("internalid"));
                            }
                        }
                        else
                        {
                            insertRows.Add(row);
                            // An insert row is paired with the list row at the same position among
                            // inserts, e.g. the third insert takes listRows entry 2; when listRows
                            // is shorter, the row is kept without list values.
                            if (listRows.I() >= insertRows.I())
                            {
                                SearchRecord lastInsert = (SearchRecord)insertRows.Y();
                                SearchRecord listRow = (SearchRecord)listRows.P(insertRows.I() - 1);
                                string[] names = listRow.np();
                                for (int n = 0; n < names.Length; n++)
                                {
                                    // Every value index of every field is copied, so multi-valued
                                    // list fields keep their positions.
                                    for (int v = 0; v < listRow.nF(names[n]); v++)
                                    {
                                        lastInsert.ui(names[n], listRow.bd(names[n], v), v);
                                    }
                                }
                            }
                        }
                    }
                }
                // Existing records are searched when there are parent ids, and always for custom
                // tables.
                if (parentIds.I() > 0 || isCustomTable)
                {
                    ColumnList childColumns = new ColumnList();
                    // childColumns is passed in empty and later given to MergeChildRows, which
                    // treats its entries as the columns holding per-child values.
                    existingRows = BuildSearchQuery(columns, tableNode, table.nQ("tablename"), parentIds, childColumns, this, listName, isCustomTable);
                    ColumnMap childRows = new ColumnMap();
                    for (int i = 0; i < rows.Length; i++)
                    {
                        SearchRecord row = rows[i];
                        // For custom tables all rows go under the single key customList, keeping
                        // only value, isinactive and abbreviation.
                        if (isCustomTable)
                        {
                            ColumnList values = null;
                            // The first row creates the customList entry; later rows reuse it,
                            // since it is the only key this branch adds.
                            if (childRows.C() > 0)
                            {
                                values = (ColumnList)childRows.e("customList");
                            }
                            else
                            {
                                values = new ColumnList();
                                childRows.Y("customList", values);
                            }
                            SearchRecord value = Session.ot();
                            value.bu("value", row.nQ("value"));
                            value.bu("isinactive", row.nQ("isinactive"));
                            value.bu("abbreviation", row.nQ("abbreviation"));
                            values.Add(value);
                        }
                        else if (parentIds.Contains(row.nQ("internalid")))
                        {
                            ColumnList values = new ColumnList();
                            // Rows sharing an internalid accumulate in one list under that id.
                            if (childRows.ContainsKey(row.nQ("internalid")))
                            {
                                values = (ColumnList)childRows.e(row.nQ("internalid"));
                            }
                            // Each row takes values from every list row whose first internalid
                            // value matches it before the row is stored.
                            for (int j = 0; j < listRows.I(); j++)
                            {
                                SearchRecord listRow = (SearchRecord)listRows.P(j);
                                if (listRow.bd("internalid", 0).Equals(row.nQ("internalid")))
                                {
                                    string[] names = listRow.np();
                                    for (int n = 0; n < names.Length; n++)
                                    {
                                        for (int v = 0; v < listRow.nF(names[n]); v++)
                                        {
                                            row.ui(names[n], listRow.bd(names[n], v), v);
                                        }
                                    }
                                }
                            }
                            values.Add(row);
                            childRows.Y(row.nQ("internalid"), values);
                        }
                    }
                    // The merge runs once after the loop, so each child row is merged a single
                    // time.
                    this.MergeChildRows(existingRows, childRows, childColumns);
                }
            }
            // All existing records, whether found by the search or created by the merge, become
            // update rows.
            IEnumerator2 keys = existingRows.I();
            while (keys.nl())
            {
                string key = (string)keys.nc();
                updateRows.Add(existingRows.e(key));
            }
            // Plain tables collect aggregate columns across updates and inserts; list tables with
            // exactly one update instead take the largest value count among its listName_*
            // columns, e.g. columns with 2 and 4 values give listCount 4.
            if (listName.Equals(""))
            {
                this.CollectAggregateColumns(columnMap, tableName, this, aggregateColumns, columns, updateRows, insertRows);
            }
            else if (updateRows != null && updateRows.I() == 1)
            {
                SearchRecord row = (SearchRecord)updateRows.j(0);
                string[] listColumns = row.nc(listName + "_*");
                foreach (string column in listColumns)
                {
                    int count = row.nF(column);
                    if (count > listCount)
                    {
                        listCount = count;
                    }
                }
            }
            // Custom tables pass the table's internalid; others pass an empty string.
            updateRecords = this.BuildRecordXml(columns, tableNode, updateRows, namespaceUri, isCustomTable ? table.nQ("internalid") : "");
            insertRecords = this.BuildRecordXml(columns, tableNode, insertRows, namespaceUri, isCustomTable ? table.nQ("internalid") : "");
        }
        bool useAsync = false;
        if (!ValueHelper.sR(ConnectionSettings.nQ("useasyncservices")))
        {
            useAsync = ValueHelper.I(ConnectionSettings.nQ("useasyncservices"), false);
        }
        if (mode == TempTableManager.FieldType.None)
        {
            // With one source row, an insert payload is sent if any was built; otherwise the first
            // update payload is sent and the update command replaces add or upsert.
            if (insertRecords.I() > 0)
            {
                RequestRecord.bu("record#", (string)insertRecords.P(0));
            }
            else
            {
                RequestRecord.bu("record#", (string)updateRecords.P(0));
                command = new UpdateListCommand();
            }
            // Each synchronous command type is swapped for its async counterpart.
            if (useAsync)
            {
                if (command is AddListCommand)
                {
                    command = new AsyncAddListCommand();
                }
                if (command is UpdateListCommand)
                {
                    command = new AsyncUpdateListCommand();
                }
                if (command is UpsertListOperation)
                {
                    command = new UpsertListAsyncOperation();
                }
            }
            // Cleared so ReportResults sees only records returned by this command.
            QueryResults.Clear();
            Execute(command, context, RequestRecord, this);
            // Synchronous results are copied back immediately, while async runs create a temp
            // table for the table name instead.
            if (!useAsync)
            {
                this.ReportResults(!ValueHelper.sR(listName), listCount.ToString());
            }
            else
            {
                CreateTempTable(tableName, true);
            }
        }
        else
        {
            // In batch mode Insert and Upsert override the command chosen earlier; other modes
            // keep it.
            if (mode == TempTableManager.FieldType.Insert)
            {
                command = new AddListCommand();
            }
            else if (mode == TempTableManager.FieldType.Upsert)
            {
                command = new UpsertListOperation();
            }
            // The flag passed to ExecuteBatch is true only for the first batch sent: the inserts
            // if there are any, otherwise the updates.
            bool isFirstBatch = true;
            if (insertRecords.I() > 0)
            {
                ExecuteBatch(tableName, command, insertRecords, this, true);
                isFirstBatch = false;
            }
            if (updateRecords.I() > 0)
            {
                ExecuteBatch(tableName, new UpdateListCommand(), updateRecords, this, isFirstBatch);
            }
        }
    }

    /// <summary>
    /// Folds each key's child rows into the existing record with that key, creating a record
    /// holding only internalid when none exists. Child-column values are appended after the values
    /// already there, and other fields overwrite the target when they differ.
    /// </summary>
    private void MergeChildRows(ColumnMap existingRows, ColumnMap childRows, ColumnList childColumns)
    {
        IEnumerator2 keys = childRows.I();
        while (keys.nl())
        {
            string key = (string)keys.nc();
            ColumnList children = (ColumnList)childRows.e(key);
            SearchRecord target = (SearchRecord)existingRows.e(key);
            if (target == null)
            {
                target = Session.ot();
                target.bu("internalid", key);
                existingRows.Y(key, target);
            }
            // offset starts at the longest existing child column, e.g. existing columns with 3 and
            // 1 values give offset 3, so appended children follow them.
            int offset = 0;
            for (int i = 0; i < childColumns.I(); i++)
            {
                if (target.nF((string)childColumns.P(i)) > offset)
                {
                    offset = target.nF((string)childColumns.P(i));
                }
            }
            for (int row = 0; row < children.I(); row++)
            {
                SearchRecord child = (SearchRecord)children.P(row);
                string[] names = child.np();
                // rowWidth is at least 1, so a child with no child-column values still takes one
                // slot.
                int rowWidth = 1;
                for (int i = 0; i < names.Length; i++)
                {
                    if (childColumns.Contains(names[i].ToLower()))
                    {
                        if (child.nF(names[i]) > rowWidth)
                        {
                            rowWidth = child.nF(names[i]);
                        }
                        for (int v = 0; v < child.nF(names[i]); v++)
                        {
                            // The offset advances past the widest child column of each child, so
                            // a child carrying several values per column does not overlap the next.
                            target.ui(names[i], child.bd(names[i], v), offset + v);
                        }
                    }
                    else if (!child.nQ(names[i]).Equals(target.nQ(names[i])))
                    {
                        target.bu(names[i], child.nQ(names[i]));
                    }
                }
                offset += rowWidth;
            }
        }
    }

    /// <summary>
    /// Each result is copied into the session's current row, tagged with its baseref_internalid
    /// when present and with the list count for list tables, and then context.oM is called once per
    /// result.
    /// </summary>
    private void ReportResults(bool hasList, string listCount)
    {
        for (int i = 0; i < QueryResults.I(); i++)
        {
            SearchRecord result = (SearchRecord)QueryResults.P(i);
            RowStore source = ((IRecordMarker)result).s();
            RowStore target = ((IRecordMarker)Session.od()).s();
            target.B(source.e());
            if (!ValueHelper.sR(result.nQ("baseref_internalid")))
            {
                this.context.MM("netsuite:internalid", result.nQ("baseref_internalid"));
            }
            if (hasList)
            {
                this.context.MM("netsuite:listid", listCount);
            }
            this.context.oM();
        }
    }

    /// <summary>
    /// Appends in arrival order, so index 0 holds the first record received.
    /// </summary>
    public void AddRecord(SearchRecord record)
    {
        QueryResults.Add(record);
    }
}
}
