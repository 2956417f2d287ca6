/*
 * Compares a table's rows in the cache with the rows in a data source and, depending on flags on
 * the statement, repairs the cache. CheckCache reads the table's column metadata to pick the key
 * columns, an optional sync column and an optional key mapping, then builds one query for each
 * side. QueryRecords turns each result into a map from an encoded key to a CacheRecord.
 * CompareRecords then puts source-only rows into missingRecords, rows whose sync values differ
 * into staleRecords, and cache-only rows into orphanedRecords. The refresh and removal passes read
 * those three instance lists and bind each record's key values by position into one parameterised
 * statement built from BuildKeyCondition.
 */
namespace QueryEngine
{
    /// <summary>
    /// CheckCache support class for sqlite database
    /// </summary>
    internal  class CacheChecker
    {
        /// <summary>
        /// Set once by the constructor; supplies settings, the SQL printer, the cache provider and
        /// the target of every refresh command.
        /// </summary>
        private DataConnection connection;
        /// <summary>
        /// The same object as connection, seen through the event interface that receives the
        /// progress and per-record messages.
        /// </summary>
        private IConnectionEvents events;
        /// <summary>
        /// Set from the connection options at the start of CheckCache; when true, date/time bounds
        /// and source sync values are passed through lD() before use.
        /// </summary>
        private bool convertDateTimes = false;

        /// <summary>
        /// Filled by CompareRecords, then read by the refresh and removal passes and by the final
        /// in-sync check. missingRecords and staleRecords hold records read from the source;
        /// orphanedRecords holds records read from the cache.
        /// </summary>
        private TypedList<CacheRecord> missingRecords = new TypedList<CacheRecord>();
        private TypedList<CacheRecord> orphanedRecords = new TypedList<CacheRecord>();
        private TypedList<CacheRecord> staleRecords = new TypedList<CacheRecord>();

        public CacheChecker(DataConnection dataConnection)
        {
            connection = dataConnection;
            this.events = dataConnection;
        }

