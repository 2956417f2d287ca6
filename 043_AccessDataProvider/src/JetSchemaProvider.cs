/*
 * Serves schema lookups and SQL statements against a Jet/Access database through the IQueryNode
 * provider interface. Schema calls open an AccessSchemaReader on first use through EnsureSession
 * and forward to it. ExecuteStatement pulls the target table and column names from the request,
 * then dispatches SELECT, INSERT, UPDATE, DELETE, CREATE TABLE and DROP TABLE to private Do
 * methods. UPDATE and DELETE first fetch the affected rows as live records through an internal
 * SELECT on the _!row!_ column; when they have a source table, they pair source and target rows by
 * key values using RowValueComparer. State shared across calls includes the inassistant flag,
 * which makes DoQuery skip local tables during internal queries, and resultLog, which the next
 * modifying statement uses to record its outcome instead of throwing.
 */
namespace AccessDataProvider {
    using System;
    using System.Collections.Generic;

    internal class JetSchemaProvider : IQueryNode {
        /// <summary>
        /// Host passed in at construction. It is also cast to IJetEngineHost wherever the Jet
        /// connection, root provider or engine options are needed, so it must implement that
        /// interface too.
        /// </summary>
        private IProviderHost connectionProperties;
        /// <summary>
        /// Schema and data access for the open database. It is null until EnsureSession creates it
        /// and is set back to null by CloseSession.
        /// </summary>
        private AccessSchemaReader tableContainer;
        /// <summary>
        /// True while this provider runs one of its own internal queries, and DoQuery then bypasses
        /// the local-table path. Each place that sets it saves the previous value and restores it
        /// in a finally block, so nested internal queries unwind correctly.
        /// </summary>
        private bool inassistant;
        /// <summary>
        /// Result-info cursor handed out by the latest DoQuery that read a local table. The
        /// source-based paths of DoInsert, DoUpdate and DoDelete log their outcome to it and reset
        /// it to null in their finally blocks.
        /// </summary>
        private JetSchemaProvider.ResultInfoCursor resultLog = null;

        public JetSchemaProvider(IProviderHost connectionProperties) {
            this.connectionProperties = connectionProperties;
        }

        // Conversion

        private object ConvertNode(IExpression node, IParameterList2 parmStack) {
            // A missing expression converts to null rather than failing.
            if (node == null) {
                return null;
            }
            // Parameter references resolve by name against the supplied list, so a statement with
            // parameters but no list throws from getParameter.
            if (ExpressionUtil.IsParameter(node)) {
                IParameterReference op = (IParameterReference) node;
                string parmName = op.GetName();
                IParameter parm = getParameter(parmName, parmStack);
                return parm.GetValue();
            }
            else {
                // Literal expressions yield their value. An expression with no value expression,
                // or one of Null kind, yields null.
                IValueExpression value = node.GetValueExpression();
                return value == null || value.GetKind() == ExpressionKind.Null ? null : value.GetValue();
            }
        }

        private IParameter getParameter(string parameterValue, IParameterList2 parmStack) {
            // An empty or missing list fails before any lookup.
            if (parmStack == null || parmStack.Count == 0) {
                throw new Exception("Parameters not assigned");
            }
            if (parameterValue[0] == '@' || (parameterValue[0] == '?' && parameterValue.Length > 1)) {
                parameterValue = StringUtil.Substring(parameterValue, 1);
            }
            using (ListEnumerator<IParameter> paramList = parmStack.Enumerate()) {
                while (paramList.MoveNext()) {
                    IParameter pm = paramList.Current;
                    string name = pm.GetName();
                    if (name[0] == '@' || (name[0] == '?' && name.Length > 1)) {
                        name = StringUtil.Substring(name, 1);
                    }
                    if (StringUtil.EqualsIgnoreCase(parameterValue, name)) {
                        return pm;
                    }
                }
            }
            // Reaching the end of the list means no name matched. The error reports the name after
            // its marker was stripped.
            throw new Exception("Parameter '" + parameterValue + "' not found");
        }

        // Driver metadata

        public bool HasPendingRows() {
            // This provider never reports pending rows.
            bool hasPendingRows = false;
            return hasPendingRows;
        }

        /// <summary>
        /// Suspension, state reset, cursor clearing, session release and flushing are accepted here
        /// and do nothing.
        /// </summary>
        public void SetSuspended(bool suspended) {
        }

        public void ResetState() {
        }

        public void ClearCursor() {
        }

        public void ReleaseSession() {
        }

        /// <summary>
        /// No row limit is kept: the getter returns 0 and the setter ignores its argument.
        /// </summary>
        public int GetRowLimit() {
            int rowLimit = 0;
            return rowLimit;
        }

        public void SetRowLimit(int rowLimit) {
        }

        public void FlushPending() {
        }

        /// <summary>
        /// Procedure parameters and indexes are not served here. Both return null rather than an
        /// empty array, so callers must check for null.
        /// </summary>
        public ProcedureParameterInfo[] GetParameters() {
            ProcedureParameterInfo[] parameters = null;
            return parameters;
        }

        public IndexInfo[] GetIndexes(string tableName) {
            IndexInfo[] indexes = null;
            return indexes;
        }

        /// <summary>
        /// Returns tables, views or both from the schema reader, chosen by the requested types and
        /// matched without regard to case. TABLE is checked before VIEW, so {"TABLE","VIEW"} yields
        /// tables only. Null yields tables followed by views, and any other list yields an empty
        /// array.
        /// </summary>
        public TableInfo[] GetTables(string catalog, string schema, string tableName, string[] tableTypes) {
            // Opens the schema reader on first use. Each schema method below that touches
            // tableContainer does this first.
            EnsureSession();
            ResultList<TableInfo> result;
            if (tableTypes == null) {
                result = tableContainer.GetTables();
                // Views are appended to the list returned for tables, so tables come first.
                result.AddAll(tableContainer.GetViews());
            }
            else if (StringHelper.Contains(tableTypes, "TABLE", true)) {
                result = tableContainer.GetTables();
            }
            else if (StringHelper.Contains(tableTypes, "VIEW", true)) {
                result = tableContainer.GetViews();
            }
            else {
                result = new ResultList<TableInfo>();
            }
            return result.ToArray();
        }

