/*
 * Manages one connection's settings table and its open/close lifecycle, and answers metadata
 * requests for catalogs, schemas, tables, views, procedures, parameters and columns. Answers come
 * from the native execution context, with tables, views and columns also cached in a CacheManager.
 * Open runs OpenCore, which layers settings from embedded strings and a runtime file, checks the
 * location, starts logging, connects, fills in the catalog and schema, and registers the instance
 * with ConnectionRegistry. Close disconnects and clears the settings. Metadata queries are
 * serialised by the static syncLock, or by a per-table lock for columns, and identifiers are
 * upper-cased when UpperCaseIdentifiers is on. BuildTableMap walks a parsed query's sources and
 * joins to map each table name to its column list.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

namespace QueryEngine
{
    /// <summary>
    /// Base for concrete connections. A subclass supplies only CreateProvider; settings, lifecycle,
    /// tracing and metadata lookups all live here and share the fields below.
    /// </summary>
    internal abstract class ConnectionBase : ITableStore, IAuditLog
    {
        /// <summary>
        /// Built on first use by GetNativeConnection and reset to null by ReleaseResources, so the
        /// first use after a close builds a fresh pipeline with the settings current at that time.
        /// </summary>
        private IExecutionContext nativeConnection;
        /// <summary>
        /// Created in the constructor with this connection and kept for the object's whole life.
        /// ReleaseResources closes its connections but does not replace it, so cached schema
        /// entries outlive a close.
        /// </summary>
        private CacheManager schemaCache;
        private IAggregateRegistry aggregateRegistry;
        /// <summary>
        /// Assigned only through SetLifecycleHandler. When it is non-null, ReleaseResources calls
        /// CloseCommands on it before the cache and settings are torn down.
        /// </summary>
        private ResultContext lifecycleHandler;
        private BulkRowsTable bulkTable;
        /// <summary>
        /// Filled lazily by CreateConnectionInfo during OpenCore and cleared by ReleaseResources.
        /// LoadConnectionPseudoColumnDefaults reads it, so it must be set before that step.
        /// </summary>
        private ConnectionInfo connectionInfo;
        /// <summary>
        /// Built once by GetFormatOptions from the settings present at that moment. Later setting
        /// changes are not seen until ReleaseResources clears it.
        /// </summary>
        private ValueConverter formatOptions;

        /// <summary>
        /// SetSetting stores keys after passing them through MetadataHelper.Hy and
        /// MetadataHelper.i. Values are usually strings; GetStringSetting and BuildConnectionString
        /// treat any other type as absent. ReleaseResources replaces the whole table, so every
        /// setting is lost on close.
        /// </summary>
        private TypedHashtable<string, object> settings = new TypedHashtable<string, object>();
        private ParseOptions connectionStringBuilder = new ParseOptions();
        /// <summary>
        /// Key under which ConnectionRegistry tracks this instance, from AddConnection in OpenCore
        /// to RemoveConnection in ReleaseResources. It is also the suffix of the sinkevent log name
        /// when an event sink is attached.
        /// </summary>
        private string instanceId = IdGenerator.NewToken();
        /// <summary>
        /// Set by InitializeLogging only when a log is opened. WriteTrace writes to the log only
        /// while this is non-null, and Close passes it to jw.f and then clears it.
        /// </summary>
        private string logId = null;
        /// <summary>
        /// Sequential decimal text from NextInstanceId. It is prefixed to every log line and
        /// returned for the virtual _userconnection setting.
        /// </summary>
        private string connectionName = null;
        /// <summary>
        /// Becomes true only as the last step of OpenCore and false again in ReleaseResources. It
        /// gates TrySetSetting, the disconnect in Close, and the placeholder names that
        /// ResolveCatalog and ResolveSchema use before a connection exists.
        /// </summary>
        private bool connected = false;
        /// <summary>
        /// When non-null, InitializeLogging sends the log to it, forcing a sinkevent log name if no
        /// log file is configured and raising verbosity to at least 3.
        /// </summary>
        private IEventSink2 eventSink = null;
        /// <summary>
        /// Second trace target. WriteTrace passes a message here only when its level is -1 or does
        /// not exceed GetVerbosity.
        /// </summary>
        private ITextSink textSink = null;
        /// <summary>
        /// Defaults used when the emptyvaluemode and nullvaluemode settings are absent;
        /// ApplyValueModes replaces them during OpenCore.
        /// </summary>
        internal ColumnMode emptyValueMode = ColumnMode.EmptyMode;
        internal ColumnMode nullValueMode = ColumnMode.NullMode;
        public int Handle = -1;
        /// <summary>
        /// Holds the custom functions added through RegisterFunction. Whether user functions are
        /// allowed is set from allowcustomfunctions at the end of OpenCore.
        /// </summary>
        private FunctionRegistry functionRegistry = new FunctionRegistry();
        private bool readOnly = false;
        /// <summary>
        /// Dropped by CloseSession after a Reset attempt.
        /// </summary>
        private CachedReaderBase cachedReader = null;
        /// <summary>
        /// Static, so it is shared by every connection in the process. It serialises table, view,
        /// procedure and parameter queries across all instances and also guards nextInstanceId, so
        /// naming a new connection can wait for a running metadata query.
        /// </summary>
        public static object syncLock = new object();
        /// <summary>
        /// Starts at 1, so the first connection created is named "1", the next "2", and so on.
        /// </summary>
        private static long nextInstanceId = 1L;
        /// <summary>
        /// The only abstract member; each concrete connection type decides which filter factory it
        /// exposes.
        /// </summary>
        public abstract IFilterFactory CreateProvider();
        /// <summary>
        /// Chains to the format constructor with null, so no edition is reported in the Open
        /// traces.
        /// </summary>
        public ConnectionBase()
            : this((string)null)
        {
        }

        /// <summary>
        /// The format is stored on the connection-string builder, and Open reads it back as the
        /// edition text in its trace messages.
        /// </summary>
        public ConnectionBase(string format)
        {
            // The name is taken from the static counter before anything else, so traces written
            // during construction already carry it.
            this.connectionName = NextInstanceId();
            schemaCache = new CacheManager(this);
            aggregateRegistry = null;
            // The culture on the same builder is not set here; OpenCore sets it later from the
            // culture setting.
            connectionStringBuilder.SetFormat(format);
        }

        /// <summary>
        /// Returns the catalog name this connection works against. The setting is read under the
        /// connector-configured property name, or under "catalog" when MetadataHelper.Hs is true
        /// for that name. A fixed placeholder is used before connecting, and the result is
        /// upper-cased when UpperCaseIdentifiers is on. Example: no property name configured,
        /// catalog setting "sales", UpperCaseIdentifiers "true": the result is "SALES".
        /// </summary>
        public string ResolveCatalog()
        {
            string catalog;
            string propertyName = ConnectorRegistry.Settings.r(SettingKey.CatalogPropertyName);
            if (MetadataHelper.Hs(propertyName))
            {
                catalog = this.GetStringSetting("catalog");
            }
            else
            {
                catalog = this.GetStringSetting(propertyName);
            }
            // Before OpenCore finishes nothing has been discovered yet, so a missing catalog falls
            // back to a fixed default name. Once connected, a null passes on unchanged to the next
            // check.
            if (!connected && catalog == null)
            {
                catalog = "EvdeFen";
            }
            // Any value for which MetadataHelper.Hs is true is normalised to the empty string.
            if (MetadataHelper.Hs(catalog))
            {
                catalog = "";
            }
            // ToUpper uses the current culture, so identifier case follows the process culture
            // rather than an invariant one.
            if (this.IsUpperCaseIdentifiers())
            {
                catalog = catalog.ToUpper();
            }
            return catalog;
        }

        /// <summary>
        /// Returns the schema in the same way as ResolveCatalog, but first tries GetSchemaSetting,
        /// which yields the schema or profile setting when SchemaFromProfile is on. Unlike the
        /// catalog, a null schema is returned as null once connected, and upper-casing is skipped
        /// for null.
        /// </summary>
        public string ResolveSchema()
        {
            string schema = this.GetSchemaSetting();
            // GetSchemaSetting returns "" when SchemaFromProfile is off, so this branch is the
            // normal path in that case.
            if ((schema == null || schema.Length <= 0))
            {
                string propertyName = ConnectorRegistry.Settings.r(SettingKey.SchemaPropertyName);
                if (MetadataHelper.Hs(propertyName))
                {
                    schema = this.GetStringSetting("schema");
                }
                else
                {
                    schema = this.GetStringSetting(propertyName);
                }
            }
            // Before connecting, a missing schema becomes a fixed default name, the same one
            // GetSchemas and GetDataPath compare against.
            if (!connected && schema == null)
            {
                schema = "Bing";
            }
            if (this.IsUpperCaseIdentifiers() && schema != null)
            {
                schema = schema.ToUpper();
            }
            return schema;
        }

        public bool IsConnected()
        {
            return connected;
        }

        /// <summary>
        /// Called first by Close. Errors from Reset are swallowed and the reference is dropped
        /// either way, so a failing reader never stops the rest of the close.
        /// </summary>
        protected internal void CloseSession()
        {
            if ((cachedReader != null))
            {
                try
                {
                    cachedReader.Reset();
                }
                catch (Exception)
                {
                }
                cachedReader = null;
            }
        }

        /// <summary>
        /// Opens the connection by running OpenCore, then writes trace lines with the edition and
        /// the connection string built with masking on. On failure both lines go out at level 0 and
        /// the cause is rethrown as a ConnectionException MetadataException. On success they go out
        /// at level 1, and Connect follows only when ConnectOnOpen is true.
        /// </summary>
        public virtual void Open()
        {
            SqlBuilder message = new SqlBuilder();
            string edition = connectionStringBuilder.GetFormat();
            try
            {
                // Only OpenCore is guarded here. A failure in the later Connect call is not traced
                // by this handler; Connect wraps its own exception instead.
                OpenCore();
            }
            catch (Exception ex)
            {
                message.eW("Failed to open Bing connection. Version: [16.0.6254.0].");
                if (!MetadataHelper.Hs(edition))
                {
                    message.eW(" Edition: [" + edition + "].");
                }

                WriteTrace(message.ToString(), 0);
                // BuildConnectionString(false, true) includes every string setting, with values
                // passed through the masking calls, so this trace never carries raw values.
                WriteTrace("Connection String: " + this.BuildConnectionString(false, true), 0);
                throw new MetadataException("ConnectionException", ExceptionMapper.n(ex));
            }
            message.eW(MessageResources.Format("Opened {0} connection. Version: {1}.", new object[] { "Bing", "16.0.6254.0" }));
            if (!MetadataHelper.Hs(edition))
            {
                message.eW(" ").eW(MessageResources.Format("Edition: [{0}].", new object[] { edition }));
            }
            WriteTrace(message.ToString(), 1);
            WriteTrace(MessageResources.Format("Connection String: {0}", new object[] { this.BuildConnectionString(false, true) }), 1);
            // ConnectOnOpen defaults to false, so by default the native context's Open is not
            // called here.
            if (GetBoolSetting("ConnectOnOpen", false))
            {
                Connect();
            }
        }

        /// <summary>
        /// Closes the connection. The session reader is reset first, then the native context is
        /// disconnected and resources released only when connected, so closing an unopened
        /// connection just writes the trace and releases the log. If ExecuteDisconnect or
        /// ReleaseResources throws, the error is traced and wrapped, and the log is not released.
        /// </summary>
        public virtual void Close()
        {
            CloseSession();
            try
            {
                if (connected)
                {
                    ExecuteDisconnect();
                    ReleaseResources();
                }
            }
            catch (Exception ex)
            {
                WriteTrace(("Failed to close Bing connection. " + MetadataHelper.QN(ex)), 1);
                throw new MetadataException("ConnectionException", ExceptionMapper.n(ex));
            }
            WriteTrace(MessageResources.Format("Closed {0} connection.", new object[] { "Bing" }), 1);
            // The log is released after the final "Closed" trace, so that line still reaches the
            // log file.
            jw.f(logId);
            logId = null;
        }

        /// <summary>
        /// Calls Open on the native context, creating the pipeline first if needed. Any failure
        /// becomes a ConnectionException MetadataException.
        /// </summary>
        public void Connect()
        {
            IExecutionContext context = GetNativeConnection();
            try
            {
                context.Open();
            }
            catch (Exception ex)
            {
                throw new MetadataException("ConnectionException", ExceptionMapper.n(ex));
            }
        }

        /// <summary>
        /// With SupportsCatalogs on, the list comes from the native context's GetColumnNames, and
        /// any failure is swallowed, leaving null. Otherwise a one-element array holds the fixed
        /// default catalog name. Callers must handle null; EnsureCatalogAndSchema checks for it.
        /// </summary>
        public string[] GetCatalogs()
        {
            string[] array = null;
            if (ConnectorRegistry.Settings.q(SettingKey.SupportsCatalogs, false))
            {
                try
                {
                    array = GetNativeConnection().GetColumnNames();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                string[] defaults = new string[1];
                defaults[0] = "EvdeFen";
                array = defaults;
            }
            return array;
        }

        /// <summary>
        /// Mirrors GetCatalogs. Real schemas are fetched only when SupportsSchemas is on, with
        /// errors giving null. Otherwise a single AttributeSet pairs the fixed default catalog name
        /// with the resolved schema (when SchemaFromProfile is on) or the fixed default schema
        /// name.
        /// </summary>
        public AttributeSet[] GetSchemas(string catalog)
        {
            AttributeSet[] schemas = null;
            if (ConnectorRegistry.Settings.q(SettingKey.SupportsSchemas, false))
            {
                try
                {
                    schemas = GetNativeConnection().GetFields(catalog);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                string name;
                if (ConnectorRegistry.Settings.q(SettingKey.SchemaFromProfile, false))
                {
                    name = this.ResolveSchema();
                }
                else
                {
                    name = "Bing";
                }
                AttributeSet[] array = new AttributeSet[1];
                array[0] = new AttributeSet("EvdeFen", name, null);
                schemas = array;
            }
            return schemas;
        }

        /// <summary>
        /// Lists every table by calling QueryTables with no table name; the name argument there
        /// only appears in the trace.
        /// </summary>
        public virtual SchemaObject[] GetTables(string catalog, string schema)
        {
            SchemaObject[] array = this.QueryTables(catalog, schema, null);
            return array;
        }

        /// <summary>
        /// Despite its name, this returns views: it calls QueryViews with no name filter.
        /// </summary>
        public virtual SchemaObject[] GetTableDetails(string catalog, string schema)
        {
            SchemaObject[] array = this.QueryViews(catalog, schema, null);
            return array;
        }

        /// <summary>
        /// Returns the columns of one table. The cache is checked first. On a miss the native
        /// context is queried, the rows are optionally split into per-table groups, upper-cased if
        /// configured, and every group is cached; the group matching the requested table is
        /// returned. It throws when no matching non-empty column list is found, tracing the error
        /// at level 1 before rethrowing.
        /// </summary>
        public virtual ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            SqlBuilder message = new SqlBuilder();
            message.eW(MessageResources.Format("Executed column schema query: [{0}],", new object[] { table }));
            long startTime = Clock.l();
            int level = 1;
            ColumnInfo[] result;
            try
            {
                // The lock object comes from CacheManager per table name rather than the static
                // syncLock, so column lookups do not wait behind table, view or procedure queries.
                object tableLock = CacheManager.GetOrCreateLock(table);
                lock (tableLock)
                {
                    ColumnInfo[] columns = null;
                    // Expired entries are dropped before the lookup, so a stale column list is
                    // refetched rather than returned.
                    schemaCache.ClearExpired();
                    ColumnInfo[] fetched = schemaCache.GetColumns(table);
                    if (fetched == null)
                    {
                        WriteTrace(MessageResources.Format("Executing column schema query: [{0}].", new object[] { table }), 2);
                        IExecutionContext context = this.GetNativeConnection();
                        // With cachemetadata on, the native context is wrapped in a
                        // CachingSchemaProvider for this call only; the stored nativeConnection is
                        // left unwrapped.
                        if (this.GetBoolSetting("cachemetadata", false))
                        {
                            context = new CachingSchemaProvider(this, context);
                        }
                        fetched = context.GetRows(catalog, schema, table);
                        ResultList<ColumnInfo[]> groups = new ResultList<ColumnInfo[]>();
                        // With GroupColumnsByTable on, rows are bucketed by the lower-cased value
                        // of column.k(), and each bucket numbers its columns from 0. Example: rows
                        // A.x, A.y, B.z give bucket a with ordinals 0 and 1 and bucket b with
                        // ordinal 0. With it off, the whole result is one group.
                        if (ConnectorRegistry.Settings.E(SettingKey.GroupColumnsByTable))
                        {
                            TypedHashtable<string, ResultList<ColumnInfo>> byTable = new TypedHashtable<string, ResultList<ColumnInfo>>();
                            int ordinal = 0;
                            ColumnInfo[] source = fetched;
                            for (int i = 0; i < source.Length; i++)
                            {
                                ColumnInfo column = source[i];
                                string tableName = column.k();
                                // When MetadataHelper.Hs is true for the requested table name,
                                // that name replaces column.k() as the grouping key.
                                if (MetadataHelper.Hs(table))
                                {
                                    tableName = table;
                                }
                                string key = tableName.ToLower();
                                ResultList<ColumnInfo> group;
                                if (byTable.ContainsKey(key))
                                {
                                    group = byTable.Get(key);
                                }
                                else
                                {
                                    group = new ResultList<ColumnInfo>();
                                    byTable.Set(key, group);
                                    // The counter restarts only when a new bucket is created, so
                                    // the rows of one table are expected to arrive together.
                                    ordinal = 0;
                                }
                                // Each row is copied into a new ColumnInfo that carries the new
                                // ordinal; the fetched row itself is not changed.
                                group.Add(new ColumnInfo(ordinal++, column));
                            }
                            // Buckets are turned into arrays in key-list order and appended to the
                            // group list.
                            ConnectionStringEntries keys = byTable.GetKeyList();
                            while (keys.cS())
                            {
                                groups.Add(byTable.Get((string)keys.cY()).f());
                            }
                        }
                        else
                        {
                            groups.Add(fetched);
                        }
                        using (Cursor<ColumnInfo[]> cursor = groups.B())
                        {
                            while (cursor.MoveNext())
                            {
                                ColumnInfo[] tableColumns = cursor.Current;
                                // ColumnInfo is rebuilt through its constructor rather than
                                // changed in place. Four name-like values go through
                                // ApplyIdentifierCase and every other value is copied as is.
                                if (this.IsUpperCaseIdentifiers())
                                {
                                    ResultList<ColumnInfo> upperCased = new ResultList<ColumnInfo>();
                                    ColumnInfo[] source = tableColumns;
                                    for (int i = 0; i < source.Length; i++)
                                    {
                                        ColumnInfo column = source[i];
                                        ColumnInfo item = new ColumnInfo(column.w(), column.U(), this.ApplyIdentifierCase(column.l()), this.ApplyIdentifierCase(column.h()), this.ApplyIdentifierCase(column.k()), this.ApplyIdentifierCase(column.x()), column.o(), column.D(), column.f(), column.E(), column.C(), column.B(), column.T(), column.y(), column.Z(), column.Sw(), column.SU(), column.Sl(), column.Sh(), column.Sk(), column.Sj());
                                        upperCased.Add(item);
                                    }
                                    tableColumns = upperCased.M(typeof(ColumnInfo));
                                }
                                string tableName = null;
                                string internalName = null;
                                // The table name and the InternalTableName attribute come from the
                                // group's first column; an empty group leaves both null.
                                if (tableColumns.Length > 0)
                                {
                                    tableName = tableColumns[0].k();
                                    internalName = tableColumns[0].T("InternalTableName");
                                }
                                if (MetadataHelper.Hs(tableName))
                                {
                                    tableName = table;
                                }
                                // Only the first matching group is returned. It matches when
                                // MetadataHelper.HX holds for the requested table and either the
                                // InternalTableName attribute or the group's own name. Groups
                                // checked later are still cached below but are not returned.
                                if ((columns == null && table != null))
                                {
                                    if (MetadataHelper.HX(internalName, table))
                                    {
                                        tableName = tableColumns[0].k();
                                        columns = tableColumns;
                                    }
                                    else if (MetadataHelper.HX(tableName, table))
                                    {
                                        columns = tableColumns;
                                    }
                                }
                                // Every group is cached under its own name if no entry exists yet,
                                // so one fetch can fill the cache for other tables returned in the
                                // same result.
                                if (schemaCache.GetColumns(tableName) == null)
                                {
                                    schemaCache.PutColumns(tableName, tableColumns);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Cache hit. Both the trace here and the final success line use level 4,
                        // so hits show up only at higher verbosity.
                        columns = fetched;
                        level = 4;
                        WriteTrace(MessageResources.Format("Executing column schema query: [{0}].", new object[] { table }), level);
                    }
                    // Reached with null both when no group matched and when the cached or matched
                    // list is empty. The throw is caught below, traced and rethrown.
                    if ((columns == null || columns.Length <= 0))
                    {
                        string code = "ConnectionException";
                        string format = "Unable to retrieve columns for table [{0}].";
                        object[] args = new object[] { table };
                        throw ErrorFactory.w(code, format, args);
                    }
                    long endTime = Clock.l();
                    // On a miss, fetched.Length counts every row the query returned, including
                    // rows of other tables, not just the returned columns.
                    message.eW(" ").eW(MessageResources.Format("Success: {0} results ({1} ms).", new object[] { fetched.Length, endTime - startTime }));
                    this.WriteTrace(message.ToString(), level);
                    result = columns;
                }
            }
            catch (Exception ex)
            {
                message.eW(" ").eW(MessageResources.Format("Error: {0}", new object[] { MetadataHelper.QN(ex) }));
                this.WriteTrace(message.ToString(), 1);
                throw ex;
            }
            return result;
        }

        public virtual TableReference[] GetViews(string catalog, string schema)
        {
            TableReference[] array = this.QueryProcedures(catalog, schema, null);
            return array;
        }

        /// <summary>
        /// Fetches the parameters of one procedure under the static syncLock, upper-casing their
        /// names when configured. Nothing is cached here, so each call goes to the context,
        /// optionally through a CachingSchemaProvider. Failures are traced at level 1 and rethrown.
        /// </summary>
        public virtual ColumnSpec[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            object obj = syncLock;
            ColumnSpec[] result;
            lock (obj)
            {
                SqlBuilder message = new SqlBuilder();
                message.eW(MessageResources.Format("Executed procedure parameters schema query: [{0}].", new object[] { procedure }));
                long startTime = Clock.l();
                try
                {
                    IExecutionContext context = this.GetNativeConnection();
                    bool cacheMetadata = this.GetBoolSetting("cachemetadata", false);
                    if (cacheMetadata)
                    {
                        context = new CachingSchemaProvider(this, context);
                    }
                    ResultList<ColumnSpec> upperCased = new ResultList<ColumnSpec>();
                    ColumnSpec[] array = context.GetParameters(catalog, schema, procedure);
                    if (this.IsUpperCaseIdentifiers())
                    {
                        ColumnSpec[] source = array;
                        for (int i = 0; i < source.Length; i++)
                        {
                            ColumnSpec spec = source[i];
                            // The parameter is rebuilt with four name-like values case-adjusted.
                            // Ordinal, label, precision, scale, flags, default, comment and
                            // attributes are carried over unchanged.
                            ColumnSpec item = new ColumnSpec(spec.GetOrdinal(), spec.GetLabel(), this.ApplyIdentifierCase(spec.GetKind()), this.ApplyIdentifierCase(spec.GetDetail()), this.ApplyIdentifierCase(spec.GetUnit()), this.ApplyIdentifierCase(spec.GetNote()), spec.GetPrecision(), spec.GetScale(), spec.GetOffset(), spec.GetSize(), spec.GetFlags(), spec.IsNullable(), spec.GetDefault(), spec.GetComment(), spec.CopyAttributes());
                            upperCased.Add(item);
                        }
                        array = upperCased.M(typeof(ColumnSpec));
                    }
                    long endTime = Clock.l();
                    message.eW(" ").eW(MessageResources.Format("Success: {0} results ({1} ms).", new object[] { array.Length, endTime - startTime }));
                    this.WriteTrace(message.ToString(), 1);
                    result = array;
                }
                catch (Exception ex)
                {
                    message.eW(" ").eW(MessageResources.Format("Error: {0}", new object[] { MetadataHelper.QN(ex) }));
                    this.WriteTrace(message.ToString(), 1);
                    throw ex;
                }
            }
            return result;
        }

        /// <summary>
        /// Table search with includeAll false and exact true; pattern handling and matching happen
        /// in SearchObjects.
        /// </summary>
        public RowCollection SearchTables(string catalog, string schema, string pattern)
        {
            RowCollection result = this.SearchObjects(catalog, schema, pattern, ObjectKind.Table, false, true);
            return result;
        }

        /// <summary>
        /// Same as SearchTables but for views, which FilterTables sends to QueryViews.
        /// </summary>
        public RowCollection SearchViews(string catalog, string schema, string pattern)
        {
            RowCollection result = this.SearchObjects(catalog, schema, pattern, ObjectKind.View, false, true);
            return result;
        }

        /// <summary>
        /// Lists procedures with tracing on; a null procedure name means no name filter.
        /// </summary>
        public ItemCollection GetProcedures(string catalog, string schema, string procedure)
        {
            ItemCollection result = this.FilterProcedures(catalog, schema, procedure, true);
            return result;
        }

        /// <summary>
        /// For one named procedure, returns its parameters, wrapping any failure as a
        /// ConnectionException. When MetadataHelper.Hs is true for the name, it lists all
        /// procedures in the catalog and schema and concatenates each one's parameter list. Each
        /// entry's GetDisplayName, GetDataType and GetDefaultValue serve as its catalog, schema and
        /// name.
        /// </summary>
        public ColumnCollection GetProcedureParameterList(string catalog, string schema, string procedure)
        {
            ColumnCollection result;
            if (!MetadataHelper.Hs(procedure))
            {
                try
                {
                    result = ReadProcedureParameters(catalog, schema, procedure, true);
                }
                catch (Exception ex)
                {
                    throw new MetadataException("ConnectionException", ExceptionMapper.n(ex));
                }
            }
            else
            {
                ItemCollection procedures = this.GetProcedures(catalog, schema, null);
                ColumnCollection parameters = new ColumnCollection();
                for (int i = 0; i < procedures.M(); i++)
                {
                    string procedureCatalog = procedures.GetDisplayName(i);
                    string procedureSchema = procedures.GetDataType(i);
                    string procedureName = procedures.GetDefaultValue(i);
                    // The recursive call takes the first branch for each listed procedure, so each
                    // list is fetched once per procedure.
                    ColumnCollection procedureParameters = this.GetProcedureParameterList(procedureCatalog, procedureSchema, procedureName);
                    parameters.I(procedureParameters);
                }
                result = parameters;
            }
            return result;
        }

        /// <summary>
        /// Uses the connection's PseudoColumns setting as the pseudo-column specification;
        /// ReadPseudoColumns does the work.
        /// </summary>
        public DescriptorCollection GetPseudoColumns(string catalog, string schema, string table)
        {
            string pseudoColumns = this.GetStringSetting("PseudoColumns");
            DescriptorCollection result = this.ReadPseudoColumns(catalog, schema, table, pseudoColumns);
            return result;
        }

        /// <summary>
        /// Returns a table's visible columns, keeping pseudo-columns only where the specification
        /// allows them. A null table is treated as "", and the name is passed through
        /// SchemaHelper.StripTableSuffix first. When MetadataHelper.Hs is true for the stripped
        /// name, it gathers every table and view and concatenates each one's result.
        /// </summary>
        public DescriptorCollection ReadPseudoColumns(string catalog, string schema, string table, string pseudoColumns)
        {
            table = ((table != null) ? table : "");
            string tableName = SchemaHelper.StripTableSuffix(table);
            DescriptorCollection result;
            if (!MetadataHelper.Hs(tableName))
            {
                try
                {
                    result = FilterPseudoColumns(catalog, schema, tableName, false, pseudoColumns);
                }
                catch (Exception ex)
                {
                    throw new MetadataException("ConnectionException", ExceptionMapper.n(ex));
                }
            }
            else
            {
                // Tables and views are collected into one row set, so the per-object loop below
                // covers both kinds in that order.
                RowCollection rows = new RowCollection();
                rows.I(this.SearchTables(catalog, schema, null));
                rows.I(this.SearchViews(catalog, schema, null));
                DescriptorCollection collection = new DescriptorCollection();
                for (int i = 0; i < rows.M(); i++)
                {
                    string rowCatalog = rows.GetKeyName(i);
                    string rowSchema = rows.GetColumnName(i);
                    string rowTable = rows.GetColumnType(i);
                    // Each row's key, column name and column type values serve as catalog, schema
                    // and table for the recursive call.
                    DescriptorCollection inner = this.ReadPseudoColumns(rowCatalog, rowSchema, rowTable, pseudoColumns);
                    collection.AppendCollection(inner);
                }
                result = collection;
            }
            return result;
        }

        /// <summary>
        /// Returns the columns that either have SU() true or carry a non-empty Sk() value. Any Sk()
        /// value must contain a dot; for example "orders.id" passes, while "orders" throws a
        /// ConnectionException naming the value. Column order follows GetPseudoColumns.
        /// </summary>
        public ColumnNameList GetColumnReferences(string catalog, string schema, string table)
        {
            DescriptorCollection columns = this.GetPseudoColumns(catalog, schema, table);
            ResultList<ColumnInfo> references = new ResultList<ColumnInfo>();
            for (int i = 0; i < columns.CountItems(); i++)
            {
                ColumnInfo column = columns.GetDescriptor(i);
                bool flag = column.SU();
                string reference = column.Sk();
                bool hasReference = !MetadataHelper.Hs(reference);
                if (hasReference && reference.IndexOf('.') == -1)
                {
                    string code = "ConnectionException";
                    string format = "Reference [{0}] does not contain table name and column name.";
                    object[] args = new object[] { reference };
                    throw ErrorFactory.w(code, format, args);
                }
                // Columns with neither mark are left out, so an ordinary table can produce an
                // empty list.
                if ((flag || hasReference))
                {
                    references.Add(column);
                }
            }
            ColumnNameList result = new ColumnNameList(references.M(typeof(ColumnInfo)));
            return result;
        }

        public BulkRowsTable GetMetadataReader()
        {
            BulkRowsTable result;
            if ((this.bulkTable == null))
            {
                result = new BulkRowsTable(this);
            }
            else
            {
                result = this.bulkTable;
            }
            return result;
        }

        /// <summary>
        /// Maps each table reachable from a parsed query to its column list. A null expression
        /// gives an empty map. For an IQueryTarget, its RR() list is used as joins; a SelectQuery
        /// also contributes its sources. The primary source comes from Qb().
        /// </summary>
        public TypedHashtable<string, DescriptorCollection> BuildColumnMap(ISqlExpression expression)
        {
            TypedHashtable<string, DescriptorCollection> result;
            if (expression != null)
            {
                ExpressionList<AliasRef> joins = null;
                ExpressionList<TableReference2> sources = null;
                if ((expression is IQueryTarget))
                {
                    joins = ((IQueryTarget)expression).RR();
                    if ((expression is SelectQuery))
                    {
                        sources = ((SelectQuery)expression).GetSources();
                    }
                }
                result = this.BuildTableMap(expression.Qb(), sources, joins);
            }
            else
            {
                result = new TypedHashtable<string, DescriptorCollection>();
            }
            return result;
        }

        /// <summary>
        /// Starts a fresh map and fills it through CollectTableColumns. qualify is true when there
        /// is more than one source or at least one join. Example: "a JOIN b" has one join, so
        /// qualify is true; a single FROM table gives false. When qualify is true, every table's
        /// columns pass through ToReadOnlyColumns.
        /// </summary>
        public TypedHashtable<string, DescriptorCollection> BuildTableMap(TableReference2 source, ExpressionList<TableReference2> sources, ExpressionList<AliasRef> joins)
        {
            TypedHashtable<string, DescriptorCollection> map = new TypedHashtable<string, DescriptorCollection>();
            bool qualify = ((sources != null && sources.r() > 1) || (joins != null && joins.r() > 0));
            this.CollectTableColumns(map, source, sources, joins, qualify);
            TypedHashtable<string, DescriptorCollection> result = map;
            return result;
        }

        public ResultContext GetLifecycleHandler()
        {
            return lifecycleHandler;
        }

        /// <summary>
        /// Names are returned in the normalised form SetSetting stored, not as the caller first
        /// spelled them.
        /// </summary>
        public ResultList<string> GetSettingNames()
        {
            ResultList<string> names = new ResultList<string>();
            ConnectionStringEntries entries = settings.GetKeyList();
            while (entries.cS())
            {
                string key = (string)entries.cY();
                names.Add(key);
            }
            ResultList<string> result = names;
            return result;
        }

        /// <summary>
        /// Before connecting, every name is applied. After connecting, only names starting with "_"
        /// are applied; anything else is dropped without an error.
        /// </summary>
        public void TrySetSetting(string name, string value)
        {
            if ((!this.IsConnected() || name == null || name.StartsWith("_")))
            {
                this.SetSetting(name, value);
            }
        }

        /// <summary>
        /// A stored value that is not a string reads as null here, the same as a missing setting.
        /// </summary>
        public string GetStringSetting(string name)
        {
            object obj = this.GetSettingValue(name);
            string result;
            if ((obj is string))
            {
                result = (string)obj;
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Looks the setting up under its normalised key. If it is absent, two virtual names are
        /// recognised, compared with MetadataHelper.HH against the raw name: _userconnection
        /// returns connectionName, and _defaultlocation returns the Location setting. When Location
        /// is empty, _defaultlocation instead returns the value derived through LocationResolver
        /// from GetDatabaseName, or null if that fails. Anything else returns null.
        /// </summary>
        public object GetSettingValue(string name)
        {
            string key = MetadataHelper.Hy(name);
            object result;
            if (settings.ContainsKey(key))
            {
                result = settings.Get(key);
            }
            else if (MetadataHelper.HH("_userconnection", name))
            {
                result = this.connectionName;
            }
            else if (MetadataHelper.HH("_defaultlocation", name))
            {
                string location = this.GetStringSetting("Location");
                if ((location == null || location.Length <= 0))
                {
                    try
                    {
                        // Any failure while deriving the location is swallowed, leaving location
                        // as it was, which is null or empty.
                        location = new LocationResolver(this.GetDatabaseName()).r();
                    }
                    catch (Exception)
                    {
                    }
                }
                result = location;
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Parses the string setting through MetadataHelper.B. A MetadataException from the parse
        /// yields defaultValue instead of propagating.
        /// </summary>
        public bool GetBoolSetting(string name, bool defaultValue)
        {
            bool result;
            try
            {
                result = MetadataHelper.B(this.GetStringSetting(name), defaultValue);
            }
            catch (MetadataException)
            {
                result = defaultValue;
            }
            return result;
        }

        /// <summary>
        /// Integer counterpart of GetBoolSetting, parsed through MetadataHelper.s with the same
        /// MetadataException fallback.
        /// </summary>
        public int GetIntSetting(string name, int defaultValue)
        {
            int result;
            try
            {
                result = MetadataHelper.s(this.GetStringSetting(name), defaultValue);
            }
            catch (MetadataException)
            {
                result = defaultValue;
            }
            return result;
        }

        public bool IsReadOnly()
        {
            return readOnly;
        }

        /// <summary>
        /// Sends one message to up to two places: the log, prefixed with the connection name, when
        /// logId is set; and the text sink when the level is -1 or not above GetVerbosity. Example:
        /// with Verbosity "2", levels 1 and 2 reach the sink but level 4 does not, and -1 always
        /// does. Every exception is swallowed so tracing cannot break the caller.
        /// </summary>
        public void WriteTrace(string message, int level)
        {
            try
            {
                if (logId != null)
                {
                    jw.T(logId).G(level, "[Connection: {0}]\t{1}", new string[] { this.connectionName, message });
                }
                if (textSink != null && (level == -1 || level <= GetVerbosity()))
                {
                    textSink.p(message);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Passthrough is allowed when QueryPassthrough is true, or when the connector settings
        /// turn SupportsQueryTranslation off; that setting defaults to true.
        /// </summary>
        public bool AllowPassthroughQuery()
        {
            bool flag = this.GetBoolSetting("QueryPassthrough", false);
            bool result = flag || !ConnectorRegistry.Settings.q(SettingKey.SupportsQueryTranslation, true);
            return result;
        }

        public ParseOptions GetConnectionStringBuilder()
        {
            return connectionStringBuilder;
        }

        /// <summary>
        /// Creates the reader pipeline on first use, choosing the Enhanced variant when
        /// supportenhancedsql is true and Standard otherwise. The choice holds until
        /// ReleaseResources clears the field, so changing supportenhancedsql afterwards has no
        /// effect until then.
        /// </summary>
        public virtual IExecutionContext GetNativeConnection()
        {
            IExecutionContext result;
            if ((nativeConnection == null))
            {
                EMi types;
                if (this.GetBoolSetting("supportenhancedsql", false))
                {
                    types = EMi.Enhanced;
                }
                else
                {
                    types = EMi.Standard;
                }
                nativeConnection = ConnectorRegistry.CreateReaderPipeline(types);
                // The pipeline is bound back to this connection right after creation, before it is
                // handed to any caller.
                nativeConnection.SetConnection(this);
            }
            result = nativeConnection;
            return result;
        }

        public string GetConnectionName()
        {
            return this.connectionName;
        }

        public IConfigStore GetCustomFunctions()
        {
            return functionRegistry;
        }

        /// <summary>
        /// Builds the value converter once from a clone of ValueConverter.Default. It takes the
        /// builder's culture, which OpenCore sets, and the replaceinvaliddateswithnull and
        /// convertdatetimetogmt settings. If it is called before OpenCore, the culture is whatever
        /// the builder held then.
        /// </summary>
        public ValueConverter GetFormatOptions()
        {
            if ((formatOptions == null))
            {
                formatOptions = ValueConverter.Default.Clone();
                formatOptions.SetCulture(connectionStringBuilder.GetCulture());
                formatOptions.SetNullUnknown(this.GetBoolSetting("replaceinvaliddateswithnull", false));
                formatOptions.SetTimeValueMode(this.GetBoolSetting("convertdatetimetogmt", false));
            }
            ValueConverter result = formatOptions;
            return result;
        }

        public void RegisterFunction(IInvoker function)
        {
            functionRegistry.RegisterFunction(function);
        }

        public IInvoker FindFunction(string name)
        {
            IInvoker result = functionRegistry.GetSetting(name);
            return result;
        }

        /// <summary>
        /// Uses the connector-configured command builder, or a new QueryValidator when none is
        /// configured, and binds it to this connection on every call.
        /// </summary>
        public IConnectionProvider CreateCommandBuilder()
        {
            IConnectionProvider provider = (IConnectionProvider)ConnectorRegistry.Settings.l(SettingKey.CommandBuilder);
            if (provider == null)
            {
                provider = new QueryValidator();
            }
            provider.SetConnection(this);
            IConnectionProvider result = provider;
            return result;
        }

        internal CacheManager GetSchemaCache()
        {
            return schemaCache;
        }

        /// <summary>
        /// Custom quoting applies only when both prefix and suffix are configured; otherwise
        /// Quoter.X is returned. Example: prefix "[" and suffix "]" give the template "[{0}]".
        /// </summary>
        internal Quoter GetIdentifierQuoting()
        {
            Quoter result = Quoter.X;
            string prefix = ConnectorRegistry.Settings.s(SettingKey.IdentifierQuotePrefix, null);
            string suffix = ConnectorRegistry.Settings.s(SettingKey.IdentifierQuoteSuffix, null);
            if ((prefix != null && suffix != null))
            {
                result = new Quoter(prefix + "{0}" + suffix, "@", true, false, true, false, false);
            }
            return result;
        }

        /// <summary>
        /// Defaults to 15. A missing or unparsable Timeout setting leaves that value, because every
        /// exception from the parse is swallowed.
        /// </summary>
        internal int GetTimeout()
        {
            int result = 15;
            try
            {
                result = ValueParser.ParseInt(this.GetStringSetting("Timeout"));
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Resolves a file path in stages. The path is returned as given when MetadataHelper.Hs or
        /// MetadataHelper.HQ is true for it. Otherwise ExpandHomeDirectory is tried, then the path
        /// is combined with the current directory. That candidate is used if mustExist is set and
        /// MetadataHelper.s accepts it, or if MetadataHelper.Z accepts it. Failing those, the path
        /// is combined with the directory of the executing assembly. Any exception gives null.
        /// </summary>
        public string ResolveFilePath(string path, bool mustExist)
        {
            string resolved;
            try
            {
                if (!MetadataHelper.Hs(path))
                {
                    if (MetadataHelper.HQ(path))
                    {
                        resolved = path;
                    }
                    else
                    {
                        string homePath = ExpandHomeDirectory(path);
                        if (homePath != null)
                        {
                            resolved = homePath;
                        }
                        else
                        {
                            string currentPath = MetadataHelper.y(Directory.GetCurrentDirectory(), path);
                            if ((mustExist && MetadataHelper.s(currentPath)))
                            {
                                resolved = currentPath;
                            }
                            else if (MetadataHelper.Z(currentPath))
                            {
                                resolved = currentPath;
                            }
                            else
                            {
                                // Last resort: the path is resolved against the directory that
                                // contains the running assembly.
                                resolved = Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), path);
                            }
                        }
                    }
                }
                else
                {
                    resolved = path;
                }
            }
            catch (Exception)
            {
                resolved = null;
            }
            return resolved;
        }

        /// <summary>
        /// Reads Location, passes it through ResolveLocation and turns null into "", so callers
        /// never receive null.
        /// </summary>
        public string GetLocation()
        {
            string location = this.GetStringSetting("Location");
            location = ResolveLocation(location);
            string result = (location == null) ? "" : location;
            return result;
        }

        /// <summary>
        /// With SupportsSchemas on, this is simply the location. Otherwise a schema other than the
        /// fixed default one, as judged by StringUtil2.n, is combined with the location through
        /// MetadataHelper.y, so each schema gets its own path under the location.
        /// </summary>
        internal string GetDataPath()
        {
            string result;
            if (ConnectorRegistry.Settings.E(SettingKey.SupportsSchemas))
            {
                result = this.GetLocation();
            }
            else
            {
                string schema = this.ResolveSchema();
                if (schema != null && !StringUtil2.n(schema, "Bing"))
                {
                    result = MetadataHelper.y(this.GetLocation(), schema);
                }
                else
                {
                    result = this.GetLocation();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns "" when SchemaFromProfile is off. When it is on, returns the schema setting,
        /// falling back to the profile setting when schema is missing or empty.
        /// </summary>
        internal string GetSchemaSetting()
        {
            string result;
            if (!ConnectorRegistry.Settings.E(SettingKey.SchemaFromProfile))
            {
                result = "";
            }
            else
            {
                string schema = this.GetStringSetting("schema");
                if ((schema == null || schema.Length <= 0))
                {
                    schema = this.GetStringSetting("profile");
                }
                result = schema;
            }
            return result;
        }

        /// <summary>
        /// Same resolution as GetLocation but for Logfile; the empty string means no log file.
        /// </summary>
        internal string GetLogFile()
        {
            string logFile = this.GetStringSetting("Logfile");
            logFile = ResolveLocation(logFile);
            string result;
            if ((logFile == null))
            {
                result = "";
            }
            else
            {
                result = logFile;
            }
            return result;
        }

        /// <summary>
        /// Defaults to 1. A missing or empty Verbosity keeps 1, and a value that raises a
        /// MetadataException while parsing also gives 1.
        /// </summary>
        internal int GetVerbosity()
        {
            int verbosity = 1;
            try
            {
                string text = this.GetStringSetting("Verbosity");
                if ((text != null && !text.Equals("")))
                {
                    verbosity = MetadataHelper.s(this.GetStringSetting("Verbosity"), 1);
                }
            }
            catch (MetadataException)
            {
                verbosity = 1;
            }
            return verbosity;
        }

        /// <summary>
        /// Read on every call, so identifier case follows the current setting value each time.
        /// </summary>
        internal bool IsUpperCaseIdentifiers()
        {
            bool flag = this.GetBoolSetting("UpperCaseIdentifiers", false);
            return flag;
        }

        /// <summary>
        /// Uses "2000" when defaultcolumnsize is missing or empty, then parses with IntParser.q.
        /// </summary>
        internal int GetDefaultColumnSize()
        {
            string text = this.GetStringSetting("defaultcolumnsize");
            if ((text == null || text.Length <= 0))
            {
                text = "2000";
            }
            return IntParser.q(text);
        }

        /// <summary>
        /// Loads settings embedded in three string settings, in the order other,
        /// applicationsettings, profilesettings. A key that appears in more than one is written
        /// last by the later one.
        /// </summary>
        internal void ApplySettingsFiles()
        {
            if (settings.ContainsKey("other"))
            {
                LoadSettingsString((string)settings.Get("other"));
            }
            if (settings.ContainsKey("applicationsettings"))
            {
                LoadSettingsString((string)settings.Get("applicationsettings"));
            }
            if (settings.ContainsKey("profilesettings"))
            {
                LoadSettingsString((string)settings.Get("profilesettings"));
            }
        }

        /// <summary>
        /// Parses the text with IntParser.x and writes every entry through SetSetting, so the same
        /// key normalisation and aliases apply as for direct settings.
        /// </summary>
        internal void LoadSettingsString(string text)
        {
            ColumnOptions options = IntParser.x(text);
            ConnectionStringEntries entries = options.y();
            while (entries.cS())
            {
                string key = (string)entries.cY();
                this.SetSetting(key, (string)options.a(key));
            }
        }

        internal string GetInstanceId()
        {
            return instanceId;
        }

        public string GetConnectionString(bool filtered)
        {
            string result = this.BuildConnectionString(filtered, false);
            return result;
        }

        /// <summary>
        /// Builds a connection string from the string-valued settings with keys in sorted order,
        /// always skipping connectionobject. When filtered, keys starting with "_" and keys
        /// IsSerializableSetting rejects are dropped. When masked, values pass through
        /// MetadataHelper.He for cacheconnection and MetadataHelper.HT otherwise. Each value is
        /// quoted with inner quotes doubled and entries are joined with ";". Example: a="x" and b =
        /// q"r give a="x";b="q""r".
        /// </summary>
        public string BuildConnectionString(bool filtered, bool masked)
        {
            SqlBuilder builder = new SqlBuilder();
            ObjectKindList keys = new ObjectKindList();
            ConnectionStringEntries entries = settings.GetKeyList();
            while (entries.cS())
            {
                string key = (string)entries.cY();
                keys.Add(key);
            }
            // Sorting makes the output stable regardless of the hashtable's iteration order.
            keys.Sort();
            for (int i = 0; i < keys.q(); i++)
            {
                string key = (string)keys.G(i);
                object obj = settings.Get(key);
                if ((obj is string))
                {
                    string value = (string)obj;
                    if (!key.Equals("connectionobject") && (!filtered || !key.StartsWith("_")) && (!filtered || this.IsSerializableSetting(key)))
                    {
                        if (masked)
                        {
                            // The key is lower-cased for this comparison only; other keys are
                            // masked through MetadataHelper.HT with their key passed along.
                            if (key.ToLower().Equals("cacheconnection"))
                            {
                                value = MetadataHelper.He(value, false);
                            }
                            else
                            {
                                value = MetadataHelper.HT(key, value);
                            }
                        }
                        // Doubling embedded quotes keeps values that contain quotes or semicolons
                        // unambiguous inside the quoted form.
                        value = "\"" + value.Replace("\"", "\"\"") + "\"";
                        if (builder.B() > 0)
                        {
                            builder.eW(";");
                        }
                        builder.eW(MetadataHelper.Hm("{0}={1}", new string[] { key, value }));
                    }
                }
            }
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// The database name is whatever location the schema cache resolves for itself.
        /// </summary>
        public string GetDatabaseName()
        {
            string result = schemaCache.ResolveCacheLocation();
            return result;
        }

        /// <summary>
        /// Returns tables or views, as chosen by kind, as a row set. A named object is first looked
        /// up in the cache by name and kind. On a miss the full list is queried. When includeAll is
        /// false or a name was given, the list is filtered, and it is sorted unless SortTables is
        /// turned off. Query failures are wrapped as ConnectionException.
        /// </summary>
        internal RowCollection FilterTables(string catalog, string schema, string table, ObjectKind kind, bool includeAll, bool exact)
        {
            SchemaObject[] array = null;
            // The single-object cache lookup runs only for a name that MetadataHelper.Hs rejects;
            // otherwise the full query below runs.
            if (!MetadataHelper.Hs(table))
            {
                SchemaObject cached = schemaCache.GetItem(table, kind);
                if ((cached != null))
                {
                    SchemaObject[] single = new SchemaObject[1];
                    single[0] = cached;
                    array = single;
                }
            }
            if ((array == null))
            {
                try
                {
                    if (kind == ObjectKind.View)
                    {
                        array = this.QueryViews(catalog, schema, table);
                    }
                    else
                    {
                        array = this.QueryTables(catalog, schema, table);
                    }
                }
                catch (Exception ex)
                {
                    throw new MetadataException("ConnectionException", ExceptionMapper.n(ex));
                }
            }
            // Filtering runs whenever includeAll is false, even without a name, because the
            // IsCaseSensitive check below depends only on includeAll.
            if ((!includeAll || table != null))
            {
                ResultList<SchemaObject> filtered = new ResultList<SchemaObject>();
                SchemaObject[] source = array;
                for (int i = 0; i < source.Length; i++)
                {
                    SchemaObject item = source[i];
                    // With includeAll false, entries whose IsCaseSensitive() is true are left out.
                    if (!(!includeAll && item.IsCaseSensitive()))
                    {
                        // With a name given, only entries for which StringUtil2.n holds against
                        // their GetTable value are kept; a null name keeps all that passed the
                        // previous check.
                        if ((table == null || StringUtil2.n(table, item.GetTable())))
                        {
                            filtered.Add(item);
                        }
                    }
                }
                array = filtered.M(typeof(SchemaObject));
            }
            RowCollection rows = new RowCollection(array);
            // SortTables defaults to true, so rows are sorted unless the connector turns it off.
            if (ConnectorRegistry.Settings.q(SettingKey.SortTables, true))
            {
                rows.E();
            }
            return rows;
        }

        /// <summary>
        /// Fetches the table's columns through GetColumns and keeps a column when it is not marked
        /// IsPseudoColumn, or when the pseudo-column specification lists it for this table. Columns
        /// whose y() is true are then dropped unless includeHidden is set. Every failure, including
        /// the one GetColumns raises for a missing table, becomes a ConnectionException
        /// MetadataException.
        /// </summary>
        internal DescriptorCollection FilterPseudoColumns(string catalog, string schema, string table, bool includeHidden, string pseudoColumns)
        {
            ColumnInfo[] array;
            try
            {
                array = this.GetColumns(catalog, schema, table);
                // With no specification, specs stays null and no pseudo-column is kept, because
                // the override check needs a non-null list.
                ResultList<PseudoColumnSpec> specs = (pseudoColumns == null) ? null : SchemaHelper.FilterPseudoColumns(pseudoColumns, table);
                ResultList<ColumnInfo> filtered = new ResultList<ColumnInfo>();
                ColumnInfo[] source = array;
                for (int i = 0; i < source.Length; i++)
                {
                    ColumnInfo column = source[i];
                    // The IsPseudoColumn attribute is read through MetadataHelper.B with a false
                    // default, so a missing attribute counts as an ordinary column.
                    if ((!MetadataHelper.B(column.T("IsPseudoColumn"), false) || (specs != null && SchemaHelper.HasPseudoColumnOverride(specs, column.x()))))
                    {
                        if ((includeHidden || !column.y()))
                        {
                            filtered.Add(column);
                        }
                    }
                }
                array = filtered.M(typeof(ColumnInfo));
            }
            catch (Exception ex)
            {
                throw new MetadataException("ConnectionException", ExceptionMapper.n(ex));
            }
            DescriptorCollection result = new DescriptorCollection(array);
            return result;
        }

        /// <summary>
        /// Queries every procedure in the catalog and schema, keeps only those matching a given
        /// name through StringUtil2.n, and sorts unless SortProcedures is turned off. A null result
        /// from the query stays null and goes straight into the ItemCollection.
        /// </summary>
        internal ItemCollection FilterProcedures(string catalog, string schema, string procedure, bool trace)
        {
            SqlBuilder message = new SqlBuilder();
            if (trace)
            {
                this.WriteTrace(message.ToString(), 3);
            }
            TableReference[] array;
            try
            {
                array = this.QueryProcedures(catalog, schema, procedure);
            }
            catch (Exception ex)
            {
                throw new MetadataException("ConnectionException", ExceptionMapper.n(ex));
            }
            if ((array != null && procedure != null))
            {
                ResultList<TableReference> filtered = new ResultList<TableReference>();
                TableReference[] source = array;
                for (int i = 0; i < source.Length; i++)
                {
                    TableReference item = source[i];
                    if ((procedure == null || StringUtil2.n(procedure, item.GetTable())))
                    {
                        filtered.Add(item);
                    }
                }
                array = filtered.M(typeof(TableReference));
            }
            ItemCollection items = new ItemCollection(array);
            if (ConnectorRegistry.Settings.q(SettingKey.SortProcedures, true))
            {
                items.E();
            }
            return items;
        }

        /// <summary>
        /// Wraps GetProcedureParameters so that any failure surfaces as a ConnectionException
        /// MetadataException and the result comes back as a ColumnCollection.
        /// </summary>
        internal ColumnCollection ReadProcedureParameters(string catalog, string schema, string procedure, bool trace)
        {
            SqlBuilder message = new SqlBuilder();
            message.eW(MessageResources.Format("Executed procedure parameters schema query: [{0}].", new object[] { procedure }));
            ColumnSpec[] array;
            try
            {
                array = this.GetProcedureParameters(catalog, schema, procedure);
            }
            catch (Exception ex)
            {
                throw new MetadataException("ConnectionException", ExceptionMapper.n(ex));
            }
            ColumnCollection result = new ColumnCollection(array);
            return result;
        }

        /// <summary>
        /// Fetches the connection info from the connector settings once and reuses it until
        /// ReleaseResources clears it.
        /// </summary>
        protected internal virtual ConnectionInfo CreateConnectionInfo()
        {
            ConnectionInfo result;
            if ((connectionInfo == null))
            {
                connectionInfo = ConnectorRegistry.Settings.M();
            }
            result = connectionInfo;
            return result;
        }

        /// <summary>
        /// Tears down after a disconnect. Open commands are closed through the lifecycle handler,
        /// cache connections are closed, and the settings, native context, format options and
        /// connection info are reset. The finally block removes the instance from
        /// ConnectionRegistry even when one of those steps throws, so a failed close does not leave
        /// it registered.
        /// </summary>
        internal void ReleaseResources()
        {
            try
            {
                ResultContext handler = this.GetLifecycleHandler();
                if ((handler != null))
                {
                    handler.CloseCommands();
                }
                schemaCache.CloseConnections();
                // Settings are replaced with an empty table, so reopening the same object requires
                // setting every property again.
                settings = new TypedHashtable<string, object>();
                connected = false;
                nativeConnection = null;
                formatOptions = null;
                connectionInfo = null;
            }
            finally
            {
                ConnectionRegistry.GetInstance().RemoveConnection(instanceId);
            }
        }

        internal void SetLifecycleHandler(ResultContext handler)
        {
            lifecycleHandler = handler;
        }

        /// <summary>
        /// Checks a non-empty Location: the value derived from it by MetadataHelper.HX must satisfy
        /// MetadataHelper.s, otherwise opening stops with a ConnectionException that names the
        /// location. An empty location passes without a check.
        /// </summary>
        internal void ValidateLocation()
        {
            string location = this.GetLocation();
            if (!MetadataHelper.Hs(location))
            {
                string path = MetadataHelper.HX(location);
                if (!MetadataHelper.s(path))
                {
                    string code = "ConnectionException";
                    string format = "The file or the folder provided in the connection string does not exist. Location: {0}";
                    object[] args = new object[] { location };
                    throw ErrorFactory.w(code, format, args);
                }
            }
        }

        /// <summary>
        /// Runs the open sequence, where order matters. Embedded setting strings load first so
        /// every later step sees them. The culture is set before anything formats values.
        /// Connection info is created before the pseudo-column defaults that read it. Runtime
        /// settings load before those defaults, so defaults fill only keys still missing. Logging
        /// starts before connecting so the connect is traced, and catalog and schema are filled
        /// after connecting. Registration and connected = true come last, so a failure at any step
        /// leaves the connection closed and unregistered.
        /// </summary>
        private void OpenCore()
        {
            this.ApplySettingsFiles();
            // A null culture from GetCulture is passed through when the culture setting is empty.
            connectionStringBuilder.SetCulture(GetCulture());
            this.ValidateLocation();
            connectionInfo = this.CreateConnectionInfo();
            // Runtime settings are applied after the location check, so a Location set only in the
            // runtime file is not checked by ValidateLocation.
            this.LoadRuntimeSettings();
            // Only keys still absent after every setting source has loaded receive pseudo-column
            // defaults.
            this.LoadConnectionPseudoColumnDefaults();
            schemaCache.EnsureConnection();
            schemaCache.LoadConnectionString(true);
            this.ApplyValueModes();
            // Logging starts after the value modes and before ExecuteConnect, so the connect trace
            // can reach the log file.
            this.InitializeLogging();
            this.ExecuteConnect();
            // Catalog and schema are filled only when the caller did not set them, using the first
            // name the metadata lists return.
            this.EnsureCatalogAndSchema();
            schemaCache.LoadSettings();
            // The raw settings table is read here, so the key must already be in its stored form.
            // For example "10" sets the limit to 10, while "ten" stops the open with a
            // ConnectionException, which also replaces any error raised by SetMaxConnections.
            string maxConnections = (string)settings.Get("maxconnections");
            if (maxConnections != null && maxConnections.Length > 0)
            {
                try
                {
                    int maximumNumberOfConnections = int.Parse(maxConnections);
                    ConnectionRegistry.SetMaxConnections(maximumNumberOfConnections);
                }
                catch (Exception)
                {
                    throw ErrorFactory.w("ConnectionException", "The MaxConnections property requires an integer value.", new object[0]);
                }
            }
            // Custom function permission is applied after all settings are final.
            this.ApplyCustomFunctionSetting();
            // Registered only at the end, so ConnectionRegistry never holds a half-opened
            // connection.
            ConnectionRegistry.GetInstance().AddConnection(instanceId, this);
            connected = true;
        }

        /// <summary>
        /// Stores one setting under its normalised key. A null value stores nothing and leaves any
        /// existing entry in place. Values under the configured catalog or schema property name are
        /// mirrored to "catalog" or "schema". Exactly "uid" and "pwd", compared case-sensitively
        /// against the raw name, are mirrored to "user" and "password". Every call then reloads the
        /// cache's connection string.
        /// </summary>
        public void SetSetting(string name, object value)
        {
            string key = MetadataHelper.Hy(name);
            key = MetadataHelper.i(key, "\\s+", "");
            if ((settings == null))
            {
                settings = new TypedHashtable<string, object>();
            }
            // Only non-null values are written, so null cannot be used to clear a setting.
            if ((value != null))
            {
                string catalogProperty = ConnectorRegistry.Settings.r(SettingKey.CatalogPropertyName);
                string schemaProperty = ConnectorRegistry.Settings.r(SettingKey.SchemaPropertyName);
                // The mirror copy lets ResolveCatalog and ResolveSchema find the value under the
                // generic key as well as under the connector's own property name.
                if ((!MetadataHelper.Hs(catalogProperty) && MetadataHelper.HX(key, catalogProperty)))
                {
                    settings.Set("catalog", value);
                }
                else if ((!MetadataHelper.Hs(schemaProperty) && MetadataHelper.HX(key, schemaProperty)))
                {
                    settings.Set("schema", value);
                }
                settings.Set(key, value);
                // The raw name is compared here, not the normalised key, so "UID" or " uid" are
                // stored but not mirrored to user.
                if (name.Equals("uid"))
                {
                    settings.Set("user", value);
                }
                if (name.Equals("pwd"))
                {
                    settings.Set("password", value);
                }
            }
            // Runs even when value is null. ReleaseResources also goes through here indirectly,
            // because schemaCache is not reset.
            schemaCache.LoadConnectionString(false);
        }

        /// <summary>
        /// Turns a LIKE-style pattern into a match mode and calls FilterTables. Mode 0 applies no
        /// filter, 1 is a plain name, 2 a trailing %, 3 a leading % and 4 both. Example: "%ord%"
        /// gives mode 4, and StringUtil2.q gets bounds 1 and 4 of its length-5 text. "orders" gives
        /// mode 1 and also becomes the exact name passed to FilterTables, so that case can be
        /// served from the cache.
        /// </summary>
        private RowCollection SearchObjects(string catalog, string schema, string pattern, ObjectKind kind, bool includeAll, bool exact)
        {
            int matchMode = 0;
            string table = null;
            if ((pattern == null))
            {
                matchMode = 0;
            }
            else if (pattern.Equals("%"))
            {
                // A lone "%" both starts and ends with %, so it must be caught here before the
                // two-sided case below.
                matchMode = 0;
            }
            else if ((pattern.StartsWith("%") && pattern.EndsWith("%")))
            {
                matchMode = 4;
                pattern = StringUtil2.q(pattern, 1, pattern.Length - 1);
            }
            else if (pattern.EndsWith("%"))
            {
                matchMode = 2;
                pattern = StringUtil2.q(pattern, 0, pattern.Length - 1);
            }
            else if (pattern.StartsWith("%"))
            {
                matchMode = 3;
                pattern = StringUtil2.s(pattern, 1);
            }
            else
            {
                matchMode = 1;
                table = MetadataHelper.Hw(pattern);
            }
            // After mode selection every non-null pattern passes through MetadataHelper.Hw, the
            // same call the plain-name case already applied to table.
            if ((pattern != null))
            {
                pattern = MetadataHelper.Hw(pattern);
            }
            RowCollection rows = this.FilterTables(catalog, schema, table, kind, includeAll, exact);
            // The pattern filter is applied to the row set only in modes 1 to 4; mode 0 returns
            // everything FilterTables gave.
            if (matchMode != 0)
            {
                rows.w(matchMode, pattern);
            }
            return rows;
        }

        /// <summary>
        /// Fills in a missing catalog from the first name GetCatalogs returns, then a missing
        /// schema from the GetKind value of the first entry GetSchemas returns for the resolved
        /// catalog. The catalog goes first because ResolveCatalog feeds GetSchemas. Null or empty
        /// lists leave the settings untouched.
        /// </summary>
        private void EnsureCatalogAndSchema()
        {
            if ((this.GetStringSetting("catalog") == null))
            {
                string[] catalogs = this.GetCatalogs();
                if (catalogs != null && catalogs.Length > 0)
                {
                    this.SetSetting("catalog", catalogs[0]);
                }
            }
            if ((this.GetStringSetting("schema") != null))
            {
                return;
            }
            // connected is still false here, so ResolveCatalog may return the fixed default
            // catalog name when no catalog was found.
            AttributeSet[] schemas = this.GetSchemas(this.ResolveCatalog());
            if (schemas != null && schemas.Length > 0)
            {
                this.SetSetting("schema", schemas[0].GetKind());
            }
        }

        private void InitializeLogging()
        {
            try
            {
                string logFile = this.ResolveLogFilePath();
                int verbosity = this.GetVerbosity();
                if (MetadataHelper.Hs(logFile) && eventSink != null)
                {
                    logFile = "sinkevent://" + this.GetInstanceId();
                }
                if (logFile != null && logFile.Length > 0)
                {
                    if ((eventSink != null))
                    {
                        this.SetSetting("logfile", logFile);
                        // A missing or unparsable Verbosity is read as 3 here instead of the usual
                        // 1, so sink logging defaults to the higher level.
                        int level = MetadataHelper.s(this.GetStringSetting("Verbosity"), 3);
                        if (level < 3)
                        {
                            level = 3;
                        }
                        this.SetSetting("verbosity", MetadataHelper.HU(level));
                        verbosity = level;
                    }
                    // The log is created with the resolved name, the final verbosity and the raw
                    // maxlogfilesize setting, which may be null.
                    jw log = jw.j(logFile, verbosity, this.GetMaxLogFileSize());
                    if ((eventSink != null))
                    {
                        log.l(eventSink);
                    }
                    // Stored only after the log is fully set up, so WriteTrace starts writing to
                    // it from this point on.
                    logId = log.n();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the log file path, combining a relative one with GetBaseDirectory through
        /// MetadataHelper.y. An empty path is returned as is, which InitializeLogging reads as no
        /// log file.
        /// </summary>
        private string ResolveLogFilePath()
        {
            string logFile = this.GetLogFile();
            string result;
            if (logFile != null && logFile.Length > 0)
            {
                string baseDirectory = this.GetBaseDirectory();
                bool rooted = Path.IsPathRooted(logFile);
                if (!rooted)
                {
                    logFile = MetadataHelper.y(baseDirectory, logFile);
                }
                result = logFile;
            }
            else
            {
                result = logFile;
            }
            return result;
        }

        /// <summary>
        /// Uses the location as the base, or the current directory when the location is null.
        /// </summary>
        private string GetBaseDirectory()
        {
            string location = this.GetLocation();
            string result;
            if ((location != null))
            {
                result = location;
            }
            else
            {
                result = Directory.GetCurrentDirectory();
            }
            return result;
        }

        /// <summary>
        /// Resolves the culture setting through ValueConverter.ResolveCultureName, or returns null
        /// when MetadataHelper.Hs is true for it.
        /// </summary>
        private CultureInfo GetCulture()
        {
            string culture = this.GetStringSetting("culture");
            CultureInfo result;
            if ((!MetadataHelper.Hs(culture)))
            {
                result = ValueConverter.ResolveCultureName(culture);
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Returned as raw text; the log creation decides how to read it.
        /// </summary>
        private string GetMaxLogFileSize()
        {
            string result = this.GetStringSetting("maxlogfilesize");
            return result;
        }

        /// <summary>
        /// Loads extra settings from the file named by runtimesettings. A missing file stops the
        /// open with a ConnectionException. Leading and trailing whitespace is cut, and each line
        /// becomes one ";"-separated entry parsed like a settings string. Example: "  a=1\nb=2\n"
        /// has start 2 and end 8, and after replacement reads a=1;b=2.
        /// </summary>
        private void LoadRuntimeSettings()
        {
            // The key is read directly from the table, so it must match the normalised form
            // SetSetting stored.
            string file = (string)settings.Get("runtimesettings");
            if (file != null && file.Length > 0)
            {
                LocationResolver resolver = new LocationResolver(file);
                if (!resolver.T())
                {
                    string code = "ConnectionException";
                    string format = "Loading runtime settings failed. The file specified does not exist. File: {0}.";
                    object[] args = new object[] { file };
                    throw ErrorFactory.w(code, format, args);
                }
                // The file content is read through MetadataHelper.U after the existence check, so
                // the read happens only for a file LocationResolver accepted.
                string content = MetadataHelper.U(file);
                int start;
                // start ends on the first non-whitespace character, or at the length when the file
                // is all whitespace.
                for (start = 0; start < content.Length; start++)
                {
                    char ch = content[start];
                    if (!char.IsWhiteSpace(ch))
                    {
                        break;
                    }
                }
                // end walks back from the last character but never below start, so an
                // all-whitespace file yields an empty slice.
                int end = content.Length - 1;
                while (end > start)
                {
                    char ch = content[end];
                    if (!char.IsWhiteSpace(ch))
                    {
                        break;
                    }
                    end--;
                }
                // "\r\n" is replaced before "\n" so Windows line endings do not leave a stray "\r"
                // in the values.
                content = StringUtil2.q(content, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
                ColumnOptions options = IntParser.x(content);
                ConnectionStringEntries entries = options.y();
                while (entries.cS())
                {
                    string key = (string)entries.cY();
                    this.SetSetting(key, (string)options.a(key));
                }
            }
        }

        /// <summary>
        /// When connectionInfo.B() is true, each connection pseudo-column from the sys_connect
        /// table supplies a default for its setting: the info:default attribute, or "" when that is
        /// absent. The name is lower-cased and passed through MetadataHelper.i to form the key.
        /// Settings already present are never overwritten, and the table is written directly, so no
        /// aliases or cache reload happen.
        /// </summary>
        private void LoadConnectionPseudoColumnDefaults()
        {
            if (!connectionInfo.B())
            {
                return;
            }
            ResultList<ColumnInfo> columns = this.GetConnectionPseudoColumns();
            using (Cursor<ColumnInfo> cursor = columns.B())
            {
                while (cursor.MoveNext())
                {
                    ColumnInfo column = cursor.Current;
                    string name = column.x();
                    if (name != null)
                    {
                        name = MetadataHelper.i(name.ToLower(), "\\s+", "");
                        if (!settings.ContainsKey(name))
                        {
                            string defaultValue = column.T("info:default");
                            // A null default is stored as "", so the key exists and
                            // GetStringSetting returns "" rather than null.
                            settings.Set(name, (defaultValue == null) ? "" : defaultValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the pseudo-columns of the sys_connect table, hidden ones excluded. Any failure
        /// yields an empty list, because FilterPseudoColumns wraps every error as the
        /// MetadataException caught here.
        /// </summary>
        internal ResultList<ColumnInfo> GetConnectionPseudoColumns()
        {
            ResultList<ColumnInfo> list = new ResultList<ColumnInfo>();
            DescriptorCollection columns;
            try
            {
                string pseudoColumns = this.GetStringSetting("PseudoColumns");
                columns = this.FilterPseudoColumns(null, null, "sys_connect", false, pseudoColumns);
            }
            catch (MetadataException)
            {
                columns = null;
            }
            if ((columns != null))
            {
                for (int i = 0; i < columns.CountItems(); i++)
                {
                    list.Add(columns.GetDescriptor(i));
                }
            }
            ResultList<ColumnInfo> result = list;
            return result;
        }

        /// <summary>
        /// Runs the native connect step and traces the elapsed time at level 4. On failure the
        /// error is traced at level 0 and rethrown as a MetadataException with an empty code, which
        /// Open then wraps again as a ConnectionException.
        /// </summary>
        private void ExecuteConnect()
        {
            SqlBuilder message = new SqlBuilder();
            message.eW("Executed connect: ");
            long startTime = Clock.l();
            try
            {
                IExecutionContext context = this.GetNativeConnection();
                context.Close();
            }
            catch (Exception ex)
            {
                // The error text is appended after "Executed connect: ", so the trace shows which
                // step failed.
                message.eW(" Error: " + MetadataHelper.QN(ex));
                this.WriteTrace(message.ToString(), 0);
                throw new MetadataException("", ExceptionMapper.n(ex));
            }
            long endTime = Clock.l();
            message.eW("Success: (" + (endTime - startTime) + " ms)");
            this.WriteTrace(message.ToString(), 4);
        }

        /// <summary>
        /// Disconnect counterpart of ExecuteConnect. A failure is traced at level 0 and then
        /// swallowed, so Close still goes on to ReleaseResources.
        /// </summary>
        private void ExecuteDisconnect()
        {
            SqlBuilder message = new SqlBuilder();
            message.eW("Executed sys_disconnect: ");
            long startTime = Clock.l();
            try
            {
                IExecutionContext context = this.GetNativeConnection();
                context.Dispose2();
            }
            catch (Exception ex)
            {
                message.eW(" Error: " + MetadataHelper.QN(ex));
                this.WriteTrace(message.ToString(), 0);
                return;
            }
            long endTime = Clock.l();
            message.eW("Success: (" + (endTime - startTime) + " ms)");
            this.WriteTrace(message.ToString(), 4);
        }

        /// <summary>
        /// Upper-cases a name only when UpperCaseIdentifiers is on and MetadataHelper.Hs is false
        /// for it; every other name is returned unchanged. The setting is read on each call.
        /// </summary>
        private string ApplyIdentifierCase(string name)
        {
            string text;
            if ((this.IsUpperCaseIdentifiers() && !MetadataHelper.Hs(name)))
            {
                text = name.ToUpper();
            }
            else
            {
                text = name;
            }
            return text;
        }

        /// <summary>
        /// The flag defaults to false, so user functions stay disabled unless allowcustomfunctions
        /// is set.
        /// </summary>
        private void ApplyCustomFunctionSetting()
        {
            functionRegistry.SetAllowUserFunctions(this.GetBoolSetting("allowcustomfunctions", false));
        }

        /// <summary>
        /// Only keys present in the table replace the defaults; values are parsed by the ColumnMode
        /// parsers.
        /// </summary>
        private void ApplyValueModes()
        {
            if (settings.ContainsKey("emptyvaluemode"))
            {
                this.emptyValueMode = ColumnMode.ParseEmptyMode((string)settings.Get("emptyvaluemode"));
            }
            if (settings.ContainsKey("nullvaluemode"))
            {
                this.nullValueMode = ColumnMode.ParseNullMode((string)settings.Get("nullvaluemode"));
            }
        }

        /// <summary>
        /// Decides whether a setting goes into a filtered connection string. When
        /// SerializedProperties is configured, the lower-cased name is searched for as a substring
        /// of that text; for example "user" also matches a list that contains "username". Without
        /// that setting, every name except schemacacheduration and other is kept.
        /// </summary>
        private bool IsSerializableSetting(string name)
        {
            bool result = false;
            string properties = ConnectorRegistry.Settings.r(SettingKey.SerializedProperties);
            if ((!MetadataHelper.Hs(properties)))
            {
                if (properties.IndexOf(name.ToLower()) != -1)
                {
                    result = true;
                }
            }
            else if ((!name.ToLower().Equals("schemacacheduration") && !name.ToLower().Equals("other")))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Adds the columns one select item refers to into target. An unqualified item draws on a
        /// pool built from every table in the map and then from each joined table again. A column
        /// already in the pool, by its x() and r() values, raises a "Duplicate column name" error.
        /// A star adds the whole pool, a named item adds its match, and an item with no match adds
        /// nothing.
        /// </summary>
        private void ResolveSelectItem(NamedExpression item, ExpressionList<AliasRef> joins, TypedHashtable<string, DescriptorCollection> map, DescriptorCollection target)
        {
            TableReference2 table = item.TableName();
            if ((table == null))
            {
                DescriptorCollection all = new DescriptorCollection();
                ConnectionStringEntries keys = map.GetKeyList();
                while (keys.cS())
                {
                    DescriptorCollection columns = map.Get((string)keys.cY());
                    for (int i = 0; i < columns.CountItems(); i++)
                    {
                        ColumnInfo column = columns.GetItem(i);
                        if (all.HasMatch(column.x(), column.r()))
                        {
                            throw new ExceptionMapper("Duplicate column name '" + column.x() + "'");
                        }
                        all.AddItem(column);
                    }
                }
                // Joined tables are looked up by lower-cased display name, the same form
                // CollectTableColumns uses for map keys.
                for (int index = 0; index < joins.r(); index++)
                {
                    TableReference2 joined = joins.E(index).v();
                    string key = joined.GetDisplayName().ToLower();
                    if (map.ContainsKey(key))
                    {
                        DescriptorCollection columns = map.Get(key);
                        for (int i = 0; i < columns.CountItems(); i++)
                        {
                            ColumnInfo column = columns.GetItem(i);
                            if (all.HasMatch(column.x(), column.r()))
                            {
                                throw new ExceptionMapper("Duplicate column name '" + column.x() + "'");
                            }
                            all.AddItem(column);
                        }
                    }
                }
                if ((item is StarColumn))
                {
                    for (int i = 0; i < all.CountItems(); i++)
                    {
                        target.AddItem(all.GetItem(i));
                    }
                }
                else if (all.HasMatch(item.Name(), item.Alias()))
                {
                    // HasMatch is checked first so that FindMatch is called only for a name and
                    // alias that exist.
                    target.AddItem(all.FindMatch(item.Name(), item.Alias()));
                }
            }
            else
            {
                // A qualified item uses only its own table's entry; an unknown table adds nothing
                // and raises no error.
                string key = table.GetDisplayName().ToLower();
                if (map.ContainsKey(key))
                {
                    DescriptorCollection columns = map.Get(key);
                    if ((item is StarColumn))
                    {
                        for (int i = 0; i < columns.CountItems(); i++)
                        {
                            target.AddItem(columns.GetItem(i));
                        }
                    }
                    else if (columns.HasMatch(item.Name(), item.Alias()))
                    {
                        target.AddItem(columns.FindMatch(item.Name(), item.Alias()));
                    }
                }
            }
        }

        /// <summary>
        /// Resolves each select item in order against all mapped and joined tables, so the output
        /// order follows the select list.
        /// </summary>
        private DescriptorCollection ResolveJoinedColumns(ExpressionList<NamedExpression> items, ExpressionList<AliasRef> joins, TypedHashtable<string, DescriptorCollection> map)
        {
            DescriptorCollection columns = new DescriptorCollection();
            for (int i = 0; i < items.r(); i++)
            {
                NamedExpression item = items.E(i);
                this.ResolveSelectItem(item, joins, map, columns);
            }
            DescriptorCollection result = columns;
            return result;
        }

        /// <summary>
        /// Single-source counterpart: a star expands to every source column, and other items are
        /// matched by name and alias, skipping those without a match.
        /// </summary>
        private DescriptorCollection ResolveSelectedColumns(ExpressionList<NamedExpression> items, DescriptorCollection source)
        {
            DescriptorCollection columns = new DescriptorCollection();
            for (int i = 0; i < items.r(); i++)
            {
                NamedExpression item = items.E(i);
                if ((item is StarColumn))
                {
                    for (int j = 0; j < source.CountItems(); j++)
                    {
                        columns.AddItem(source.GetItem(j));
                    }
                }
                else if (source.HasMatch(item.Name(), item.Alias()))
                {
                    columns.AddItem(source.FindMatch(item.Name(), item.Alias()));
                }
            }
            DescriptorCollection result = columns;
            return result;
        }

        /// <summary>
        /// Recursively fills the map with column lists keyed by lower-cased table name. A
        /// subquery's inner tables are collected, then its alias gets the columns its select list
        /// yields. A table with a parent defers to the parent. A plain table without details
        /// fetches its pseudo-columns once. Then each extra source and join is walked the same way
        /// with no further sources or joins.
        /// </summary>
        private void CollectTableColumns(TypedHashtable<string, DescriptorCollection> map, TableReference2 source, ExpressionList<TableReference2> sources, ExpressionList<AliasRef> joins, bool qualify)
        {
            if (source != null)
            {
                // The loop follows a chain of nested subqueries through each level's Qb(),
                // collecting tables at every level and re-deriving the alias's columns each time.
                if (source.GetSubquery() != null)
                {
                    IQueryTarget subquery = source.GetSubquery();
                    TableReference2 first = subquery.Qb();
                    TypedHashtable<string, DescriptorCollection> innerMap = new TypedHashtable<string, DescriptorCollection>();
                    TableReference2 current = first;
                    while (current != null)
                    {
                        ExpressionList<AliasRef> innerJoins = subquery.RR();
                        // Inner results land in innerMap first and are then copied into map, so
                        // later steps can look up inner tables by name.
                        this.CollectTableColumns(innerMap, current, sources, innerJoins, qualify);
                        ConnectionStringEntries keys = innerMap.GetKeyList();
                        while (keys.cS())
                        {
                            string key = (string)keys.cY();
                            map.Set(key, innerMap.Get(key));
                        }
                        // With joins, the alias's columns come from all mapped tables. Without
                        // joins, only the first inner table's columns are used.
                        if (innerJoins.r() > 0)
                        {
                            DescriptorCollection columns = this.ResolveJoinedColumns(subquery.Qg(), innerJoins, map);
                            map.Set(source.GetDisplayName().ToLower(), columns);
                        }
                        else
                        {
                            string firstKey = first.GetDisplayName().ToLower();
                            DescriptorCollection innerColumns = map.Get(firstKey);
                            DescriptorCollection columns = this.ResolveSelectedColumns(subquery.Qg(), innerColumns);
                            map.Set(source.GetDisplayName().ToLower(), columns);
                        }
                        if (current.GetSubquery() != null)
                        {
                            current = current.GetSubquery().Qb();
                        }
                        else
                        {
                            current = null;
                        }
                    }
                }
                else if (source.HasParent())
                {
                    // A table with a parent is resolved through the parent alone; sources and
                    // joins are not passed down.
                    this.CollectTableColumns(map, source.GetParent(), null, null, qualify);
                }
                else if (source.GetDetails() == null)
                {
                    if (!MetadataHelper.Hs(source.GetTableName()))
                    {
                        string key = source.GetTableName().ToLower();
                        // Each table name is fetched only once per map, so a table named twice
                        // under the same name reuses the first column list.
                        if (!map.ContainsKey(key))
                        {
                            DescriptorCollection columns = this.GetPseudoColumns(source.GetCatalog(), source.GetSchema(), source.GetTableName());
                            // For multi-table queries the fetched columns are replaced by rebuilt
                            // copies from ToReadOnlyColumns before they are stored.
                            if (qualify)
                            {
                                columns = ToReadOnlyColumns(columns);
                            }
                            map.Set(key, columns);
                        }
                    }
                }
            }
            // Extra sources are walked after the primary one, each in isolation with null sources
            // and joins, so the recursion cannot loop back over the same list.
            if ((sources != null && sources.r() > 0))
            {
                using (ListEnumerator<TableReference2> enumerator = sources.T())
                {
                    while (enumerator.MoveNext())
                    {
                        TableReference2 item = enumerator.Current;
                        this.CollectTableColumns(map, item, null, null, qualify);
                    }
                }
            }
            if ((joins != null && joins.r() > 0))
            {
                using (ListEnumerator<AliasRef> enumerator = joins.T())
                {
                    while (enumerator.MoveNext())
                    {
                        AliasRef join = enumerator.Current;
                        this.CollectTableColumns(map, join.v(), null, null, qualify);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the tables of a catalog and schema under the static syncLock. With CacheTables
        /// on, which is the default, cached tables are filtered by catalog and schema first. If
        /// that gives nothing, the context is queried, names are upper-cased when configured, and
        /// every result is added to the cache. The table argument is used only in the trace text.
        /// </summary>
        private SchemaObject[] QueryTables(string catalog, string schema, string table)
        {
            object obj = syncLock;
            SchemaObject[] result;
            lock (obj)
            {
                SqlBuilder message = new SqlBuilder();
                message.eW(MessageResources.Format("Executed table schema query: Table: [{0}],", new object[] { table }));
                long startTime = Clock.l();
                try
                {
                    WriteTrace(MessageResources.Format("Executing table schema query: [{0}].", new object[] { table }), 2);
                    IExecutionContext context = this.GetNativeConnection();
                    if (this.GetBoolSetting("cachemetadata", false))
                    {
                        context = new CachingSchemaProvider(this, context);
                    }
                    ResultList<SchemaObject> upperCased = new ResultList<SchemaObject>();
                    SchemaObject[] array = null;
                    // Expired entries are cleared before reading, so a stale table list triggers a
                    // fresh query.
                    if (ConnectorRegistry.Settings.q(SettingKey.CacheTables, true))
                    {
                        this.schemaCache.ClearExpired();
                        array = this.schemaCache.GetItems(ObjectKind.Table);
                    }
                    // FilterByCatalogAndSchema returns null when nothing matches, which drops
                    // through to the live query below.
                    if ((array != null))
                    {
                        array = FilterByCatalogAndSchema(array, catalog, schema, this.connectionStringBuilder.GetCulture());
                    }
                    // Reached on an empty cache, a filtered miss, or when caching is off.
                    if ((array == null))
                    {
                        array = context.GetTables(catalog, schema);
                        if (this.IsUpperCaseIdentifiers())
                        {
                            SchemaObject[] source = array;
                            for (int i = 0; i < source.Length; i++)
                            {
                                SchemaObject item = source[i];
                                SchemaObject converted = new SchemaObject(this.ApplyIdentifierCase(item.GetCatalog()), this.ApplyIdentifierCase(item.GetSchema()), this.ApplyIdentifierCase(item.GetTable()), item.GetColumn(), item.GetAlias(), item.GetCollation(), item.IsCaseSensitive(), item.CopyAttributes());
                                upperCased.Add(converted);
                            }
                            array = upperCased.M(typeof(SchemaObject));
                        }
                        // Tables are cached one by one under their GetTable name, which is also
                        // the key FilterTables uses for single-table cache lookups.
                        if (ConnectorRegistry.Settings.q(SettingKey.CacheTables, true))
                        {
                            SchemaObject[] source = array;
                            for (int j = 0; j < source.Length; j++)
                            {
                                SchemaObject item = source[j];
                                schemaCache.AddItem(item.GetTable(), item, ObjectKind.Table);
                            }
                        }
                    }
                    long endTime = Clock.l();
                    message.eW(" ").eW(MessageResources.Format("Success: {0} results ({1} ms).", new object[] { array.Length, endTime - startTime }));
                    this.WriteTrace(message.ToString(), 1);
                    result = array;
                }
                catch (Exception ex)
                {
                    message.eW(" ").eW(MessageResources.Format("Error: {0}", new object[] { MetadataHelper.QN(ex) }));
                    this.WriteTrace(message.ToString(), 1);
                    throw ex;
                }
            }
            return result;
        }

        /// <summary>
        /// Same flow as QueryTables but for views, with one difference: the cache is always read
        /// and written, because CacheTables is not consulted here.
        /// </summary>
        private SchemaObject[] QueryViews(string catalog, string schema, string table)
        {
            object obj = syncLock;
            SchemaObject[] result;
            lock (obj)
            {
                SqlBuilder message = new SqlBuilder();
                message.eW(MessageResources.Format("Executed table schema query: Table: [{0}],", new object[] { table }));
                long startTime = Clock.l();
                try
                {
                    IExecutionContext context = this.GetNativeConnection();
                    if (this.GetBoolSetting("cachemetadata", false))
                    {
                        context = new CachingSchemaProvider(this, context);
                    }
                    ResultList<SchemaObject> upperCased = new ResultList<SchemaObject>();
                    // Expired view entries are dropped before the cached list is read.
                    this.schemaCache.ClearExpired();
                    SchemaObject[] array = this.schemaCache.GetItems(ObjectKind.View);
                    if (array != null)
                    {
                        array = FilterByCatalogAndSchema(array, catalog, schema, this.connectionStringBuilder.GetCulture());
                    }
                    if ((array == null))
                    {
                        array = context.GetViews(catalog, schema);
                        if (this.IsUpperCaseIdentifiers())
                        {
                            SchemaObject[] source = array;
                            for (int i = 0; i < source.Length; i++)
                            {
                                SchemaObject item = source[i];
                                SchemaObject converted = new SchemaObject(this.ApplyIdentifierCase(item.GetCatalog()), this.ApplyIdentifierCase(item.GetSchema()), this.ApplyIdentifierCase(item.GetTable()), item.GetColumn(), item.GetAlias(), item.GetCollation(), item.IsCaseSensitive(), item.CopyAttributes());
                                upperCased.Add(converted);
                            }
                            array = upperCased.M(typeof(SchemaObject));
                        }
                        // Every fetched view is cached under its GetTable name with the View kind.
                        SchemaObject[] cachedSource = array;
                        for (int j = 0; j < cachedSource.Length; j++)
                        {
                            SchemaObject item = cachedSource[j];
                            schemaCache.AddItem(item.GetTable(), item, ObjectKind.View);
                        }
                    }
                    long endTime = Clock.l();
                    message.eW(" ").eW(MessageResources.Format("Success: {0} results ({1} ms).", new object[] { array.Length, endTime - startTime }));
                    this.WriteTrace(message.ToString(), 1);
                    result = array;
                }
                catch (Exception ex)
                {
                    message.eW(" ").eW(MessageResources.Format("Error: {0}", new object[] { MetadataHelper.QN(ex) }));
                    this.WriteTrace(message.ToString(), 1);
                    throw ex;
                }
            }
            return result;
        }

        /// <summary>
        /// Fetches every procedure in the catalog and schema under syncLock, upper-casing names
        /// when configured. No cache is used. The procedure argument appears only in the trace, and
        /// FilterProcedures does the name filtering.
        /// </summary>
        private TableReference[] QueryProcedures(string catalog, string schema, string procedure)
        {
            object obj = syncLock;
            TableReference[] result;
            lock (obj)
            {
                SqlBuilder message = new SqlBuilder();
                message.eW(MessageResources.Format("Executed table schema query: Table: [{0}],", new object[] { procedure }));
                long startTime = Clock.l();
                try
                {
                    IExecutionContext context = this.GetNativeConnection();
                    if (this.GetBoolSetting("cachemetadata", false))
                    {
                        context = new CachingSchemaProvider(this, context);
                    }
                    ResultList<TableReference> upperCased = new ResultList<TableReference>();
                    // The context always returns the full list for the catalog and schema;
                    // narrowing to one procedure happens in FilterProcedures.
                    TableReference[] array = context.GetProcedures(catalog, schema);
                    if (this.IsUpperCaseIdentifiers())
                    {
                        TableReference[] source = array;
                        for (int i = 0; i < source.Length; i++)
                        {
                            TableReference item = source[i];
                            TableReference converted = new TableReference(this.ApplyIdentifierCase(item.GetCatalog()), this.ApplyIdentifierCase(item.GetSchema()), this.ApplyIdentifierCase(item.GetTable()), item.GetAlias(), item.GetOwner(), item.CopyAttributes());
                            upperCased.Add(converted);
                        }
                        array = upperCased.M(typeof(TableReference));
                    }
                    long endTime = Clock.l();
                    message.eW(" ").eW(MessageResources.Format("Success: {0} results ({1} ms).", new object[] { array.Length, endTime - startTime }));
                    this.WriteTrace(message.ToString(), 1);
                    result = array;
                }
                catch (Exception ex)
                {
                    message.eW(" ").eW(MessageResources.Format("Error: {0}", new object[] { MetadataHelper.QN(ex) }));
                    this.WriteTrace(message.ToString(), 1);
                    throw ex;
                }
            }
            return result;
        }

        /// <summary>
        /// Narrows cached items to the requested catalog and schema, but only on the axes the
        /// connector supports. A null catalog or schema is replaced with the resolved value, and
        /// items whose own catalog or schema is null always pass that check. Example: cached
        /// sales.dbo.orders and hr.dbo.staff with catalog "sales" keep only orders.
        /// </summary>
        private SchemaObject[] FilterByCatalogAndSchema(SchemaObject[] items, string catalog, string schema, CultureInfo culture)
        {
            bool filterCatalog = ConnectorRegistry.Settings.E(SettingKey.SupportsCatalogs);
            bool filterSchema = ConnectorRegistry.Settings.E(SettingKey.SupportsSchemas);
            SchemaObject[] result;
            // With neither axis supported, items are returned as they are, so the caller treats
            // them as a cache hit.
            if ((!filterCatalog && !filterSchema))
            {
                result = items;
            }
            else
            {
                if ((catalog == null))
                {
                    catalog = this.ResolveCatalog();
                }
                if ((schema == null))
                {
                    schema = this.ResolveSchema();
                }
                ResultList<SchemaObject> filtered = new ResultList<SchemaObject>();
                SchemaObject[] source = items;
                for (int i = 0; i < source.Length; i++)
                {
                    SchemaObject item = source[i];
                    if (filterCatalog)
                    {
                        string itemCatalog = item.GetCatalog();
                        // Comparison goes through MetadataHelper.l with the builder's culture.
                        if (itemCatalog != null && !MetadataHelper.l(itemCatalog, catalog, culture))
                        {
                            continue;
                        }
                    }
                    if (filterSchema)
                    {
                        string itemSchema = item.GetSchema();
                        if (itemSchema != null && !MetadataHelper.l(itemSchema, schema, culture))
                        {
                            continue;
                        }
                    }
                    filtered.Add(item);
                }
                // An empty result becomes null so that the caller queries the native context
                // instead of returning nothing.
                if ((filtered.h() == 0))
                {
                    result = null;
                }
                else
                {
                    result = filtered.f();
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds each column as a new ColumnInfo whose ordinal is its position. Most values are
        /// copied, while several constructor slots get fixed booleans and one gets null instead of
        /// the source values. A null input yields an empty collection.
        /// </summary>
        private static DescriptorCollection ToReadOnlyColumns(DescriptorCollection columns)
        {
            ResultList<ColumnInfo> list = new ResultList<ColumnInfo>();
            if (columns != null)
            {
                for (int i = 0; i < columns.CountItems(); i++)
                {
                    ColumnInfo column = columns.GetItem(i);
                    ColumnInfo item = new ColumnInfo(i, column.U(), column.l(), column.h(), column.k(), column.j(), column.x(), column.r(), column.o(), column.D(), column.f(), column.E(), column.C(), false, false, false, true, false, false, false, column.Sh(), null, column.Sj());
                    list.Add(item);
                }
            }
            DescriptorCollection result = new DescriptorCollection(list.f());
            return result;
        }

        /// <summary>
        /// Returns the next sequential name under the static syncLock. Monitor.Enter with lockTaken
        /// ensures Exit runs only when the lock was actually acquired. string.Concat of the long
        /// gives its decimal text, so names run "1", "2", "3".
        /// </summary>
        internal static string NextInstanceId()
        {
            string result = "";
            bool lockTaken = false;
            try
            {
                Monitor.Enter(syncLock, ref lockTaken);
                long current = ConnectionBase.nextInstanceId;
                ConnectionBase.nextInstanceId = current + 1L;
                result = string.Concat(current);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(syncLock);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null or empty input unchanged. Other input is first passed through gi.q, and a
        /// result starting with "~" is then handed to ExpandHomeDirectory. The expanded path is
        /// used only when that call returns non-null.
        /// </summary>
        internal static string ResolveLocation(string path)
        {
            string result;
            if ((path == null || path.Length <= 0))
            {
                result = path;
            }
            else
            {
                path = gi.q(path);
                // The first character is checked only after gi.q has run.
                if (path[0] == '~')
                {
                    string expanded = ExpandHomeDirectory(path);
                    if (expanded != null)
                    {
                        path = expanded;
                    }
                }
                result = path;
            }
            return result;
        }

        private static string ExpandHomeDirectory(string path)
        {
            string result = null;
            return result;
        }
    }
}