        /// <summary>
        /// Execute CheckCache statement
        /// </summary>
        /// <param name="source">database connection</param>
        /// <param name="statement">CheckCache statement</param>
        /// <returns>executing result</returns>
        public DbConnection2 CheckCache(BaseProvider source, FYs statement)
        {
            // Get the configured ODBC driver type.
            ConnectionOptions options = ConnectionOptions.L(connection.Kj(), null, null);
            // Read before any query is built, because QueryRecords and CompareRecords both depend
            // on this value.
            convertDateTimes = options.fkr;

            QueryField table = statement.u();
            // Metadata for the table from statement.u() drives every later choice: key columns,
            // sync column and key mapping.
            ColumnMetadata[] columns = ColumnBinder.S((AdapterOptions) connection,table.GetSchemaName(),table.GetTableName(),table.GetColumnName());
            ColumnList<ColumnBase> keyColumns = GetKeyColumns(columns);
            // GetKeyColumns returns a list in every case, so the error below is raised when no
            // column qualifies as a key.
            bool noKeys = keyColumns == null || keyColumns.C() == 0;
            string syncColumn;
            ColumnMetadata mappedColumn;
            bool useMapping;
            SynchronizedTable<string, CacheRecord> cacheRows, sourceRows;
            ColumnList<ColumnBase> cacheKeys, sourceKeys;
            string[] nameParts;
            string mappedName;
            IQueryNode sourceQuery, cacheQuery;
            int inconsistencies;
            DbConnection2 result;

            if (noKeys)
            {
                throw ErrorFactory.q("", "The \"{0}\" table does not support CHECKCACHE statement, because \"{1}\" does not have a primary key.", table.GetColumnName(), table.GetColumnName());
            }

            // A null or empty result means rows are matched by key only and are never counted as
            // stale.
            syncColumn = FindSyncColumn(columns,table);
            mappedColumn = FindMappedKeyColumn(columns);
            useMapping = connection.xw(SettingKey.UseKeyMapping);

            // With mapping enabled and a mapped column found, both sides are matched on one
            // column: its display name in the cache and the second part of its mapping value in
            // the source. Otherwise both queries select the same key columns.
            if (useMapping && null != mappedColumn)
            {
                cacheKeys = new ColumnList<ColumnBase>();
                cacheKeys.Add(new ResultColumn(mappedColumn.GetDisplayName()));

                // The mapping value must yield at least two parts, or indexing nameParts[1]
                // throws.
                nameParts = StringUtil.FV(mappedColumn.GetCollationName(), true, ".");
                mappedName = nameParts[1];
                sourceKeys = new ColumnList<ColumnBase>();
                sourceKeys.Add(new ResultColumn(mappedName));
            }
            else
            {
                cacheKeys = keyColumns;
                sourceKeys = keyColumns;
            }

            // Both queries list the key columns in the same order with the sync column last, so
            // key values from each side line up by position and QueryRecords finds the sync value
            // in the final field.
            sourceQuery = BuildSourceQuery(statement, sourceKeys, syncColumn);
            cacheQuery = BuildCacheQuery(statement, cacheKeys, syncColumn);

            // The cache is read through connection.He(false) and the source through the provider
            // passed in; both use the same bounds from statement.p() and statement.a().
            cacheRows = QueryRecords(connection.He(false), cacheQuery, syncColumn, statement.p(), statement.a());
            sourceRows = QueryRecords(source, sourceQuery, syncColumn, statement.p(), statement.a());

            // Passing sourceKeys means log messages name the source-side key columns, even for
            // orphaned cache rows.
            inconsistencies = CompareRecords(cacheRows, sourceRows, sourceKeys, syncColumn);

            // Changes are made only when statement.C() is true; d() and B() each switch off one of
            // the two passes below.
            if (statement.C())
            {
                if (!statement.d())
                {
                    // Missing and stale rows are refreshed by the same statement, using the
                    // cache-side key columns and the key values read from the source.
                    RefreshRecords(statement.bs(), table, cacheKeys, missingRecords);
                    RefreshRecords(statement.bs(), table, cacheKeys, staleRecords);
                }
                if (!statement.B())
                {
                    // Each orphaned cache row is first refreshed from the source and is deleted
                    // only if that refresh reports zero.
                    RemoveOrphanedRecords(statement.bs(), table, cacheKeys, orphanedRecords);
                }
            }

            // The in-sync message is sent only when all three lists are empty; the completion
            // message below is sent in either case.
            if (missingRecords.CountItems() == 0 && staleRecords.CountItems() == 0 && orphanedRecords.CountItems() == 0)
            {
                events.VN("No inconsistencies found. Database is in-sync.", 1);
            }

            events.VN("CheckCache complete.", 1);

            // The count passed to ApplyLimit is the one from CompareRecords; the repair passes do
            // not change it.
            result = new ResultSetBuilder(connection, null).ApplyLimit(inconsistencies).GetResultSet();

            return result;
        }

