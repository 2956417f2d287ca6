/*
 * Keeps database metadata (tables, columns, procedures and procedure parameters) in four cache
 * tables, reached through the provider returned by connection.He(false), and falls back to the
 * wrapped inner provider when the cache has nothing. Each lookup builds a parameterized WHERE
 * clause that compares LOWER(column) with lowercased arguments, reads the matching rows through a
 * row mapper, and treats zero rows or a read error as a miss. On a miss it asks the inner
 * provider, writes the result into the cache table (creating the table from the mapper's field
 * list if it is absent) and returns the result. A mapper's GetFields, GetValues and ReadRecord
 * must agree on column order, because both inserts and reads go by position. Transaction, timeout
 * and statement calls pass straight through to the inner provider.
 */
namespace QueryEngine {
    internal class SchemaCache : BaseProvider {
        /// <summary>
        /// Set by casting the constructor's options argument. All cache access, identifier-case
        /// checks and setting reads go through it.
        /// </summary>
        private DataConnection connection;
        /// <summary>
        /// The wrapped provider that answers every cache miss. Pass-through methods check it for
        /// null and return neutral results such as true, 0, empty arrays or null.
        /// </summary>
        private BaseProvider inner;
        /// <summary>
        /// Left null when the connection is null. Every logging site below checks it before use.
        /// </summary>
        private ILogSink logSink;
        /// <summary>
        /// The options object is cast to DataConnection, so any other type throws
        /// InvalidCastException at construction; a null options argument leaves both connection and
        /// logSink null.
        /// </summary>
        public SchemaCache(AdapterOptions options, BaseProvider innerProvider) {
            this.connection = (DataConnection)options;
            this.logSink = this.connection == null ? null : this.connection.HQ();
            this.inner = innerProvider;
        }
        public bool IsOpen() {
            // With no inner provider the wrapper reports itself as open, so callers that check
            // IsOpen before using it are not blocked.
            return this.inner == null ? true : this.inner.IsOpen();
        }
        public void SetAutoCommit(bool autoCommit) {
            if (this.inner != null) {
                this.inner.SetAutoCommit(autoCommit);
            }
        }
        public void Commit() {
            if (this.inner != null) {
                this.inner.Commit();
            }
        }
        public void Rollback() {
            if (this.inner != null) {
                this.inner.Rollback();
            }
        }
        public void Release() {
            if (this.inner != null) {
                this.inner.Release();
            }
        }
        public int GetTimeout() {
            // A missing inner provider reports a timeout of 0 instead of throwing.
            return this.inner == null ? 0 : this.inner.GetTimeout();
        }
        public void SetTimeout(int timeout) {
            if (this.inner != null) {
                this.inner.SetTimeout(timeout);
            }
        }
        public void Initialize() {}
        /// <summary>
        /// Deletes cached rows for one catalog, schema and table from the named cache table,
        /// matching without regard to case. Any argument that is null adds no condition, so passing
        /// all three as null empties the whole cache table, which is how GetColumns clears the
        /// column cache.
        /// </summary>
        public void ClearTableCache(string cacheTableName, string catalog, string schema, string tableName) {
            BaseProvider session = null;
            try {
                // A failure to obtain the cache provider is swallowed, and the method then returns
                // at the null check without deleting anything.
                session = this.connection.He(false);
            } catch (System.Exception) {}
            if (session == null) {
                return;
            }
            // Conditions share one parameter collection, so the placeholders stay in step with the
            // values added; for example catalog "Sales" and table "Orders" with a null schema give
            // two conditions joined by AND, with the values "sales" and "orders".
            DataValueCollection parameters = new DataValueCollection();
            TextBuilder where = new TextBuilder();
            this.AppendCondition(where, parameters, "catalogname", catalog);
            this.AppendCondition(where, parameters, "schemaname", schema);
            this.AppendCondition(where, parameters, "tablename", tableName);
            this.DeleteCachedRows(session, cacheTableName, where.ToString(), parameters);
        }
        public TypeNameKey[] GetCatalogs() {
            if (this.inner != null) {
                return this.inner.GetCatalogs();
            } else {
                return new TypeNameKey[0];
            }
        }
        public NamedDescriptor[] GetSchemas(string catalog) {
            if (this.inner != null) {
                return this.inner.GetSchemas(catalog);
            } else {
                return new NamedDescriptor[0];
            }
        }
        /// <summary>
        /// Starts the two-pass lookup with retried set to false. The second pass only happens
        /// inside GetTablesCore after a cache refill.
        /// </summary>
        public CacheKey[] GetTables(string catalog, string schema, string tableName, string[] tableTypes) {
            CacheKey[] tables = this.GetTablesCore(catalog, schema, tableName, tableTypes, false);
            return tables;
        }
        /// <summary>
        /// First pass (retried false) reads the cache with every filter, including table types. On
        /// a miss it reloads all types from the provider, replaces the matching cache rows and runs
        /// once more with retried true. That second pass answers from the cache alone and returns
        /// an empty array instead of null when nothing matches the type filter.
        /// </summary>
        private CacheKey[] GetTablesCore(string catalog, string schema, string tableName, string[] tableTypes, bool retried) {
            BaseProvider session = this.connection.He(false);
            CacheKey[] tables = null;
            TableRowMapper mapper = new TableRowMapper();
            DataValueCollection parameters = new DataValueCollection();
            TextBuilder where = new TextBuilder();
            this.AppendCondition(where, parameters, "catalogname", catalog);
            this.AppendCondition(where, parameters, "schemaname", schema);
            this.AppendCondition(where, parameters, "tablename", tableName);
            // A null or empty tableTypes array adds no IN clause, so rows of every type match.
            this.AppendInCondition(where, parameters, "tabletype", tableTypes);
            // A null reader means the cache table is missing, the select failed or no provider was
            // available, and tables stays null, which counts as a miss.
            DbConnection2 reader = this.QueryCacheTable(session, "sys_tables", where.ToString(), parameters);
            if (reader != null) {
                try {
                    tables = this.ReadTables(reader, mapper);
                } finally {
                    // The reader is closed even when mapping throws. ReadTables itself catches
                    // mapping errors and returns null.
                    reader.HH();
                }
            }
            // On the second pass there is no further provider call, which limits the recursion to
            // one level.
            if (retried) {
                return tables == null ? new CacheKey[0] : tables;
            }
            if (tables == null) {
                // The provider is asked with no type filter, so every table type for this catalog,
                // schema and table name is stored at once. Later calls that filter by a different
                // type can then be answered from the cache.
                tables = this.inner.GetTables(catalog, schema, tableName, null);
                // Old rows for this catalog, schema and table are deleted before the fresh list is
                // inserted, so repeated misses do not pile up duplicate rows.
                this.ClearTableCache("sys_tables", catalog, schema, tableName);
                this.StoreInCache(session, "sys_tables", mapper, tables);
                // When the provider returns no tables, its empty array is returned directly. Zero
                // cached rows also read back as a miss, so such a lookup reaches the provider
                // again on every call.
                if (tables.Length > 0) {
                    tables = this.GetTablesCore(catalog, schema, tableName, tableTypes, true);
                }
            }
            return tables;
        }
        /// <summary>
        /// Looks up cached columns for the given catalog, schema and table, and on a miss loads
        /// them from the inner provider in one of two ways chosen by a connection setting.
        /// </summary>
        public ColumnMetadata[] GetColumns(string catalog, string schema, string tableName) {
            BaseProvider session = this.connection.He(false);
            ColumnMetadata[] columns = null;
            ColumnRowMapper mapper = new ColumnRowMapper();
            DataValueCollection parameters = new DataValueCollection();
            TextBuilder where = new TextBuilder();
            this.AppendCondition(where, parameters, "catalogname", catalog);
            this.AppendCondition(where, parameters, "schemaname", schema);
            this.AppendCondition(where, parameters, "tablename", tableName);
            DbConnection2 reader = this.QueryCacheTable(session, "sys_tablecolumns", where.ToString(), parameters);
            if (reader != null) {
                try {
                    columns = this.ReadColumns(reader, mapper);
                } finally {
                    reader.HH();
                }
            }
            if (columns == null) {
                // When StringUtil.Qg finds "Columns" in the setting array (a result above -1),
                // every column from the provider is fetched with no filter and the whole column
                // cache is rebuilt. Otherwise only the requested table's columns are fetched and
                // added.
                if (StringUtil.Qg((string[])this.connection.HD((SettingKey)93), "Columns") > -1) {
                    columns = this.inner.GetColumns(null, null, null);
                    // Passing null for all three names empties the entire column cache table
                    // before the full list is written back.
                    this.ClearTableCache("sys_tablecolumns", null, null, null);
                    // The full provider list goes into the cache, but only columns matching the
                    // arguments are returned to the caller.
                    columns = this.CacheColumnsAndFilter(session, mapper, columns, catalog, schema, tableName);
                } else {
                    // Columns are appended without clearing first. A miss here means no cached
                    // rows matched these filters, so rows for other tables already in the cache
                    // are left as they are.
                    columns = this.inner.GetColumns(catalog, schema, tableName);
                    this.StoreInCache(session, "sys_tablecolumns", mapper, columns);
                }
            }
            return columns;
        }
        public IndexDefinition[] GetPrimaryKeys(string catalog, string schema, string tableName) {
            IndexDefinition[] keys = null;
            return keys;
        }
        public FieldDefinition[] GetProcedureColumns(string catalog, string schema, string procedureName, int kind) {
            FieldDefinition[] fields = null;
            return fields;
        }
        public ColumnSpec[] GetIndexes(string catalog, string schema, string tableName) {
            ColumnSpec[] indexes = new ColumnSpec[0];
            return indexes;
        }
        /// <summary>
        /// Follows the same read-then-fill pattern as GetColumns, using the procedure cache table
        /// and a procedure mapper; a null result from the cache reader sends the call to the inner
        /// provider and stores what it returns.
        /// </summary>
        public ModuleDescriptor[] GetProcedures(string catalog, string schema, string procedureName) {
            BaseProvider session = this.connection.He(false);
            ModuleDescriptor[] procedures = null;
            ProcedureInfoMapper mapper = new ProcedureInfoMapper();
            DataValueCollection parameters = new DataValueCollection();
            TextBuilder where = new TextBuilder();
            this.AppendCondition(where, parameters, "catalogname", catalog);
            this.AppendCondition(where, parameters, "schemaname", schema);
            DbConnection2 reader = this.QueryCacheTable(session, "sys_sps", where.ToString(), parameters);
            if (reader != null) {
                try {
                    procedures = this.ReadProcedures(reader, mapper);
                } finally {
                    reader.HH();
                }
            }
            // A miss is either no cache table, a failed select, a read error or zero matching
            // rows, and all four lead to a provider call followed by a cache write.
            if (procedures == null) {
                procedures = this.inner.GetProcedures(catalog, schema, procedureName);
                this.StoreInCache(session, "sys_sps", mapper, procedures);
            }
            return procedures;
        }
        /// <summary>
        /// Same read-then-fill pattern for procedure parameters. The only cache condition comes
        /// from procedureName, and a null name adds none, so every cached parameter row would
        /// match.
        /// </summary>
        public ScanSettings[] GetProcedureParameters(string catalog, string schema, string procedureName) {
            BaseProvider session = this.connection.He(false);
            ScanSettings[] procedureParameters = null;
            ParameterInfoMapper mapper = new ParameterInfoMapper();
            DataValueCollection parameters = new DataValueCollection();
            TextBuilder where = new TextBuilder();
            this.AppendCondition(where, parameters, "procedurename", procedureName);
            DbConnection2 reader = this.QueryCacheTable(session, "sys_spparams", where.ToString(), parameters);
            if (reader != null) {
                try {
                    procedureParameters = this.ReadParameters(reader, mapper);
                } finally {
                    reader.HH();
                }
            }
            if (procedureParameters == null) {
                procedureParameters = this.inner.GetProcedureParameters(catalog, schema, procedureName);
                this.StoreInCache(session, "sys_spparams", mapper, procedureParameters);
            }
            return procedureParameters;
        }
        public ConnectionHandle Prepare(SessionContext context) {
            if (this.inner != null) {
                return this.inner.Prepare(context);
            } else {
                return null;
            }
        }
        public FunctionSignature Execute(ConnectionHandle handle) {
            if (this.inner != null) {
                return this.inner.Execute(handle);
            } else {
                return null;
            }
        }
        public DbConnection2 ExecuteReader(ConnectionHandle handle, DataValueCollection parameters, int options) {
            if (this.inner != null) {
                return this.inner.ExecuteReader(handle, parameters, options);
            } else {
                return null;
            }
        }
        public void Flush() {
            if (this.inner != null) {
                this.inner.Flush();
            }
        }
        public void Reload() {
            if (this.inner != null) {
                this.inner.Reload();
            }
        }
        public void Sync() {
            if (this.inner != null) {
                this.inner.Sync();
            }
        }
        public BaseProvider GetInner() {
            BaseProvider provider = this.inner;
            return provider;
        }
        public void Cancel(ConnectionHandle handle) {}
        /// <summary>
        /// Drops the four cache tables by their lowercase names, without the identifier-case
        /// folding the other cache methods apply. The next lookup of each kind then misses and
        /// rebuilds its table.
        /// </summary>
        public void DropCacheTables() {
            BaseProvider session = this.connection.He(false);
            string[] tableNames = new string[4]{"sys_tables", "sys_tablecolumns", "sys_sps", "sys_spparams"};
            foreach (string tableName in tableNames) {
                TableHelper.DropTable(session, new QueryField(tableName));
            }
        }
        /// <summary>
        /// Returns an open reader over the matching cache rows, or null when the name is empty, no
        /// provider was given, the table does not exist or the select throws. Callers close the
        /// reader and treat null as a miss.
        /// </summary>
        private DbConnection2 QueryCacheTable(BaseProvider session, string tableName, string where, DataValueCollection parameters) {
            if (tableName == null || tableName.Length == 0 || session == null) {
                return null;
            }
            if (where == null) {
                where = "";
            }
            // When the connection's Vz check for "storesuppercaseidentifiers" is true, both the
            // table name and the WHERE text are uppercased; failing that, a true check for
            // "storeslowercaseidentifiers" lowercases them; with neither, they stay as given.
            if (this.connection.Vz("storesuppercaseidentifiers", false)) {
                tableName = tableName.ToUpper();
                where = where.ToUpper();
            } else if (this.connection.Vz("storeslowercaseidentifiers", false)) {
                tableName = tableName.ToLower();
                where = where.ToLower();
            }
            QueryField table = new QueryField(tableName);
            try {
                // A missing table is not an error here: the method falls through and returns null,
                // and the caller creates the table when it stores the provider's result.
                if (TableHelper.TableExists(session, table)) {
                    return TableHelper.SelectRecords(this.connection, session, table, where, parameters);
                }
            } catch (System.Exception) {
                try {
                    // After a select failure the table is dropped only when its name does not
                    // start with "sys_", compared in lowercase. Any error from the drop is
                    // ignored.
                    if (!tableName.ToLower().StartsWith("sys_")) {
                        TableHelper.DropTable(session, table);
                    }
                } catch (System.Exception) {}
            }
            return null;
        }
        /// <summary>
        /// Runs a parameterized DELETE on an existing cache table. Errors are logged, not thrown,
        /// so callers such as GetTablesCore can go on to insert fresh rows even when the delete did
        /// not happen.
        /// </summary>
        private void DeleteCachedRows(BaseProvider session, string tableName, string where, DataValueCollection parameters) {
            if (tableName == null || tableName.Length == 0 || session == null) {
                return;
            }
            if (where == null) {
                where = "";
            }
            if (this.connection.Vz("storesuppercaseidentifiers", false)) {
                tableName = tableName.ToUpper();
                where = where.ToUpper();
            } else if (this.connection.Vz("storeslowercaseidentifiers", false)) {
                tableName = tableName.ToLower();
                where = where.ToLower();
            }
            QueryField table = new QueryField(tableName);
            ConnectionHandle statement = null;
            DbConnection2 reader = null;
            try {
                if (TableHelper.TableExists(session, table)) {
                    FormulaPrinter printer = FormulaPrinter.C();
                    string sql = "DELETE FROM " + printer.MR(table);
                    // An empty WHERE text produces a bare DELETE that removes every row in the
                    // table.
                    if (where != null && !where.Equals("")) {
                        sql = sql + " WHERE " + where;
                    }
                    // The statement runs through the same Prepare and ExecuteReader path used for
                    // queries. A reader is kept only so it can be closed in the finally block.
                    statement = session.Prepare(new SessionContext(SqlText.g(sql), 1));
                    reader = session.ExecuteReader(statement, parameters, 0);
                }
            } catch (System.Exception) {
                // A failed delete is reported at level 5 with the cache table's name, and the
                // method then returns normally.
                if (this.logSink != null) {
                    ILogSink sink = this.logSink;
                    int level = 5;
                    string category = "[ |Q-Id]\t[META|Cache ] DbMetaCacheContext";
                    string format = "Resetting cache failed. TableName:{0}";
                    string[] arguments = new string[1]{tableName};
                    sink.LogDetail(level, category, StringUtil.FormatMessage(format, arguments), "META", "Cache ");
                }
            } finally {
                // The reader and statement are closed on success and on failure.
                if (reader != null) {
                    try {
                        reader.HH();
                    } catch (System.Exception) {}
                }
                if (statement != null) {
                    try {
                        statement.KU();
                    } catch (System.Exception) {}
                }
            }
        }
        /// <summary>
        /// Maps every row the reader yields into a CacheKey. A null result means either no rows or
        /// a failure during mapping, and callers treat both as a cache miss.
        /// </summary>
        private CacheKey[] ReadTables(DbConnection2 reader, RowMapper<CacheKey> mapper) {
            try {
                TypedList<CacheKey> items = new TypedList<CacheKey>();
                while (reader.HP()) {
                    CacheKey item = mapper.ReadRecord(reader);
                    items.Add(item);
                }
                // Zero rows give null rather than an empty array, so an empty cache result always
                // sends the caller to the provider.
                if (items.CountItems() > 0) {
                    return items.ToTypedArray(typeof (CacheKey));
                } else {
                    return null;
                }
            } catch (System.Exception) {
                return null;
            }
        }
        /// <summary>
        /// Same loop as ReadTables for column rows: null for no rows or any failure, otherwise a
        /// typed array in read order.
        /// </summary>
        private ColumnMetadata[] ReadColumns(DbConnection2 reader, RowMapper<ColumnMetadata> mapper) {
            try {
                TypedList<ColumnMetadata> items = new TypedList<ColumnMetadata>();
                while (reader.HP()) {
                    ColumnMetadata item = mapper.ReadRecord(reader);
                    items.Add(item);
                }
                if (items.CountItems() > 0) {
                    return items.ToTypedArray(typeof (ColumnMetadata));
                } else {
                    return null;
                }
            } catch (System.Exception) {
                return null;
            }
        }
        /// <summary>
        /// Same loop for procedure rows, with the same null result for an empty read or an
        /// exception.
        /// </summary>
        private ModuleDescriptor[] ReadProcedures(DbConnection2 reader, RowMapper<ModuleDescriptor> mapper) {
            try {
                TypedList<ModuleDescriptor> items = new TypedList<ModuleDescriptor>();
                while (reader.HP()) {
                    ModuleDescriptor item = mapper.ReadRecord(reader);
                    items.Add(item);
                }
                if (items.CountItems() > 0) {
                    return items.ToTypedArray(typeof (ModuleDescriptor));
                } else {
                    return null;
                }
            } catch (System.Exception) {
                return null;
            }
        }
        /// <summary>
        /// Same loop for procedure parameter rows, with the same null result for an empty read or
        /// an exception.
        /// </summary>
        private ScanSettings[] ReadParameters(DbConnection2 reader, RowMapper<ScanSettings> mapper) {
            try {
                TypedList<ScanSettings> items = new TypedList<ScanSettings>();
                while (reader.HP()) {
                    ScanSettings item = mapper.ReadRecord(reader);
                    items.Add(item);
                }
                if (items.CountItems() > 0) {
                    return items.ToTypedArray(typeof (ScanSettings));
                } else {
                    return null;
                }
            } catch (System.Exception) {
                return null;
            }
        }
        private void AppendCondition(TextBuilder where, DataValueCollection parameters, string column, string value) {
            if (value != null) {
                // " AND " is added only when the builder already holds text (where.k() above
                // zero), so the first condition has no leading connector.
                if (where.k() > 0) {
                    where.NV(" AND ");
                }
                // The placeholder number comes from parameters.C() plus one, so it tracks the
                // collection shared by every condition in the clause. This keeps each placeholder
                // name unique within one statement.
                int index = parameters.C() + 1;
                where.NV("LOWER(").NV(column).NV(") = ").NV("@p" + index);
                parameters.Add(new DataValue("p" + index, 16, (object)value.ToLower()));
            }
        }
        private void AppendInCondition(TextBuilder where, DataValueCollection parameters, string column, string[] values) {
            if (values == null || !(values.Length > 0)) {
                return;
            }
            if (where.k() > 0) {
                where.NV(" AND ");
            }
            where.NV("LOWER(").NV(column).NV(") IN ").NV("( ");
            for (int i = 0; i < values.Length; i++) {
                // A comma goes before every placeholder except the first, so the list has no
                // leading or trailing separator.
                if (i != 0) {
                    where.NV(", ");
                }
                int index = parameters.C() + 1;
                where.NV("@p" + index);
                parameters.Add(new DataValue("p" + index, 16, (object)values[i].ToLower()));
            }
            where.NV(" )");
        }
        /// <summary>
        /// Writes the provider's full column list into the column cache and returns only the
        /// columns that pass the catalog, schema and table checks. If the writing fails part way,
        /// the cache table is dropped and the filtered list is still returned from memory.
        /// </summary>
        private ColumnMetadata[] CacheColumnsAndFilter(BaseProvider session, ColumnRowMapper mapper, ColumnMetadata[] allColumns, string catalog, string schema, string tableName) {
            string cacheTableName = "sys_tablecolumns";
            if (this.connection.Vz("storesuppercaseidentifiers", false)) {
                cacheTableName = cacheTableName.ToUpper();
            } else if (this.connection.Vz("storeslowercaseidentifiers", false)) {
                cacheTableName = cacheTableName.ToLower();
            }
            // An empty or null provider list returns an empty array, and no table is created.
            if (allColumns == null || allColumns.Length == 0) {
                return new ColumnMetadata[0];
            }
            ColumnCollection2 result = new ColumnCollection2();
            QueryField table = new QueryField(cacheTableName);
            try {
                // Both the CREATE TABLE and the INSERT text are produced by a printer obtained for
                // "Sqlite", whatever the inner provider is.
                FormulaPrinter printer = FormulaPrinter.B("Sqlite");
                // The table is created only when it does not exist. Its column names, types and
                // lengths come from the mapper's field descriptors, so the layout always follows
                // the mapper's order.
                if (!TableHelper.TableExists(session, table)) {
                    ColumnList<ColumnDefinition2> definitions = new ColumnList<ColumnDefinition2>();
                    ColumnDescriptor[] fields = mapper.GetFields();
                    for (int i = 0; i < fields.Length; i++) {
                        ColumnDescriptor field = fields[i];
                        ColumnDefinition2 definition = new ColumnDefinition2();
                        definition.u = field.Name;
                        definition.fey = DataTypeMapper.n(field.Size);
                        definition.o = "" + field.MaxLength;
                        definitions.Add(definition);
                    }
                    CreateTableStatement2 create = new CreateTableStatement2(null);
                    create.xr(table);
                    create.SetColumns(definitions);
                    printer.g(create);
                    ConnectionHandle statement = null;
                    DbConnection2 reader = null;
                    try {
                        statement = session.Prepare(new SessionContext(SqlText.g(printer.p()), 1));
                        reader = session.ExecuteReader(statement, null, 0);
                    } finally {
                        if (reader != null) {
                            reader.HH();
                        }
                        if (statement != null) {
                            statement.KU();
                        }
                    }
                }
                ColumnList<ColumnBase> columns = new ColumnList<ColumnBase>();
                DataValueCollection parameters = new DataValueCollection();
                int index = 0;
                // One placeholder per mapper field, numbered from @p0 in field order; for a
                // 23-field mapper that is @p0 to @p22. The INSERT text is built once and reused
                // for every column.
                ColumnDescriptor[] insertFields = mapper.GetFields();
                for (int i = 0; i < insertFields.Length; i++) {
                    ColumnDescriptor field = insertFields[i];
                    columns.Add(new ResultColumn(field.Name, new ColumnRef("@p" + index)));
                    parameters.Add(new DataValue("p" + index, null));
                    index++;
                }
                InsertStatement insert = new InsertStatement(null);
                insert.xr(table);
                insert.xV(columns);
                printer.g(insert);
                string insertSql = printer.p();
                // Each column is inserted with its own prepared statement, and the parameter
                // entries are refilled from the mapper's values before each run.
                foreach (ColumnMetadata column in allColumns) {
                    CellBatch values = mapper.GetValues(column);
                    // When values.u() differs from parameters.C(), the exception thrown here is
                    // caught below, so the cache table is dropped and the filtered result is built
                    // from memory.
                    if (values.u() != parameters.C()) {
                        throw ErrorFactory.q("", "Caching metadata failed. The values number [{0}] is different with parameter number [{1}].", new object[2]{"" + values.u(), "" + parameters.C()});
                    }
                    for (int i = 0; i < values.u(); i++) {
                        parameters.t(i).SetValue(values.k(i));
                    }
                    ConnectionHandle statement = null;
                    DbConnection2 reader = null;
                    try {
                        // The statement and reader are closed in the finally block even when
                        // execution throws, and the outer catch then handles the failure.
                        statement = session.Prepare(new SessionContext(SqlText.g(insertSql), 1));
                        reader = session.ExecuteReader(statement, parameters, 0);
                    } finally {
                        if (reader != null) {
                            reader.HH();
                        }
                        if (statement != null) {
                            statement.KU();
                        }
                    }
                    // The filter runs only after a successful insert. Each argument for which
                    // StringUtil.yv is true imposes no restriction; otherwise StringUtil.Qn
                    // compares it with the column getter shown.
                    if ((StringUtil.yv(catalog) || StringUtil.Qn(catalog, column.GetName()))
                        && (StringUtil.yv(schema) || StringUtil.Qn(schema, column.GetQualifier()))
                        && (StringUtil.yv(tableName) || StringUtil.Qn(tableName, column.GetSchemaName()))) {
                        result.M(column);
                    }
                }
            } catch (System.Exception) {
                // If caching stops part way, the requested columns are still taken from the full
                // provider list.
                result = new ColumnCollection2();
                foreach (ColumnMetadata column in allColumns) {
                    if ((StringUtil.yv(catalog) || StringUtil.Qn(catalog, column.GetName()))
                        && (StringUtil.yv(schema) || StringUtil.Qn(schema, column.GetQualifier()))
                        && (StringUtil.yv(tableName) || StringUtil.Qn(tableName, column.GetSchemaName()))) {
                        result.M(column);
                    }
                }
                // The partly written table is dropped so that a later lookup does not read an
                // incomplete column list as a complete cache hit. A failed drop is logged at level
                // 5 and not rethrown.
                if (session != null) {
                    try {
                        TableHelper.DropTable(session, table);
                    } catch (System.Exception error) {
                        if (this.logSink != null) {
                            ILogSink sink = this.logSink;
                            int level = 5;
                            string category = "";
                            string format = "[ |Q-Id]\t[{2}|{3}] Dropping {0} table failed: Error:{1}.";
                            string[] arguments = new string[4]{table.GetQualifiedName(), StringUtil.vb(error), "META", "Cache "};
                            sink.LogListDetail(level, category, format, arguments, "META", "Cache ");
                        }
                    }
                }
            }
            // Returns whatever the collection holds at this point, from either the normal path or
            // the fallback path.
            return result.GetAllColumns();
        }
        /// <summary>
        /// Inserts each item as one row in the named cache table, creating the table from the
        /// mapper's fields when it is absent. Any failure drops the table so that partial rows are
        /// never read back as a hit.
        /// </summary>
        private void StoreInCache<T>(BaseProvider session, string cacheTableName, RowMapper<T> mapper, object[] items) {
            // The table name is case-folded before the empty check, in the same way
            // QueryCacheTable folds it, so the read path and the write path name the same table.
            if (this.connection.Vz("storesuppercaseidentifiers", false)) {
                cacheTableName = cacheTableName.ToUpper();
            } else if (this.connection.Vz("storeslowercaseidentifiers", false)) {
                cacheTableName = cacheTableName.ToLower();
            }
            // Nothing is written for a null or empty item list. This is why an empty provider
            // result never leaves an empty cache table behind.
            if (items == null || items.Length == 0 || cacheTableName == null || cacheTableName.Equals("")) {
                return;
            }
            QueryField table = new QueryField(cacheTableName);
            try {
                FormulaPrinter printer = FormulaPrinter.B("Sqlite");
                if (!TableHelper.TableExists(session, table)) {
                    ColumnList<ColumnDefinition2> definitions = new ColumnList<ColumnDefinition2>();
                    ColumnDescriptor[] fields = mapper.GetFields();
                    for (int i = 0; i < fields.Length; i++) {
                        ColumnDescriptor field = fields[i];
                        ColumnDefinition2 definition = new ColumnDefinition2();
                        definition.u = field.Name;
                        definition.fey = DataTypeMapper.n(field.Size);
                        definition.o = "" + field.MaxLength;
                        definitions.Add(definition);
                    }
                    CreateTableStatement2 create = new CreateTableStatement2(null);
                    create.xr(table);
                    create.SetColumns(definitions);
                    printer.g(create);
                    ConnectionHandle statement = null;
                    DbConnection2 reader = null;
                    try {
                        statement = session.Prepare(new SessionContext(SqlText.g(printer.p()), 1));
                        reader = session.ExecuteReader(statement, null, 0);
                    } finally {
                        if (reader != null) {
                            reader.HH();
                        }
                        if (statement != null) {
                            statement.KU();
                        }
                    }
                }
                ColumnList<ColumnBase> columns = new ColumnList<ColumnBase>();
                DataValueCollection parameters = new DataValueCollection();
                int index = 0;
                // Placeholders are numbered from @p0 here, while WHERE clauses built by
                // AppendCondition number theirs from parameters.C() plus one. The two sets live in
                // separate collections and do not interact.
                ColumnDescriptor[] insertFields = mapper.GetFields();
                for (int i = 0; i < insertFields.Length; i++) {
                    ColumnDescriptor field = insertFields[i];
                    columns.Add(new ResultColumn(field.Name, new ColumnRef("@p" + index)));
                    parameters.Add(new DataValue("p" + index, null));
                    index++;
                }
                InsertStatement insert = new InsertStatement(null);
                insert.xr(table);
                insert.xV(columns);
                printer.g(insert);
                string insertSql = printer.p();
                // Items are typed as object, so each one goes to the mapper's GetValues, which
                // casts it to the mapper's own type.
                foreach (object item in items) {
                    CellBatch values = mapper.GetValues(item);
                    // When values.u() differs from parameters.C(), the exception thrown here
                    // reaches the catch below and drops the table.
                    if (values.u() != parameters.C()) {
                        throw ErrorFactory.q("", "Caching metadata failed. The values number [{0}] is different with parameter number [{1}].", new object[2]{"" + values.u(), "" + parameters.C()});
                    }
                    for (int i = 0; i < values.u(); i++) {
                        parameters.t(i).SetValue(values.k(i));
                    }
                    ConnectionHandle statement = null;
                    DbConnection2 reader = null;
                    try {
                        statement = session.Prepare(new SessionContext(SqlText.g(insertSql), 1));
                        reader = session.ExecuteReader(statement, parameters, 0);
                    } finally {
                        if (reader != null) {
                            reader.HH();
                        }
                        if (statement != null) {
                            statement.KU();
                        }
                    }
                }
            } catch (System.Exception) {
                // The drop removes every row, including rows stored by earlier calls, so the next
                // lookup of this kind misses and rebuilds the whole cache table. Errors from the
                // drop itself are only logged.
                if (session != null) {
                    try {
                        TableHelper.DropTable(session, table);
                    } catch (System.Exception error) {
                        if (this.logSink != null) {
                            ILogSink sink = this.logSink;
                            int level = 5;
                            string category = "";
                            string format = "[ |Q-Id]\t[{2}|{3}] Dropping {0} table failed: Error:{1}.";
                            string[] arguments = new string[4]{table.GetQualifiedName(), StringUtil.vb(error), "META", "Cache "};
                            sink.LogListDetail(level, category, format, arguments, "META", "Cache ");
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Defines how one metadata type maps to a cache table: GetFields gives the columns in order,
    /// GetValues turns an item into values in that same order, and ReadRecord rebuilds an item from
    /// a row by ordinal. All three must stay aligned.
    /// </summary>
    internal abstract class RowMapper<T> {
        public abstract ColumnDescriptor[] GetFields();
        public abstract CellBatch GetValues(object item);
        public abstract T ReadRecord(DbConnection2 reader);
        /// <summary>
        /// Reads column index through reader.VD with 16 as the second argument, and casts the
        /// result to string.
        /// </summary>
        protected internal string ReadString(DbConnection2 reader, int index) {
            string value = (string)reader.VD(index, 16);
            return value;
        }
        /// <summary>
        /// Database nulls (System.DBNull.Value) are turned into plain null, so the typed readers
        /// below need only one null check.
        /// </summary>
        protected internal object ReadObject(DbConnection2 reader, int index) {
            object value = reader.HP(index);
            if (value == null || value == System.DBNull.Value) {
                value = null;
            }
            return value;
        }
        /// <summary>
        /// A null or DBNull cell returns defaultValue. Otherwise the cell is cast to string and
        /// passed, with the same default, to StringUtil.Qj.
        /// </summary>
        protected internal int ReadInt(DbConnection2 reader, int index, int defaultValue) {
            object value = this.ReadObject(reader, index);
            if (value == null) {
                return defaultValue;
            } else {
                return StringUtil.Qj((string)value, defaultValue);
            }
        }
        /// <summary>
        /// Same pattern as ReadInt: a null cell gives defaultValue, and anything else is cast to
        /// string and passed to StringUtil.QX.
        /// </summary>
        protected internal bool ReadBool(DbConnection2 reader, int index, bool defaultValue) {
            object value = this.ReadObject(reader, index);
            if (value == null) {
                return defaultValue;
            } else {
                return StringUtil.QX((string)value, defaultValue);
            }
        }
        /// <summary>
        /// Replaces a null string with defaultValue; the record readers pass null as the default,
        /// so a missing value stays null.
        /// </summary>
        protected internal string ReadStringOrDefault(DbConnection2 reader, int index, string defaultValue) {
            string value = this.ReadString(reader, index);
            if (value == null) {
                return defaultValue;
            } else {
                return value;
            }
        }
        /// <summary>
        /// When StringUtil.yv(xml) is false, the "/Root/Info" path and then the XML are handed to a
        /// PropertyDictionaryReader, and its properties are returned; otherwise the result is null.
        /// </summary>
        protected internal HeaderCollection ReadInfo(string xml) {
            if (!StringUtil.yv(xml)) {
                PropertyDictionaryReader propertyReader = new PropertyDictionaryReader();
                propertyReader.B("/Root/Info");
                propertyReader.M(xml);
                return propertyReader.GetProperties();
            } else {
                return null;
            }
        }
        /// <summary>
        /// Same as ReadInfo, but it returns the names found under "/Root/Info" as a list rather
        /// than a property collection.
        /// </summary>
        protected internal TypedList<string> ReadInfoNames(string xml) {
            if (!StringUtil.yv(xml)) {
                NameListReader nameReader = new NameListReader();
                nameReader.B("/Root/Info");
                nameReader.M(xml);
                return nameReader.GetNames();
            } else {
                return null;
            }
        }
        /// <summary>
        /// Same pattern as ReadInfo, using the "/Root/AdvancedInfo" path.
        /// </summary>
        protected internal HeaderCollection ReadAdvancedInfo(string xml) {
            if (!StringUtil.yv(xml)) {
                PropertyDictionaryReader propertyReader = new PropertyDictionaryReader();
                propertyReader.B("/Root/AdvancedInfo");
                propertyReader.M(xml);
                return propertyReader.GetProperties();
            } else {
                return null;
            }
        }
        /// <summary>
        /// Serializes the item's key/value pairs as &lt;Root&gt;&lt;Info
        /// name="key"&gt;value&lt;/Info&gt;...&lt;/Root&gt;, passing each key and value through
        /// StringUtil.yJ. A null item gives null, and an item that is not an IValueSource throws at
        /// the cast.
        /// </summary>
        protected internal string BuildInfoXml(T item) {
            IValueSource source = (IValueSource)item;
            if (source != null) {
                TextBuilder builder;
                builder = new TextBuilder();
                builder.NV("<Root>");
                string[] keys = source.wH();
                foreach (string key in keys) {
                    string value = source.xc(key);
                    builder.NV("<Info name=\"").NV(StringUtil.yJ(key)).NV("\">");
                    builder.NV(StringUtil.yJ(value));
                    builder.NV("</Info>");
                }
                // Subclass content is placed after the Info elements and before the closing
                // </Root>, so it stays inside the root element.
                this.AppendExtraInfo(item, builder);
                builder.NV("</Root>");
                return builder.ToString();
            } else {
                return null;
            }
        }
        /// <summary>
        /// Hook for extra XML elements. The base version writes nothing.
        /// </summary>
        protected internal virtual void AppendExtraInfo(T item, TextBuilder builder) {}
    }
    /// <summary>
    /// Maps CacheKey items to an eight-column cache table; the value count from GetValues matches
    /// the eight field descriptors, which the insert count check relies on.
    /// </summary>
    internal sealed class TableRowMapper : RowMapper<CacheKey> {
        public override ColumnDescriptor[] GetFields() {
            return Columns;
        }
        /// <summary>
        /// Returns eight values in descriptor order, ending with the XML from BuildInfoXml in the
        /// ExtraInfo slot. Changing the count makes StoreInCache throw and drop the table.
        /// </summary>
        public override CellBatch GetValues(object item) {
            CacheKey table = (CacheKey)item;
            CellBatch values = new CellBatch();
            values.Add(table.GetSchema());
            values.Add(table.GetTable());
            values.Add(table.GetColumn());
            values.Add(table.GetAlias());
            values.Add(table.GetExpression());
            values.Add(table.GetDomain());
            values.Add(table.IsDistinct());
            values.Add(this.BuildInfoXml(table));
            return values;
        }
        /// <summary>
        /// Each field is read by the ordinal in its static descriptor, so reordering the
        /// descriptors changes which cell each value comes from. A missing IsHidden value defaults
        /// to false.
        /// </summary>
        public override CacheKey ReadRecord(DbConnection2 reader) {
            string catalogName = this.ReadStringOrDefault(reader, CatalogNameColumn.Ordinal, null);
            string schemaName = this.ReadStringOrDefault(reader, SchemaNameColumn.Ordinal, null);
            string tableName = this.ReadStringOrDefault(reader, TableNameColumn.Ordinal, null);
            string tableType = this.ReadStringOrDefault(reader, TableTypeColumn.Ordinal, null);
            string properties = this.ReadStringOrDefault(reader, PropertiesColumn.Ordinal, null);
            string remark = this.ReadStringOrDefault(reader, RemarkColumn.Ordinal, null);
            bool isHidden = this.ReadBool(reader, IsHiddenColumn.Ordinal, false);
            TypedList<string> infoNames = this.ReadInfoNames(this.ReadStringOrDefault(reader, ExtraInfoColumn.Ordinal, null));
            CacheKey table = new CacheKey(catalogName, schemaName, tableName, tableType, properties, remark, isHidden, infoNames);
            return table;
        }
        public static ColumnDescriptor CatalogNameColumn = new ColumnDescriptor("CatalogName", 0);
        public static ColumnDescriptor SchemaNameColumn = new ColumnDescriptor("SchemaName", 1);
        public static ColumnDescriptor TableNameColumn = new ColumnDescriptor("TableName", 2);
        public static ColumnDescriptor TableTypeColumn = new ColumnDescriptor("TableType", 3);
        public static ColumnDescriptor PropertiesColumn = new ColumnDescriptor("Properties", 4);
        public static ColumnDescriptor RemarkColumn = new ColumnDescriptor("Remark", 5);
        public static ColumnDescriptor IsHiddenColumn = new ColumnDescriptor("IsHidden", 6);
        /// <summary>
        /// The extra arguments 16 and 65535 are passed only to this descriptor, and its MaxLength
        /// feeds the length used when the cache table is created.
        /// </summary>
        public static ColumnDescriptor ExtraInfoColumn = new ColumnDescriptor("ExtraInfo", 7, 16, 65535);
        /// <summary>
        /// Array order sets both the created table's column order and the INSERT placeholder order.
        /// It must match the order of the values in GetValues.
        /// </summary>
        public static ColumnDescriptor[] Columns = new ColumnDescriptor[]{CatalogNameColumn, SchemaNameColumn, TableNameColumn, TableTypeColumn, PropertiesColumn, RemarkColumn, IsHiddenColumn, ExtraInfoColumn};
    }
    /// <summary>
    /// Maps ColumnMetadata items to a 23-column cache table. GetValues, ReadRecord and the
    /// descriptor array all depend on the same positions 0 to 22.
    /// </summary>
    internal sealed class ColumnRowMapper : RowMapper<ColumnMetadata> {
        public override ColumnDescriptor[] GetFields() {
            return Columns;
        }
        /// <summary>
        /// Returns 23 values in descriptor order, with the BuildInfoXml result last in the
        /// ExtraInfo slot.
        /// </summary>
        public override CellBatch GetValues(object item) {
            ColumnMetadata column = (ColumnMetadata)item;
            CellBatch values = new CellBatch();
            values.Add(column.GetOrdinal());
            // Position 1 matches the Id descriptor and is always written as an empty string.
            values.Add("");
            values.Add(column.GetName());
            values.Add(column.GetQualifier());
            values.Add(column.GetSchemaName());
            values.Add(column.GetCatalogName());
            values.Add(column.GetDisplayName());
            values.Add(column.GetTableName());
            values.Add(column.GetPrecision());
            values.Add(column.GetMaxLength());
            values.Add(column.GetFieldSize());
            values.Add(column.GetStoreIndex());
            // Position 12 matches the DataTypeName descriptor and is always written as an empty
            // string.
            values.Add("");
            values.Add(column.IsAutoIncrement());
            values.Add(column.IsReadOnly());
            values.Add(column.IsNullable());
            values.Add(column.IsUnique());
            values.Add(column.IsIndexed());
            values.Add(column.IsHidden());
            values.Add(column.IsComputed());
            values.Add(column.GetStoreTypeName());
            values.Add(column.GetCollationName());
            values.Add(this.BuildInfoXml(column));
            return values;
        }
        /// <summary>
        /// Rebuilds a column from one cache row by ordinal. Null cells fall back to the defaults
        /// passed to each reader, for example 16 for the data type and 255 for size and precision.
        /// </summary>
        public override ColumnMetadata ReadRecord(DbConnection2 reader) {
            int ordinal = this.ReadInt(reader, OrdinalColumn.Ordinal, 0);
            string id = this.ReadStringOrDefault(reader, IdColumn.Ordinal, null);
            string catalogName = this.ReadStringOrDefault(reader, CatalogNameColumn.Ordinal, null);
            string schemaName = this.ReadStringOrDefault(reader, SchemaNameColumn.Ordinal, null);
            string tableName = this.ReadStringOrDefault(reader, TableNameColumn.Ordinal, null);
            string tableAlias = this.ReadStringOrDefault(reader, TableAliasColumn.Ordinal, null);
            string columnName = this.ReadStringOrDefault(reader, ColumnNameColumn.Ordinal, null);
            string columnAlias = this.ReadStringOrDefault(reader, ColumnAliasColumn.Ordinal, null);
            int dataType = this.ReadInt(reader, DataTypeColumn.Ordinal, 16);
            int columnSize = this.ReadInt(reader, ColumnSizeColumn.Ordinal, 255);
            int precision = this.ReadInt(reader, PrecisionColumn.Ordinal, 255);
            int scale = this.ReadInt(reader, ScaleColumn.Ordinal, 0);
            string dataTypeName = this.ReadStringOrDefault(reader, DataTypeNameColumn.Ordinal, null);
            bool isDbGenerated = this.ReadBool(reader, IsDbGeneratedColumn.Ordinal, false);
            bool isOwnedByDb = this.ReadBool(reader, IsOwnedByDbColumn.Ordinal, false);
            bool isHidden = this.ReadBool(reader, IsHiddenColumn.Ordinal, false);
            // Unlike the other flags, nullability defaults to true when the cell is null.
            bool isNullable = this.ReadBool(reader, IsNullableColumn.Ordinal, true);
            bool isReadonly = this.ReadBool(reader, IsReadonlyColumn.Ordinal, false);
            bool isKey = this.ReadBool(reader, IsKeyColumn.Ordinal, false);
            bool isAutoIncrement = this.ReadBool(reader, IsAutoIncrementColumn.Ordinal, false);
            string description = this.ReadStringOrDefault(reader, DescriptionColumn.Ordinal, null);
            string reference = this.ReadStringOrDefault(reader, ReferenceColumn.Ordinal, null);
            // Parses the ExtraInfo XML into a HeaderCollection, which is cast to Hashtable for the
            // constructor. A null or yv-true string gives null.
            HeaderCollection extraInfo = this.ReadInfo(this.ReadStringOrDefault(reader, ExtraInfoColumn.Ordinal, null));
            ColumnMetadata column = new ColumnMetadata(ordinal, catalogName, schemaName, tableName, tableAlias, columnName, columnAlias, dataType, columnSize, precision, scale, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, (System.Collections.Hashtable)extraInfo);
            return column;
        }
        public static ColumnDescriptor OrdinalColumn = new ColumnDescriptor("Ordinal", 0);
        public static ColumnDescriptor IdColumn = new ColumnDescriptor("Id", 1);
        public static ColumnDescriptor CatalogNameColumn = new ColumnDescriptor("CatalogName", 2);
        public static ColumnDescriptor SchemaNameColumn = new ColumnDescriptor("SchemaName", 3);
        public static ColumnDescriptor TableNameColumn = new ColumnDescriptor("TableName", 4);
        public static ColumnDescriptor TableAliasColumn = new ColumnDescriptor("TableAlias", 5);
        public static ColumnDescriptor ColumnNameColumn = new ColumnDescriptor("ColumnName", 6);
        public static ColumnDescriptor ColumnAliasColumn = new ColumnDescriptor("ColumnAlias", 7);
        public static ColumnDescriptor DataTypeColumn = new ColumnDescriptor("DataType", 8);
        public static ColumnDescriptor ColumnSizeColumn = new ColumnDescriptor("ColumnSize", 9);
        public static ColumnDescriptor PrecisionColumn = new ColumnDescriptor("Precision", 10);
        public static ColumnDescriptor ScaleColumn = new ColumnDescriptor("Scale", 11);
        public static ColumnDescriptor DataTypeNameColumn = new ColumnDescriptor("DataTypeName", 12);
        public static ColumnDescriptor IsDbGeneratedColumn = new ColumnDescriptor("IsDbGenerated", 13);
        public static ColumnDescriptor IsOwnedByDbColumn = new ColumnDescriptor("IsOwnedByDB", 14);
        public static ColumnDescriptor IsHiddenColumn = new ColumnDescriptor("IsHidden", 15);
        public static ColumnDescriptor IsNullableColumn = new ColumnDescriptor("IsNullable", 16);
        public static ColumnDescriptor IsReadonlyColumn = new ColumnDescriptor("IsReadonly", 17);
        public static ColumnDescriptor IsKeyColumn = new ColumnDescriptor("IsKey", 18);
        public static ColumnDescriptor IsAutoIncrementColumn = new ColumnDescriptor("IsAutoIncrement", 19);
        public static ColumnDescriptor DescriptionColumn = new ColumnDescriptor("Description", 20);
        public static ColumnDescriptor ReferenceColumn = new ColumnDescriptor("Reference", 21);
        public static ColumnDescriptor ExtraInfoColumn = new ColumnDescriptor("ExtraInfo", 22, 16, 65535);
        /// <summary>
        /// Array order sets both the created table's column order and the placeholder order for
        /// inserts. It must match the 23 values added in GetValues.
        /// </summary>
        public static ColumnDescriptor[] Columns = new ColumnDescriptor[]{OrdinalColumn, IdColumn, CatalogNameColumn, SchemaNameColumn, TableNameColumn, TableAliasColumn, ColumnNameColumn, ColumnAliasColumn, DataTypeColumn, ColumnSizeColumn, PrecisionColumn, ScaleColumn, DataTypeNameColumn, IsDbGeneratedColumn, IsOwnedByDbColumn, IsHiddenColumn, IsNullableColumn, IsReadonlyColumn, IsKeyColumn, IsAutoIncrementColumn, DescriptionColumn, ReferenceColumn, ExtraInfoColumn};
    }
}
