/*
 * Runs one parsed SQL statement against a script-driven connection and returns a reader describing
 * the result. ExecuteReader checks the connection and the read-only rule, resolves the target
 * table, then routes the statement. CREATE and DROP TABLE go through the sys_tables.rsd script,
 * procedure calls are read back against the procedure listing, and everything else goes to
 * ExecuteCommand, which picks a schema-only, select/delete or write path. RunQuery is the shared
 * step: it builds an AttributeMap of inputs from bound values, WHERE comparisons or procedure
 * parameters, runs a script or registered handler, and saves paging state. SetConnection and
 * SetCommand must be called before ExecuteReader, and SetCommandType discards the command, so it
 * must come first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.IO;

namespace cos160P {
    /// <summary>
    /// Keeps per-call state in fields (tableName, mappedNameIndex) that ExecuteReader and RunQuery
    /// overwrite, so one instance handles one execution at a time.
    /// </summary>
    internal class StatementExecutor {
        /// <summary>
        /// These four values equal the System.Data CommandType.Text, CommandType.StoredProcedure,
        /// CommandBehavior.SchemaOnly and CommandBehavior.SingleRow values, so callers can pass
        /// those enum values cast to int.
        /// </summary>
        private const int CommandTypeText = 1;
        private const int CommandTypeStoredProcedure = 4;
        private const int BehaviorSchemaOnly = 2;
        private const int BehaviorSingleRow = 8;

        /// <summary>
        /// Parsed statement that every execution path dereferences; it is null after SetCommandType
        /// until SetCommand is called again.
        /// </summary>
        private DatabaseInfo command;
        private CacheConnection connection = null;
        /// <summary>
        /// Counter for generated input keys under UseMappedInput; RunQuery resets it to 1 and
        /// AddInput increments it once per bound value, giving mappedname1, mappedname2 and so on.
        /// </summary>
        private int mappedNameIndex = 0;
        private int commandType = CommandTypeText;
        /// <summary>
        /// Set at the start of every ExecuteReader call and read by RunQuery and ExecuteCommand, so
        /// it always reflects the current statement.
        /// </summary>
        private string tableName = null;

        public StatementExecutor() { }

        public void SetCommand(DatabaseInfo statement) {
            command = statement;
        }

        public int GetCommandType() {
            return commandType;
        }

        /// <summary>
        /// Clears the statement as a side effect, so a caller must set the type first and the
        /// statement afterwards.
        /// </summary>
        public void SetCommandType(int type) {
            commandType = type;
            command = null;
        }

        public void SetConnection(CacheConnection conn) { connection = conn; }

        /// <summary>
        /// Entry point. affected is a one-element out array: it is set to 0 first, to -1 for
        /// procedure calls read against the listing, and to a row count by the non-query and write
        /// paths. CREATE and DROP return an empty NonQueryResult without touching affected again.
        /// </summary>
        public DataReaderBase ExecuteReader(int behavior, RowList<BoundParameter> parameters, int[] affected) {
            EnsureOpen();
            connection.startTime = Clock.Now();
            // A read-only datasource still accepts a statement when SQL parsing is handled by the
            // connection or when it is SELECT, SHOW, DESCRIBE or DELETE. For example,
            // readonly=true with an INSERT and no SQL parsing is rejected.
            bool allowed = !connection.GetBoolProperty("readonly", false) || connection.ShouldParseSql() || command.GetSelect() != null || command.GetShow() != null || command.GetDescribe() != null || command.GetDelete() != null;
            if (!allowed) {
                throw ErrorFactory2.Create("ExecuteException", "The read-only datasource supports only SELECT queries.", new object[0]);
            }
            // Must run before RunQuery and ExecuteCommand, which read tableName instead of
            // recomputing it.
            tableName = ResolveTableName();
            affected[0] = 0;
            // Bitmask test, so a combined behavior such as 10 (SingleRow 8 plus SchemaOnly 2)
            // still counts as single-row.
            bool singleRow = (behavior & BehaviorSingleRow) != 0;
            if (command.GetCreateTable() != null) {
                ExecuteCreateTable();
                return new NonQueryResult();
            }
            if (command.GetDropTable() != null) {
                ExecuteDropTable();
                return new NonQueryResult();
            }
            // When SPResultsIncludeSchema is off, procedure results get their columns from the
            // procedure's output parameters instead of a table schema, and the affected count is
            // reported as -1.
            if (command.IsProcedureCall() && !OperationRegistry.ConnectionSettings.GetBool("SPResultsIncludeSchema", false)) {
                RowList<RowItem> rows = RunQuery(singleRow, behavior, parameters);
                affected[0] = -1;
                string procedureName = GetProcedureName();
                return new QueryDataReader(procedureName, GetProcedureOutputColumns(procedureName), rows, connection);
            }
            return ExecuteCommand(singleRow, behavior, parameters, affected);
        }

        /// <summary>
        /// Requires sys_tables.rsd to exist either as a file under the base path or inside the
        /// schema descriptor. Without SupportDDL, the script must also advertise a POST method, and
        /// the table must not already exist unless IF NOT EXISTS was given, in which case the call
        /// returns quietly. The script runs with operation 1, the same code RunQuery uses for
        /// inserts.
        /// </summary>
        private void ExecuteCreateTable() {
            string scriptName = "sys_tables.rsd";
            string scriptPath = StringUtil.CombinePath(connection.GetBasePath(), scriptName);
            if (!new SchemaFileReader(scriptPath).Exists() && !connection.GetSchemaDescriptor().Contains(scriptName)) {
                throw ErrorFactory2.Create("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.", new object[0]);
            }
            CreateTableSpec spec = command.GetCreateTable();
            AttributeMap input = new AttributeMap();
            input.Set("table", spec.TableName);
            input.Set("query", command.GetText());
            if (!OperationRegistry.ConnectionSettings.IsTrue("SupportDDL")) {
                // The first row returned for the script carries its info attributes, including the
                // allowed methods; the comparison lower-cases them so "POST" and "post" both pass.
                RowItem info = connection.GetTableRows(scriptName, true).Get(0);
                string methods = info.GetAttr("info:methods");
                if (methods == null || !methods.ToLower().Contains("post")) {
                    throw ErrorFactory2.Create("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.", new object[0]);
                }
                RowList<RowItem> existing = connection.GetSchemaRowsByType(SchemaObjectType.Tables, spec.TableName);
                if (existing.Size() > 0) {
                    if (spec.IfNotExists) {
                        return;
                    }
                    throw ErrorFactory2.Create("ExecuteException", "The table [{0}] already exists.", new object[] { spec.TableName });
                }
            }
            // A handler type registered under the script name takes precedence; otherwise the
            // connection runs the script itself.
            ICommandHandler handler = null;
            if (OperationRegistry.ProviderTypes != null && OperationRegistry.ProviderTypes.ContainsKey(scriptName)) {
                handler = (ICommandHandler)SafeCast.CreateInstance(OperationRegistry.ProviderTypes.Get(scriptName));
            }
            if (handler == null) {
                connection.ExecuteQuery(scriptName, input, 1, ExecuteMode.Paged);
            } else {
                connection.ExecuteHandler(handler, input, 1, ExecuteMode.Paged);
            }
        }

        /// <summary>
        /// Mirrors ExecuteCreateTable but requires a DELETE method and runs with operation 3, the
        /// delete code. A missing table throws unless IF EXISTS was given, which makes the call a
        /// quiet no-op.
        /// </summary>
        private void ExecuteDropTable() {
            string scriptName = "sys_tables.rsd";
            string scriptPath = StringUtil.CombinePath(connection.GetBasePath(), scriptName);
            if (!new SchemaFileReader(scriptPath).Exists() && !connection.GetSchemaDescriptor().Contains(scriptName)) {
                throw ErrorFactory2.Create("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.", new object[0]);
            }
            DropTableSpec spec = command.GetDropTable();
            AttributeMap input = new AttributeMap();
            input.Set("table", spec.TableName);
            input.Set("query", command.GetText());
            if (!OperationRegistry.ConnectionSettings.IsTrue("SupportDDL")) {
                RowItem info = connection.GetTableRows(scriptName, true).Get(0);
                string methods = info.GetAttr("info:methods");
                if (methods == null || !methods.ToLower().Contains("delete")) {
                    throw ErrorFactory2.Create("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.", new object[0]);
                }
                RowList<RowItem> existing = connection.GetSchemaRowsByType(SchemaObjectType.Tables, spec.TableName);
                if (existing.Size() <= 0) {
                    if (spec.IfExists) {
                        return;
                    }
                    throw ErrorFactory2.Create("ExecuteException", "The table [{0}] does not exist.", new object[] { spec.TableName });
                }
            }
            ICommandHandler handler = null;
            if (OperationRegistry.ProviderTypes != null && OperationRegistry.ProviderTypes.ContainsKey(scriptName)) {
                handler = (ICommandHandler)SafeCast.CreateInstance(OperationRegistry.ProviderTypes.Get(scriptName));
            }
            if (handler == null) {
                connection.ExecuteQuery(scriptName, input, 3, ExecuteMode.Paged);
            } else {
                connection.ExecuteHandler(handler, input, 3, ExecuteMode.Paged);
            }
        }

        /// <summary>
        /// Builds the input map for the current statement, picks the script or handler, runs it and
        /// returns the rows. Operation codes follow the statement kind: 0 for SELECT and other read
        /// kinds, 1 for inserts, 2 for updates, 3 for deletes and 4 for EXEC.
        /// </summary>
        private RowList<RowItem> RunQuery(bool singleRow, int behavior, RowList<BoundParameter> parameters) {
            CacheConnection conn = connection;
            // Restarts mapped input names at mappedname1 for every query, because the input map
            // below is also new for every query.
            mappedNameIndex = 1;
            // Cleared before execution so the paging state saved below belongs only to this query.
            conn.ClearNextPage();
            ExecuteMode mode = ExecuteMode.Paged;
            string name = commandType == CommandTypeStoredProcedure ? GetProcedureName() : tableName;
            // A deleted-table name is reduced to its base name so the base table's schema file is
            // looked up.
            if (SchemaHelper.IsDeletedTable(name)) {
                name = SchemaHelper.StripTableSuffix(name);
            }
            // Only plain text statements without EXEC ask GetSchemaFileName for a table script;
            // isGeneric is a one-element out flag set by that call.
            bool lookupTable = commandType == CommandTypeText && command.GetExec() == null;
            bool[] isGeneric = new bool[1];
            string script = conn.GetSchemaFileName(name, lookupTable, isGeneric);
            RowList<RowItem> rows;
            AttributeMap input = new AttributeMap();
            int operation = 0;
            if (commandType != CommandTypeStoredProcedure && !command.IsProcedureCall()) {
                DatabaseInfo.StatementKind kind = command.GetKind();
                // Rejects statements the parser could not classify when they are run as plain text
                // rather than as a procedure.
                if (kind == DatabaseInfo.StatementKind.Unknown) {
                    throw ErrorFactory2.Create("ConnectionException", "Invalid statement for the command type specified.", new object[0]);
                }
                // A generic script serves many tables, so it is told which one through the Table
                // input.
                if (isGeneric[0]) {
                    input.Set("Table", name);
                }
                bool bindValues = true;
                if (kind == DatabaseInfo.StatementKind.Update) {
                    operation = 2;
                } else if (kind == DatabaseInfo.StatementKind.Insert || kind == DatabaseInfo.StatementKind.InsertSelect) {
                    operation = 1;
                } else if (kind == DatabaseInfo.StatementKind.Delete) {
                    operation = 3;
                } else if (kind == DatabaseInfo.StatementKind.Exec) {
                    operation = 4;
                } else if (kind == DatabaseInfo.StatementKind.BulkInsert) {
                    operation = 1;
                    bindValues = false;
                } else if (kind == DatabaseInfo.StatementKind.BulkDelete) {
                    operation = 3;
                    bindValues = false;
                }
                if (command.Target != null && bindValues) {
                    BindStatementValues(input, command.Target, parameters, operation);
                }
            } else {
                // Turns EXEC arguments into named parameters and replaces the caller's list with
                // them. A leading @ is dropped, and an argument that is itself a parameter
                // reference takes the caller's bound value. For example, EXEC p @a = @x with x
                // bound to 5 yields a parameter named a with value 5; an unbound reference throws.
                if (command.GetExec() != null) {
                    RowList<BoundParameter> execParameters = new RowList<BoundParameter>();
                    using (ColumnEnumerator<ColumnDef> columns = command.GetExec().Columns.Enumerate()) {
                        while (columns.MoveNext()) {
                            ColumnDef column = columns.Current;
                            string paramName = column.Name;
                            object value = column.Value.Text;
                            if (paramName.StartsWith("@")) {
                                paramName = TextUtil.Substring(paramName, 1);
                            }
                            if (column.Value.IsParameter()) {
                                BoundParameter bound = ParameterResolver.Find(parameters, column.Value.Text);
                                if (bound == null) {
                                    throw ErrorFactory2.Create("CommandException", "Unable to bind the parameter: {0}.", new object[] { column.Value.Text });
                                }
                                value = bound.Value;
                            }
                            execParameters.Add(new BoundParameter(paramName, value));
                        }
                    }
                    parameters = execParameters;
                }
                // The procedure listing is used only to rename positional parameters.
                RowList<RowItem> procedureParameters = connection.GetProcedureListing(name);
                using (ColumnEnumerator<BoundParameter> items = parameters.Enumerate()) {
                    while (items.MoveNext()) {
                        BoundParameter parameter = items.Current;
                        string paramName = parameter.Name;
                        if (paramName == null || paramName.Length == 0) {
                            continue;
                        }
                        if (paramName.StartsWith("@")) {
                            paramName = TextUtil.Substring(paramName, 1);
                        }
                        // Names starting with a digit from 1 to 9 are positional and index the
                        // listing from zero. For example, "1" with a three-row listing is renamed
                        // to the second row's info:name. Indexes at or past the listing size, and
                        // names such as "1a" that fail int.Parse, keep their original name. The
                        // rename changes the parameter object in place.
                        if (paramName.Length > 0 && paramName[0] >= '1' && paramName[0] <= '9') {
                            try {
                                int index = int.Parse(paramName);
                                if (index < procedureParameters.Size()) {
                                    parameter.Name = procedureParameters.Get(index).GetAttr("info:name");
                                }
                            } catch (Exception) {
                            }
                        }
                    }
                }
                // Procedure inputs are the parameters alone, keyed by their possibly renamed
                // names.
                input = BuildParameterMap(parameters);
            }
            // Stored-procedure commands are sent to sys_call.rsd whenever it exists as a file or
            // in the schema descriptor, overriding the script found earlier.
            if (commandType == CommandTypeStoredProcedure) {
                string callScript = "sys_call.rsd";
                if (StringUtil.FileExists(StringUtil.CombinePath(conn.GetBasePath(), callScript)) || conn.GetSchemaDescriptor().Contains(callScript)) {
                    script = StringUtil.CombinePath(conn.GetBasePath(), callScript);
                }
            }
            // A disposed connection yields an empty result without running anything.
            if (connection.isDisposed) {
                return new RowList<RowItem>();
            }
            ICommandHandler handler = null;
            if (OperationRegistry.ProviderTypes != null && OperationRegistry.ProviderTypes.ContainsKey(script)) {
                handler = (ICommandHandler)SafeCast.CreateInstance(OperationRegistry.ProviderTypes.Get(script));
            }
            if (handler == null) {
                rows = conn.ExecuteQuery(script, input, operation, mode);
            } else {
                rows = conn.ExecuteHandler(handler, input, operation, mode);
            }
            // Paging state is saved only for reads (operation 0) and EXEC (operation 4) that
            // returned rows; the last row of the page is the one passed on.
            if (rows.Size() > 0 && mode != ExecuteMode.None && (operation == 0 || operation == 4)) {
                RowItem last = rows.Get(rows.Size() - 1);
                conn.SavePageState(last, input, script, conn.queryContext);
            }
            conn.LogPage(behavior, rows.Size());
            // Trimming to a single row happens after the paging state and page log use the full
            // page, so both still see every returned row.
            if (singleRow && rows.Size() > 1) {
                RowList<RowItem> first = new RowList<RowItem>();
                first.Add(rows.Get(0));
                rows = first;
            }
            return rows;
        }

        /// <summary>
        /// Parameters with no name or a null value are left out; each remaining value is turned
        /// into text with the connection's culture.
        /// </summary>
        private AttributeMap BuildParameterMap(RowList<BoundParameter> parameters) {
            AttributeMap map = new AttributeMap();
            for (int i = 0; i < parameters.Size(); i++) {
                BoundParameter parameter = parameters.Get(i);
                if (parameter.Name != null && parameter.Value != null) {
                    map.Set(parameter.Name, StringUtil.Format(parameter.Value, connection.GetCulture()));
                }
            }
            return map;
        }

        /// <summary>
        /// Fills input with values from the statement's column list and WHERE clause. Statements
        /// fed by a source query, such as INSERT ... SELECT, bind nothing here. Column schemas are
        /// keyed by lower-cased table name for the target table and each join, and a failure while
        /// loading them is ignored only under flexibleschema.
        /// </summary>
        private void BindStatementValues(AttributeMap input, QueryBase query, RowList<BoundParameter> parameters, int operation) {
            CommandSpec commandSource = query as CommandSpec;
            FunctionSource functionSource = query as FunctionSource;
            ProcedureSource procedureSource = query as ProcedureSource;
            bool hasCommandSource = commandSource != null && commandSource.GetSourceQuery() != null;
            bool hasFunctionSource = functionSource != null && functionSource.GetSourceQuery() != null;
            bool hasProcedureSource = procedureSource != null && procedureSource.GetSourceQuery() != null;
            if (hasCommandSource || hasFunctionSource || hasProcedureSource) {
                return;
            }
            EntityMap<string, RowList<RowItem>> columnSchemas = new EntityMap<string, RowList<RowItem>>();
            EntityMap<string, RowList<RowItem>> pseudoColumns = new EntityMap<string, RowList<RowItem>>();
            bool flexibleSchema = OperationRegistry.ConnectionSettings.IsTrue("flexibleschema");
            bool schemaInOperations = OperationRegistry.ConnectionSettings.IsTrue("getschemainops");
            // With getschemainops set, no schemas are loaded, so later lookups into columnSchemas
            // find nothing for any table.
            if (!schemaInOperations) {
                try {
                    columnSchemas.Put(query.TableName.ToLower(), connection.GetColumnSchemaCore(query.TableName, MetadataQuery.SchemaFlags.None, false, false));
                    pseudoColumns.Put(query.TableName.ToLower(), connection.GetPseudoColumnRows(query.TableName));
                    if (query.Joins.Size() > 0) {
                        using (ColumnEnumerator<ColumnSpec> joins = query.Joins.Enumerate()) {
                            while (joins.MoveNext()) {
                                ColumnSpec join = joins.Current;
                                columnSchemas.Put(join.TableName.ToLower(), connection.GetColumnSchemaCore(join.TableName, MetadataQuery.SchemaFlags.None, false, false));
                                pseudoColumns.Put(join.TableName.ToLower(), connection.GetPseudoColumnRows(join.TableName));
                            }
                        }
                    }
                } catch (Exception) {
                    if (!flexibleSchema) {
                        throw;
                    }
                }
            }
            // Column values are bound for every operation except 0, so a SELECT's column list
            // never becomes input. Only columns with value text and no flags are bound, and
            // allowMultiple is true, so a column named twice builds a list of values.
            if (query.Columns != null && operation != 0) {
                using (ColumnEnumerator<ColumnDef> columns = query.Columns.Enumerate()) {
                    while (columns.MoveNext()) {
                        ColumnDef column = columns.Current;
                        // Updates check each assigned column against the target table's schema
                        // before binding it, unless flexibleschema is set.
                        if (operation == 2 && !flexibleSchema) {
                            CheckColumnWritable(column, columnSchemas.Get(query.TableName.ToLower()));
                        }
                        if (column.Value.Text != null && column.Flags == ColumnFlags.None) {
                            BindColumnValue(input, column.Name, false, column.Value, parameters, columnSchemas, pseudoColumns, true);
                        }
                    }
                }
            }
            ConfigStore settings = OperationRegistry.ConnectionSettings;
            string withoutKeySetting = "AllowUpdateWithoutKey";
            bool allowWithoutKey = settings.IsTrue(withoutKeySetting);
            if (query.Where != null) {
                if (operation == 2 || operation == 3) {
                    string nonKeySetting = "AllowNonKeyColumnInWhereClause";
                    // Only key columns from the WHERE clause are bound when
                    // AllowNonKeyColumnInWhereClause is empty or not true. For example, with the
                    // setting unset, WHERE Id = 1 AND Name = 'x' binds only Id if Id is the key.
                    bool keyColumnsOnly = settings.GetString(nonKeySetting).Equals("") || !settings.IsTrue(nonKeySetting);
                    // Collects each distinct key column named in the filter, lower-cased, so
                    // repeating a key does not count it twice.
                    EntityMap<string, int> usedKeys = new EntityMap<string, int>();
                    BindFilter(input, query.Where, parameters, columnSchemas, pseudoColumns, keyColumnsOnly, usedKeys);
                    if (!flexibleSchema) {
                        RowList<RowItem> schema = columnSchemas.Get(query.TableName.ToLower());
                        int keyCount = 0;
                        using (ColumnEnumerator<RowItem> rows = schema.Enumerate()) {
                            while (rows.MoveNext()) {
                                RowItem row = rows.Current;
                                if (StringUtil.ParseBool(row.GetAttr("IsKey"), false)) {
                                    keyCount++;
                                }
                            }
                        }
                        // Unless AllowUpdateWithoutKey is set, an UPDATE or DELETE must name every
                        // key column. For example, keys Id and Region with WHERE Id = 1 gives 1
                        // used against 2 total and throws; a table with no key columns gives 0
                        // used and always throws.
                        if (!allowWithoutKey && !(usedKeys.Size() != 0 && usedKeys.Size() == keyCount)) {
                            throw ErrorFactory.CreateException(405);
                        }
                    }
                } else {
                    // Other operations bind WHERE comparisons without key restrictions or key
                    // counting.
                    BindFilter(input, query.Where, parameters, columnSchemas, pseudoColumns);
                }
            } else {
                // An UPDATE or DELETE with no WHERE clause needs AllowUpdateWithoutKey.
                if (!allowWithoutKey && (operation == 2 || operation == 3)) {
                    throw ErrorFactory.CreateException(405);
                }
            }
        }

        /// <summary>
        /// Finds the first schema row whose ColumnName matches case-insensitively and throws if it
        /// is marked read-only, unless allowreadonlycolumnsinupdate is set. A missing or empty
        /// ISREADONLY counts as writable, and a column absent from the schema passes.
        /// </summary>
        private void CheckColumnWritable(ColumnDef column, RowList<RowItem> schema) {
            bool allowReadOnly = connection.GetBoolProperty("allowreadonlycolumnsinupdate", false);
            using (ColumnEnumerator<RowItem> rows = schema.Enumerate()) {
                while (rows.MoveNext()) {
                    RowItem row = rows.Current;
                    string columnName = row.GetAttr("ColumnName");
                    string readOnlyValue = row.GetAttr("ISREADONLY");
                    bool readOnly = false;
                    if (readOnlyValue != null && readOnlyValue.Length > 0) {
                        readOnly = BoolParser.Parse(readOnlyValue);
                    }
                    if (StringUtil.EqualsIgnoreCase(column.Name, columnName)) {
                        if (readOnly && !allowReadOnly) {
                            throw ErrorFactory2.Create("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new object[] { column.Name });
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Binds a filter without key tracking or the key-only restriction.
        /// </summary>
        private void BindFilter(AttributeMap input, FilterExpression filter, RowList<BoundParameter> parameters, EntityMap<string, RowList<RowItem>> columnSchemas, EntityMap<string, RowList<RowItem>> pseudoColumns) {
            BindFilter(input, filter, parameters, columnSchemas, pseudoColumns, false, null);
        }

        /// <summary>
        /// Walks the filter tree recursively. Any node that is not a comparison is treated as a
        /// composite and both sides are visited, so every leaf of an AND or OR tree can add input.
        /// A comparison is bound only when its left side is a column and it has no subquery; the
        /// right side supplies the value.
        /// </summary>
        private void BindFilter(AttributeMap input, FilterExpression filter, RowList<BoundParameter> parameters, EntityMap<string, RowList<RowItem>> columnSchemas, EntityMap<string, RowList<RowItem>> pseudoColumns, bool keyColumnsOnly, EntityMap<string, int> usedKeys) {
            bool flexibleSchema = OperationRegistry.ConnectionSettings.IsTrue("flexibleschema");
            ComparisonFilter comparison = filter as ComparisonFilter;
            if (comparison == null) {
                CompositeCondition composite = (CompositeCondition)filter;
                BindFilter(input, composite.Left, parameters, columnSchemas, pseudoColumns, keyColumnsOnly, usedKeys);
                BindFilter(input, composite.Right, parameters, columnSchemas, pseudoColumns, keyColumnsOnly, usedKeys);
                return;
            }
            if (comparison.Left.Kind != ConstantKind.Column || comparison.SubQuery != null) {
                return;
            }
            // A parameter on the left is replaced in the filter tree by a constant typed from its
            // bound value: null, number, boolean, or otherwise a quoted string. The replacement
            // changes the statement object, so a later pass over the same filter sees the
            // constant.
            if (comparison.Left.IsParameter()) {
                BoundParameter bound = FindParameter(parameters, comparison.Left.Text);
                if (bound == null) {
                    throw ErrorFactory2.Create("CommandException", "Unable to bind the parameter: {0}.", new object[] { comparison.Left.Text });
                }
                if (bound.Value == null) {
                    comparison.Left = ConstantSpec.Null;
                } else if (ParameterResolver.IsNumeric(bound.Value)) {
                    comparison.Left = new ConstantSpec(string.Concat(bound.Value), ConstantKind.Number);
                } else if (bound.Value is bool) {
                    comparison.Left = new ConstantSpec(string.Concat(bound.Value), ConstantKind.Boolean);
                } else {
                    comparison.Left = new ConstantSpec(string.Concat(bound.Value), true, ConstantKind.String);
                }
            }
            // Key tracking always checks the statement target's schema, even for qualified columns
            // from joins. A match that is a key column is recorded; with keyColumnsOnly, a
            // comparison on a non-key or unknown column is not bound.
            if (!flexibleSchema && usedKeys != null) {
                RowList<RowItem> schema = columnSchemas.Get(command.Target.TableName.ToLower());
                bool isKey = false;
                using (ColumnEnumerator<RowItem> rows = schema.Enumerate()) {
                    while (rows.MoveNext()) {
                        RowItem row = rows.Current;
                        string columnName = SchemaHelper.GetColumnName(row);
                        if (comparison.Left.Equals(columnName)) {
                            isKey = SchemaHelper.IsKeyColumn(row);
                            if (isKey) {
                                usedKeys.Put(columnName.ToLower(), 1);
                            }
                            break;
                        }
                    }
                }
                if (keyColumnsOnly && !isKey) {
                    return;
                }
            }
            if (comparison.Left.Kind == ConstantKind.Column) {
                // allowMultiple is false here, so a column compared twice in the filter keeps only
                // its later value unless mapped input gives each comparison its own key.
                BindColumnValue(input, comparison.Left.Text, comparison.Left.IsQuoted, comparison.Right, parameters, columnSchemas, pseudoColumns, false);
            }
        }

        /// <summary>
        /// Resolves which table's schema applies, validates the column against it unless
        /// flexibleschema is set, picks the input name, and adds the value through AddInput.
        /// </summary>
        private void BindColumnValue(AttributeMap input, string columnName, bool quoted, ConstantSpec value, RowList<BoundParameter> parameters, EntityMap<string, RowList<RowItem>> columnSchemas, EntityMap<string, RowList<RowItem>> pseudoColumnMap, bool allowMultiple) {
            string table = command.Target.TableName.ToLower();
            bool flexibleSchema = OperationRegistry.ConnectionSettings.IsTrue("flexibleschema");
            RowList<RowItem> schema = null;
            RowList<RowItem> pseudoColumns = null;
            if (!flexibleSchema) {
                schema = columnSchemas.Get(table);
                pseudoColumns = pseudoColumnMap.Get(table);
                // A dotted name either keeps only its part before the dot, when quoted and
                // SupportHierarchyColumns is on ("addr.city" becomes "addr"), or treats that part
                // as a table or alias. For example, "o.Total" with alias o for Orders switches to
                // the orders schema, while the column name itself keeps its dotted form.
                int dot = columnName.IndexOf('.');
                if (dot > -1) {
                    if (quoted && OperationRegistry.ConnectionSettings.GetBool("SupportHierarchyColumns", false)) {
                        columnName = columnName.ToLower().Substring(0, dot);
                    } else {
                        table = columnName.ToLower().Substring(0, dot);
                        NodeEnumerator aliases = command.Target.Aliases.EnumerateKeys();
                        while (aliases.MoveNext()) {
                            string alias = (string)aliases.GetCurrent();
                            if (TextUtil.EqualsIgnoreCase(alias, table)) {
                                string aliasedTable = command.Target.Aliases.Lookup(alias);
                                table = aliasedTable.ToLower();
                                break;
                            }
                        }
                        schema = columnSchemas.Get(table);
                        pseudoColumns = pseudoColumnMap.Get(table);
                    }
                }
                SchemaHelper.ValidateRequestedColumns(columnName, schema, pseudoColumns, table);
            }
            string inputName = columnName;
            // With UseInternalName, the column is matched, ignoring any # suffix, against the
            // schema that includes internal columns, and its InternalColumnName becomes the input
            // key; an empty or missing internal name falls back to the column name.
            if (OperationRegistry.ConnectionSettings.IsTrue("UseInternalName")) {
                RowList<RowItem> columns = connection.GetColumnSchema(table, MetadataQuery.SchemaFlags.IncludeInternal);
                string baseName = StripColumnSuffix(columnName);
                using (ColumnEnumerator<RowItem> rows = columns.Enumerate()) {
                    while (rows.MoveNext()) {
                        RowItem row = rows.Current;
                        if (StringUtil.EqualsIgnoreCase(baseName, SchemaHelper.GetColumnName(row))) {
                            inputName = row.GetAttr("InternalColumnName");
                            if (inputName == null || inputName.Length == 0) {
                                inputName = columnName;
                            }
                            break;
                        }
                    }
                }
            }
            if (value.IsParameter()) {
                BoundParameter bound = FindParameter(parameters, value.Text);
                // A parameter value is added only when found and non-null, and only if input has
                // no entry under the plain column name yet, so the first binding for that name is
                // kept.
                if (bound != null && bound.Value != null && !input.ContainsKey(columnName)) {
                    AddInput(input, inputName, StringUtil.Format(bound.Value, connection.GetCulture()), allowMultiple);
                }
            } else if (value.Kind != ConstantKind.Null) {
                if (!flexibleSchema) {
                    value.Text = NormalizeNumber(schema, columnName, value.Text);
                }
                AddInput(input, inputName, value.Text, allowMultiple);
            }
        }

        /// <summary>
        /// For columns whose SystemDataType is double or decimal, the literal is parsed with the
        /// current thread culture and reformatted with the connection's culture. Text that fails to
        /// parse, other types, empty text and a missing or empty schema all return the text
        /// unchanged.
        /// </summary>
        private string NormalizeNumber(RowList<RowItem> schema, string columnName, string text) {
            if (text == null || text.Length == 0 || schema == null || schema.Size() <= 0) {
                return text;
            }
            string dataType = GetColumnAttribute(schema, columnName, "SystemDataType");
            string result = text;
            if ("double".Equals(dataType)) {
                try {
                    double number = double.Parse(result);
                    result = StringUtil.Format(number, connection.GetCulture());
                } catch (Exception) {
                }
            } else if ("decimal".Equals(dataType)) {
                try {
                    decimal number = decimal.Parse(result);
                    result = StringUtil.Format(number, connection.GetCulture());
                } catch (Exception) {
                }
            }
            return result;
        }

        /// <summary>
        /// Matches on the part after the first dot, so "o.Total" looks up Total,
        /// case-insensitively. Returns the attribute of the first matching row, which can be null
        /// when the row lacks it; no match or any exception returns an empty string.
        /// </summary>
        private string GetColumnAttribute(RowList<RowItem> schema, string columnName, string attribute) {
            try {
                int dot = columnName.IndexOf('.');
                if (dot > -1) {
                    columnName = TextUtil.Substring(columnName, dot + 1);
                }
                using (ColumnEnumerator<RowItem> rows = schema.Enumerate()) {
                    while (rows.MoveNext()) {
                        RowItem row = rows.Current;
                        string name = SchemaHelper.GetColumnName(row);
                        if (TextUtil.EqualsIgnoreCase(columnName, name)) {
                            return row.GetAttr(attribute);
                        }
                    }
                }
            } catch (Exception) {
            }
            return "";
        }

        /// <summary>
        /// Stores one value under the column's key, dropping any # suffix unless flexibleschema is
        /// set. With UseMappedInput each value gets a fresh key. For example, with mappedNameIndex
        /// 1 and column Name, input gains map:mappedname1 = Name and mappedname1 = value, and the
        /// index becomes 2, so the list-merging branch below never sees an existing key.
        /// </summary>
        private void AddInput(AttributeMap input, string columnName, string value, bool allowMultiple) {
            string key = OperationRegistry.ConnectionSettings.IsTrue("flexibleschema") ? columnName : StripColumnSuffix(columnName);
            bool useMappedInput = OperationRegistry.ConnectionSettings.IsTrue("UseMappedInput");
            if (useMappedInput) {
                input.Set("map:mappedname" + mappedNameIndex, key);
                key = "mappedname" + mappedNameIndex;
                mappedNameIndex++;
            }
            // With allowMultiple, the second value for a key turns the single string into a
            // two-item list and later values are appended. Without it, the newest value replaces
            // the old one.
            if (input.ContainsKey(key) && allowMultiple) {
                object existing = input.Get(key);
                if (existing is RowList<string>) {
                    ((RowList<string>)existing).Add(value);
                } else {
                    string firstValue = (string)existing;
                    input.Remove(key);
                    RowList<string> values = new RowList<string>();
                    values.Add(firstValue);
                    values.Add(value);
                    input.Set(key, values);
                }
            } else {
                input.Set(key, value);
            }
        }

        /// <summary>
        /// Keeps the text before the first #, so "Name#2" becomes "Name"; names without # are
        /// returned as they are.
        /// </summary>
        private string StripColumnSuffix(string columnName) {
            if (columnName.Contains("#")) {
                return TextUtil.Substring(columnName, 0, columnName.IndexOf('#'));
            }
            return columnName;
        }

        private BoundParameter FindParameter(RowList<BoundParameter> parameters, string name) {
            return ParameterResolver.Find(parameters, name);
        }

        /// <summary>
        /// Decides whether ExecuteCommand takes its schema-building path. An offline connection
        /// says no. ResultsIncludeSchema unset, empty or "false" says yes. Otherwise it needs a
        /// target: with an empty table name only identity queries or the "columnsonly" setting
        /// qualify, reuse of the last result qualifies, and any other table qualifies only when it
        /// resolves to a virtual table.
        /// </summary>
        public bool ShouldReturnSchema() {
            if (connection.IsOffline()) {
                return false;
            }
            string includeSchema = OperationRegistry.ConnectionSettings.GetString("ResultsIncludeSchema");
            if (StringUtil.IsEmpty(includeSchema) || includeSchema.ToLower().Equals("false")) {
                return true;
            }
            if (command.Target == null) {
                return false;
            }
            if (command.Target.TableName.Equals("")) {
                // Looks only at the first selected column, so SELECT SCOPE_IDENTITY() or _LAST_
                // counts as an identity query whatever follows it.
                bool identityQuery = command.GetSelect() != null && (command.GetSelect().Columns.Get(0).Name.ToUpper().Equals("SCOPE_IDENTITY") || command.GetSelect().Columns.Get(0).Name.ToUpper().Equals("_LAST_"));
                return identityQuery || includeSchema.ToLower().Equals("columnsonly");
            }
            if (command.GetSelect() != null && command.GetSelect().UseLastResult) {
                return true;
            }
            TableKind kind = SchemaHelper.ResolveTableSource(connection.GetBasePath(), connection.GetSchemaDescriptor(), command.Target.TableName);
            return kind == TableKind.Virtual;
        }

        public bool ShouldProcessStatements() {
            // Defaults to true when RequiresStatementProcessing is not configured.
            return OperationRegistry.ConnectionSettings.GetBool("RequiresStatementProcessing", true);
        }

        /// <summary>
        /// Chooses among three paths. Without schema return, it runs the query directly, or for a
        /// schema-only SELECT returns only schemas. For SELECT or DELETE with schema return, it
        /// builds schemas and may reuse last results. For every other statement it runs the write,
        /// records the results and reports an affected count.
        /// </summary>
        private DataReaderBase ExecuteCommand(bool singleRow, int behavior, RowList<BoundParameter> parameters, int[] affected) {
            DataReaderBase reader = null;
            RowList<RowItem> rows;
            if (!ShouldReturnSchema()) {
                // A schema-only SELECT returns no rows but carries the schemas of the main table
                // and each joined table for the reader to describe.
                if (behavior == BehaviorSchemaOnly && command.GetSelect() != null) {
                    EntityMap<string, RowList<RowItem>> schemas = new EntityMap<string, RowList<RowItem>>();
                    if (tableName != null && tableName.Length > 0) {
                        schemas.Put(tableName.ToLower(), connection.GetColumnSchemaMode(tableName, 0));
                        if (command.GetSelect() != null && command.GetSelect().Joins.Size() > 0) {
                            using (ColumnEnumerator<ColumnSpec> joins = command.GetSelect().Joins.Enumerate()) {
                                while (joins.MoveNext()) {
                                    ColumnSpec join = joins.Current;
                                    schemas.Put(join.TableName.ToLower(), connection.GetColumnSchemaMode(join.TableName, 0));
                                }
                            }
                        }
                    }
                    return new ScriptDataReader(new RowList<RowItem>(), schemas, command.Target, connection);
                }
                rows = RunQuery(singleRow, behavior, parameters);
                // The script marks a non-query result with @isnonquery on its first row and
                // reports the count in affectedrows; those rows are kept as the table's last
                // results.
                if (rows.Size() > 0 && rows.Get(0).GetAttr("@isnonquery") != null) {
                    connection.SetLastResults(tableName, rows);
                    affected[0] = BoolParser.ParseInt(rows.Get(0).GetAttr("affectedrows"));
                    reader = new NonQueryResult(affected[0]);
                } else {
                    if (behavior == BehaviorSchemaOnly) {
                        // A schema-only request keeps just the leading schema rows of the result.
                        rows = KeepSchemaRows(rows);
                    }
                    reader = new ResultReader(rows, command, connection);
                    // The page state saved by RunQuery is handed to the reader so it can fetch
                    // later pages.
                    reader.PageState = connection.nextPageState;
                }
            } else if (command.GetSelect() != null || command.GetDelete() != null) {
                RowList<RowItem> schema = new RowList<RowItem>();
                rows = new RowList<RowItem>();
                EntityMap<string, RowList<RowItem>> schemas = new EntityMap<string, RowList<RowItem>>();
                if (tableName != null && tableName.Length > 0) {
                    schema = connection.GetColumnSchemaMode(tableName, 0);
                    schemas.Put(tableName.ToLower(), schema);
                    if (command.GetSelect() != null && command.GetSelect().Joins.Size() > 0) {
                        using (ColumnEnumerator<ColumnSpec> joins = command.GetSelect().Joins.Enumerate()) {
                            while (joins.MoveNext()) {
                                ColumnSpec join = joins.Current;
                                schemas.Put(join.TableName.ToLower(), connection.GetColumnSchemaMode(join.TableName, 0));
                            }
                        }
                    }
                }
                // SELECT SCOPE_IDENTITY() with no table reads the last stored results directly;
                // with none stored, it returns an empty non-query result.
                if (tableName.Equals("") && command.GetSelect() != null && command.GetSelect().Columns.Size() == 1 && command.GetSelect().Columns.Get(0) is FunctionCall && command.GetSelect().Columns.Get(0).Name.ToUpper().Equals("SCOPE_IDENTITY")) {
                    rows = connection.GetLastResultsRaw();
                    if (rows == null) {
                        return new NonQueryResult();
                    }
                } else if (command.GetDelete() != null) {
                    rows = RunQuery(singleRow, behavior, parameters);
                    DeleteStatement delete = command.GetDelete();
                    if (rows.Size() > 0) {
                        string deleteBy = rows.Get(0).GetAttr("DELETEBY");
                        if (deleteBy != null && deleteBy.Length > 0) {
                            string[] names = StringUtil.Split(deleteBy, true, ',');
                            foreach (string name in names) {
                                delete.Columns.Add(new ColumnDef(name));
                            }
                        }
                    }
                } else if (!(behavior == BehaviorSchemaOnly && schema.Size() != 0)) {
                    // For SELECT * with numeric constants among the select items, each constant is
                    // a 1-based column position in the schema. For example, with three columns, 2
                    // names the second column; 0 or 4 throws the out-of-range error.
                    if (command.GetSelect() != null && command.GetSelect().Columns.Size() == 1) {
                        ColumnDef firstColumn = command.GetSelect().Columns.Get(0);
                        if (firstColumn.Name != null && firstColumn.Name.Equals("*")) {
                            using (ColumnEnumerator<SelectItem> items = command.GetSelect().SelectItems.Enumerate()) {
                                while (items.MoveNext()) {
                                    SelectItem item = items.Current;
                                    if (item.Constant != null && item.Constant.Kind == ConstantKind.Number) {
                                        int index = StringUtil.ParseInt(item.Constant.Text, 0);
                                        if (index > 0 && index <= schema.Size()) {
                                            item.ColumnName = schema.Get(index - 1).GetAttr("columnname");
                                        } else {
                                            throw ErrorFactory2.Create("ExecuteException", "Index out of range: The index must be between 1 and {0}.", new object[] { schema.Size() });
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Reuses the rows stored by the previous write. If any selected column is
                    // missing from the first stored row, reuse is switched off and the query
                    // reruns with a WHERE clause built from that row's key values.
                    if (command.GetSelect().UseLastResult) {
                        rows = connection.GetLastResults(tableName);
                        if (rows != null && rows.Size() > 0) {
                            bool missingColumn = false;
                            RowItem firstRow = rows.Get(0);
                            using (ColumnEnumerator<ColumnDef> columns = command.GetSelect().Columns.Enumerate()) {
                                while (columns.MoveNext()) {
                                    ColumnDef column = columns.Current;
                                    if (firstRow.GetAttr(column.Name) == null) {
                                        missingColumn = true;
                                        break;
                                    }
                                }
                            }
                            if (missingColumn) {
                                command.GetSelect().UseLastResult = false;
                                DatabaseInfo lookup = BuildKeyLookup(tableName, schema, firstRow);
                                command.GetSelect().Where = lookup.GetSelect().Where;
                                rows = RunQuery(singleRow, behavior, parameters);
                            }
                        }
                    } else if (command.GetSelect().TableName.Equals("")) {
                        rows = new RowList<RowItem>();
                        RowItem row = TempRowFactory.CreateRow();
                        row.SetAttr("X", "X");
                        rows.Add(row);
                    } else {
                        rows = RunQuery(singleRow, behavior, parameters);
                    }
                }
                reader = new ScriptDataReader(rows, schemas, command.Target, connection);
                reader.PageState = connection.nextPageState;
            } else {
                rows = RunQuery(singleRow, behavior, parameters);
                if (connection.queryCache != null) {
                    connection.queryCache.Invalidate(tableName);
                }
                connection.SetLastResults(tableName, rows);
                affected[0] = 1;
                // For writes fed by a source query, the count instead comes from LastResultInfo
                // rows with Success = 1, falling back to 1 when the count cannot be parsed. The
                // interceptors are cleared again afterwards.
                bool hasSourceQuery = (command.GetInsert() != null && command.GetInsert().GetSourceQuery() != null)
                    || (command.GetUpdate() != null && command.GetUpdate().GetSourceQuery() != null)
                    || (command.GetUpsert() != null && command.GetUpsert().GetSourceQuery() != null)
                    || (command.GetMerge() != null && command.GetMerge().GetSourceQuery() != null);
                if (hasSourceQuery) {
                    ResultInterceptor[] interceptors = new ResultInterceptor[1];
                    interceptors[0] = new LastResultCapture(connection);
                    connection.engine.SetInterceptors(interceptors);
                    TempTableManager tables = new TempTableManager(connection.engine.GetStore());
                    RowItem[] counts = tables.SelectColumns("LastResultInfo", "Success = 1", "Count(*) AS count", false);
                    if (counts != null && counts.Length > 0) {
                        affected[0] = StringUtil.ParseInt(counts[0].GetAttr("count"), 1);
                    }
                    connection.engine.ClearInterceptors();
                }
                reader = new NonQueryResult(affected[0]);
            }
            return reader;
        }

        private RowList<RowItem> KeepSchemaRows(RowList<RowItem> rows) {
            RowList<RowItem> schemaRows = new RowList<RowItem>();
            using (ColumnEnumerator<RowItem> items = rows.Enumerate()) {
                while (items.MoveNext()) {
                    RowItem row = items.Current;
                    if (row.GetAttr("@isschema") == null) {
                        break;
                    }
                    schemaRows.Add(row);
                }
            }
            return schemaRows;
        }

        /// <summary>
        /// Builds a key lookup from one row. For table Orders with an integer key Id = 7 and a text
        /// key Code = O'B, it produces SELECT * FROM [Orders] WHERE [Id] = 7 AND [Code] = 'O''B'.
        /// Values are written bare only when the type is int or long and the text parses as a long;
        /// otherwise they are quoted. A schema with no key columns throws, and the text is parsed
        /// back into a statement.
        /// </summary>
        private DatabaseInfo BuildKeyLookup(string table, RowList<RowItem> schema, RowItem row) {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT * FROM [").Append(EscapeIdentifier(table)).Append("] WHERE ");
            bool first = true;
            using (ColumnEnumerator<RowItem> columns = schema.Enumerate()) {
                while (columns.MoveNext()) {
                    RowItem column = columns.Current;
                    if (!SchemaHelper.IsKeyColumn(column)) {
                        continue;
                    }
                    if (!first) {
                        sql.Append(" AND ");
                    }
                    string columnName = SchemaHelper.GetColumnName(column);
                    sql.Append("[").Append(EscapeIdentifier(columnName)).Append("] = ");
                    Type type = ParameterResolver.ResolveType(column.GetAttr("systemdatatype"));
                    string value = row.GetAttr(columnName);
                    long number;
                    if (type != null && (type == typeof(int) || type == typeof(long)) && long.TryParse(value, out number)) {
                        sql.Append(value);
                    } else {
                        sql.Append("'").Append(EscapeLiteral(value)).Append("'");
                    }
                    first = false;
                }
            }
            if (first) {
                throw ErrorFactory2.Create("ExecuteException", "Unable to retrieve the inserted keys for table '{0}', the data source does not support this functionality.", new object[] { table });
            }
            return DatabaseInfo.Parse(sql.ToString());
        }

        /// <summary>
        /// Doubles closing brackets so names stay inside [ ] quoting, turning "a]b" into "a]]b";
        /// null stays null.
        /// </summary>
        private static string EscapeIdentifier(string name) {
            return name == null ? null : name.Replace("]", "]]");
        }

        /// <summary>
        /// Doubles single quotes for a quoted SQL literal, turning O'B into O''B; null stays null.
        /// </summary>
        private static string EscapeLiteral(string value) {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds a string column for each parameter whose info:type is output, numbered from 0 in
        /// listing order. A trailing # is dropped from its name and a missing size becomes 2000. An
        /// output named * returns an empty list, discarding any columns already collected.
        /// </summary>
        private RowList<RowItem> GetProcedureOutputColumns(string procedureName) {
            RowList<RowItem> columns = new RowList<RowItem>();
            RowList<RowItem> listing = connection.GetProcedureListing(procedureName);
            int ordinal = 0;
            using (ColumnEnumerator<RowItem> items = listing.Enumerate()) {
                while (items.MoveNext()) {
                    RowItem item = items.Current;
                    string direction = item.GetAttr("info:type");
                    if (!TextUtil.EqualsIgnoreCase(direction, "output")) {
                        continue;
                    }
                    string name = item.GetAttr("info:name");
                    if (name.Equals("*")) {
                        return new RowList<RowItem>();
                    }
                    if (name.EndsWith("#")) {
                        name = TextUtil.Substring(name, 0, name.Length - 1);
                    }
                    string size = item.GetAttr("info:columnsize");
                    if (size == null || size.Length == 0) {
                        size = "2000";
                    }
                    columns.Add(SchemaHelper.BuildColumnRow(connection.GetCatalogName(), connection.GetSchemaName(), procedureName, name, size, ordinal++, "string", false, true, null, "", "", ""));
                }
            }
            return columns;
        }

        /// <summary>
        /// With SQL parsing on the connection, the statement target's name is used, or an empty
        /// string without a target. Otherwise plain text, EXEC and CALL statements use the target's
        /// name, and a stored-procedure command without EXEC or CALL gets an empty table name.
        /// </summary>
        private string ResolveTableName() {
            if (connection.ShouldParseSql()) {
                if (command.Target != null) {
                    return command.Target.TableName;
                }
                return "";
            }
            if (commandType == CommandTypeText || command.GetExec() != null) {
                return command.Target.TableName;
            }
            if (command.GetCall() != null) {
                return command.Target.TableName;
            }
            return "";
        }

        /// <summary>
        /// EXEC uses its target name, CALL its own name, and otherwise the raw command text is
        /// taken as the procedure name, as with the stored-procedure command type.
        /// </summary>
        private string GetProcedureName() {
            if (command.GetExec() != null) {
                return command.GetExec().TableName;
            }
            if (command.GetCall() != null) {
                return command.GetCall().GetName();
            }
            return command.GetText();
        }

        /// <summary>
        /// Checks that a connection is set before checking that it is open, so the two failures
        /// raise different errors.
        /// </summary>
        private void EnsureOpen() {
            if (connection == null) {
                throw ErrorFactory.CreateException(240);
            }
            if (!connection.IsOpen()) {
                throw ErrorFactory.CreateException(201);
            }
        }
    }
}