        /// <summary>
        /// Reads rows into a map keyed by the key values, each prefixed with its length. If
        /// there is a sync column, it must be the last selected field.
        /// </summary>
        private SynchronizedTable<string, CacheRecord> QueryRecords(BaseProvider provider, IQueryNode query, string syncColumn, ExpressionBase lowerBound, ExpressionBase upperBound)
        {
            // Decides both whether the bounds are applied and whether the last selected field is
            // read as the sync value.
            bool hasSyncColumn = !StringUtil.yv(syncColumn);

            DataValueCollection parameters = new DataValueCollection();

            LeafExpression lowerCondition = null;
            LeafExpression upperCondition = null;
            Expression condition = null;

            // Parameter names depend on which bounds exist. Both bounds give sync >= @1 AND sync
            // <= @2, only a lower bound gives sync >= @1, and only an upper bound gives sync <=
            // @1. Numbering therefore always starts at 1.
            if (hasSyncColumn)
            {
                DateTimeValue lower = ParseDateTime(lowerBound);
                DateTimeValue upper = ParseDateTime(upperBound);

                if (lower != null)
                {
                    lowerCondition = new LeafExpression(new ResultColumn(syncColumn), AtomKind.GreaterOrEqual, new ColumnRef("@1"));
                    parameters.Add(new DataValue("1", 6, (object)(convertDateTimes ? lower.lD() : lower)));

                    if (upper != null)
                    {
                        upperCondition = new LeafExpression(new ResultColumn(syncColumn), AtomKind.LessOrEqual, new ColumnRef("@2"));
                        parameters.Add(new DataValue("2", 6, (object)(convertDateTimes ? upper.lD() : upper)));

                        condition = new BinaryExpression(lowerCondition,  Connective.And, upperCondition);
                    }
                    else
                    {
                        condition = lowerCondition;
                    }
                }
                else
                {
                    if (upper != null)
                    {
                        upperCondition = new LeafExpression(new ResultColumn(syncColumn), AtomKind.LessOrEqual, new ColumnRef("@1"));
                        parameters.Add(new DataValue("1", 6, (object)(convertDateTimes ? upper.lD() : upper)));

                        condition = upperCondition;
                    }
                }

                // The bound condition is ANDed onto any condition the query already has, so a
                // filter from a nested source query is kept. The query object itself is changed.
                if (condition != null)
                {
                    if (query.bx() == null)
                    {
                        query.xG(condition);
                    }
                    else
                    {
                        query.xG(new BinaryExpression(query.bx(), Connective.And, condition));
                    }
                }
            }

            // The query is rendered with the printer from connection.k() and then executed with
            // the bound parameters.
            FormulaPrinter printer = FormulaPrinter.M(connection.k());
            printer.g(query);
            SqlText sql = SqlText.g(printer.p());

            DbConnection2 reader = null;
            ConnectionHandle handle = null;
            try
            {
                // Execute the statement.
                handle = provider.Pj(new SessionContext(sql, 1));
                reader = provider.yj(handle, parameters, 0);

                // Build the result set.
                SynchronizedTable<string, CacheRecord> records = new SynchronizedTable<string, CacheRecord>();
                int fieldCount = reader.Ho();

                // Each row becomes one CacheRecord. Its key joins every key value as length,
                // colon, value: "ab" and "c" give "2:ab1:c", while "a" and "bc" give "1:a2:bc", so
                // the two do not collide. A null value gives "0:", the same as an empty string.
                while (reader.HP())
                {
                    string key = "";
                    CacheRecord record = new CacheRecord();
                    // When a sync column is present it is the last field and takes no slot in
                    // KeyValues; without one, Value keeps the default set in CacheRecord.
                    record.KeyValues = hasSyncColumn ? new string[fieldCount - 1] : new string[fieldCount];

                    for (int index = 0; index < fieldCount; index++)
                    {
                        if (hasSyncColumn && index == fieldCount - 1)
                        {
                            // The last one is the sync time of the data source.
                            record.Value = (DateTimeValue) reader.VD(index, 6);
                        }
                        else
                        {
                            record.KeyValues[index] = (string) reader.VD(index, 16);
                            key += (record.KeyValues[index] ?? "").Length + ":" + record.KeyValues[index];
                        }
                    }

                    // CompareRecords matches cache and source rows on this encoded key.
                    records.Swap(key, record);
                }

                return records;

            }
            finally
            {
                // Ensure dispose of the result set handle.
                if (reader != null)
                {
                    reader.HH();
                }

                // Ensure dispose of the command handle.
                if (handle != null)
                {
                    handle.KU();
                }
            }
        }

        /// <summary>
        /// Uses the statement's nested query when statement.i() has one, otherwise a new query over
        /// statement.u(). In both cases the select list is set to the keys plus the sync column.
        /// </summary>
        private IQueryNode BuildSourceQuery(FYs statement, ColumnList<ColumnBase> keys, string syncColumn)
        {
            IQueryNode query;

            if (statement.i() != null && statement.i().HasNestedQuery())
            {
                query = statement.i().GetNestedQuery();
            }
            else
            {
                query = new QueryBlock((SqlDialect2) null);
                query.xr(statement.u());
            }

            ColumnList<ColumnBase> fields = (ColumnList<ColumnBase>) keys.bm();

            if (!StringUtil.yv(syncColumn))
            {
                fields.Add(new ResultColumn(syncColumn));
            }

            query.xV(fields);

            return query;
        }

        /// <summary>
        /// Same select list as BuildSourceQuery, but always a new query over statement.bs(), so a
        /// filter from a nested source query does not reach the cache side.
        /// </summary>
        private IQueryNode BuildCacheQuery(FYs statement, ColumnList<ColumnBase> keys, string syncColumn)
        {
            IQueryNode query = new QueryBlock((SqlDialect2) null);
            query.xr(statement.bs());

            ColumnList<ColumnBase> fields = (ColumnList<ColumnBase>) keys.bm();

            if (!StringUtil.yv(syncColumn))
            {
                fields.Add(new ResultColumn(syncColumn));
            }

            query.xV(fields);

            return query;
        }

