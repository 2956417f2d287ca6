namespace DataProvider
{
    internal sealed class CsvSourceBinder : ProviderSelectStatement
    {
        /// <summary>
        /// Set during PrepareCache; the table that CreateResult creates and fills in the target.
        /// </summary>
        private TableRef targetTable;
        private string targetSource;
        /// <summary>
        /// Stays null unless the URL split yields two parts; CreateResult treats null or empty as
        /// "no export".
        /// </summary>
        private string targetScheme;
        private string targetLocation;

        protected internal override void PrepareCache()
        {
            SourceClause clause = Request.GetSourceClause();
            targetTable = clause.GetTable();
            targetSource = clause.GetSource();
            string url = targetSource;
            TableRef table = targetTable;
            if (NameUtil.IsNullOrEmpty(url))
            {
                url = table.GetCatalog();
            }
            if (NameUtil.IsNullOrEmpty(url))
            {
                url = table.GetSchema();
            }
            if (NameUtil.IsNullOrEmpty(url))
            {
                url = table.GetName();
            }
            string[] parts = SplitUrl(url);
            if (parts != null && parts.Length == 2)
            {
                targetScheme = parts[0];
                targetLocation = parts[1];
            }
            if (!NameUtil.IsNullOrEmpty(targetScheme))
            {
                SqlDialect2 dialect = SqlDialect2.ForName(ProviderBootstrap.Settings.GetString(ConfigKey.Dialect));
                Request = CommandText.Parse(dialect.BuildTableReference(clause.GetScope()));
            }
            base.PrepareCache();
        }

        protected internal override IRecordCursor CreateResult()
        {
            // The base query runs first in both cases; its cursor supplies both the column layout
            // and the rows.
            IRecordCursor source = base.CreateResult();
            if (NameUtil.IsNullOrEmpty(targetScheme))
            {
                return source;
            }
            Database target = OpenTarget(targetScheme, targetLocation);
            target.Open();
            ColumnInfo[] columns = source.GetColumns();
            // The target table is created from the source's column metadata before any insert is
            // prepared.
            CommandText create = CommandText.Parse(BuildCreateTable(targetTable, columns));
            target.Execute(new CommandRequest(create, 1), null, 0);
            CommandText insert = CommandText.Parse(BuildInsert(targetTable, columns));
            CommandRequest insertRequest = new CommandRequest(insert, 1);
            target.Prepare(insertRequest);
            // Parameters are built from the same columns array as the insert text, so parameter i
            // receives column i of each source row.
            QueryParameters parameters = BuildParameters(columns);
            int total = 0;
            while (source.MoveNext())
            {
                for (int index = 0; index < parameters.GetCount(); index++)
                {
                    parameters.GetAt(index).SetValue(source.GetValue(index));
                }
                IRecordCursor inserted = target.Execute(insertRequest, parameters, 0);
                // Each insert's affected-row count adds to the total, and only that total is
                // returned, not the exported rows.
                total += inserted.GetResultIndex();
            }
            target.Close();
            return new CacheResult(total);
        }

        /// <summary>
        /// Builds a CREATE statement whose column specs copy each source column's name, type, size,
        /// default and key flag; type and size become text through string.Concat, and a null
        /// default becomes "".
        /// </summary>
        private static string BuildCreateTable(TableRef table, ColumnInfo[] columns)
        {
            SqlDialect2 builder = SqlDialect2.CreateDefault();
            builder.ApplySelect(new CreateStatement((DialectOptions)null));
            builder.ApplyTableName(table);
            Collection<ColumnSpec> specs = new Collection<ColumnSpec>();
            foreach (ColumnInfo column in columns)
            {
                ColumnSpec spec = new ColumnSpec();
                spec.Name = column.GetName();
                spec.DataType = string.Concat(column.GetDataType());
                spec.Size = string.Concat(column.GetSize());
                spec.DefaultValue = column.GetDefault() ?? "";
                spec.IsKey = column.IsKey();
                specs.Add(spec);
            }
            builder.ApplyColumnSpecs(specs);
            return builder.GetStatement();
        }

        /// <summary>
        /// Builds an insert into the table with one "?" placeholder per column, in column order;
        /// the same mapping list is passed both as the value columns and as the unique columns.
        /// </summary>
        private static string BuildInsert(TableRef table, ColumnInfo[] columns)
        {
            SqlDialect2 builder = SqlDialect2.CreateDefault();
            builder.ApplyTableReference(new ExpressionNode((DialectOptions)null));
            builder.ApplyTableName(table);
            Collection<ColumnDefinition> values = new Collection<ColumnDefinition>();
            foreach (ColumnInfo column in columns)
            {
                values.Add(new SourceMapping(column.GetName(), new BindingExpression("?")));
            }
            builder.ApplyColumns(values);
            builder.ApplyUniqueColumns(values);
            return builder.GetStatement();
        }

        /// <summary>
        /// Parameters start with null values and carry each column's name and database type;
        /// CreateResult overwrites their values for every row.
        /// </summary>
        private static QueryParameters BuildParameters(ColumnInfo[] columns)
        {
            QueryParameters parameters = new QueryParameters();
            foreach (ColumnInfo column in columns)
            {
                parameters.Add(new QueryParameter(column.GetName(), column.GetDbType(), (object)null));
            }
            return parameters;
        }

        private static Database OpenTarget(string scheme, string location)
        {
            Database target;
            // Only the "csv" scheme opens a target; any other scheme throws a DataAccessException
            // naming it.
            if (ColumnDefinitionBuilder.Matches(scheme, "csv"))
            {
                target = new CsvDatabase(null);
            }
            else
            {
                throw new DataAccessException("", CacheErrors.Format("Invalid database URL: '{0}'", new object[] { scheme }));
            }
            MongoConnection connection = new PooledConnection("Data Export Provider");
            // The whole location is stored under "_connection" before it is parsed into key/value
            // pairs.
            connection.SetOption("_connection", location);
            ConnectionStringParser parser = new ConnectionStringParser(location);
            // Pairs are applied until the parser returns null; a parser exception also ends the
            // loop, keeping the options set so far.
            while (true)
            {
                try
                {
                    ConnectionStringPair pair = parser.Next();
                    if (pair == null)
                    {
                        break;
                    }
                    connection.SetOption(pair.Key, pair.Value);
                }
                catch (System.Exception)
                {
                    break;
                }
            }
            target.SetConnection(connection);
            return target;
        }

        /// <summary>
        /// Splits at the first "://", found in a lowercased copy, into scheme and remainder;
        /// returns null for a null URL or one without the separator.
        /// </summary>
        private static string[] SplitUrl(string url)
        {
            if (url != null)
            {
                string lower = url.ToLower();
                int index = lower.IndexOf("://");
                if (index > -1)
                {
                    string[] parts = new string[2];
                    parts[0] = ColumnDefinitionBuilder.Substring(url, 0, index);
                    parts[1] = ColumnDefinitionBuilder.Substring(url, index + 3, url.Length);
                    return parts;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Base command for statements that write data: it executes the request, records the
    /// affected-row count, removes the stale query-cache entry and, when the request carries a key
    /// source, reports per-row outcomes.
    /// </summary>
    internal class SelectCommand : StatementBase
    {
        /// <summary>
        /// Filled from the driver result's GetResultIndex and passed into the CacheResult that
        /// CreateResult returns.
        /// </summary>
        private int affectedRows = 0;

        protected internal override IRecordCursor CreateResult()
        {
            // Refused when the session's "readonly" setting is on, unless tracing is enabled.
            if (Session.GetBoolSetting("readonly", false) && !Session.IsTraceEnabled())
            {
                throw CacheErrors.Create("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]);
            }
            Database driver = Session.GetDriver();
            IRecordCursor result;
            // An existing reader is re-executed directly; otherwise the cache key is recomputed
            // first so that InvalidateQueryCache removes the entry for this statement's table.
            if (ActiveReader != null)
            {
                result = driver.Execute(ActiveReader, Arguments, Offset);
            }
            else
            {
                CacheKey = ComputeCacheKey();
                CommandRequest request = new CommandRequest(Request, ExecutionMode);
                result = driver.Execute(request, Arguments, Offset);
            }
            // A null result counts as zero affected rows and yields an empty row list.
            affectedRows = result == null ? 0 : result.GetResultIndex();
            InvalidateQueryCache();
            try
            {
                return new CacheResult(result == null ? new ItemList<IPropertyBag>() : ReadRows(result), affectedRows);
            }
            finally
            {
                // Closing is attempted even when reading rows fails, and any exception from Close
                // is discarded so it does not hide the returned result or the original error.
                try
                {
                    result.Close();
                }
                catch (System.Exception)
                {
                }
            }
        }

        protected internal override void PrepareCache()
        {
            ApplyDateFormat();
            if (ApplyRules())
            {
                CacheKey = ComputeCacheKey();
            }
        }

        protected internal override void ValidateQuery()
        {
            base.ValidateQuery();
        }

        /// <summary>
        /// After base processing, rows of the session's "LastResultInfo" table are tagged with
        /// batch, operation and message when the request carries a key source; the result is then
        /// copied into a CommandContext that is stored as the session's event sink, where
        /// ExecutionCommand and MetadataSync read it later.
        /// </summary>
        protected internal override IRecordCursor ProcessResult(IRecordCursor result)
        {
            result = base.ProcessResult(result);
            CommandContext context = new CommandContext(Session, CacheKey, Request);
            if (HasPrimaryKey() && result is CacheResult)
            {
                BulkRowsTable table = Session.GetResultsTable();
                if (table.TableExists("LastResultInfo"))
                {
                    ItemList<IPropertyBag> rows = new ItemList<IPropertyBag>();
                    IPropertyBag[] resultRows = Session.GetResultsTable().SelectRows("LastResultInfo");
                    if (resultRows != null)
                    {
                        foreach (IPropertyBag row in resultRows)
                        {
                            // The "batchid" parameter is optional; rows keep their existing Batch
                            // value when it is absent.
                            object batch = GetParameter("batchid");
                            if (batch != null)
                            {
                                row.Set("Batch", batch.ToString());
                            }
                            row.Set("Operation", GetOperationName());
                            row.Set("Message", GetResultMessage(row));
                            rows.Add(row);
                        }
                    }
                    // The affected-row count of the original result is kept while its rows are
                    // replaced by the annotated outcome rows.
                    result = new CacheResult(rows, result.GetResultIndex());
                }
            }
            if (result is CacheResult)
            {
                context.SetPostCommand(new CacheResult((CacheResult)result));
            }
            Session.SetEventSink(context);
            return result;
        }

        public override bool ApplyRules()
        {
            // The rewriter runs only when tracing is off; SetRequest is called only when it
            // reports a change.
            if (!Session.IsTraceEnabled() && new StatementRewriter(Session).Rewrite(Request))
            {
                SetRequest(Request);
            }
            return base.ApplyRules();
        }

        /// <summary>
        /// Insert form of the check; the subclasses override it to inspect their update, delete or
        /// upsert clause instead.
        /// </summary>
        protected internal virtual bool HasPrimaryKey()
        {
            return Request != null && Request.GetInsertClause() != null && Request.GetInsertClause().GetKeySource() != null;
        }

        /// <summary>
        /// A CachedResultSet already holds rows; any other cursor is drained so that each value
        /// becomes text (null stays null) under its normalized column name.
        /// </summary>
        private ItemList<IPropertyBag> ReadRows(IRecordCursor result)
        {
            if (result is CachedResultSet)
            {
                return ((CachedResultSet)result).GetRows();
            }
            ItemList<IPropertyBag> rows = new ItemList<IPropertyBag>();
            while (result.MoveNext())
            {
                IPropertyBag row = RowFactory.Create();
                foreach (ColumnInfo column in result.GetColumns())
                {
                    object value = result.GetValue(column.GetOrdinal());
                    string name = column.GetColumnName();
                    string text = null;
                    if (value != null)
                    {
                        text = value.ToString();
                    }
                    row.Set(NameUtil.NormalizeKey(name), text);
                }
                rows.Add(row);
            }
            return rows;
        }

        private void InvalidateQueryCache()
        {
            DatabaseCache cache = Session.GetCacheDatabase();
            if (cache.queryCache != null)
            {
                cache.queryCache.Remove(CacheKey.GetName());
            }
        }

        /// <summary>
        /// DeleteCommand2 and UpsertCommand2 derive from ModifyCommand, so they must be tested
        /// before it; otherwise they would be reported as "UPDATED".
        /// </summary>
        private string GetOperationName()
        {
            string operation = "INSERTED";
            if (this is DeleteCommand2)
            {
                operation = "DELETED";
            }
            else if (this is UpsertCommand2)
            {
                operation = "UPSERTED";
            }
            else if (this is ModifyCommand)
            {
                operation = "UPDATED";
            }
            return operation;
        }

        /// <summary>
        /// A row fails when Success is "false" or ErrorMessage is non-empty. Example: status "400"
        /// and error "Bad" give "400:Bad"; with no status the message is "FAILED"; successful rows
        /// get "".
        /// </summary>
        private string GetResultMessage(IPropertyBag row)
        {
            string message = "";
            string success = row.Get("Success");
            string error = row.Get("ErrorMessage");
            string status = row.Get("ErrorStatusCode");
            if (NameUtil.EqualsIgnoreCase("false", success) || !NameUtil.IsNullOrEmpty(error))
            {
                message = NameUtil.IsNullOrEmpty(status) ? "FAILED" : status + ":" + error;
            }
            return message;
        }
    }

    /// <summary>
    /// Update command that, without a key source, can find the affected rows' key values first and
    /// then update by key, either row by row or through a temporary table.
    /// </summary>
    internal class ModifyCommand : SelectCommand
    {
        /// <summary>
        /// Set by ValidateKeyColumns during PrepareCache and cleared after ExecuteKeyQuery runs, so
        /// only the next CreateResult takes the key-query path.
        /// </summary>
        private CommandText keyQuery;

        protected internal override IRecordCursor CreateResult()
        {
            if (keyQuery != null)
            {
                return ExecuteKeyQuery();
            }
            return base.CreateResult();
        }

        protected internal override void PrepareCache()
        {
            ApplyDateFormat();
            if (ApplyRules())
            {
                CacheKey = ComputeCacheKey();
            }
            // Checks the SET columns against the table's key columns before key validation; the
            // delete and upsert subclasses skip this step.
            ValidateUpdateColumns(Session, base.Request.GetUpdateClause(), ColumnMap);
            if (!Session.IsTraceEnabled())
            {
                ValidateKeyColumns();
            }
        }

        public override bool ApplyRules()
        {
            // The key-column map is loaded once, before the base rules run, because the later key
            // checks look up the table in it.
            if (null == ColumnMap)
            {
                ColumnMap = Session.GetKeyColumns(base.Request.GetScope());
            }
            return base.ApplyRules();
        }

        protected internal override bool HasPrimaryKey()
        {
            return base.Request != null && base.Request.GetUpdateClause() != null && base.Request.GetUpdateClause().GetKeySource() != null;
        }

        /// <summary>
        /// Builds "UPDATE table (cols) (SELECT cols FROM [name#TEMP])", where cols are the updated
        /// columns followed by each key column in brackets; the temp table must already hold one
        /// row per key.
        /// </summary>
        protected internal virtual string BuildUpdateStatement(Collection<ColumnDefinition> columns, ColumnInfo[] resultColumns)
        {
            SqlDialect2 builder = SqlDialect2.CreateDefault();
            string columnList = builder.BuildColumnList(columns);
            TextBuilder text = new TextBuilder(columnList);
            foreach (ColumnInfo column in resultColumns)
            {
                text.Append(", [").Append(column.GetColumnName()).Append("]");
            }
            columnList = text.ToString();
            text.SetLength(0);
            string tableName = builder.BuildTableName(CacheKey);
            text.Append("UPDATE ").Append(tableName).Append(" (").Append(columnList).Append(") (SELECT ").Append(columnList).Append(" FROM ").Append("[").Append(CacheKey.GetName() + "#TEMP").Append("]").Append(")");
            return text.ToString();
        }

        /// <summary>
        /// Returns the update statement without a WHERE clause; UpdateRowByRow appends one WHERE
        /// per key row.
        /// </summary>
        protected internal virtual string BuildTableReference(Collection<ColumnDefinition> columns)
        {
            QueryNode2 clause = GetRequest().GetUpdateClause();
            SqlDialect2 builder = SqlDialect2.CreateDefault();
            builder.ApplyClause(clause);
            builder.ApplyKeyColumns(columns);
            builder.ApplyIndex(null);
            return builder.GetStatement();
        }

        /// <summary>
        /// Returns a SELECT of the key columns from the table, keeping the request's WHERE, or null
        /// when that WHERE does not cover exactly the key columns, which makes the caller fall back
        /// to rewriting the condition.
        /// </summary>
        protected internal virtual string BuildKeyCondition(Collection<ColumnDefinition> columns)
        {
            if (columns.GetCount() == 0)
            {
                throw new System.Exception("There is no PK to use by update, delete or upsert operation");
            }
            SqlDialect2 builder = SqlDialect2.CreateDefault();
            JoinBase condition = GetRequest().GetScope().GetCondition();
            string where = null;
            if (condition != null)
            {
                if (!CoversKeyColumns(condition, columns))
                {
                    return null;
                }
                where = builder.BuildIndex(condition);
            }
            TextBuilder text = new TextBuilder();
            text.Append("SELECT ").Append(builder.BuildColumnList(columns)).Append(" FROM ").Append(CacheKey.Quote('[', ']'));
            if (where != null)
            {
                text.Append(" WHERE ").Append(where);
            }
            return text.ToString();
        }

        /// <summary>
        /// With "AllowNonKeyColumnInWhereClause" off, the condition is rewritten onto key columns.
        /// With it on (the default), a request without a key source first tries a key lookup query
        /// unless the global IgnoreMissingKeys setting is on.
        /// </summary>
        protected internal void ValidateKeyColumns()
        {
            bool allowNonKeyColumns = Session.GetBoolSetting("AllowNonKeyColumnInWhereClause", true);
            if (!allowNonKeyColumns)
            {
                if (new KeyConditionRewriter(ColumnMap, ComputeCacheKey(), true).Rewrite(base.Request))
                {
                    SetRequest(base.Request);
                }
            }
            else if (!HasPrimaryKey() && !ProviderBootstrap.Settings.GetBool(ConfigKey.IgnoreMissingKeys, false))
            {
                keyQuery = BuildKeyQuery();
                // No usable key query: the request is rewritten and must then name every key
                // column in its condition, or CheckKeyCondition throws.
                if (keyQuery == null)
                {
                    if (new KeyConditionRewriter(ColumnMap, ComputeCacheKey(), true).Rewrite(base.Request))
                    {
                        SetRequest(base.Request);
                    }
                    CheckKeyCondition(base.Request.GetUpdateClause(), ColumnMap);
                }
            }
        }

        /// <summary>
        /// Collects the table's key columns that the ScriptText reports as contained; returns null
        /// when the table name is empty, no key column qualifies or BuildKeyCondition declines.
        /// </summary>
        private CommandText BuildKeyQuery()
        {
            string tableName = CacheKey.GetName();
            if (NameUtil.IsNullOrEmpty(tableName))
            {
                return null;
            }
            ScriptText keyColumns = ColumnMap.Lookup(tableName.ToLower());
            Collection<ColumnDefinition> columns = new Collection<ColumnDefinition>();
            for (int index = 0; index < keyColumns.GetCount(); index++)
            {
                if (keyColumns.IsKey(index))
                {
                    string name = keyColumns.GetName(index);
                    if (keyColumns.Contains(name))
                    {
                        columns.Add(new SourceMapping(name, name));
                    }
                }
            }
            if (columns.GetCount() == 0)
            {
                return null;
            }
            string query = BuildKeyCondition(columns);
            return query == null ? null : CommandText.Parse(query);
        }

        /// <summary>
        /// Only the statement's scope is used; it is re-rendered in the default dialect before the
        /// driver runs it with this command's execution mode and offset.
        /// </summary>
        private IRecordCursor ExecuteStatement(CommandText statement, QueryParameters parameters)
        {
            CacheScope scope = statement.GetScope();
            statement = CommandText.Parse(SqlDialect2.CreateDefault().BuildTableReference(scope));
            Database driver = Session.GetDriver();
            CommandRequest request = new CommandRequest(statement, GetExecutionMode());
            return driver.Execute(request, parameters, GetOffset());
        }

        /// <summary>
        /// Throws error 405 for an update or delete without a key source when it has no condition,
        /// when the table has no key columns, or when a key column is not contained. Example: keys
        /// Id and Region where Region is missing fails.
        /// </summary>
        private static void CheckKeyCondition(CacheScope scope, TypedHashtable<string, ScriptText> columnMap)
        {
            if (scope == null || columnMap == null)
            {
                return;
            }
            bool updateHasKeys = scope is QueryNode2 && ((QueryNode2)scope).GetKeySource() != null;
            bool deleteHasKeys = scope is CountQuery && ((CountQuery)scope).GetKeySource() != null;
            if (updateHasKeys || deleteHasKeys)
            {
                return;
            }
            if (scope is QueryNode2 || scope is CountQuery)
            {
                ScriptText keyColumns = columnMap.Lookup(scope.GetTableName().ToLower());
                if (scope.GetCondition() == null)
                {
                    throw ExceptionFactory.CreateException(405);
                }
                int keyCount = 0;
                bool allKeysUsed = true;
                for (int index = 0; index < keyColumns.GetCount(); index++)
                {
                    if (keyColumns.IsKey(index))
                    {
                        keyCount++;
                        string name = keyColumns.GetName(index);
                        if (!keyColumns.Contains(name))
                        {
                            allKeysUsed = false;
                            break;
                        }
                    }
                }
                if (keyCount == 0 || !allKeysUsed)
                {
                    throw ExceptionFactory.CreateException(405);
                }
            }
        }

        /// <summary>
        /// Runs the base per-column update check for each SET column; it is skipped when there is a
        /// key source or the table is not in the map.
        /// </summary>
        private static void ValidateUpdateColumns(MongoConnection session, QueryNode2 clause, TypedHashtable<string, ScriptText> columnMap)
        {
            if (clause == null || columnMap == null)
            {
                return;
            }
            if (clause.GetKeySource() != null)
            {
                return;
            }
            ScriptText keyColumns = columnMap.Lookup(clause.GetTableName().ToLower());
            if (keyColumns == null)
            {
                return;
            }
            using (Enumerator2<ColumnDefinition> columns = clause.GetColumns().Enumerate())
            {
                while (columns.MoveNext())
                {
                    StatementBase.ValidateColumnUpdate(session, columns.Current, keyColumns);
                }
            }
        }

        /// <summary>
        /// True only when the lowercased condition columns are exactly the key columns. Example:
        /// key Id with "Id = 1 AND Name = 'x'" fails on the count (2 vs 1), while "Id = 1 OR id =
        /// 2" passes because both collapse to one entry.
        /// </summary>
        private bool CoversKeyColumns(JoinBase condition, Collection<ColumnDefinition> columns)
        {
            ItemList<ColumnDefinition> conditionColumns = ConditionColumns.Collect(condition);
            TypedHashtable<string, ColumnDefinition> byName = new TypedHashtable<string, ColumnDefinition>();
            using (Cursor<ColumnDefinition> cursor = conditionColumns.Enumerate())
            {
                while (cursor.MoveNext())
                {
                    ColumnDefinition column = cursor.Current;
                    string name = column.GetName();
                    byName.Replace(name.ToLower(), column);
                }
            }
            using (Enumerator2<ColumnDefinition> keys = columns.Enumerate())
            {
                while (keys.MoveNext())
                {
                    if (!byName.ContainsKey(keys.Current.GetName().ToLower()))
                    {
                        return false;
                    }
                }
            }
            return columns.GetCount() == byName.ItemCount();
        }

        /// <summary>
        /// Keeps, in table order, every key column plus each non-key column matching an updated
        /// column; this defines the temp table's layout.
        /// </summary>
        private ColumnInfo[] SelectTempColumns(Collection<ColumnDefinition> columns, ColumnInfo[] tableColumns)
        {
            ItemList<ColumnInfo> selected = new ItemList<ColumnInfo>();
            foreach (ColumnInfo column in tableColumns)
            {
                if (column.IsKey())
                {
                    selected.Add(column);
                }
                else if (columns != null)
                {
                    using (Enumerator2<ColumnDefinition> updated = columns.Enumerate())
                    {
                        while (updated.MoveNext())
                        {
                            string name = updated.Current.GetName();
                            if (ColumnDefinitionBuilder.Matches(name, column.GetColumnName()))
                            {
                                selected.Add(column);
                                break;
                            }
                        }
                    }
                }
            }
            return selected.ToTypedArray(typeof(ColumnInfo));
        }

        /// <summary>
        /// Each updated value becomes text through the session's column culture; a null SqlValue or
        /// null text is stored as the literal "NULL".
        /// </summary>
        private IPropertyBag AddUpdateValues(Collection<ColumnDefinition> columns, IPropertyBag row)
        {
            if (columns != null)
            {
                ValueConverter converter = Session.GetColumnCulture();
                using (Enumerator2<ColumnDefinition> updated = columns.Enumerate())
                {
                    while (updated.MoveNext())
                    {
                        ColumnDefinition column = updated.Current;
                        SqlValue value = column.GetValue();
                        string text = value == null ? "NULL" : converter.ToText(value.GetRawValue());
                        string key = NameUtil.NormalizeKey(column.GetName());
                        row.Set(key, text == null ? "NULL" : text);
                    }
                }
            }
            return row;
        }

        /// <summary>
        /// Drops SET columns that are also key columns of the result; returns null instead of an
        /// empty list. Example: SET Id=5, Name='x' with key Id leaves only Name.
        /// </summary>
        private Collection<ColumnDefinition> ExcludeResultColumns(Collection<ColumnDefinition> columns, ColumnInfo[] resultColumns)
        {
            if (columns == null)
            {
                return null;
            }
            Collection<ColumnDefinition> remaining = new Collection<ColumnDefinition>();
            using (Enumerator2<ColumnDefinition> updated = columns.Enumerate())
            {
                while (updated.MoveNext())
                {
                    ColumnDefinition column = updated.Current;
                    string name = column.GetName();
                    bool found = false;
                    foreach (ColumnInfo resultColumn in resultColumns)
                    {
                        found = ColumnDefinitionBuilder.Matches(name, resultColumn.GetColumnName());
                        if (found)
                        {
                            break;
                        }
                    }
                    if (!found)
                    {
                        remaining.Add(column);
                    }
                }
            }
            return remaining.GetCount() == 0 ? null : remaining;
        }

        /// <summary>
        /// The UseTempTable setting chooses between one set-based statement and one statement per
        /// key row; the key cursor is closed and keyQuery is cleared whatever the outcome.
        /// </summary>
        private IRecordCursor ExecuteKeyQuery()
        {
            IRecordCursor keys = null;
            try
            {
                keys = ExecuteStatement(keyQuery, Arguments);
                return ProviderBootstrap.Settings.IsEnabled(ConfigKey.UseTempTable) ? UpdateViaTempTable(keys) : UpdateRowByRow(keys, null);
            }
            finally
            {
                if (keys != null)
                {
                    keys.Close();
                }
                keyQuery = null;
            }
        }

        /// <summary>
        /// Writes one temp row per key row (the update values plus that row's key values), then
        /// runs a single statement joining the temp table; the results table is closed on every
        /// path.
        /// </summary>
        private IRecordCursor UpdateViaTempTable(IRecordCursor keys)
        {
            BulkRowsTable table = Session.GetResultsTable();
            try
            {
                ColumnInfo[] keyColumns = keys.GetColumns();
                Collection<ColumnDefinition> updated = ExcludeResultColumns(GetRequest().GetScope().GetColumns(), keyColumns);
                ColumnInfo[] tempColumns = SelectTempColumns(updated, Session.GetColumns(CacheKey.GetCatalog(), CacheKey.GetSchema(), CacheKey.GetName()));
                string tempTable = CacheKey.GetName() + "#TEMP";
                table.CreateTable(tempTable, tempColumns);
                ValueConverter converter = Session.GetColumnCulture();
                IPropertyBag template = AddUpdateValues(updated, RowFactory.Create());
                ItemList<object> lastRow = new ItemList<object>();
                int rowCount = 0;
                while (keys.MoveNext())
                {
                    lastRow.Clear();
                    // The template already holds the update values, so each copy only needs that
                    // row's key values added.
                    IPropertyBag row = RowFactory.Copy(template);
                    for (int index = 0; index < keys.GetColumnCount(); index++)
                    {
                        object value = keys.GetValue(index);
                        lastRow.Add(value);
                        string text = converter.ToText(value);
                        string key = NameUtil.NormalizeKey(keyColumns[index].GetColumnName());
                        row.Set(key, text);
                    }
                    table.InsertRow(tempTable, row);
                    rowCount++;
                }
                // Zero keys means nothing matched; an empty count is returned without running an
                // update.
                if (rowCount == 0)
                {
                    return new CacheResult(0);
                }
                // With exactly one key, the temp table is dropped and the captured values are
                // passed on, because the key cursor is already exhausted and UpdateRowByRow would
                // otherwise find no rows.
                if (rowCount == 1)
                {
                    table.DropTable(tempTable);
                    return UpdateRowByRow(keys, lastRow);
                }
                string statement = BuildUpdateStatement(updated, keyColumns);
                return ExecuteStatement(CommandText.Parse(statement), null);
            }
            finally
            {
                table.Close();
            }
        }

        /// <summary>
        /// Buffers all key rows (plus firstRow if given), then runs the base statement once per row
        /// with a WHERE on its key values and sums the affected counts.
        /// </summary>
        private IRecordCursor UpdateRowByRow(IRecordCursor keys, ItemList<object> firstRow)
        {
            ColumnInfo[] keyColumns = keys.GetColumns();
            Collection<ColumnDefinition> updated = ExcludeResultColumns(GetRequest().GetScope().GetColumns(), keyColumns);
            string statement = BuildTableReference(updated);
            int total = 0;
            QueryParameters arguments = Arguments;
            ItemList<object[]> rows = new ItemList<object[]>();
            if (firstRow != null && firstRow.GetCount() > 0)
            {
                rows.Add(firstRow.ToArray());
            }
            while (keys.MoveNext())
            {
                object[] values = new object[keyColumns.Length];
                for (int index = 0; index < keyColumns.Length; index++)
                {
                    values[index] = keys.GetValue(index);
                }
                rows.Add(values);
            }
            for (int rowIndex = 0; rowIndex < rows.GetCount(); rowIndex++)
            {
                TextBuilder text = new TextBuilder(statement).Append(" WHERE ");
                QueryParameters parameters = new QueryParameters();
                // New parameters are numbered after the request's own arguments. Example: with 2
                // arguments, keys Id=7 and Region=null give "WHERE [Id]=@3 AND [Region] IS NULL".
                int next = arguments.GetCount() + 1;
                using (Enumerator2<QueryParameter> existing = arguments.Enumerate())
                {
                    while (existing.MoveNext())
                    {
                        // Every statement receives the original arguments too, since the base
                        // statement may still reference them.
                        parameters.Add(existing.Current);
                    }
                }
                object[] row = rows.GetAt(rowIndex);
                for (int index = 0; index < keys.GetColumnCount(); index++)
                {
                    object value = row[index];
                    if (index > 0)
                    {
                        text.Append(" AND ");
                    }
                    text.Append("[").Append(keyColumns[index].GetColumnName()).Append("]");
                    // A null key gets IS NULL instead of a parameter, because an equality test
                    // against null never matches.
                    if (value == null)
                    {
                        text.Append(" IS NULL");
                    }
                    else
                    {
                        string name = (next++).ToString();
                        parameters.Add(new QueryParameter(name, keyColumns[index].GetDbType(), value));
                        text.Append("=").Append("@" + name);
                    }
                }
                IRecordCursor result = ExecuteStatement(CommandText.Parse(text.ToString()), parameters);
                total += result.GetResultIndex();
            }
            return new CacheResult(total);
        }
    }

    /// <summary>
    /// Delete variant: it reuses ModifyCommand's key handling but renders DELETE statements and
    /// skips the SET-column check.
    /// </summary>
    internal sealed class DeleteCommand2 : ModifyCommand
    {
        protected internal override void PrepareCache()
        {
            ApplyDateFormat();
            if (ApplyRules())
            {
                CacheKey = ComputeCacheKey();
            }
            if (!Session.IsTraceEnabled())
            {
                ValidateKeyColumns();
            }
        }

        protected internal override bool HasPrimaryKey()
        {
            return Request != null && Request.GetDeleteClause() != null && Request.GetDeleteClause().GetKeySource() != null;
        }

        /// <summary>
        /// Set-based form: "DELETE FROM table WHERE EXISTS (SELECT keycols FROM table#TEMP)", with
        /// the temp table qualified by the same catalog and schema.
        /// </summary>
        protected internal override string BuildUpdateStatement(Collection<ColumnDefinition> columns, ColumnInfo[] resultColumns)
        {
            TextBuilder text = new TextBuilder();
            int count = 0;
            foreach (ColumnInfo column in resultColumns)
            {
                if (count++ > 0)
                {
                    text.Append(", ");
                }
                text.Append("[").Append(column.GetColumnName()).Append("]");
            }
            string columnList = text.ToString();
            text.SetLength(0);
            SqlDialect2 builder = SqlDialect2.CreateDefault();
            string tableName = builder.BuildTableName(CacheKey);
            string tempName = builder.BuildTableName(new TableRef(CacheKey.GetCatalog(), CacheKey.GetSchema(), CacheKey.GetName() + "#TEMP"));
            text.Append("DELETE FROM ").Append(tableName).Append(" WHERE EXISTS").Append(" (SELECT ").Append(columnList).Append(" FROM ").Append(tempName).Append(")");
            return text.ToString();
        }

        /// <summary>
        /// Bare DELETE; UpdateRowByRow appends the per-key WHERE.
        /// </summary>
        protected internal override string BuildTableReference(Collection<ColumnDefinition> columns)
        {
            SqlDialect2 builder = SqlDialect2.CreateDefault();
            string tableName = builder.BuildTableName(CacheKey);
            TextBuilder text = new TextBuilder();
            text.Append("DELETE FROM ").Append(tableName);
            return text.ToString();
        }
    }

    /// <summary>
    /// Upsert variant: BuildKeyCondition returns null, so BuildKeyQuery yields null and
    /// ValidateKeyColumns takes the rewrite and CheckKeyCondition path instead of a key query.
    /// </summary>
    internal sealed class UpsertCommand2 : ModifyCommand
    {
        protected internal override void PrepareCache()
        {
            ApplyDateFormat();
            if (ApplyRules())
            {
                CacheKey = ComputeCacheKey();
            }
            if (!Session.IsTraceEnabled())
            {
                ValidateKeyColumns();
            }
        }

        protected internal override bool HasPrimaryKey()
        {
            return Request != null && Request.GetUpsertClause() != null && Request.GetUpsertClause().GetKeySource() != null;
        }

        protected internal override string BuildKeyCondition(Collection<ColumnDefinition> columns)
        {
            return null;
        }

        protected internal override string BuildUpdateStatement(Collection<ColumnDefinition> columns, ColumnInfo[] resultColumns)
        {
            return null;
        }

        protected internal override string BuildTableReference(Collection<ColumnDefinition> columns)
        {
            return null;
        }
    }

    /// <summary>
    /// Runs the request straight on the session's driver with its execution mode, arguments and
    /// offset when the base result set is built.
    /// </summary>
    internal sealed class UncachedCommand : ProviderSelectStatement
    {
        protected internal override IRecordCursor CreateBaseResultSet()
        {
            Database driver = Session.GetDriver();
            CommandRequest request = new CommandRequest(Request, GetExecutionMode());
            int offset = GetOffset();
            return driver.Execute(request, Arguments, offset);
        }
    }

    /// <summary>
    /// Returns the outcome rows that an earlier write command left in the session's event sink,
    /// after loading the request's schema.
    /// </summary>
    internal sealed class ExecutionCommand : StatementBase
    {
        private SchemaBuilder schemaBuilder;

        protected internal override void PrepareCache()
        {
            base.PrepareCache();
            schemaBuilder = new SchemaBuilder(Session);
            // The schema builder must be loaded before the updater visits the source node, because
            // the updater is constructed with it.
            schemaBuilder.Load(Request, null);
            SourceNode2 source = Request.GetSourceNode();
            SchemaUpdater updater = new SchemaUpdater(Session, schemaBuilder, (string)null, (string)null, (string)null, (TypedHashtable<string, ScriptText>)null);
            source.Accept(updater);
        }

        protected internal override IRecordCursor CreateResult()
        {
            CommandContext context = Session.GetEventSink();
            // With no earlier write in the session there are no outcome rows, so an empty result
            // set is returned.
            if (context == null)
            {
                return new EmptyResultSet2();
            }
            ItemList<IPropertyBag> rows = context.GetLastResults();
            return new CachedResultSet(rows, Request.GetScope(), Session, this);
        }
    }

    /// <summary>
    /// Answers a metadata query from the last write's outcome rows and, when those rows lack
    /// requested columns, re-reads the row by its key values.
    /// </summary>
    internal sealed class MetadataSync : ProviderSelectStatement
    {
        /// <summary>
        /// Set in PrepareCache; decides whether CreateResult builds a cached result from the event
        /// sink or uses the base path.
        /// </summary>
        private bool refetch = false;

        protected internal override void PrepareCache()
        {
            base.PrepareCache();
            GetColumnMap();
            ScriptText keyColumns = null;
            string tableName = CacheKey == null ? null : CacheKey.GetName();
            if (ColumnMap != null && tableName != null)
            {
                string key = tableName.ToLower();
                if (ColumnMap.ContainsKey(key))
                {
                    keyColumns = ColumnMap.Lookup(key);
                }
            }
            SourceNode2 source = Request.GetSourceNode();
            if (source != null && source.IsMetadataQuery())
            {
                ItemList<IPropertyBag> rows = GetResultRows();
                if (rows != null && rows.GetCount() > 0)
                {
                    IPropertyBag first = rows.GetAt(0);
                    // Only the first outcome row is checked; one requested column missing from it
                    // triggers a re-read of the table filtered on that row's key values.
                    if (keyColumns != null && Request.GetSourceNode().GetColumns().GetCount() > 0)
                    {
                        using (Enumerator2<ColumnDefinition> columns = Request.GetSourceNode().GetColumns().Enumerate())
                        {
                            while (columns.MoveNext())
                            {
                                if (first.Get(columns.Current.GetName()) == null)
                                {
                                    refetch = true;
                                    break;
                                }
                            }
                        }
                        if (refetch)
                        {
                            CommandText lookup = BuildLookup(tableName, keyColumns, first);
                            SqlDialect2 builder = SqlDialect2.CreateDefault();
                            source.SetSelectAll(false);
                            builder.ApplyTableReference(source);
                            // The rewritten request selects specific columns and reuses only the
                            // WHERE condition of the generated lookup.
                            builder.ApplyIndex(lookup.GetSourceNode().GetCondition());
                            SetRequest(CommandText.Parse(builder.GetStatement()));
                        }
                    }
                    else if (keyColumns == null)
                    {
                        throw new DataAccessException("", CacheErrors.Format("The table '{0}' was not found in the metadata database.", new object[] { tableName }));
                    }
                }
            }
        }

        protected internal override IRecordCursor CreateResult()
        {
            if (!refetch)
            {
                return base.CreateResult();
            }
            CommandContext context = Session.GetEventSink();
            ItemList<IPropertyBag> rows;
            if (context != null)
            {
                rows = GetResultRows();
            }
            else
            {
                rows = new ItemList<IPropertyBag>();
            }
            CommandText statement = CreateCacheProvider();
            return new CachedResultSet(rows, statement.GetScope(), Session, this);
        }

        /// <summary>
        /// Null without an event sink; without a table name, all last results; otherwise the call
        /// is narrowed to that table through LogLastResults.
        /// </summary>
        private ItemList<IPropertyBag> GetResultRows()
        {
            string tableName = CacheKey == null ? null : CacheKey.GetName();
            CommandContext context = Session.GetEventSink();
            if (context == null)
            {
                return null;
            }
            if (CacheKey == null || NameUtil.IsNullOrEmpty(tableName))
            {
                return context.GetLastResults();
            }
            return context.LogLastResults(tableName);
        }

        /// <summary>
        /// Builds "SELECT * FROM [t] WHERE" over every key column. Integer types emit the value
        /// bare only when it parses as a long (42 gives [Id] = 42); anything else is quoted with
        /// doubled apostrophes (O'Neil gives 'O''Neil').
        /// </summary>
        private static CommandText BuildLookup(string tableName, ScriptText keyColumns, IPropertyBag row)
        {
            TextBuilder text = new TextBuilder();
            text.Append("SELECT * FROM [").Append(tableName).Append("] WHERE ");
            bool first = true;
            for (int index = 0; index < keyColumns.GetCount(); index++)
            {
                if (keyColumns.IsKey(index))
                {
                    if (!first)
                    {
                        text.Append(" AND ");
                    }
                    string name = keyColumns.GetName(index);
                    text.Append("[").Append(name).Append("] = ");
                    System.Type type = BulkInserter.ToClrType(keyColumns.GetDataType(index));
                    string value = row.Get(name);
                    long number;
                    bool quoted = type == null || type != typeof(int) && type != typeof(long);
                    if (!quoted && value != null && !long.TryParse(value, out number))
                    {
                        quoted = true;
                    }
                    if (!quoted)
                    {
                        text.Append(value);
                    }
                    else
                    {
                        text.Append("'").Append(value == null ? null : value.Replace("'", "''")).Append("'");
                    }
                    first = false;
                }
            }
            // No key column was written, so there is no way to identify the inserted row and an
            // error is thrown.
            if (first)
            {
                throw new DataAccessException("", CacheErrors.Format("Unable to retrieve the inserted keys for table '{0}', the data source does not support this functionality.", new object[] { tableName }));
            }
            return CommandText.Parse(text.ToString());
        }
    }

    /// <summary>
    /// Passes the request to the session's driver unchanged and returns its cursor directly.
    /// </summary>
    internal sealed class AllRowsQuery : StatementBase
    {
        protected internal override IRecordCursor CreateResult()
        {
            CommandRequest request = new CommandRequest(Request, ExecutionMode);
            return Session.GetDriver().Execute(request, Arguments, Offset);
        }
    }

    /// <summary>
    /// Same direct pass-through execution as AllRowsQuery.
    /// </summary>
    internal sealed class SystemTablesQuery : StatementBase
    {
        protected internal override IRecordCursor CreateResult()
        {
            CommandRequest request = new CommandRequest(Request, ExecutionMode);
            return Session.GetDriver().Execute(request, Arguments, Offset);
        }
    }

    /// <summary>
    /// Same direct pass-through execution as AllRowsQuery.
    /// </summary>
    internal sealed class SystemTablesFetch : StatementBase
    {
        protected internal override IRecordCursor CreateResult()
        {
            CommandRequest request = new CommandRequest(Request, ExecutionMode);
            return Session.GetDriver().Execute(request, Arguments, Offset);
        }
    }

    internal sealed class CachedCommand2 : ProviderSelectStatement
    {
        protected internal override IRecordCursor CreateResult()
        {
            // Cache level 1 skips caching; if the binder is created but cached execution throws,
            // the failure is logged and the uncached result set is returned instead.
            if (CacheLevel != 1 && CreateBinder())
            {
                try
                {
                    return ExecuteWithCache();
                }
                catch (System.Exception ex)
                {
                    Session.Log(MessageFormatter.Format("Cache failed: {0}", new object[] { NameUtil.GetMessage(ex) }), 1);
                }
            }
            return CreateBaseResultSet();
        }

        /// <summary>
        /// Returns the result unchanged, so the base class's result processing is not applied.
        /// </summary>
        protected internal override IRecordCursor ProcessResult(IRecordCursor result)
        {
            return result;
        }
    }
}
