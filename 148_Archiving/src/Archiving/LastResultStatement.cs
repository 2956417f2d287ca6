/*
 * Executes statements against session temp tables through the session's StatementDispatcher.
 * Prepare strips a suffix from the target table name and points a cloned statement at the
 * normalized name. For statements where AsDelete is non-null, it also creates a temp table and a
 * ParameterBinder for the listed columns. Build then routes by node type: insert nodes bind VALUES
 * rows or copy a query's rows through the binder, CallStatement, DeleteStatement and
 * LocalViewDefinition nodes are applied by the dispatcher, and anything else becomes a dispatcher
 * command.
 */
namespace Archiving {
    using System;
    
    internal sealed class LastResultStatement : CacheStatementBase
    {
        private ParameterBinder binder = null;
        
        public override QueryRequest MarkCommitted() {
            // Runs Validate, PrepareParameters and Prepare in that order and stores a request
            // built from a nesting-level-1 owner; the returned value is always null.
            Validate();
            PrepareParameters();
            Prepare();
            request = new IProcedureAware(connection, new PlanOwner(statement, 1));
            QueryRequest c = null;
            return c;
        }
        
        public override void Prepare() {
            string tableName;
            ConnectionState schemaReader;
            SqlStatement copy;
            ColumnDefinition[] columns;
            BufferList<Clause> insertColumns;
            TempTable tempTable;
            Clause column;
            // A statement without a node is left untouched, and no binder is created.
            bool condition = statement.GetNode() == null;
            if (!condition) {
                tableName = statement.GetNode().GetTargetTable();
                condition = tableName == null;
                if (!condition) {
                    tableName = MetadataHelpers.StripTableSuffix(tableName);
                    // Keeps targetName's catalog and schema and swaps in the stripped table name
                    // before normalizing.
                    targetName = ObjectName.Create(targetName.GetCatalog(), targetName.GetSchema(), tableName).Normalize();
                    // When the table matches LastResultInfo, the schema reader is cleared unless
                    // it already holds that entry.
                    condition = !StringUtil.ContainsItem("LastResultInfo", tableName);
                    if (!condition) {
                        schemaReader = connection.GetSchemaReader();
                        condition = schemaReader.Contains("LastResultInfo");
                        if (!condition) {
                            schemaReader.Clear();
                        }
                    }
                    // A clone receives the new target, so the node of the statement object passed
                    // in is not modified.
                    copy = (SqlStatement)statement.Clone();
                    copy.GetNode().SetTarget(targetName);
                    statement = copy;
                    condition = statement.AsDelete() == null;
                    if (!condition) {
                        columns = GetTableColumns();
                        insertColumns = statement.AsDelete().GetColumns();
                        // A temp table named after the normalized target is created, and every
                        // listed column is added in order.
                        tempTable = connection.GetSessionState().GetDispatcher().CreateTempTable(targetName, true);
                        BufferEnumerator<Clause> columnEnum = insertColumns.GetIterator();
                        try {
                            while (columnEnum.MoveNext()) {
                                column = columnEnum.Current;
                                tempTable.AddColumn(column);
                            }
                        }
                        finally {
                            condition = columnEnum == null;
                            if (!condition) {
                                ((IDisposable)columnEnum).Dispose();
                            }
                        }
                        // The binder exists only when this branch ran, and Build returns an empty
                        // result for inserts without it.
                        binder = new ParameterBinder(connection, tempTable);
                        // columns can be null when the column fetch failed; all converters then
                        // stay null and literals are formatted as plain text.
                        binder.Initialize(insertColumns, columns);
                    }
                }
            }
        }
        
        public override CacheReader Build() {
            StatementDispatcher dispatcher = connection.GetSessionState().GetDispatcher();
            SqlStatement2 node = statement.GetNode();
            InsertStatement2 insert;
            int affectedRows;
            CacheReader result;
            bool condition = !(node is InsertStatement2);
            if (!condition) {
                insert = (InsertStatement2)node;
                // Without a binder from Prepare, an insert yields an empty result and nothing is
                // stored.
                condition = !(binder == null);
                if (!condition) {
                    result = new CommandResultBuilder(connection, null).SetEmpty().ToResult();
                }
                else {
                    // INSERT … SELECT copies the query's rows into the temp table, while VALUES
                    // rows are bound with parameters; both report the row count.
                    condition = insert.GetSelect() == null;
                    if (!condition) {
                        affectedRows = binder.CopyIntoTempTable(insert.GetSelect(), parameters);
                        result = new CommandResultBuilder(connection, null).SetAffectedRows(affectedRows).ToResult();
                    }
                    else {
                        affectedRows = binder.BindParameters(insert.GetColumns(), insert.GetValueRows(), parameters);
                        result = new CommandResultBuilder(connection, null).SetAffectedRows(affectedRows).ToResult();
                    }
                }
            }
            else {
                condition = !(node is CallStatement);
                if (!condition) {
                    dispatcher.ApplyCreateTable((CallStatement)node);
                    result = new CommandResultBuilder(connection, null).SetAffectedRows(0).ToResult();
                }
                else {
                    condition = !(node is DeleteStatement);
                    if (!condition) {
                        dispatcher.ApplyDelete((DeleteStatement)node);
                        result = new CommandResultBuilder(connection, null).SetAffectedRows(0).ToResult();
                    }
                    else {
                        condition = !(node is LocalViewDefinition);
                        if (!condition) {
                            dispatcher.ApplyView((LocalViewDefinition)node);
                            result = new CommandResultBuilder(connection, null).SetAffectedRows(0).ToResult();
                        }
                        else {
                            // Unmatched node kinds get a fresh session request from the
                            // dispatcher, which is kept in request and executed.
                            request = dispatcher.CreateSession(new PlanOwner(statement, nestingLevel, null, null));
                            result = dispatcher.CreateCommand(request, parameters, executionMode);
                        }
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Reads the target's columns, including pseudo columns, with the cache bypassed and no
        /// refresh, using the table name with its suffix stripped.
        /// </summary>
        private ColumnDefinition[] GetTableColumns() {
            string tableName = targetName.GetName();
            tableName = tableName != null ? MetadataHelpers.StripTableSuffix(tableName) : tableName;
            ColumnOptions options = new ColumnOptions();
            options.IncludePseudoColumns = true;
            options.UseCache = false;
            options.Refresh = false;
            ColumnDefinition[] c;
            try {
                c = connection.FetchColumns(targetName.GetCatalog(), targetName.GetSchema(), tableName, options);
            } catch (Exception e) {
                // A failed fetch is logged at level 1 and returns null rather than throwing.
                connection.WriteLog(1, LogEntry.MetaCache, StringUtil.GetExceptionMessage(e), new object[0]);
                c = null;
            }
            return c;
        }
    }
}