        /// <summary>
        /// Every column whose IsHidden() is true becomes a key column, in metadata order. When none
        /// qualifies, the list is empty.
        /// </summary>
        private ColumnList<ColumnBase> GetKeyColumns(ColumnMetadata[] columns)
        {
            ColumnList<ColumnBase> keys = new ColumnList<ColumnBase>();

            foreach (ColumnMetadata column in columns)
            {
                string name = column.GetDisplayName();
                if (column.IsHidden())
                {
                    ColumnBase keyColumn = new ResultColumn(name);
                    keys.Add(keyColumn);
                }
            }

            return keys;
        }

        /// <summary>
        /// Returns the first column with IsHidden() true and a non-empty GetCollationName() value.
        /// It returns null when there is none, and CheckCache then falls back to the plain key
        /// columns.
        /// </summary>
        private ColumnMetadata FindMappedKeyColumn(ColumnMetadata[] columns)
        {
            foreach (ColumnMetadata column in columns)
            {
                if (column.IsHidden())
                {
                    string mapping = column.GetCollationName();
                    if (!StringUtil.yv(mapping))
                    {
                        return column;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Candidates from ColumnBinder.p are tried in order, and the first that matches a column
        /// display name via StringUtil.Qn wins. For candidates ["modified", "updated"] on a table
        /// with only "updated", the result is "updated". With no candidates or no match, the result
        /// is null.
        /// </summary>
        private string FindSyncColumn(ColumnMetadata[] columns, QueryField table)
        {
            string[] candidates = ColumnBinder.p((AdapterOptions) connection,table, connection.HQ());

            string found = null;

            if (candidates != null)
            {
                foreach (string candidate in candidates)
                {
                    foreach (ColumnMetadata column in columns)
                    {
                        if (StringUtil.Qn(candidate, column.GetDisplayName()))
                        {
                            found = candidate;
                            // Leaves the column loop; the check below then leaves the candidate
                            // loop, so earlier candidates take precedence.
                            break;
                        }
                    }

                    if (!StringUtil.yv(found))
                    {
                        break;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Check whether cached records are current and whether cached rowids match records in source-db
        /// </summary>
        /// <param name="cacheRows">records read from the cache, by key</param>
        /// <param name="sourceRows">records read from the data source, by key</param>
        /// <param name="keys">a list of fields that compose the key</param>
        /// <param name="syncColumn">column holding the last modification time</param>
        /// <returns>Returns the number of records that are out-of-date or missing.</returns>
        private int CompareRecords(SynchronizedTable<string, CacheRecord> cacheRows, SynchronizedTable<string, CacheRecord> sourceRows, ColumnList<ColumnBase> keys, string syncColumn)
        {
            // Walks the source keys. A key also in the cache is checked for staleness and then
            // removed from cacheRows, so whatever remains in cacheRows afterwards exists only in
            // the cache. The caller's cacheRows map is changed by this call.
            AttributeEnumerator sourceKeys = sourceRows.GetKeyList();
            bool hasSyncColumn = !StringUtil.yv(syncColumn);

            int count = 0;

            while (sourceKeys.UK())
            {
                string key = (string) sourceKeys.UH();

                CacheRecord sourceRecord = sourceRows.GetItem(key);

                if (cacheRows.ContainsKey(key))
                {
                    if (hasSyncColumn)
                    {
                        CacheRecord cacheRecord = cacheRows.GetItem(key);

                        // Only the source value is converted; the cache value is compared as it
                        // was read.
                        if (convertDateTimes)
                        {
                            // NOTE: Since date/time field is stored as numeric in ODBC, the last update time is converted
                            // to long in order to be comparable.
                            if (sourceRecord.Value != null)
                            {
                                sourceRecord.Value = sourceRecord.Value.lD();
                            }
                        }

                        // A missing value on either side counts as stale, as does any pair for
                        // which QA returns false.
                        if (cacheRecord.Value == null || sourceRecord.Value == null || !cacheRecord.Value.QA(sourceRecord.Value))
                        {
                            staleRecords.Add(sourceRecord);
                            LogRecord("Record from source with [{0}] = '{1}' is out of date in the cache.", keys, sourceRecord, 2);
                            count++;
                        }
                    }

                    cacheRows.RemoveItem(key);
                }
                else
                {
                    // Record is in source-db but not in cache
                    LogRecord("Record from source with [{0}] = '{1}' could not be found in the cache.", keys, sourceRecord, 2);
                    missingRecords.Add(sourceRecord);
                    count++;
                }
            }

            // Example: source keys {A, B}, cache keys {B, C}, and equal sync values for B. A is
            // missing, C is orphaned, and the method returns 2.
            if (cacheRows.GetCount() > 0)
            {
                AttributeEnumerator cacheKeys = cacheRows.GetKeyList();

                while (cacheKeys.UK())
                {
                    string key = (string) cacheKeys.UH();
                    CacheRecord cacheRecord = cacheRows.GetItem(key);
                    orphanedRecords.Add(cacheRecord);
                    LogRecord("Record from cache with [{0}] = '{1}' could not be found in the data source.", keys, cacheRecord, 2);
                    count++;
                }
            }

            return count;
        }

        private string BuildRefreshStatement(QueryField cacheTable, QueryField sourceTable, ColumnList<ColumnBase> keys)
        {
            QueryBlock select = new QueryBlock((SqlDialect2) null);
            select.SetPrimaryField(sourceTable);
            ColumnList<ColumnBase> fields = new ColumnList<ColumnBase>();
            fields.Add(new ColumnProjection());

            select.SetTableSources(fields);
            select.SetHavingCondition(BuildKeyCondition(keys));

            ConnectionBuilder statement = new ConnectionBuilder((SqlDialect2) null);
            statement.xr(cacheTable);
            statement.q((IQueryNode) select);

            FormulaPrinter printer = FormulaPrinter.M(connection.k());
            printer.g(statement);
            string sql = printer.p();

            return sql;
        }

        private string BuildDeleteStatement(QueryField table, ColumnList<ColumnBase> keys)
        {
            DeleteStatement2 delete = new DeleteStatement2((SqlDialect2) null);
            delete.xr(table);
            delete.SetCondition(BuildKeyCondition(keys));

            FormulaPrinter printer = FormulaPrinter.M(connection.k());
            printer.g(delete);
            string sql = printer.p();

            return sql;
        }

        /// <summary>
        /// The SQL and one parameter per key (p0, p1, ...) are created once. For each record, the
        /// values are overwritten in place from KeyValues, and a new command is built and run. The
        /// sum of the Hm() results is returned.
        /// </summary>
        private int RefreshRecords(QueryField cacheTable, QueryField sourceTable, ColumnList<ColumnBase> keys, TypedList<CacheRecord> records)
        {
            int affected = 0;

            DataValueCollection parameters = new DataValueCollection();
            string sql = BuildRefreshStatement(cacheTable, sourceTable, keys);

            for (int index = 0; index < keys.C(); index++)
            {
                parameters.Add(new DataValue("p" + index, null));
            }

            for (int recordIndex = 0; recordIndex < records.CountItems(); recordIndex++)
            {
                CacheRecord record = records.GetAt(recordIndex);

                for (int valueIndex = 0; valueIndex < parameters.C(); valueIndex++)
                {
                    // KeyValues must hold a value for every key, in key order.
                    parameters.t(valueIndex).SetValue(record.KeyValues[valueIndex]);
                }

                StatementBase command;

                CommandFactory factory = new CommandFactory();
                command = factory.VV(connection, 1, sql);

                // The option is set only on CacheCommand instances; other command types run
                // without it.
                if (command is CacheCommand)
                {
                    ((CacheCommand) command).Options.fjr = "evdefen_cc_temp";
                }

                DbConnection2 result = null;

                try
                {
                    result = command.oF(parameters);
                    affected += result.Hm();
                }
                finally
                {
                    // Ensure dispose of the result handle.
                    if (result != null)
                    {
                        result.HH();
                    }
                }
            }

            return affected;
        }

        /// <summary>
        /// For each orphaned cache row, runs the refresh statement with that row's key. When the
        /// refresh reports 0, the row is deleted from the cache through connection.He(false) using
        /// the delete statement and the same parameters. An exception from the refresh ends the
        /// pass after its result is disposed.
        /// </summary>
        private int RemoveOrphanedRecords(QueryField cacheTable, QueryField sourceTable, ColumnList<ColumnBase> keys, TypedList<CacheRecord> records)
        {
            int affected = 0;

            DataValueCollection parameters = new DataValueCollection();
            string sql = BuildRefreshStatement(cacheTable, sourceTable, keys);
            string deleteSql = BuildDeleteStatement(cacheTable, keys);

            for (int index = 0; index < keys.C(); index++)
            {
                parameters.Add(new DataValue("p" + index, null));
            }

            CommandFactory factory = new CommandFactory();
            BaseProvider cache = connection.He(false);

            for (int recordIndex = 0; recordIndex < records.CountItems(); recordIndex++)
            {
                CacheRecord record = records.GetAt(recordIndex);

                for (int valueIndex = 0; valueIndex < parameters.C(); valueIndex++)
                {
                    parameters.t(valueIndex).SetValue(record.KeyValues[valueIndex]);
                }

                StatementBase command = factory.VV(connection, 1, sql);

                if (command is CacheCommand)
                {
                    ((CacheCommand) command).Options.fjr = "evdefen_cc_temp";
                }

                int refreshed = -1;
                DbConnection2 result = null;

                try
                {
                    result = command.oF(parameters);
                    refreshed = result.Hm();
                }
                finally
                {
                    // Ensure dispose of the result handle.
                    if (result != null)
                    {
                        result.HH();
                    }
                }

                // Only an exact 0 leads to the delete; the start value of -1 is replaced by every
                // successful run.
                if (refreshed == 0)
                {
                    ConnectionHandle handle = null;

                    try
                    {
                        handle = cache.Pj(new SessionContext(SqlText.g(deleteSql), 1));
                        result = cache.yj(handle, parameters, 0);
                    }
                    finally
                    {
                        // Ensure dispose of the result set handle.
                        if (result != null)
                        {
                            result.HH();
                        }

                        if (handle != null)
                        {
                            handle.KU();
                        }
                    }
    
                }
            }

            int total = affected;

            return total;
        }

        private Expression BuildKeyCondition(ColumnList<ColumnBase> keys)
        {
            Expression condition = null;

            for (int index = 0; index < keys.C(); index++)
            {
                ColumnBase key = keys.t(index);

                LeafExpression comparison = new LeafExpression(key, AtomKind.Equal, new ColumnRef("@p" + index));

                if (condition == null)
                {
                    condition = comparison;
                }
                else
                {
                    condition = new BinaryExpression(condition,Connective.And,comparison);
                }
            }

            return condition;
        }

        /// <summary>
        /// Nothing is logged when level is above connection.sq(); level -1 is always logged. Key
        /// names and record values are each joined with commas, so keys (id, region) with values
        /// (7, EU) give "id,region" and "7,EU". Both strings are passed with the message to
        /// StringUtil.mw and sent through events.VN.
        /// </summary>
        private void LogRecord(string message, ColumnList<ColumnBase> keys, CacheRecord record, int level)
        {
            if (level != -1 && level > connection.sq())
            {
                return;
            }

            string sb = "";
            string sa = "";

            for (int index = 0; index < keys.C(); index++)
            {
                if (sb.Length > 0)
                {
                    sb += ",";
                    sa += ",";
                }

                sb += keys.t(index).h();
                // Indexes KeyValues by key position, so the record must have a value for every
                // key.
                sa += record.KeyValues[index];
            }

            this.events.VN(StringUtil.mw(message, sb, sa), level);
        }

        /// <summary>
        /// Returns null for a null expression, meaning no bound. A ColumnRef is parsed from its
        /// text with DateTimeValue.L. A RoutineReference is compiled, evaluated in connection.KI()
        /// and must yield a DateTimeValue. Anything else throws, quoting the expression's text when
        /// bQ() is true.
        /// </summary>
        private DateTimeValue ParseDateTime(ExpressionBase expression)
        {
            if (expression == null)
            {
                return null;
            }

            if (expression is ColumnRef)
            {
                return DateTimeValue.L(expression.be().O().ToString());
            }

            if (expression is RoutineReference)
            {
                RoutineReference routine = (RoutineReference) expression;
                EvaluationContext context = connection.KI();

                Expression2 compiled = new BindingCache().Kz(expression);
                object value = compiled.GP(context, null);
                if (value is DateTimeValue)
                {
                    return (DateTimeValue) value;
                }

                throw ErrorFactory.q("", "The method '{0}' is not supported yet.", routine.h());
            }

            string sb = expression.bQ() ? expression.be().O().ToString() : "";
            throw ErrorFactory.q("", "Unexpected token encountered: [{0}].", sb);

        }

        /// <summary>
        /// One row from either side: the key values in select order, and Value as the sync time.
        /// Value starts as DateTimeValue(0L) and stays that way when no sync column is read.
        /// </summary>
        internal sealed class CacheRecord
        {
            public string[] KeyValues = null;
            public DateTimeValue Value = new DateTimeValue(0L);

            public CacheRecord()
            {
            }
        }
    }
}