        public ColumnInfo[] GetColumns(string catalog, string schema, string tableName) {
            EnsureSession();
            // Catalog and schema are ignored; columns are looked up by table name alone.
            ColumnInfo[] l = tableContainer.GetColumns(tableName);
            return l;
        }

        public PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string tableName) {
            EnsureSession();
            PrimaryKeyInfo[] l = tableContainer.GetPrimaryKeys(tableName);
            return l;
        }

        public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string tableName, int direction) {
            EnsureSession();
            // Only direction 1 is passed on as true; every other value, including 0 and 2, becomes
            // false.
            ForeignKeyInfo[] l = tableContainer.GetForeignKeys(tableName, direction == 1);
            return l;
        }

        public ViewInfo[] GetViewDefinitions(string catalog, string schema, string tableName) {
            EnsureSession();
            ViewInfo[] l = tableContainer.GetIndexes(tableName);
            return l;
        }

        /// <summary>
        /// Procedures and synonyms are not served; both lookups return null.
        /// </summary>
        public ProcedureInfo[] GetProcedures(string catalog, string schema, string procName) {
            return null;
        }

        public SynonymInfo[] GetSynonyms(string catalog, string schema, string name) {
            return null;
        }

        public ICursorHandle CreateCursor(CursorRequest request) {
            // Each call makes a new handle that binds the request to the host; DisposeCursor below
            // does nothing with it.
            ICursorHandle cursor = new CursorHandle(connectionProperties, request);
            return cursor;
        }

        /// <summary>
        /// No cursor metadata is kept, so callers always get null.
        /// </summary>
        public ICursorInfo GetCursorInfo(ICursorHandle cursor) {
            return null;
        }

        // Server connection methods

        public IRecordCursor2 ExecuteStatement(ICursorHandle cursor, IParameterList2 parameterList, int maxRows) {
            // Opens the session, validates the parsed request and extracts the target table name
            // together with the listed column names. It then dispatches on the parsed statement's
            // runtime type. Anything that is not SELECT, INSERT, UPDATE, CREATE TABLE or DROP
            // TABLE must be a DELETE, or Ensure.That fails.
            EnsureSession();
            CursorRequest request = cursor.GetRequest();
            SelectStatementHandler handler = new SelectStatementHandler(request);
            handler.ValidateStatement();
            ResultList<string[]> columns = new ResultList<string[]>();
            ResultList<IExpression> expressions = new ResultList<IExpression>();
            // Each entry in columns is a name array whose first element FeedRow reads as the
            // column name. The returned string is the statement's table name.
            string tableName = handler.BuildSelectColumns(columns, expressions);
            IStatement statement = request.GetParser().GetStatement();
            IRecordCursor2 rs;
            if (statement is SelectStatement) {
                // For a SELECT, the table name is the whole query. DoQuery treats it as a table, a
                // view or the special name mdbDefinedViews.
                rs = DoQuery(tableName, columns);
            }
            else if (statement is InsertStatement) {
                rs = DoInsert((InsertStatement) statement, tableName, columns, parameterList);
            }
            else if (statement is UpdateStatement) {
                rs = DoUpdate((UpdateStatement) statement, tableName, columns, parameterList);
            }
            else if (statement is CreateTableStatement) {
                rs = DoCreateTable((CreateTableStatement) statement, tableName, columns, parameterList);
            }
            else if (statement is DropTableStatement) {
                rs = DoDropTable((DropTableStatement) statement, tableName, columns, parameterList);
            }
            else {
                Ensure.That(statement is DeleteStatement, "Wrong statement type to treat");
                rs = DoDelete((DeleteStatement) statement, tableName, parameterList);
            }
            return rs;
        }

        /// <summary>
        /// Converts each value row of the statement, in order, into a plain value, resolving
        /// parameter references against parameterList. The list is positional and is consumed by
        /// FeedRow in column order.
        /// </summary>
        private ResultList<object> GetValues(IStatement statement, IParameterList2 parameterList) {
            ResultList<object> values = new ResultList<object>();
            using (ListEnumerator<IValueRow> rows = statement.GetValueRows().Enumerate()) {
                while (rows.MoveNext()) {
                    IValueRow row = rows.Current;
                    values.Add(ConvertNode(row.GetExpression(), parameterList));
                }
            }
            return values;
        }

        private NativeStatement GetNativeStatement() {
            // Walks the provider chain from the host's root through GetNextProvider until a
            // NativeStatement is found. A provider that returns null, as this class does, ends the
            // walk.
            IQueryNode provider = ((IJetEngineHost) connectionProperties).GetRootProvider();
            while (provider != null && !(provider is NativeStatement)) {
                provider = provider.GetNextProvider();
            }
            // A chain without a NativeStatement raises an error instead of returning null.
            if (!(provider is NativeStatement)) {
                throw new Exception("The statement is not supported by provider");
            }
            return (NativeStatement) provider;
        }

        /// <summary>
        /// Copies every column of the cursor's current row into a list, in column order. The cursor
        /// must already be on a row.
        /// </summary>
        private ResultList<object> GetRowValues(IRecordCursor2 cursor) {
            ResultList<object> values = new ResultList<object>();
            for (int col = 0; col < cursor.GetColumnCount(); col++) {
                values.Add(cursor.GetValue(col));
            }
            return values;
        }

        /// <summary>
        /// Fetches the rows an UPDATE or DELETE will touch by building SELECT [_!row!_] FROM
        /// [table], plus the statement's WHERE condition when it formats to non-empty text. Callers
        /// read column 0 of each result row as an IDataRecord and change or delete it in place.
        /// Without a WHERE the query runs through this provider itself; with one it runs through
        /// the NativeStatement on the chain.
        /// </summary>
        private IRecordCursor2 SelectRowsToChange(IStatement statement, string tableName, IParameterList2 parameterList) {
            SqlTextBuilder query = new SqlTextBuilder();
            query.Append("SELECT [").Append("_!row!_").Append("] FROM ").Append("[").Append(tableName).Append("]");
            IQueryNode provider = this;
            string where = JetEngineFactory.GetInstance().FormatCondition(statement.GetWhere());
            if (!StringHelper.IsEmpty(where)) {
                provider = GetNativeStatement();
                query.Append(" WHERE ").Append(where);
            }
            SqlParser parser = SqlParser.Parse(query.ToString());
            // inassistant is raised so that a DoQuery reached by this query reads the database
            // table rather than a local table of the same name. It is restored afterwards even
            // when execution throws.
            bool wasInternalQuery = inassistant;
            IRecordCursor2 existing;
            try {
                inassistant = true;
                existing = provider.ExecuteStatement(CreateCursor(new CursorRequest(parser, 1)), parameterList, 0);
            } finally {
                inassistant = wasInternalQuery;
            }
            return existing;
        }

        /// <summary>
        /// Drops everything from the last '#' onward: 'ORDERS#2' becomes 'ORDERS', 'A#B#C' becomes
        /// 'A#B', and a name without '#' comes back unchanged.
        /// </summary>
        private string StripSuffix(string tableName) {
            int index = tableName.LastIndexOf("#");
            string name = index > -1 ? StringUtil.Substring(tableName, 0, index) : tableName;
            return name;
        }

        /// <summary>
        /// Looks up a table for modification. System tables are visible only when the
        /// IncludeMSysTables property reads as true, and it defaults to false. A frozen table is
        /// rejected before the missing-table check, and both cases throw.
        /// </summary>
        private IResultRow GetTable(IDataSet dataSet, string tableName) {
            bool includeInternalTables = StringHelper.ToBoolean(connectionProperties.GetProperty("IncludeMSysTables"), false);
            IResultRow t = dataSet.FindTable(tableName, includeInternalTables);
            if (t != null && t.IsFrozen()) {
                throw new Exception("Table '" + tableName + "' cannot be modified.");
            }
            if (t == null) {
                throw new Exception("Table with name '" + tableName + "' does not exist.");
            }
            return t;
        }

        /// <summary>
        /// Returns a cursor over the table or view named by query. Outside internal queries, a name
        /// the Jet connection holds as a local table is matched in upper case and read through that
        /// table's own provider, with any '#' suffix stripped from the selected name. That result
        /// is wrapped in a ResultInfoCursor and remembered in resultLog.
        /// </summary>
        internal IRecordCursor2 DoQuery(string query, ResultList<string[]> columns) {
            if (!inassistant) {
                IJetConnection connection = ((IJetEngineHost) connectionProperties).GetJetConnection();
                string upperQuery = query.ToUpper();
                if (connection.HasLocalTable(upperQuery)) {
                    SqlTextBuilder select = new SqlTextBuilder();
                    select.Append("SELECT * FROM ").Append("[").Append(StripSuffix(upperQuery)).Append("]");
                    CursorRequest request = new CursorRequest(SqlParser.Parse(select.ToString()), 1);
                    // The local provider gets no parameter list, so the generated SELECT * carries
                    // no parameters.
                    IRecordCursor2 local = connection.GetLocalProvider(upperQuery).ExecuteStatement(CreateCursor(request), null, 0);
                    resultLog = new JetSchemaProvider.ResultInfoCursor(connection, local);
                    return resultLog;
                }
            }
            IDataSet dataSet = tableContainer.OpenDatabase(false);
            // The name mdbDefinedViews, compared without regard to case, returns the list of
            // defined views instead of a table's rows.
            IRecordCursor2 rs = StringUtil.EqualsIgnoreCase(query, "mdbDefinedViews") ? new DefinedViewsCursor(dataSet, columns) : QueryTableOrView(dataSet, query, columns);
            // Moving to -1 places the cursor before the first row, so the caller's first MoveNext
            // lands on row 0.
            rs.MoveToPosition(-1);
            return rs;
        }

        /// <summary>
        /// Opens the database for writing and resolves the target table through GetTable. With no
        /// source (INSERT ... VALUES), one row is built from the statement's values and inserted,
        /// and the returned cursor shows that row as built. With a source query, the query text is
        /// formatted and run through the NativeStatement, and each result row is mapped by position
        /// onto the insert columns.
        /// </summary>
        private IRecordCursor2 DoInsert(InsertStatement insert, string tableName, ResultList<string[]> columns, IParameterList2 parameterList) {
            IDataSet dataSet = tableContainer.OpenDatabase(true);
            IResultRow t = GetTable(dataSet, tableName);
            ResultList<object[]> inserted = new ResultList<object[]>();
            IStatementSource source = insert.GetSource();
            if (source == null) {
                FeedRow(null, inserted, t, columns, GetValues(insert, parameterList));
                t.InsertRows(inserted);
                return new JetSchemaProvider.RowListCursor(CursorFactory.ToDefinitions(tableContainer.GetColumns(tableName)), inserted);
            }
            IRecordCursor2 existing = null;
            try {
                try {
                    string sourceQuery = JetEngineFactory.GetInstance().FormatSource(source);
                    NativeStatement native = GetNativeStatement();
                    existing = native.ExecuteStatement(CreateCursor(new CursorRequest(SqlParser.Parse(sourceQuery), 1)), parameterList, 0);
                    while (existing.MoveNext()) {
                        FeedRow(null, inserted, t, columns, GetRowValues(existing));
                    }
                    // The list returned by InsertRows replaces the rows as built and is what gets
                    // reported back. Each row is logged as a success when a result log is active.
                    inserted = t.InsertRows(inserted);
                    using (IEnumeratorOf<object[]> rows = inserted.Iterate()) {
                        while (rows.MoveNext()) {
                            object[] values = rows.Current;
                            if (resultLog != null) {
                                resultLog.LogResult(null, values);
                            }
                        }
                    }
                } catch (Exception e) {
                    // With an active result log, the error is recorded there and the rows gathered
                    // so far are still returned. Without one, the error propagates.
                    if (resultLog != null) {
                        resultLog.LogResult(e.Message, null);
                    } else {
                        throw;
                    }
                }
            } finally {
                // The result log serves one statement only; clearing it keeps the next statement
                // from logging to a stale cursor. The source cursor is closed whether or not the
                // insert succeeded.
                resultLog = null;
                if (existing != null) {
                    existing.CloseCursor();
                }
            }
            return new JetSchemaProvider.RowListCursor(CursorFactory.ToDefinitions(tableContainer.GetColumns(tableName)), inserted);
        }

        /// <summary>
        /// Updates the rows selected by the statement's WHERE. Without a source, every selected row
        /// gets the same values from the SET list. With a source table, rows are paired by key
        /// values, and each matched target row takes the source row's values for every column the
        /// two tables share by name.
        /// </summary>
        private IRecordCursor2 DoUpdate(UpdateStatement update, string tableName, ResultList<string[]> columns, IParameterList2 parameterList) {
            IDataSet dataSet = tableContainer.OpenDatabase(true);
            IResultRow t = GetTable(dataSet, tableName);
            IRecordCursor2 existing = SelectRowsToChange(update, tableName, parameterList);
            ResultList<object[]> updated = new ResultList<object[]>();
            try {
                IStatementSource source = update.GetSource();
                if (source == null) {
                    while (existing.MoveNext()) {
                        // Column 0 of the internal SELECT holds the row's record. FeedRow writes
                        // the new values into it by column name and builds the reported row, and
                        // ReadRowCopy then receives the changed record.
                        IDataRecord updatingRow = (IDataRecord) existing.GetValue(0);
                        FeedRow(updatingRow, updated, t, columns, GetValues(update, parameterList));
                        t.ReadRowCopy(updatingRow);
                    }
                    return new JetSchemaProvider.RowListCursor(CursorFactory.ToDefinitions(tableContainer.GetColumns(tableName)), updated);
                }
                IRecordCursor2 sourceRows = null;
                try {
                    try {
                        string sourceTable = source.GetTable().GetName();
                        // The source table is read through DoQuery, so a local table of that name
                        // sets resultLog and switches error handling below to logging.
                        sourceRows = DoQuery(sourceTable, null);
                        ColumnInfo[] sourceColumns = sourceRows.GetColumnDefinitions();
                        ColumnInfo[] targetColumns;
                        bool wasInternalQuery = inassistant;
                        try {
                            inassistant = true;
                            targetColumns = GetColumns(null, null, tableName);
                        } finally {
                            inassistant = wasInternalQuery;
                        }
                        CodeMap<ColumnInfo, ColumnInfo> keyColumns = new CodeMap<ColumnInfo, ColumnInfo>();
                        CodeMap<ColumnInfo, ColumnInfo> matchedColumns = new CodeMap<ColumnInfo, ColumnInfo>();
                        int keyCount = 0;
                        // Pairs source and target columns by name, ignoring case; the first
                        // matching source column wins. keyColumns maps source key columns to
                        // target key columns, and matchedColumns holds every pair, keys included.
                        foreach (ColumnInfo targetColumn in targetColumns) {
                            string columnName = targetColumn.GetName();
                            bool isKey = targetColumn.IsKey();
                            if (isKey) {
                                keyCount++;
                            }
                            foreach (ColumnInfo sourceColumn in sourceColumns) {
                                if (StringUtil.EqualsIgnoreCase(columnName, sourceColumn.GetName())) {
                                    if (isKey) {
                                        keyColumns.Put(sourceColumn, targetColumn);
                                    }
                                    matchedColumns.Put(sourceColumn, targetColumn);
                                    break;
                                }
                            }
                        }
                        // Every target key column needs a same-named source column. A table with
                        // no key, or a source that lacks any key column, fails. For example,
                        // target keys ID and CODE with a source holding only ID give keyCount 2
                        // but one key pair, so the update throws.
                        if (keyCount == 0 || keyColumns.GetCount() < keyCount) {
                            throw new Exception("Key was not applied in batch update");
                        }
                        // Rows are keyed by their key-column values in keyColumns order, the same
                        // order the lookup below uses.
                        SortedKeyMap<object[], CodeMap<string, object>> sourceValues = new SortedKeyMap<object[], CodeMap<string, object>>(new JetSchemaProvider.RowValueComparer());
                        // One list is reused to build keys; each row's key is taken with ToArray
                        // before the list is cleared for the next row.
                        ResultList<object> key = new ResultList<object>();
                        while (sourceRows.MoveNext()) {
                            CodeMap<string, object> rowValues = new CodeMap<string, object>();
                            key.Clear();
                            foreach (ColumnInfo sourceColumn in sourceColumns) {
                                ColumnInfo matched = matchedColumns.Get(sourceColumn);
                                if (matched == null) {
                                    continue;
                                }
                                // Source values are read at the source column's ordinal but
                                // converted to the target column's data type, and nullable
                                // wrappers are unwrapped. Source keys therefore hold values in the
                                // target's column types.
                                object value = sourceRows.GetValueAt(sourceColumn.GetOrdinal(), matched.GetDataType());
                                if (value is INullableValue) {
                                    value = ((INullableValue) value).GetValue();
                                }
                                // Values are stored under the target column's name, so the lookups
                                // below use target names.
                                rowValues.Put(matched.GetName(), value);
                            }
                            // Key values follow the order of keyColumns. With key column ID and a
                            // source row holding ID 3 and Name 'x', the key is [3] and the stored
                            // values are {ID: 3, Name: 'x'}.
                            foreach (ColumnInfo keyColumn in keyColumns.Values) {
                                key.Add(rowValues.Get(keyColumn.GetName()));
                            }
                            sourceValues.Put(key.ToArray(), rowValues);
                        }
                        // Target rows whose key has no source row are left unchanged, and source
                        // rows without a target row are ignored.
                        while (existing.MoveNext()) {
                            IDataRecord updatingRow = (IDataRecord) existing.GetValue(0);
                            key.Clear();
                            foreach (ColumnInfo keyColumn in keyColumns.Values) {
                                key.Add(updatingRow[keyColumn.GetName()]);
                            }
                            object[] keyValues = key.ToArray();
                            CodeMap<string, object> newValues = sourceValues.ContainsKey(keyValues) ? sourceValues.Get(keyValues) : null;
                            if (newValues != null) {
                                // Every matched column is overwritten with the source row's value
                                // under that name, key columns included.
                                foreach (ColumnInfo matchedColumn in matchedColumns.Values) {
                                    string targetName = matchedColumn.GetName();
                                    ((IDictionary<string, object>) updatingRow)[targetName] = newValues.Get(targetName);
                                }
                                t.ReadRowCopy(updatingRow);
                                // The reported row lists the source values in the order newValues
                                // yields them, not in table ordinal order.
                                object[] values = new object[newValues.GetCount()];
                                newValues.Values.CopyTo(values, 0);
                                updated.Add(values);
                                if (resultLog != null) {
                                    resultLog.LogResult(null, values);
                                }
                            }
                        }
                    } catch (Exception e) {
                        // With an active result log, the failure is recorded and the rows updated
                        // so far are returned. Without one, it propagates.
                        if (resultLog != null) {
                            resultLog.LogResult(e.Message, null);
                        } else {
                            throw;
                        }
                    }
                } finally {
                    resultLog = null;
                    if (sourceRows != null) {
                        sourceRows.CloseCursor();
                    }
                }
                return new JetSchemaProvider.RowListCursor(CursorFactory.ToDefinitions(tableContainer.GetColumns(tableName)), updated);
            } finally {
                // The selected target rows are closed on every exit, including the early return of
                // the SET-list path.
                existing.CloseCursor();
            }
        }

        /// <summary>
        /// Deletes the rows selected by the WHERE. Without a source, every selected row is deleted.
        /// With a source table, only rows whose key values appear in the source are deleted. Each
        /// deleted row's values are copied out of its record and returned.
        /// </summary>
        private IRecordCursor2 DoDelete(DeleteStatement delete, string tableName, IParameterList2 parameterList) {
            IDataSet dataSet = tableContainer.OpenDatabase(true);
            IResultRow t = GetTable(dataSet, tableName);
            IRecordCursor2 existing = SelectRowsToChange(delete, tableName, parameterList);
            ResultList<object[]> deleted = new ResultList<object[]>();
            try {
                IStatementSource source = delete.GetSource();
                if (source == null) {
                    while (existing.MoveNext()) {
                        IDataRecord deletingRow = (IDataRecord) existing.GetValue(0);
                        t.DeleteRow(deletingRow);
                        // Values are copied from the record after DeleteRow, in the record's own
                        // value order.
                        object[] rowvalues = new object[deletingRow.Count];
                        deletingRow.Values.CopyTo(rowvalues, 0);
                        deleted.Add(rowvalues);
                    }
                    return new JetSchemaProvider.RowListCursor(CursorFactory.ToDefinitions(tableContainer.GetColumns(tableName)), deleted);
                }
                IRecordCursor2 sourceRows = null;
                try {
                    try {
                        string sourceTable = source.GetTable().GetName();
                        sourceRows = DoQuery(sourceTable, null);
                        ColumnInfo[] sourceColumns = sourceRows.GetColumnDefinitions();
                        ColumnInfo[] targetColumns;
                        bool wasInternalQuery = inassistant;
                        try {
                            inassistant = true;
                            targetColumns = GetColumns(null, null, tableName);
                        } finally {
                            inassistant = wasInternalQuery;
                        }
                        CodeMap<ColumnInfo, ColumnInfo> keyColumns = new CodeMap<ColumnInfo, ColumnInfo>();
                        CodeMap<ColumnInfo, ColumnInfo> matchedColumns = new CodeMap<ColumnInfo, ColumnInfo>();
                        int keyCount = 0;
                        foreach (ColumnInfo targetColumn in targetColumns) {
                            string columnName = targetColumn.GetName();
                            bool isKey = targetColumn.IsKey();
                            if (isKey) {
                                keyCount++;
                            }
                            foreach (ColumnInfo sourceColumn in sourceColumns) {
                                if (StringUtil.EqualsIgnoreCase(columnName, sourceColumn.GetName())) {
                                    if (isKey) {
                                        keyColumns.Put(sourceColumn, targetColumn);
                                    }
                                    matchedColumns.Put(sourceColumn, targetColumn);
                                    break;
                                }
                            }
                        }
                        // Same key rule as the batch update: every target key column must be
                        // present in the source by name.
                        if (keyCount == 0 || keyColumns.GetCount() < keyCount) {
                            throw new Exception("Key was not applied in batch delete");
                        }
                        // Only whether a key is present matters here, so each key maps to null.
                        SortedKeyMap<object[], IDataRecord> sourceKeys = new SortedKeyMap<object[], IDataRecord>(new JetSchemaProvider.RowValueComparer());
                        ResultList<object> key = new ResultList<object>();
                        while (sourceRows.MoveNext()) {
                            CodeMap<string, object> keyValues = new CodeMap<string, object>();
                            foreach (ColumnInfo sourceColumn in sourceColumns) {
                                // Only source columns that are key columns are read; each is
                                // converted to the target column's type and unwrapped.
                                if (keyColumns.ContainsKey(sourceColumn)) {
                                    ColumnInfo matched = matchedColumns.Get(sourceColumn);
                                    object value = sourceRows.GetValueAt(sourceColumn.GetOrdinal(), matched.GetDataType());
                                    if (value is INullableValue) {
                                        value = ((INullableValue) value).GetValue();
                                    }
                                    keyValues.Put(matched.GetName(), value);
                                }
                            }
                            // The key is built in keyColumns order, the same order the lookup
                            // below uses.
                            key.Clear();
                            foreach (ColumnInfo keyColumn in keyColumns.Values) {
                                key.Add(keyValues.Get(keyColumn.GetName()));
                            }
                            sourceKeys.Put(key.ToArray(), null);
                        }
                        while (existing.MoveNext()) {
                            IDataRecord deletingRow = (IDataRecord) existing.GetValue(0);
                            key.Clear();
                            foreach (ColumnInfo keyColumn in keyColumns.Values) {
                                key.Add(deletingRow[keyColumn.GetName()]);
                            }
                            // A target row is deleted when its key values, read by target column
                            // name, compare equal under RowValueComparer to some source key.
                            if (sourceKeys.ContainsKey(key.ToArray())) {
                                t.DeleteRow(deletingRow);
                                object[] rowvalues = new object[deletingRow.Count];
                                deletingRow.Values.CopyTo(rowvalues, 0);
                                deleted.Add(rowvalues);
                                if (resultLog != null) {
                                    resultLog.LogResult(null, rowvalues);
                                }
                            }
                        }
                    } catch (Exception e) {
                        if (resultLog != null) {
                            resultLog.LogResult(e.Message, null);
                        } else {
                            throw;
                        }
                    }
                } finally {
                    resultLog = null;
                    if (sourceRows != null) {
                        sourceRows.CloseCursor();
                    }
                }
                return new JetSchemaProvider.RowListCursor(CursorFactory.ToDefinitions(tableContainer.GetColumns(tableName)), deleted);
            } finally {
                if (existing != null) {
                    existing.CloseCursor();
                }
            }
        }

        /// <summary>
        /// Builds a column definition for each column in the CREATE TABLE statement and creates the
        /// table in a writable database. A missing or zero length takes the type's default length
        /// when the type has no maximum, and its maximum length otherwise. NUMERIC columns get a
        /// precision of the type's maximum precision minus the column's current scale, and no
        /// length; other types get the length. A column is auto-increment when its constraint text
        /// is AUTOINCREMENT, ignoring case.
        /// </summary>
        private IRecordCursor2 DoCreateTable(CreateTableStatement createTableNode, string tableName, ResultList<string[]> columns, IParameterList2 parameterList) {
            IDataSet dataSet = tableContainer.OpenDatabase(true);
            ResultList<object[]> l = new ResultList<object[]>();
            ResultList<IndexColumnDefinition> table_definition = new ResultList<IndexColumnDefinition>();
            using (ListEnumerator<IStatementColumn> definitions = createTableNode.GetColumns().Enumerate()) {
                while (definitions.MoveNext()) {
                    IStatementColumn definition = definitions.Current;
                    JetDataType columnType = findServerDataType(definition.DataType);
                    // A length that is absent or does not parse as an integer falls back to 0.
                    int length = StringHelper.ToInt32(definition.Length, 0);
                    IndexColumnDefinition column = new IndexColumnDefinition(definition.Name, columnType);
                    if (length == 0) {
                        if (!columnType.HasMaxLength()) {
                            length = columnType.GetDefaultLength();
                        } else {
                            length = columnType.GetMaxLength();
                        }
                    }
                    if (columnType.Equals(JetDataType.Numeric)) {
                        int scale = column.GetScale();
                        column.SetPrecision(columnType.GetMaxPrecision() - scale);
                    } else {
                        column.SetLength(length);
                    }
                    column.SetAutoIncrement(StringHelper.SameText(definition.Constraint, "AUTOINCREMENT"));
                    table_definition.Add(column);
                }
            }
            new TableBuilder(tableName).WithColumns<IndexColumnDefinition>(table_definition).Create(dataSet);
            // The result is a single Action/Tip row naming the action and the table.
            l.Add(new object[] { "CREATED TABLE", tableName });
            IRecordCursor2 rs = new JetSchemaProvider.RowListCursor(GetColumnsInformation(), l);
            return rs;
        }

        /// <summary>
        /// Describes the two text columns, Action and Tip, of the one-row reports from CREATE TABLE
        /// and DROP TABLE.
        /// </summary>
        private ColumnDefinition[] GetColumnsInformation() {
            ColumnDefinition[] columns = new ColumnDefinition[2];
            columns[0] = new ColumnDefinition(-1, "", "", "", "", "Action", "Action", 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
            columns[1] = new ColumnDefinition(-1, "", "", "", "", "Tip", "Tip", 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return columns;
        }

        /// <summary>
        /// Maps a SQL type name, ignoring case, to a Jet data type. Only the thirteen names listed
        /// are accepted, and any other name throws.
        /// </summary>
        private JetDataType findServerDataType(string columnTypeString) {
            if (StringHelper.SameText(columnTypeString, "TEXT")) {
                return JetDataType.Text;
            }
            if (StringHelper.SameText(columnTypeString, "MEMO")) {
                return JetDataType.Memo;
            }
            if (StringHelper.SameText(columnTypeString, "LONG")) {
                return JetDataType.Long;
            }
            if (StringHelper.SameText(columnTypeString, "GUID")) {
                return JetDataType.Guid;
            }
            if (StringHelper.SameText(columnTypeString, "BOOL")) {
                return JetDataType.Boolean;
            }
            if (StringHelper.SameText(columnTypeString, "DOUBLE")) {
                return JetDataType.Double;
            }
            if (StringHelper.SameText(columnTypeString, "FLOAT")) {
                return JetDataType.Float;
            }
            if (StringHelper.SameText(columnTypeString, "NUMERIC")) {
                return JetDataType.Numeric;
            }
            if (StringHelper.SameText(columnTypeString, "INT")) {
                return JetDataType.Integer;
            }
            if (StringHelper.SameText(columnTypeString, "MONEY")) {
                return JetDataType.Money;
            }
            if (StringHelper.SameText(columnTypeString, "BYTE")) {
                return JetDataType.Byte;
            }
            if (StringHelper.SameText(columnTypeString, "BINARY")) {
                return JetDataType.Binary;
            }
            if (StringHelper.SameText(columnTypeString, "DATETIME")) {
                return JetDataType.DateTime;
            }
            throw new Exception("Unknown data type: " + columnTypeString);
        }

        /// <summary>
        /// Drops the table, then closes the database through the schema reader while keeping the
        /// reader object itself. Reports one Action/Tip row.
        /// </summary>
        private IRecordCursor2 DoDropTable(DropTableStatement dropTableNode, string tableName, ResultList<string[]> columns, IParameterList2 parameterList) {
            IDataSet dataSet = tableContainer.OpenDatabase(true);
            dataSet.DropTable(tableName);
            tableContainer.CloseDatabase();
            ResultList<object[]> l = new ResultList<object[]>();
            l.Add(new object[] { "DROPPED TABLE", tableName });
            IRecordCursor2 rs = new JetSchemaProvider.RowListCursor(GetColumnsInformation(), l);
            return rs;
        }

        /// <summary>
        /// Resolves a name first as a table, then as a saved view whose SQL is run through the
        /// host's root provider. System tables are included only when IncludeMSysTables is true. A
        /// name that matches neither throws.
        /// </summary>
        private IRecordCursor2 QueryTableOrView(IDataSet dataSet, string tableName, ResultList<string[]> columns) {
            bool includeInternalTables = StringHelper.ToBoolean(connectionProperties.GetProperty("IncludeMSysTables"), false);
            IResultRow t = dataSet.FindTable(tableName, includeInternalTables);
            if (t != null) {
                return new TableRowCursor(t, columns, tableContainer.GetConnectionOptions());
            }
            // Views are scanned for a name match that ignores case; the first match is executed
            // and returned.
            ResultList<TableInfo> l = tableContainer.GetViews();
            using (IEnumeratorOf<TableInfo> en = l.Iterate()) {
                while (en.MoveNext()) {
                    TableInfo i = en.Current;
                    if (!StringUtil.EqualsIgnoreCase(tableName, i.GetName())) {
                        continue;
                    }
                    string query = i.GetDefinition();
                    if (StringHelper.IsEmpty(query)) {
                        throw new Exception("Query sentence could not be retrieved.");
                    }
                    // Whitespace is trimmed and one trailing semicolon is removed, so 'SELECT *
                    // FROM T;' becomes 'SELECT * FROM T'.
                    query = StringHelper.TrimText(query);
                    if (query.Length > 0 && query[query.Length - 1] == ';') {
                        query = StringUtil.Substring(query, 0, query.Length - 1);
                    }
                    // The DistinctRowClauseRule lets the parser accept the DISTINCTROW quantifier.
                    // Any parse error is rethrown as it is.
                    SqlParser parser = SqlParser.Parse(query, new DistinctRowClauseRule());
                    if (parser.Error != null) {
                        throw parser.Error;
                    }
                    // DISTINCTROW is detected from the text of the parsed SELECT's quantifier and
                    // passed to DistinctRowCursor, which wraps the executed result under the
                    // view's name.
                    bool hasDistinctRow = false;
                    if (parser.GetMode() == ParseMode.Select) {
                        IExpression quantifier = parser.GetSelect().GetQuantifier();
                        if (quantifier != null) {
                            IValueExpression value = quantifier.GetValueExpression();
                            hasDistinctRow = value != null && StringHelper.SameText("DISTINCTROW", value.ToText(""));
                        }
                    }
                    // Preparation uses the host, its engine options and the parser options from
                    // the connection, and the statement then runs with no parameters.
                    SqlParser.Prepare(parser, connectionProperties, new EngineOptions((IJetEngineHost) connectionProperties), GetParserOptions());
                    IQueryNode root = ((IJetEngineHost) connectionProperties).GetRootProvider();
                    IRecordCursor2 rs = root.ExecuteStatement(CreateCursor(new CursorRequest(parser, 1)), null, 0);
                    rs = new DistinctRowCursor(tableName, rs, hasDistinctRow);
                    return rs;
                }
            }
            throw new Exception("Table or view with name '" + tableName + "' does not exist.");
        }

        /// <summary>
        /// Reads the ParserOptions option from the host as a string array and parses it into
        /// connection options. The stored value must be a string array or null for the cast to
        /// succeed.
        /// </summary>
        private ConnectionOptions GetParserOptions() {
            string[] options = (string[]) connectionProperties.GetOptionValue(ProviderOption.ParserOptions);
            ConnectionOptions parserOptions = ConnectionOptions.Parse(options);
            return parserOptions;
        }

        /// <summary>
        /// Builds one table-shaped row from positional values: the i-th value goes to the i-th
        /// listed column and is stored at that column's table ordinal, while unlisted columns stay
        /// null. For columns [B, A] in a table with A at ordinal 0 and B at 1, values [5, 7] give
        /// [7, 5]. When row is given, each value is also written into that record by column name.
        /// The built array is appended to valuesRow.
        /// </summary>
        private void FeedRow(IDataRecord row, ResultList<object[]> valuesRow, IResultRow t, ResultList<string[]> columns, ResultList<object> values) {
            ResultList<IDataColumn> tableColumns = t.GetColumnList();
            object[] col = new object[tableColumns.GetCount()];
            int i = 0;
            using (IEnumeratorOf<string[]> en = columns.Iterate()) {
                while (en.MoveNext()) {
                    string columnName = en.Current[0];
                    IDataColumn column = t.GetColumn(columnName);
                    // Columns whose mapped type code is 13 and whose data type is Complex are
                    // skipped without consuming a value, so the next listed column takes the same
                    // value position.
                    if (TableRowCursor.MapColumnType(column.GetDataType()) == 13 && column.GetDataType().Equals(JetDataType.Complex)) {
                        continue;
                    }
                    // The name is replaced by the table's own spelling, so the record is written
                    // with the table's casing.
                    columnName = column.GetName();
                    int ordinal = column.GetOrdinal();
                    object value = values.GetAt(i);
                    if (value is INullableValue) {
                        value = ((INullableValue) value).GetValue();
                    }
                    if (row != null) {
                        ((IDictionary<string, object>) row)[columnName] = value;
                    }
                    col[ordinal] = value;
                    i++;
                }
            }
            valuesRow.Add(col);
        }

        /// <summary>
        /// Reloads the table list through GetTables. If no session was open beforehand, the session
        /// GetTables opens is closed again, leaving the open or closed state as it was.
        /// </summary>
        public void Refresh() {
            bool wasClosed = tableContainer == null;
            GetTables(null, null, null, new string[] { "TABLE" });
            if (wasClosed) {
                CloseSession();
            }
        }

        /// <summary>
        /// Creates the schema reader on first use and reuses it until CloseSession.
        /// </summary>
        public void EnsureSession() {
            if (tableContainer == null) {
                tableContainer = new AccessSchemaReader(connectionProperties, this);
            }
        }

        /// <summary>
        /// Closes the database when a reader exists and always drops the reference, so the next
        /// schema call opens a fresh reader.
        /// </summary>
        public void CloseSession() {
            if (tableContainer != null) {
                tableContainer.CloseDatabase();
            }
            tableContainer = null;
        }

        /// <summary>
        /// This provider ends any provider chain.
        /// </summary>
        public IQueryNode GetNextProvider() {
            return null;
        }

        public void DisposeCursor(ICursorHandle cursor) {
        }

        /// <summary>
        /// In-memory cursor over a fixed list of value arrays with separately supplied column
        /// definitions. Positions run from -1, before the first row, to the row count, after the
        /// last. Moves are clamped to that range and report whether they landed on a row, and
        /// closing or filtering does nothing.
        /// </summary>
        private sealed class RowListCursor : IRecordCursor2 {
            private ResultList<object[]> rows;
            private ColumnDefinition[] columns;
            private int position = -1;

            public RowListCursor(ColumnDefinition[] columns, ResultList<object[]> rows) {
                this.rows = rows;
                this.columns = columns;
            }

            private bool IsValidPosition() {
                return position >= 0 && position < rows.GetCount();
            }

            private bool IsValidColumn(int column) {
                // Column bounds are checked against the first row's length, so with an empty list
                // every column is invalid.
                return rows.GetCount() > 0 && column >= 0 && column < rows.GetAt(0).Length;
            }

            public void SetFilter(IRowFilter2 filter) {
            }

            public bool MovePrevious() {
                position--;
                if (position < 0) {
                    position = -1;
                }
                return IsValidPosition();
            }

            /// <summary>
            /// With two rows, MoveNext goes from -1 to 0 and then 1, returning true each time, then
            /// to 2 returning false, and stays at 2 on further calls.
            /// </summary>
            public bool MoveNext() {
                position++;
                if (position >= rows.GetCount()) {
                    position = rows.GetCount();
                }
                return IsValidPosition();
            }

            public bool MoveToPosition(int newPosition) {
                // Positions are clamped to the range from -1 to the row count.
                position = Math.Max(-1, Math.Min(newPosition, rows.GetCount()));
                return IsValidPosition();
            }

            public void CloseCursor() {
            }

            public ColumnInfo[] GetColumnDefinitions() {
                return columns;
            }

            public object GetValue(int column) {
                // Out-of-range positions or columns read as null instead of throwing.
                return IsValidPosition() && IsValidColumn(column) ? rows.GetAt(position)[column] : null;
            }

            /// <summary>
            /// The requested data type is ignored, and values come back as stored.
            /// </summary>
            public object GetValueAt(int column, int dataType) {
                return GetValue(column);
            }

            /// <summary>
            /// The column count comes from the definitions, which can differ from the length of the
            /// row arrays.
            /// </summary>
            public int GetColumnCount() {
                return columns.Length;
            }

            public int GetRowCount() {
                return rows.GetCount();
            }
        }

        /// <summary>
        /// Orders key arrays for SortedKeyMap so that arrays with equal elements compare as 0. The
        /// key lookups in DoUpdate and DoDelete, between keys built from source rows and from
        /// target records, depend on this.
        /// </summary>
        private sealed class RowValueComparer : IComparer<object[]> {
            public int Compare(object[] x, object[] y) {
                // Orders key arrays by a hash combined over their elements (h += 31*h +
                // elementHash, starting at 1). Arrays whose combined hashes are equal are ordered
                // element by element. Both arrays are expected to have the same length.
                int hashX = 1;
                int hashY = 1;
                for (int i = 0; i < x.Length; i++) {
                    object valueX = x[i];
                    object valueY = y[i];
                    // For a one-element key whose element hashes to 5, the result is 1 + 31 + 5 =
                    // 37. Int arithmetic wraps on overflow unless checked arithmetic is enabled.
                    hashX += 31 * hashX + (valueX == null ? 0 : valueX.GetHashCode());
                    hashY += 31 * hashY + (valueY == null ? 0 : valueY.GetHashCode());
                }
                if (hashX != hashY) {
                    // The larger combined hash sorts first.
                    return hashY.CompareTo(hashX);
                }
                for (int i = 0; i < x.Length; i++) {
                    int result = CompareValues(x[i], y[i]);
                    if (result != 0) {
                        return result;
                    }
                }
                return 0;
            }

            /// <summary>
            /// Equal values, including two nulls, compare as 0, and null sorts before any value.
            /// Values of one comparable type use their own ordering. Otherwise the full type names
            /// are compared ordinally and then the ToString texts, so 5 and '5' order by
            /// 'System.Int32' against 'System.String'.
            /// </summary>
            private static int CompareValues(object a, object b) {
                if (object.Equals(a, b)) {
                    return 0;
                }
                if (a == null) {
                    return -1;
                }
                if (b == null) {
                    return 1;
                }
                if (a.GetType() == b.GetType() && a is IComparable) {
                    return ((IComparable) a).CompareTo(b);
                }
                int result = string.CompareOrdinal(a.GetType().FullName, b.GetType().FullName);
                return result != 0 ? result : string.CompareOrdinal(a.ToString(), b.ToString());
            }
        }

        /// <summary>
        /// Forwards every cursor call to the wrapped cursor and, through LogResult, stores an
        /// outcome report on the Jet connection. Creating it clears the connection's result info,
        /// so a report describes only work done after the local-table query that created it.
        /// </summary>
        private sealed class ResultInfoCursor : IRecordCursor2 {
            private IJetConnection connection;
            private IRecordCursor2 cursor;

            public ResultInfoCursor(IJetConnection connection, IRecordCursor2 cursor) {
                this.connection = connection;
                this.cursor = cursor;
                this.connection.ClearResultInfo();
            }

            public void SetFilter(IRowFilter2 filter) {
            }

            public bool MovePrevious() {
                return cursor.MovePrevious();
            }

            public bool MoveNext() {
                return cursor.MoveNext();
            }

            public bool MoveToPosition(int position) {
                return cursor.MoveToPosition(position);
            }

            public void CloseCursor() {
                cursor.CloseCursor();
            }

            public ColumnInfo[] GetColumnDefinitions() {
                return cursor.GetColumnDefinitions();
            }

            public object GetValue(int column) {
                return cursor.GetValue(column);
            }

            public object GetValueAt(int column, int dataType) {
                return cursor.GetValueAt(column, dataType);
            }

            public int GetColumnCount() {
                return cursor.GetColumnCount();
            }

            public int GetRowCount() {
                return cursor.GetRowCount();
            }

            /// <summary>
            /// Builds a result report: an empty or null message means success, and otherwise the
            /// message is stored with Success set to False. Row values are added only on success,
            /// keyed by each column name passed through ToKeyName, with null values stored as null
            /// text. Each call sets the connection's LastResultInfo property to the new report.
            /// </summary>
            public void LogResult(string message, object[] values) {
                ResultInfo info = ResultInfoFactory.Create();
                bool success = StringHelper.IsEmpty(message);
                if (success) {
                    info.Add("Success", "True");
                } else {
                    info.Add("ErrorMessage", message);
                    info.Add("Success", "False");
                }
                if (success && values != null) {
                    ColumnInfo[] columns = this.GetColumnDefinitions();
                    // Row values are written out only when the row holds at least one value and
                    // at least as many values as the cursor has columns. Each value is read at its
                    // column's ordinal.
                    if (values.Length > 0 && values.Length >= columns.Length) {
                        foreach (ColumnInfo column in columns) {
                            object value = values[column.GetOrdinal()];
                            string name = StringHelper.ToKeyName(column.GetName());
                            string text = null;
                            if (value != null) {
                                text = value.ToString();
                            }
                            info.Add(name, text);
                        }
                    }
                }
                this.connection.SetProperty("LastResultInfo", info);
            }
        }
    }
}
