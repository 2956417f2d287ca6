using System;
using System.Text;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using EvdeFen.ODBCm;

namespace DataProviders
{
    /// <summary>
    /// Scoped to one connection: it owns at most one HiveSession plus the pending batch state, and
    /// Connect must run before any lookup or query that reads Session.
    /// </summary>
    internal class HiveMetadataClient : IDatabricksMetadata, BH, IErrorFilter
    {
        /// <summary>
        /// Both flags are computed from a fixed literal, so as initialized IsSparkDialect is false
        /// and IsDatabricksDialect is true; they are public and writable, and every Spark branch
        /// below (SHOW DATABASES, SHOW TABLES, the empty-result test on the operation handle)
        /// depends on IsSparkDialect.
        /// </summary>
        public static bool IsSparkDialect = "Databricks".ToLower().StartsWith("spark");
        /// <summary>
        /// Read only by ExecuteParsedQuery, where a true value skips the ORDER BY rewrite done by
        /// ColumnReferenceResolver.
        /// </summary>
        public static bool IsDatabricksDialect = "Databricks".ToLower().StartsWith("databricks");
        /// <summary>
        /// Replaced by Connect; the object itself is the outer lock in GetSchemas, GetTablesByType,
        /// RunQuery and ExecuteStatement, while its GetStateLock object guards single Thrift calls.
        /// </summary>
        protected internal HiveSession Session; // connection
        /// <summary>
        /// Filled by LoadConfig and later changed by UpdateServerList, BuildHttpUri and
        /// DetectServerType (protocol index u, insert-select flag c), so after Connect its values
        /// can differ from the raw properties.
        /// </summary>
        protected internal ConnectionSettingsOptions Config; // connection properties
        protected internal ConnectionProperties Context; // Connection
        /// <summary>
        /// Global row index across all queued batches: each queued row takes the current value, so
        /// the ranges stored in segments and batchErrors index directly into the array ExecuteBatch
        /// returns.
        /// </summary>
        private int batchRowCount;
        /// <summary>
        /// Batches in queue order; a row joins the last batch only when its query equals that
        /// batch's query, otherwise a new batch is appended.
        /// </summary>
        private ItemList<HiveMetadataClient.UploadBatch> batches;
        /// <summary>
        /// Maps each failed segment's exception to its [start, end) row range; stays null until the
        /// first segment failure and is read by GetBatchRowStatus and GetBatchException.
        /// </summary>
        private TypeMap<System.Exception, int[]> batchErrors;
        /// <summary>
        /// Read from UseDatabricksUploadApi at the end of Connect; stays false when reading the
        /// property throws.
        /// </summary>
        private bool useUploadApi;
        /// <summary>
        /// Reset by Connect so the DBFS upload directory is requested at most once per connection,
        /// whether or not that request worked.
        /// </summary>
        private bool uploadDirCreated;
        private bool hasDelete = false;

        /// <summary>
        /// Only stores the properties and an empty settings object; Config keeps its defaults and
        /// Session stays null until Connect or VerifyConnection runs LoadConfig.
        /// </summary>
        public HiveMetadataClient(ConnectionProperties c)
        {
            this.Context = c;
            this.Config = new ConnectionSettingsOptions();
        }

        public bool SupportsBatching()
        {
            bool f = false;
            return f;
        }

        /// <summary>
        /// SetAutoCommit, BeginTransaction, Commit and Rollback have empty bodies, so no
        /// transaction request is ever sent from this class.
        /// </summary>
        public void SetAutoCommit(bool f)
        {
        }

        public void BeginTransaction()
        {
        }

        public void Commit()
        {
        }

        public void Rollback()
        {
        }

        /// <summary>
        /// Returns 0, and SetIsolationLevel ignores its argument, so no isolation level is tracked.
        /// </summary>
        public int GetIsolationLevel()
        {
            int f = 0;
            return f;
        }

        public void SetIsolationLevel(int f)
        {
        }

        public void ClearWarnings()
        {
        }

        /// <summary>
        /// Returns one catalog named by Context.LI(), the same value used elsewhere when the server
        /// reports an empty catalog; no server request is made.
        /// </summary>
        public CatalogInfo[] GetCatalogs()
        {
            String[] v = new String[1];
            v[0] = this.Context.LI();

            CatalogInfo[] catalogs = CatalogInfo.e(v);

            return catalogs;
        }

        /// <summary>
        /// Schemas come from one of three routes, tried in this order: the configured database
        /// alone, SHOW DATABASES through ListDatabases, or a Thrift GetSchemas request.
        /// </summary>
        public SchemaInfo[] GetSchemas(String catalog)
        {
            ItemList<SchemaInfo> schemaList = new ItemList<SchemaInfo>();

            // Check if the schema property has been initialized.
            if (KeywordValidator.uh(this.Config.N) == false)
            {
                // When LoadConfig stored a "database" property in Config.N, only that schema is
                // reported and the server is not contacted.
                schemaList.Add(new SchemaInfo(this.Context.LI(), this.Config.N, null));

                return schemaList.ToArray();
            }

            // UseShowDatabasesQuery defaults to false; with IsSparkDialect false as initialized,
            // this property alone selects SHOW DATABASES.
            bool useShowDatabasesQuery = KeywordValidator.QG(this.Context.LL("UseShowDatabasesQuery"), false);
            if (IsSparkDialect || useShowDatabasesQuery == true)
            {
                return this.ListDatabases();
            }

            Log(this.Config.M, this.Config.R, 2, "Executing Query: GetSchemasReq");

            IBlockReader resultSet = null;

            // The session lock keeps the request, the metadata fetch and the row reading of this
            // lookup together; the state lock below is taken again around each Thrift call.
            lock (this.Session)
            {
                // Declared outside try so the catch block can cancel and close the operation once
                // a handle exists; while it is null, HandleOperationError only reacts to an
                // HttpTransportException.
                TOperationHandle operationHandle = null;

                TSessionHandle sessionHandle = this.Session.sessionHandle;

                try
                {
                    object lockObj = this.Session.GetStateLock();

                    TGetSchemasReq getSchemasReq = new TGetSchemasReq(sessionHandle);
                    // Without a catalog the request is sent with no catalog filter.
                    if (KeywordValidator.uh(catalog) == false)
                    {
                        getSchemasReq.N(catalog);
                    }

                    TGetSchemasResp getSchemasResp;
                    lock (lockObj)
                    {
                        // Exec sync function
                        getSchemasResp = this.Session.thriftClient.xy(getSchemasReq);
                    }
                    // Stored before the status check, so even a failed status lets the catch block
                    // cancel and close this operation.
                    operationHandle = getSchemasResp.K();

                    HiveMetadataClient.CheckStatus(getSchemasResp.F(), this.Config);

                    // Get the result meta
                    TGetResultSetMetadataResp schemasMetadataResp;
                    lock (lockObj)
                    {
                        schemasMetadataResp = this.Session.thriftClient.xt(new TGetResultSetMetadataReq(operationHandle));
                    }

                    HiveMetadataClient.CheckStatus(getSchemasResp.F(), this.Config);

                    // rowLimit holds the protocol index that OpenSession copies from Config.u; 5
                    // and above build a dHY reader, lower values a dHp reader, the same split used
                    // for every reader in this class.
                    if (this.Session.rowLimit >= 5)
                    {
                        resultSet = new dHY(null, schemasMetadataResp.X(), getSchemasResp.K(), this.Session, this.Config.m, this.Config.n, null, (DatabaseContext)this.Session.connection);
                    }
                    else
                    {
                        resultSet = new dHp(null, schemasMetadataResp.X(), getSchemasResp.K(), this.Session, this.Config.m, this.Config.n, null, (DatabaseContext)this.Session.connection);
                    }

                    while (resultSet.MoveNext())
                    {
                        String str = "";
                        // A one-column result carries only the schema name; with two or more
                        // columns, column 1 supplies the catalog.
                        if (resultSet.GetColumnCount() > 1)
                        {
                            str = (string)resultSet.GetValue(1, 16);
                        }

                        // An empty catalog falls back to Context.LI(), so every SchemaInfo carries
                        // a catalog name.
                        if (KeywordValidator.uh(str) == true)
                        {
                            str = Context.LI();
                        }

                        schemaList.Add(new SchemaInfo(str, (string)resultSet.GetValue(0, 16), null));
                    }

                    Log(this.Config.M, this.Config.R, 2, "Executed Query: GetSchemasReq");
                }
                catch (System.Exception ex)
                {
                    // The operation is cancelled and closed first, then the error is rethrown as
                    // NotSupportedException2 wrapping the original, so callers see one exception
                    // type.
                    this.HandleOperationError(operationHandle, this.Session, this.Config, ex);

                    throw new NotSupportedException2("HiveDataContext", KeywordValidator.hJ(ex), ex);
                }
                finally
                {
                    // The reader is closed on success and on failure alike.
                    if (resultSet != null)
                    {
                        resultSet.Close();
                    }
                }
            }

            return schemaList.ToArray();
        }

        /// <summary>
        /// Chooses between parsing DESC output through ColumnDescriber (UseDescTableQuery) and a
        /// Thrift GetColumns request; only the request path adds primary and foreign key details.
        /// </summary>
        public ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
        {

            // Use describe table query
            bool useDescribeTableQuery = KeywordValidator.QG(this.Context.LL("UseDescTableQuery"), false);

            if (useDescribeTableQuery == true)
            {

                // Describe to get columns.
                Mid options = Mid.ForQualified(catalog, schema, table).Render();

                // The qualified name built from catalog, schema and table goes to ColumnDescriber,
                // whose DescribeColumns reads the schema back with GetAliasName and the table with
                // GetTableName.
                ColumnTypeResolver database = HiveMetadataClient.GetTypeResolver(this.Session);

                ColumnDescriber describeHelper = new ColumnDescriber(Session, Config, database, this);

                return describeHelper.O(options);
            }

            // Only a null schema is replaced by the configured database in Config.N; an empty
            // string is passed through unchanged.
            return this.GetColumnsByRequest(catalog, schema == null ? this.Config.N : schema, table, column);
        }

        /// <summary>
        /// Returns null rather than an empty array, so callers must check for null before
        /// iterating.
        /// </summary>
        public PrimaryKeyInfo[] GetProcedures(string catalogName, string schemaName, string tableName)
        {
            PrimaryKeyInfo[] indexes = null;
            return indexes;
        }

        public MMF[] GetProcedureColumns(String catalog, String schema, String table, int scope)
        {
            MMF[] specialColumns = new MMF[0];
            return specialColumns;
        }

        public TableInfo[] GetTables(string catalog, string schema, string table, string[] types)
        {
            // Only TABLE and VIEW are recognized in types; any other entry is ignored, so an array
            // holding neither yields an empty result below.
            bool listTable = false;
            bool listView = false;

            // Determine the types to get
            if (types == null)
            {
                listTable = true;
                listView = true;
            }
            else
            {
                if (KeywordValidator.QL(types, "TABLE"))
                {
                    listTable = true;
                }

                if (KeywordValidator.QL(types, "VIEW"))
                {
                    listView = true;
                }
            }

            // No need to get table and view, return empty
            if ((listTable == false) && (listView == false))
            {
                return new TableInfo[0];
            }

            ItemList<TableInfo> tableList = new ItemList<TableInfo>();

            var useShowTablesQuery = KeywordValidator.QG(Context.LL("UseShowTablesQuery"), false);
            // SHOW TABLES is used for Spark or when UseShowTablesQuery is set; otherwise one
            // Thrift GetTables request is sent per requested type, tables first, so views follow
            // tables in the result.
            if (IsSparkDialect || useShowTablesQuery)
            {
                // Use SHOW TABLES command to get all tables
                AddTables(tableList, GetTablesByShowTableQuery(catalog, schema, table, listTable, listView));
            }
            else
            {
                // Use get table request to get table and view info
                if (listTable == true)
                {
                    AddTables(tableList, this.GetTablesByType(catalog, schema, table, "TABLE"));
                }

                if (listView == true)
                {
                    AddTables(tableList, this.GetTablesByType(catalog, schema, table, "VIEW"));
                }
            }

            return tableList.ToArray();
        }

        /// <summary>
        /// Returns no key columns whenever Spark or the DESC-based mode is active, the same mode in
        /// which GetColumns skips key lookups; otherwise RequestPopulator.U builds the answer from
        /// the connection.
        /// </summary>
        public KeyColumnInfo[] DescribeTable(string catalogName, string schemaName, string tableName)
        {
            bool useDescTableQuery = KeywordValidator.QG(Context.LL("UseDescTableQuery"), false);
            if (IsSparkDialect || useDescTableQuery)
            {
                return new KeyColumnInfo[] { };
            }

            return RequestPopulator.U((DatabaseContext)Session.connection, catalogName, schemaName, tableName);
        }

        public FunctionInfo[] GetFunctionParameters(string catalog, string schema, string table)
        {
            FunctionInfo[] superTypes = new FunctionInfo[0];
            return superTypes;
        }

        public SuperTypeInfo[] GetPseudoColumns(string catalog, string schemaPattern, String tableName)
        {
            SuperTypeInfo[] superTableList = new SuperTypeInfo[0];
            return superTableList;
        }

        /// <summary>
        /// Sends a Thrift GetFunctions request, waits for it to finish and maps the FUNCTION_CAT,
        /// FUNCTION_SCHEM, FUNCTION_NAME, SPECIFIC_NAME, FUNCTION_TYPE and REMARKS columns of each
        /// row into a FunctionInfo; it has no catch block, so exceptions from CheckStatus reach the
        /// caller directly.
        /// </summary>
        public FunctionInfo[] GetFunctions(string catalog, string schema, string procedureName)
        {
            TGetFunctionsReq getFuncsReq = new TGetFunctionsReq();
            getFuncsReq.r(this.Session.sessionHandle);
            getFuncsReq.P(catalog);
            getFuncsReq.v(schema);
            // When KeywordValidator.uh flags procedureName, the pattern % is sent instead so every
            // function name matches.
            getFuncsReq.B(KeywordValidator.uh(procedureName) ? "%" : procedureName);

            // Only the state lock is taken, and only around single calls, so other requests on
            // this session can run between the steps of this lookup.
            object _GET_FUNCTIONS_OBJECT = Session.GetStateLock();
            TGetFunctionsResp getFuncsResp;
            lock (_GET_FUNCTIONS_OBJECT)
            {
                getFuncsResp = this.Session.GetThriftClient().xc(getFuncsReq);
            }

            HiveMetadataClient.CheckStatus(getFuncsResp.i(), this.Config);

            TOperationHandle operationHandle = getFuncsResp.Y();

            // This request object is reused for every poll inside the loop; the first poll sends a
            // separate request built from the same handle.
            TGetOperationStatusReq getOpStatusReq = new TGetOperationStatusReq(operationHandle);
            TGetOperationStatusResp getOpStatusResp;
            lock (_GET_FUNCTIONS_OBJECT)
            {
                getOpStatusResp = this.Session.thriftClient.xu(new TGetOperationStatusReq(operationHandle));
            }

            HiveMetadataClient.CheckStatus(getOpStatusResp.Y(), this.Config);

            // Polls back to back with no delay or deadline until FINISHED; CANCELED, ERROR and
            // CLOSED close the operation and throw with the text of Q(), and any other state keeps
            // the loop going.
            while (getOpStatusResp.K() != dMi.FINISHED_STATE)
            {
                if (getOpStatusResp.K() == dMi.CANCELED_STATE || getOpStatusResp.K() == dMi.ERROR_STATE
                     || getOpStatusResp.K() == dMi.CLOSED_STATE)
                {
                    lock (_GET_FUNCTIONS_OBJECT)
                    {
                        this.Session.thriftClient.xV(new TCloseOperationReq(operationHandle));
                    }

                    throw new NotSupportedException2("HiveDataContext", "Error performing operation: " + getOpStatusResp.Q());
                }

                lock (_GET_FUNCTIONS_OBJECT)
                {
                    getOpStatusResp = this.Session.thriftClient.xu(getOpStatusReq);
                }

                HiveMetadataClient.CheckStatus(getOpStatusResp.Y(), this.Config);
            }

            // if the query returns nothing, we should return directly
            if (IsSparkDialect == true
                ? !operationHandle.v()
                : !getOpStatusResp.e())
            {
                // Reached when no result set is reported: with IsSparkDialect the handle's v()
                // decides, otherwise the status response's e(); the operation is closed here
                // because no reader will be built for it.
                lock (_GET_FUNCTIONS_OBJECT)
                {
                    this.Session.thriftClient.xV(new TCloseOperationReq(operationHandle));
                }
                return new FunctionInfo[] { };
            }
            
            // From here rs is closed in finally whether or not reading a row throws.
            TGetResultSetMetadataResp rsMetaResp;
            lock (_GET_FUNCTIONS_OBJECT)
            {
                rsMetaResp = this.Session.thriftClient.xt(new TGetResultSetMetadataReq(operationHandle));
            }

            HiveMetadataClient.CheckStatus(rsMetaResp.C(), this.Config);

            ResultSetBase rs = null;

            if (this.Session.rowLimit >= 5)
            {
                rs = new dHY(null, rsMetaResp.X(), operationHandle, this.Session, this.Config.m, this.Config.n, null, (DatabaseContext)this.Session.connection);
            }
            else
            {
                rs = new dHp(null, rsMetaResp.X(), operationHandle, this.Session, this.Config.m, this.Config.n, null, (DatabaseContext)this.Session.connection);
            }

            var funcList = new ItemList<FunctionInfo>();
            try
            {
                while (rs.MoveNext())
                {
                    // Columns are found by name on every row, so their order in the server's
                    // result does not matter.
                    var str1 = (string)rs.GetValue(rs.FindColumnIndex("FUNCTION_CAT"), 16);

                    var str2 = (string)rs.GetValue(rs.FindColumnIndex("FUNCTION_SCHEM"), 16);

                    var str3 = (string)rs.GetValue(rs.FindColumnIndex("FUNCTION_NAME"), 16);

                    var str4 = (string)rs.GetValue(rs.FindColumnIndex("SPECIFIC_NAME"), 16);

                    var str5 = (string)rs.GetValue(rs.FindColumnIndex("FUNCTION_TYPE"), 16);

                    var str6 = (string)rs.GetValue(rs.FindColumnIndex("REMARKS"), 16);

                    funcList.Add(new FunctionInfo(str1, str2, str3, str4, str5, false, str6, null));
                }
            }
            finally
            {
                rs.Close();
            }

            return funcList.ToArray();
        }

        public SuperTypeInfo[] GetVersionColumns(string catalog, string schemaPattern, string functionName)
        {
            SuperTypeInfo[] funTableList = new SuperTypeInfo[0];
            return funTableList;
        }

        /// <summary>
        /// A NativeQuery table reference takes priority; every other request becomes a plain KW
        /// operation on the same options.
        /// </summary>
        public IOperation GetQuery(CommandExecution options)
        {
            // For a native query
            IOperation userDefinedTable = GetNativeQuery(this.Context, options);
            if (userDefinedTable != null)
            {
                return userDefinedTable;
            }

            // For a table request
            return new KW(this.Context, options);
        }

        public MHN GetQueryPlan(IOperation table)
        {
            MHN ede = null;
            return ede;
        }

        /// <summary>
        /// Routes a query either through the parsed-statement paths or, when Config.f is set, dd()
        /// is true or no parsed form exists, through the raw text.
        /// </summary>
        public IBlockReader ExecuteQuery(IOperation startingTable, CommandSink filterExpressions, int rowsUpperLimit)
        {
            CommandExecution opts = startingTable.dp();
            ExecuteCommand query = opts.v();

            // Three parsed shapes are handled: a QueryNode from X() is rewritten and run by
            // ExecuteParsedQuery, an InsertNode from W() becomes a single INSERT built by
            // BuildMergedInsertQuery, and anything else is rendered again by queryCtx after
            // filters are merged.
            if (!this.Config.f && !startingTable.dd() && query.i() != null)
            {
                dxq queryCtx = new dxq(this.Session);
                FormatOptions sqlOpts = dxq.Y.e();
                queryCtx.r(sqlOpts);

                if (query.X() != null)
                {
                     return this.ExecuteParsedQuery(this.Session, this.Config, query, filterExpressions, queryCtx);
                }
                else if (query.W() != null)
                {
                    // runAsync is true, so the insert is polled under the AsyncQueryTimeout
                    // deadline in RunQuery.
                    return RunQuery(this.Session, this.Config, this.BuildMergedInsertQuery(query, filterExpressions), true);
                }
                else
                {
                    // Filters are merged only when at least one is present; ApplyFilters repeats
                    // the same check.
                    if (filterExpressions != null && filterExpressions.j() > 0)
                    {
                        // Append the filter into the WHERE clause of the inner query.
                        query = ApplyFilters(query, filterExpressions);
                    }

                    CommandParameters parsedQuery = query.i();
                    // The parsed form of the possibly filtered query is handed to queryCtx, whose
                    // O() output is the SQL text that is executed.
                    queryCtx.h(parsedQuery);

                    return RunQuery(this.Session, this.Config, queryCtx.O(), true);
                }
            }

            // Fallback path: the query text is used as written, with filters merged by dxs.i, and
            // run synchronously through ExecuteSimple, so no AsyncQueryTimeout deadline applies.
            string inputQuery = query.v();
            inputQuery = dxs.i(inputQuery, filterExpressions);
            
            return ExecuteSimple(this.Session, this.Config, inputQuery);
        }

        /// <summary>
        /// Checks reachability with a GetInfo request for the server name: on the open Session when
        /// there is one, otherwise on a throwaway session built from freshly loaded properties that
        /// is closed afterwards.
        /// </summary>
        public void VerifyConnection()
        {
            // With a live session only the status of the GetInfo reply is checked, and a null
            // reply passes without error.
            if (this.Session != null)
            {
                lock (this.Session.GetStateLock())
                {
                    TGetInfoResp getInfoResp = this.Session.thriftClient.xI(new TGetInfoReq(this.Session.sessionHandle, dxE.XQL_SERVER_NAME));

                    if (getInfoResp != null)
                    {
                        CheckStatus(getInfoResp.h(), this.Config);
                    }
                }
                return;
            }


            // Test connection
            this.LoadConfig();
            // LoadConfig runs first because transport creation and authentication read Config;
            // Timeout defaults to 60 seconds, so 60000 ms is passed, the same formula Connect
            // uses.
            int iTimeout = KeywordValidator.QR(this.Context.LL("Timeout"), 60) * 1000; // seconds to ms.
            HiveSession testSession = new HiveSession(this.Config.M, this.Config.C, iTimeout);
            testSession.SetConnection(this.Context);

            try
            {
                // Unlike Connect, the test session skips ZooKeeper discovery, failover-host
                // merging and DetectServerType, so it connects to the current server and port
                // properties with the configured protocol index.
                this.OpenSession(testSession, this.Config);

                lock (testSession.GetStateLock())
                {
                    TGetInfoResp getInfoResp = testSession.thriftClient.xI(new TGetInfoReq(testSession.sessionHandle, dxE.XQL_SERVER_NAME));

                    if (getInfoResp != null)
                    {
                        CheckStatus(getInfoResp.h(), this.Config);
                    }
                }
            }
            finally
            {
                // Close session
                if (null != testSession)
                {
                    // The session and then the transport are closed even when opening or the
                    // GetInfo check failed.
                    HiveMetadataClient.CloseSession(testSession, this.Config);

                    // Close transport
                    testSession.transport.Close();
                }
            }
        }

        /// <summary>
        /// Steps run in a fixed order: LoadConfig, host list update, OpenSession, DetectServerType
        /// with a possible reopen, then SET and USE statements; upload state is reset last.
        /// </summary>
        public void Connect()
        {
            // Parse connection properties to Config.
            this.LoadConfig();

            // Timeout defaults to 60 s and ZooKeeperTimeout to 40 s, so 60000 ms and 40000 ms are
            // used.
            int iTimeout = KeywordValidator.QR(this.Context.LL("Timeout"), 60) * 1000; // seconds to ms.
            int iZooKeeperTimeout = KeywordValidator.QR(this.Context.LL("ZooKeeperTimeout"), 40) * 1000;

            // Init connection in Session.
            this.Session = new HiveSession(this.Config.M, this.Config.C, iTimeout);
            this.Session.SetConnection(this.Context);

            // When the host names have been retrieved from ZooKeeper once, the discovery
            // is not performed again.
            bool hasDiscoveryFromZooKeeper = KeywordValidator.QG(this.Context.LL("HasDiscoveryFromZooKeeper"), false);
            bool useZooKeeperDiscovery = KeywordValidator.QG(this.Context.LL("UseZooKeeperDiscovery"), false);
            // Discovery runs only when enabled and not yet done for these properties; once
            // HasDiscoveryFromZooKeeper is stored as true, later connects reuse the server list
            // UpdateServerList wrote into Context. Without discovery the FailoverHosts entries are
            // merged instead; when discovery is enabled but already done, neither branch runs.
            if (useZooKeeperDiscovery == true && hasDiscoveryFromZooKeeper == false)
            {
                // Replace the server list with the servers discovered from ZooKeeper.
                string strServerNamespace = this.Context.LL("ZooKeeperNamespace");
                // The ZooKeeper address list is the configured server and port followed by
                // FailoverHosts, e.g. zk1:2181,zk2:2181 when server is zk1, port is 2181 and
                // FailoverHosts is zk2:2181.
                string strZooKeeperHosts = Config.d + ":" + Config.A + "," + Context.LL("FailoverHosts");
                string allServers = this.DiscoverZooKeeperServers(strZooKeeperHosts, strServerNamespace, iZooKeeperTimeout);
                // overrideTW is false, so the discovered servers replace the list instead of
                // following the configured host.
                this.UpdateServerList(allServers, false);
                
                // Mark the discovery as done so it is not performed again.
                this.Context.oI("HasDiscoveryFromZooKeeper", "true");
            }
            else if (useZooKeeperDiscovery == false)
            {
                // Update the server and port from the failover hosts.
                this.UpdateServerList(this.Config.L, true);
            }

            try
            {
                // Init Session.
                this.OpenSession(this.Session, this.Config);

                // Detection runs under the session lock; when it changes Config.u, the session is
                // closed and reopened so the open request carries the detected protocol version.
                lock (this.Session)
                {
                    bool protocolUpdated = this.DetectServerType(this.Session, this.Config);

                    if (protocolUpdated == true)
                    {
                        // Close session
                        HiveMetadataClient.CloseSession(this.Session, this.Config);

                        // Reopen the session with the detected protocol version.
                        this.OpenSession(this.Session, this.Config);
                    }
                }

                IBlockReader preRs = null;

                // Set server configurations, for example:
                //
                // set spark.sql.parquet.binaryAsString=true
                // set spark.sql.hive.convertMetastoreParquet=false
                //
                if (KeywordValidator.uh(this.Context.LL("ServerConfigurations")) == false)
                {
                    // Each comma-separated entry is sent as its own SET statement, and its result
                    // is drained and closed before the next one runs.
                    string[] setConfigs = KeywordValidator.Yx(this.Context.LL("ServerConfigurations"), ",");

                    foreach (string setConfig in setConfigs)
                    {
                        preRs = this.ExecuteSimple(this.Session, this.Config, string.Concat("set ", setConfig));
                        this.DrainResultSet(preRs);
                    }
                }

                // use [database]
                if (KeywordValidator.uh(this.Config.N) == false)
                {
                    // The database name goes through dxq.Y.r before being placed after USE, so it
                    // is formatted by the SQL builder rather than concatenated raw.
                    var querySql = dxq.Y.r(this.Config.N);
                    preRs = this.ExecuteSimple(this.Session, this.Config, string.Concat("use ", querySql));
                    this.DrainResultSet(preRs);
                }
            }
            catch (NotSupportedException2 ex)
            {
                // Only NotSupportedException2 is logged before being rethrown; other exception
                // types leave Connect without this log entry.
                var logger = this.Context.Ly();
                if (logger != null)
                {
                    logger.ReportError(1, LogLevel.rS, ex.Message, new object[0]);
                }
                throw;
            }

            try
            {
                // Read after the session is ready; a failure while reading the property disables
                // the upload path instead of failing the connection.
                this.useUploadApi = KeywordValidator.QG(this.Context.LL("UseDatabricksUploadApi"), false);
            }
            catch (System.Exception)
            {
                this.useUploadApi = false;
            }

            uploadDirCreated = false;
        }

        /// <summary>
        /// Closes the Thrift session and then the transport; a failure is logged with the
        /// connection name Config.M and rethrown, and Session keeps its reference until the next
        /// Connect replaces it.
        /// </summary>
        public void Disconnect()
        {
            if (this.Session != null)
            {
                try
                {
                    // Close session
                    HiveMetadataClient.CloseSession(this.Session, this.Config);

                    // Close transport
                    this.Session.transport.Close();
                }
                catch (System.Exception ex)
                {
                    var logger = this.Context.Ly();

                    if (logger != null)
                    {
                        logger.ReportError(1, LogLevel.o.AddGroup("CoreException"), "Connection [" + this.Config.M + "] disconnect failed. Message [" + KeywordValidator.hJ(ex) + "]", new object[0]);
                    }

                    throw;
                }
            }
        }

        public IDatabricksMetadata GetParentContext()
        {
            IDatabricksMetadata returnValue = null;
            return returnValue;
        }

        public void ReleaseQuery(IOperation tbl)
        {
        }

        /// <summary>
        /// Queues a row with no parameter values.
        /// </summary>
        public virtual void EnqueueOperation(IOperation operation, ExecuteCommand query)
        {
            this.QueueOperation(operation, query, null);
        }
        
        /// <summary>
        /// Only INSERT and DELETE are accepted. Each row takes the next global index; a row joins
        /// the last batch only when its query equals that batch's query, so alternating queries A,
        /// B, A produce three batches.
        /// </summary>
        public virtual void QueueOperation(IOperation operation, ExecuteCommand query, CommandSink expressions)
        {
            if (query.F() != CommandType.INSERT && query.F() != CommandType.DELETE)
            {
                throw new NotSupportedException2("CoreException", "Only the INSERT and DELETE operation supported.");
            }

            if (batches == null)
            {
                batches = new ItemList<HiveMetadataClient.UploadBatch>();
            }

            HiveMetadataClient.UploadBatch sForBatch = null;
            if (batches.CountItems() > 0)
            {
                sForBatch = batches.GetItemAt(batches.CountItems() - 1);
            }

            if (sForBatch == null)
            {
                sForBatch = new HiveMetadataClient.UploadBatch(query, Context, Config, Session, useUploadApi);
                batches.Add(sForBatch);
            }
            else if (!sForBatch.GetTable().Equals(query))
            {
                sForBatch = new HiveMetadataClient.UploadBatch(query, Context, Config, Session, useUploadApi);
                batches.Add(sForBatch);
            }

            // A DELETE switches the batch to filter mode, so its rows are joined as OR-ed
            // conditions instead of value tuples.
            if (query.F() == CommandType.DELETE)
            {
                hasDelete = true;
                sForBatch.SetFilterMode(true);
            }

            // Rows must arrive in increasing index order because UploadBatch derives its segment
            // ranges from these indexes.
            sForBatch.AppendRow(batchRowCount, expressions);

            ++batchRowCount;
        }

        /// <summary>
        /// ExecuteBatch leaves the batches, the row counter and the recorded errors in place; this
        /// method clears all three.
        /// </summary>
        public virtual void ClearBatch()
        {
            batchRowCount = 0;

            if (batches != null)
            {
                batches.Clear();
                batches = null;
            }

            if (batchErrors != null)
            {
                batchErrors.Clear();
                batchErrors = null;
            }
        }

        /// <summary>
        /// Runs every batch in queue order and returns one status per queued row: 1 for success, 0
        /// for a failed segment or for rows of an upload that did not complete.
        /// </summary>
        public virtual int[] ExecuteBatch()
        {
            if (batches == null || batches.CountItems() == 0)
            {
                // With nothing queued the result is a one-element array holding 0.
                return new int[1];
            }

            int i = 0;
            // Sized by the global row count, so ranges from any batch index straight into it.
            int[] returnValue = new int[batchRowCount];
            // One builder is shared by every segment's SQL; schema.T(0) is called on it before
            // each segment is built.
            SqlStringBuilder schema = new SqlStringBuilder();

            while (i < batches.CountItems())
            {
                // Declared per batch and only set on failure, so once a segment of a batch fails,
                // rows of that batch's later segments are also reported 0, while batchErrors holds
                // only the failing segment's range.
                System.Exception ex = null;

                HiveMetadataClient.UploadBatch sInfo = batches.GetItemAt(i);
                sInfo.FlushBatch(batchRowCount);

                // The upload path is used only for plain INSERT batches with the upload option on;
                // insert-select syntax (Config.c, which DetectServerType turns on for servers
                // below 0.14) and DELETE always go through SQL statements.
                bool useNativeBatchDataToServer = sInfo.IsInsertSelect() == false && useUploadApi && sInfo.GetTable().F() != CommandType.DELETE;


                if (useNativeBatchDataToServer == false)
                {
                    // Execute each segment as a single statement
                    while (sInfo.HasPendingSegments())
                    {
                        schema.T(0);

                        // Appends the segment's statement to schema and returns its [start, end)
                        // row range.
                        int[] partitionedRange = sInfo.DequeueSegment(schema, useNativeBatchDataToServer);
                        try
                        {
                            // Each segment is sent as one synchronous statement.
                            ExecuteSimple(this.Session, this.Config, schema.ToString());
                        }
                        catch (System.Exception segmentError)
                        {
                            ex = segmentError;

                            if (batchErrors == null)
                            {
                                batchErrors = new TypeMap<System.Exception, int[]>();
                            }

                            // The range array itself is stored, so GetBatchRowStatus and
                            // GetBatchException can later find the failed rows by index.
                            batchErrors.e(segmentError, partitionedRange);
                        }
                        finally
                        {
                            // Example: a failed segment [4, 7) sets rows 4, 5 and 6 to 0; a
                            // successful one sets them to 1.
                            for (int row = partitionedRange[0]; row < partitionedRange[1]; ++row)
                            {
                                returnValue[row] = ex != null ? 0 : 1;
                            }
                        }
                    }
                }
                else
                {
                    // The directory is requested only for the first upload of the connection; the
                    // flag is set even if that request failed, because CreateDbfsDirectory only
                    // logs its errors.
                    if (this.uploadDirCreated == false)
                    {
                        // Create the upload directory once per connection.
                        sInfo.CreateDbfsDirectory();

                        this.uploadDirCreated = true;
                    }

                    // Write all insert values into a temporary file and submit a LOAD DATA statement for insertion.
                    sInfo.PrepareTempFile();

                    // Tracks the smallest start and largest end over all segments of the batch,
                    // with -1 meaning unset; segments [0, 3) and [3, 5) give [0, 5).
                    var inMaxRange = new int[] { -1, -1 };

                    while (sInfo.HasPendingSegments())
                    {
                        schema.T(0);

                        int[] partitionedRange = sInfo.DequeueSegment(schema, useNativeBatchDataToServer);
                        if (partitionedRange[0] < inMaxRange[0] || inMaxRange[0] < 0)
                        {
                            inMaxRange[0] = partitionedRange[0];
                        }

                        if (partitionedRange[1] > inMaxRange[1] || inMaxRange[1] < 0)
                        {
                            inMaxRange[1] = partitionedRange[1];
                        }

                        // In upload mode a segment holds raw rows separated by line breaks, and a
                        // line break after each segment keeps segments from running together in
                        // the file.
                        sInfo.WriteToTempFile(schema.ToString());
                        sInfo.WriteToTempFile("\n");
                    }

                    // Close the temporary file
                    sInfo.CloseTempFile();

                    // done becomes true only after the LOAD DATA statement returned; otherwise the
                    // batch's rows stay 0 and no entry is added to batchErrors.
                    bool done = false;
                    try
                    {
                        // An exception thrown by UploadFile is not caught here: the finally block
                        // still deletes the local file, then the exception leaves ExecuteBatch and
                        // later batches are not run.
                        if (sInfo.UploadFile() == true)
                        {
                            try
                            {
                                // Insert data into database table from the uploaded temporary file
                                sInfo.LoadIntoTable(this.Session);
                                // A failed load is swallowed after the uploaded file is removed
                                // from DBFS.
                                done = true;
                            }
                            catch (System.Exception)
                            {
                                // Remove the uploaded file
                                sInfo.DeleteUploadFile();
                            }
                        }
                        else
                        {
                            // Remove the uploaded file
                            sInfo.DeleteUploadFile();
                        }
                    }
                    finally
                    {
                        // The local temp file is removed on every outcome.
                        sInfo.DeleteLocalFile();

                        if (done == true)
                        {
                            // Marks the whole merged range as successful; inMaxRange [2, 6) sets
                            // rows 2 through 5 to 1.
                            for (int ix = inMaxRange[0]; ix < inMaxRange[1]; ++ix)
                            {
                                returnValue[ix] = 1;
                            }
                        }
                    }
                }
                ++i;
            }

            return returnValue;
        }

        /// <summary>
        /// Returns 0 when rowIndex lies inside any recorded range [start, end), else 1; with a
        /// failure on [3, 6), row 5 gives 0 and row 6 gives 1.
        /// </summary>
        public virtual int GetBatchRowStatus(int rowIndex)
        {
            if (batchErrors == null)
            {
                return 1;
            }

            // Every recorded exception is visited and its range looked up; ranges whose length is
            // not 2 are skipped.
            KeyEnumerator enmExceptions = batchErrors.B();
            while (enmExceptions.fd())
            {
                System.Exception exRef = (System.Exception)enmExceptions.fL();

                const int rowStartIndex = 0;
                const int rowEndIndex = 1;
                int[] rowRanges = batchErrors.B(exRef);
                if (rowRanges != null && rowRanges.Length == 2)
                {
                    if (rowIndex >= rowRanges[rowStartIndex]
                        && rowIndex < rowRanges[rowEndIndex])
                    {
                        // The row failed
                        return 0;
                    }
                }
            }

            return 1;
        }

        /// <summary>
        /// Same search as GetBatchRowStatus, returning the exception whose range covers the row, or
        /// null when none does or nothing failed.
        /// </summary>
        public virtual System.Exception GetBatchException(int rowIndex)
        {
            if (batchErrors == null)
            {
                return null;
            }

            KeyEnumerator enmExceptions = batchErrors.B();
            while (enmExceptions.fd())
            {
                System.Exception exRef = (System.Exception)enmExceptions.fL();

                const int rowStartIndex = 0;
                const int rowEndIndex = 1;
                int[] rowRanges = batchErrors.B(exRef);
                if (rowRanges != null && rowRanges.Length == 2)
                {
                    if (rowIndex >= rowRanges[rowStartIndex]
                        && rowIndex < rowRanges[rowEndIndex])
                    {
                        // The row failed
                        return exRef;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reports queued rows only while a batch list exists; ClearBatch resets both.
        /// </summary>
        public virtual int GetPendingCount()
        {
            return this.batches == null ? 0 : batchRowCount;
        }

        public void SetCatalog(string fromCatalog, string toCatalog)
        {
        }

        /// <summary>
        /// Decides whether a failed call may be retried after reopening the session. Errors that
        /// are not StorageException and whose message does not match "Invalid SessionHandle"
        /// through KeywordValidator.Lu return false at once; the others reopen the existing session
        /// and report true unless reopening throws something other than StorageException.
        /// </summary>
        public virtual bool IsRecoverable(System.Exception exception)
        {
            bool returnValue = true;

            String strLowerCaseMessage = null;
            String strMessage = exception.Message;

            if (exception is StorageException)
            {
                StorageException storageException = (StorageException)exception;
                // Only StorageException supplies text for the transport check below; for the
                // session-handle case the text stays null and the transport is kept.
                strLowerCaseMessage = storageException.X();
            }
            else
            {
                // Session closed after idle timeout: Invalid SessionHandle
                if (KeywordValidator.Lu(strMessage, "Invalid SessionHandle", true) == false)
                {
                    return false;
                }
            }

            // If the message is related to the transport, the transport
            // must be rebuilt.
            if (KeywordValidator.uh(strLowerCaseMessage) == false
                    && KeywordValidator.QO(strLowerCaseMessage, "Transport") == true)
            {
                // Must reset the transport to avoid further errors
                this.Session.transport = null;
            }

            // A StorageException while reopening still counts as recoverable; any other failure
            // makes the result false.
            try
            {
                // Reopen session
                this.OpenSession(this.Session, this.Config);
            }
            catch (StorageException)
            {
            }
            catch (System.Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }

        public void HandleError(System.Exception exception)
        {
        }

        // Gets the databases.
        protected internal SchemaInfo[] ListDatabases()
        {
            // Check if the connection is not null.
            HiveMetadataClient.EnsureSession(this.Session);

            // Each row of SHOW DATABASES contributes column 0 as the schema name, always paired
            // with the Context.LI() catalog.
            ItemList<SchemaInfo> catalogList = new ItemList<SchemaInfo>();

            // ExecuteSimple holds the session lock only while the statement runs and its metadata
            // is fetched; the rows are read afterwards outside it.
            IBlockReader resultSet = this.ExecuteSimple(Session, Config, "SHOW DATABASES");
            try
            {
                while (resultSet.MoveNext())
                {
                    string str = (string)resultSet.GetValue(0, 16);
                    
                    catalogList.Add(new SchemaInfo(Context.LI(), str, null));
                }
            }
            finally
            {
                if (resultSet != null)
                {
                    resultSet.Close();
                }
            }

            return catalogList.ToArray();
        }

        /// <summary>
        /// A null source array is skipped, so lookups that return null add nothing.
        /// </summary>
        private static void AddTables(ItemList<TableInfo> lst, TableInfo[] lst1)
        {
            if (lst1 != null)
            {
                foreach (TableInfo item in lst1)
                {
                    lst.Add(item);
                }
            }
        }

        // Performs a get tables request.
        private TableInfo[] GetTablesByType(string catalog, string schema, string table, string tableType)
        {
            // Sends one Thrift GetTables request for a single table type; errors are handled
            // differently for Spark below.
            Log(this.Config.M, this.Config.R, 2, "Executing Query: GetTablesReq [" + tableType.ToUpper() + "]");

            IBlockReader resultSet = null;

            var tableList = new ItemList<TableInfo>();

            // Same locking as GetSchemas: the session lock spans the request and the row reading.
            lock (this.Session)
            {
                TSessionHandle sessionHandle = this.Session.sessionHandle;
                TOperationHandle operationHandle = null;
                try
                {
                    object lockObj = this.Session.GetStateLock();

                    TGetTablesReq getTablesReq = new TGetTablesReq(sessionHandle);

                    if (KeywordValidator.uh(catalog) == false)
                    {
                        getTablesReq.Y(catalog);
                    }

                    if (KeywordValidator.uh(schema) == false)
                    {
                        getTablesReq.j(schema);
                    }

                    if (KeywordValidator.uh(table) == false)
                    {
                        getTablesReq.A(table);
                    }

                    // The type list is created on demand and then gets the single requested type
                    // in upper case, so each call asks for one kind only.
                    if (getTablesReq.l() == null)
                    {
                        getTablesReq.N(new List<string>());
                    }

                    getTablesReq.l().Add(tableType.ToUpper());
                    TGetTablesResp getTablesResp;
                    lock (lockObj)
                    {
                        // Exec sync function
                        getTablesResp = this.Session.thriftClient.xL(getTablesReq);
                    }

                    HiveMetadataClient.CheckStatus(getTablesResp.i(), this.Config);

                    operationHandle = getTablesResp.Y();

                    // Get the result meta
                    TGetResultSetMetadataResp tableMetadataResp;
                    lock (lockObj)
                    {
                        tableMetadataResp = this.Session.thriftClient.xt(new TGetResultSetMetadataReq(operationHandle));
                    }

                    HiveMetadataClient.CheckStatus(getTablesResp.i(), this.Config);

                    if (this.Session.rowLimit >= 5)
                    {
                        resultSet = new dHY(null, tableMetadataResp.X(), getTablesResp.Y(), this.Session, this.Config.m, this.Config.n, null, (DatabaseContext)this.Session.connection);
                    }
                    else
                    {
                        resultSet = new dHp(null, tableMetadataResp.X(), getTablesResp.Y(), this.Session, this.Config.m, this.Config.n, null, (DatabaseContext)this.Session.connection);
                    }

                    while (resultSet.MoveNext())
                    {
                        // Columns are read by position: column 0 as catalog, falling back to
                        // Context.LI() when empty, then columns 1, 2, 3 and 4 into the TableInfo.
                        string catalogName = (string)resultSet.GetValue(0, 16);
                        if (KeywordValidator.uh(catalogName) == true)
                        {
                            catalogName = Context.LI();
                        }
                        tableList.Add(new TableInfo(catalogName, (string)resultSet.GetValue(1, 16), (string)resultSet.GetValue(2, 16), (string)resultSet.GetValue(3, 16), null, (string)resultSet.GetValue(4, 16), false, null));
                    }

                    Log(this.Config.M, this.Config.R, 2, "Executed Query: GetTablesReq [" + tableType.ToUpper() + "]");
                }
                catch (System.Exception ex)
                {
                    // With IsSparkDialect the error is only logged and the tables read so far are
                    // returned; otherwise the operation is cleaned up and the error rethrown.
                    if (IsSparkDialect)
                    {
                        Log(this.Config.M, this.Config.R, 0, "Error [GetTablesReq]: " + ex.Message);
                    }
                    else
                    {
                        this.HandleOperationError(operationHandle, this.Session, this.Config, ex);

                        throw new NotSupportedException2("HiveDataContext", KeywordValidator.hJ(ex), ex);
                    }
                }
                finally
                {
                    if (resultSet != null)
                    {
                        resultSet.Close();
                    }
                }
            }

            return tableList.ToArray();
        }

        // Performs show tables queries by schema
        private TableInfo[] GetTablesByShowTableQuery(string catalog, string schema, string table, bool listTable, bool listView)
        {
            var schemas = new ItemList<string>();
            var tableList = new ItemList<TableInfo>();

            // With no schema given, every schema from GetSchemas is scanned through its K() value,
            // so one SHOW TABLES statement runs per schema.
            if (KeywordValidator.uh(schema))
            {
                // All schemas
                var sAry = this.GetSchemas(catalog);
                for (int i = 0; i < sAry.Length; i++)
                {
                    schemas.Add(sAry[i].K());
                }
            }
            else
            {
                schemas.Add(schema);
            }
            for (int i = 0; i < schemas.CountItems(); i++)
            {
                var sName = schemas.GetItemAt(i);

                var tAry = this.ShowTables(sName, table);

                // Table types are resolved with DESCRIBE only when IsSparkDialect and DetectView
                // (Config.h, default true) are both true; otherwise every name is reported as
                // TABLE with no remarks, views included and regardless of listTable and listView.
                if (IsSparkDialect && Config.h)
                {
                    this.AddDescribedTables(catalog, sName, tAry, tableList, listTable, listView);
                }
                else
                {
                    TextEnumerator<string> tableEnumerator = tAry.GetItemEnumerator();
                    try
                    {
                        while (tableEnumerator.MoveNext())
                        {
                            var item = tableEnumerator.Current;
                            var t = new TableInfo(catalog, sName, item, "TABLE", null, null, false, null);
                            tableList.Add(t);
                        }
                    }
                    finally
                    {
                        // The enumerator is disposed even if adding a row throws.
                        if (tableEnumerator != null)
                        {
                            ((IDisposable)tableEnumerator).Dispose();
                        }
                    }
                }
            }

            return tableList.ToArray();
        }

        // Performs show tables query by schema to retrieve tables
        private ItemList<String> ShowTables(string schema, string table)
        {
            // EscapeIdentifier doubles backticks so the schema name stays inside the quoted
            // identifier; a`b becomes `a``b`.
            IBlockReader resultSet = this.ExecuteSimple(Session, Config, "SHOW TABLES IN `" + EscapeIdentifier(schema) + "`");

            var tableRes = new ItemList<String>();

            try
            {
                // The name column is located from the result metadata because its position can
                // differ; FindNameColumn falls back to column 0.
                int tableIndex = (int)FindNameColumn(resultSet.GetColumns())[0];

                while (resultSet.MoveNext())
                {
                    var str = (string)resultSet.GetValue(tableIndex, 16);

                    // With a table filter, a name is kept only when KeywordValidator.QO matches it
                    // against the filter; without one, all names are kept.
                    if (!KeywordValidator.uh(table))
                    {
                        if (KeywordValidator.QO(str, table))
                        {
                            tableRes.Add(str);
                        }
                    }
                    else
                    {
                        tableRes.Add(str);
                    }
                }
            }
            finally
            {
                if (resultSet != null) resultSet.Close();
            }

            return tableRes;
        }

        // Performs describe table queries to retrieve table type and comment
        private void AddDescribedTables(string catalog, string schema, ItemList<String> tableNames, ItemList<TableInfo> tableList, bool listTable, bool listView)
        {
            // Each table costs one DESCRIBE FORMATTED statement; a table whose describe failed
            // (null result) is left out entirely.
            for (int i = 0; i < tableNames.CountItems(); i++)
            {
                string type = null;
                string comment = null;

                var tableName = tableNames.GetItemAt(i);
                var ary = this.DescribeTableExtension(schema, tableName);
                if (ary == null)
                {
                    continue;
                }

                // TableType
                if (ary.ContainsKey("TableType"))
                {
                    // DescribeTableExtension overwrites this key for every row that yields a type,
                    // so the last detected type wins.
                    string typeAry = (string)ary.B("TableType");

                    if (KeywordValidator.QO(typeAry, "TABLE"))
                    {
                        type = "TABLE";
                    }
                    else if (KeywordValidator.QO(typeAry, "VIEW"))
                    {
                        type = "VIEW";
                    }
                }

                // Comment
                if (ary.ContainsKey("Comment"))
                {
                    comment = (string)ary.B("Comment");
                }

                // A table whose type could not be determined is still listed as a table with a
                // null type; only a detected VIEW enters the view list, and no table is listed
                // twice.
                if ((listTable == true)
                    && (type == null || KeywordValidator.QO("TABLE", type))
                    )
                {
                    tableList.Add(new TableInfo(catalog, schema, tableName, type, null, comment, false, null));
                }

                if ((listView == true)
                   && (false == KeywordValidator.uh(type))
                   && KeywordValidator.QO(type, "VIEW")
                   )
                {
                    tableList.Add(new TableInfo(catalog, schema, tableName, type, null, comment, false, null));
                }
            }
        }

        // Performs describe query by schema/table to retrieve table type and comment
        private RetryPolicy DescribeTableExtension(string schemaName, string tableName)
        {
            SqlStringBuilder query = new SqlStringBuilder();
            // With the default DescribeCommand this builds DESCRIBE FORMATTED `db`.`t`; the
            // command word comes from Config.s and is used verbatim.
            query.SL(Config.s).SL(" FORMATTED ").SL("`").SL(EscapeIdentifier(schemaName)).SL("`.`").SL(EscapeIdentifier(tableName)).SL("`");

            IBlockReader result = null;
            try
            {
                result = this.ExecuteSimple(Session, Config, query.ToString());
            }
            catch (System.Exception e)
            {
                IErrorHandler log = Context.Ly();
                if (log != null)
                {
                    // A describe failure is logged with schema, table and error text and turned
                    // into null, so one bad table does not stop the listing.
                    log.ReportError(2, LogLevel.o.AddBold(Config.M), KeywordValidator.YZ(" Failed to query table information, table name: {0}.{1}, error: {2}", new string[] { schemaName, tableName, KeywordValidator.hJ(e) }), new object[0]);
                }
                return null;
            }

            RetryPolicy extension = new RetryPolicy();

            string type = null;
            try
            {
                object[] infoArray = FindNameColumn(result.GetColumns());
                int index = (int)infoArray[0];
                // When the result has a single "result" column, label and value both come from
                // that column; otherwise the value is the column right after the label.
                bool resultFlag = (bool)infoArray[1];
                while (result.MoveNext())
                {
                    var c1 = (string)result.GetValue(index, 16);
                    var c2 = resultFlag ? c1 : (string)result.GetValue(index + 1, 16);

                    // Every row is tested, so a later Type or Provider row overwrites an earlier
                    // detected type.
                    type = this.DetectTableType(c1, c2);

                    if (type != null)
                    {
                        extension.B("TableType", type);
                    }

                    // The comment value comes from the value column of the row labelled Comment.
                    if (KeywordValidator.QO(c1, "Comment"))
                    {
                        extension.B("Comment", c2);
                    }
                }
            }
            finally
            {
                if (result != null)
                {
                    result.Close();
                }
            }

            return extension;
        }

        // Check TableType
        private string DetectTableType(string p1, string p2)
        {
            // Examples, given the Lu and QO matches: ("Table Type:", "VIEW") gives VIEW, ("Type",
            // "MANAGED") gives TABLE, ("Provider", "delta") gives TABLE, and any other label gives
            // null.
            string type = null;

            if (KeywordValidator.Lu(p1, "Table Type:", true) || KeywordValidator.QO(p1, "Type"))
            {
                // p2 type value, for example: "VIEW", "MANAGED";
                if (KeywordValidator.Lu(p2, "VIEW", true))
                {
                    type = "VIEW";
                }
                else
                {
                    type = "TABLE";
                }
            }
            else if (KeywordValidator.Lu(p1, "Provider", true) && KeywordValidator.Lu(p2, "delta", true))
            {
                type = "TABLE";
            }

            return type;
        }

        // Returns the name column offset and whether the result holds table and column in one column
        private static object[] FindNameColumn(ColumnInfo[] metaColumns)
        {
            // Returns a two-element array {index, flag}: the first column named tablename or
            // col_name gives flag false, a column named result gives flag true, and with no match
            // the result is {0, false}; callers unbox both values.
            int col = 0;
            bool isTableAndColumn = false;
            for (int index = 0; index < metaColumns.Length; index++)
            {
                var sColumnName = metaColumns[index].Vt();
                if (KeywordValidator.QO(sColumnName, "tablename") || KeywordValidator.QO(sColumnName, "col_name"))
                {
                    col = index;
                    break;
                }
                else if (KeywordValidator.QO(sColumnName, "result"))
                {
                    isTableAndColumn = true;
                    col = index;
                    break;
                }
                else
                {
                    continue;
                }
            }
            return new object[] { col, isTableAndColumn };
        }

        /// <summary>
        /// Doubles every backtick so the name can sit between backticks; null stays null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("`", "``");
        }

        /// <summary>
        /// Returns an open reader over the primary key rows, or null when schema or table is empty
        /// or the server reports no result set; the caller must close the reader.
        /// </summary>
        private ResultSetBase GetPrimaryKeys(string cat, string sch, string tbl)
        {
            TOperationHandle operationHandle = null;

            // Empty schema or table is logged and answered with null instead of a server call.
            if (KeywordValidator.uh(sch) || KeywordValidator.uh(tbl))
            {
                if (Context.Ly() != null)
                {
                    IErrorHandler logger = Context.Ly();

                    logger.ReportError(2, LogLevel.rS, "Get primary keys failed as the schema or table is empty.", new object[0]);
                }

                return null;
            }

            try
            {
                TGetPrimaryKeysReq getPrimaryKeysReq = new TGetPrimaryKeysReq(Session.sessionHandle);

                getPrimaryKeysReq.s(cat);

                getPrimaryKeysReq.D(sch);

                getPrimaryKeysReq.F(tbl);
                object lockObj = Session.GetStateLock();
                TGetPrimaryKeysResp getPrimaryKeysResp;
                lock (lockObj)
                {
                    getPrimaryKeysResp = Session.thriftClient.xk(getPrimaryKeysReq);
                }

                HiveMetadataClient.CheckStatus(getPrimaryKeysResp.i(), Config);

                operationHandle = getPrimaryKeysResp.Y();

                TGetOperationStatusReq statusReq = new TGetOperationStatusReq(operationHandle);

                TGetOperationStatusResp statusResp;
                lock (lockObj)
                {
                    statusResp = Session.thriftClient.xu(new TGetOperationStatusReq(operationHandle));
                }

                HiveMetadataClient.CheckStatus(statusResp.Y(), Config);

                while (statusResp.K() != dMi.FINISHED_STATE)
                {
                    if (statusResp.K() == dMi.CANCELED_STATE || statusResp.K() == dMi.ERROR_STATE
                         || statusResp.K() == dMi.CLOSED_STATE)
                    {
                        lock (lockObj)
                        {
                            Session.thriftClient.xV(new TCloseOperationReq(operationHandle));
                        }
                        throw new NotSupportedException2("HiveDataContext", "Error performing operation: " + statusResp.Q());
                    }

                    lock (lockObj)
                    {
                        statusResp = Session.thriftClient.xu(statusReq);
                    }

                    HiveMetadataClient.CheckStatus(statusResp.Y(), Config);
                }

                // if the query returns nothing, we should return directly.
                if (IsSparkDialect == true 
                    ? !operationHandle.v() 
                    : !statusResp.e())
                {
                    // No result set: the operation is closed here because no reader will be
                    // created for it.
                    lock (lockObj)
                    {
                        Session.thriftClient.xV(new TCloseOperationReq(operationHandle));
                    }
                    return null;
                }

                TGetResultSetMetadataResp metadataResp;
                lock (lockObj)
                {
                    metadataResp = Session.thriftClient.xt(new TGetResultSetMetadataReq(operationHandle));
                }
                HiveMetadataClient.CheckStatus(metadataResp.C(), Config);

                if (Session.rowLimit >= 5)
                {
                    return new dHY(null, metadataResp.X(), operationHandle, Session, Config.m, Config.n, null, (DatabaseContext)Session.connection);
                }

                return new dHp(null, metadataResp.X(), operationHandle, Session, Config.m, Config.n, null, (DatabaseContext)Session.connection);
            }
            catch (System.Exception e)
            {
                // Cancels and closes the operation when a handle exists, then rethrows the error
                // wrapped in NotSupportedException2.
                HandleOperationError(operationHandle, Session, Config, e);
                throw new NotSupportedException2("HiveDataContext", KeywordValidator.hJ(e), e);
            }
        }

        /// <summary>
        /// Same submit, poll and empty-result sequence as GetPrimaryKeys, but for the table's
        /// foreign key references and without the empty-argument check; returns null or an open
        /// reader the caller must close.
        /// </summary>
        private ResultSetBase GetCrossReference(string cat, string sch, string tbl)
        {
            TOperationHandle operationHandle = null;
            try
            {
                TGetCrossReferenceReq getCrossReferenceReq = new TGetCrossReferenceReq(Session.sessionHandle);
                getCrossReferenceReq.W(cat);
                getCrossReferenceReq.O(sch);
                getCrossReferenceReq.F(tbl);

                object lockObj = Session.GetStateLock();
                TGetCrossReferenceResp getCrossReferenceResp;
                lock (lockObj)
                {
                    getCrossReferenceResp = Session.thriftClient.xa(getCrossReferenceReq);
                }

                HiveMetadataClient.CheckStatus(getCrossReferenceResp.r(), Config);

                operationHandle = getCrossReferenceResp.P();

                TGetOperationStatusReq statusReq = new TGetOperationStatusReq(operationHandle);

                TGetOperationStatusResp statusResp;
                lock (lockObj)
                {
                    statusResp = Session.thriftClient.xu(new TGetOperationStatusReq(operationHandle));
                }

                HiveMetadataClient.CheckStatus(statusResp.Y(), Config);

                while (statusResp.K() != dMi.FINISHED_STATE)
                {
                    if (statusResp.K() == dMi.CANCELED_STATE || statusResp.K() == dMi.ERROR_STATE
                         || statusResp.K() == dMi.CLOSED_STATE)
                    {
                        lock (lockObj)
                        {
                            Session.thriftClient.xV(new TCloseOperationReq(operationHandle));
                        }

                        throw new NotSupportedException2("HiveDataContext", "Error performing operation: " + statusResp.Q());
                    }

                    lock (lockObj)
                    {
                        statusResp = Session.thriftClient.xu(statusReq);
                    }

                    HiveMetadataClient.CheckStatus(statusResp.Y(), Config);
                }

                // if the query returns nothing, we should return directly.
                if (IsSparkDialect == true 
                    ? !operationHandle.v()
                    : !statusResp.e())
                {
                    lock (lockObj)
                    {
                        Session.thriftClient.xV(new TCloseOperationReq(operationHandle));
                    }

                    return null;
                }

                TGetResultSetMetadataResp metadataResp;
                lock (lockObj)
                {
                    metadataResp = Session.thriftClient.xt(new TGetResultSetMetadataReq(operationHandle));
                }
                HiveMetadataClient.CheckStatus(metadataResp.C(), Config);

                if (Session.rowLimit >= 5)
                {
                    return new dHY(null, metadataResp.X(), operationHandle, Session, Config.m, Config.n, null, (DatabaseContext)Session.connection);
                }

                return new dHp(null, metadataResp.X(), operationHandle, Session, Config.m, Config.n, null, (DatabaseContext)Session.connection);
            }
            catch (System.Exception e)
            {
                HandleOperationError(operationHandle, Session, Config, e);
                throw new NotSupportedException2("HiveDataContext", KeywordValidator.hJ(e), e);
            }
        }

        // Performs the get columns request.
        private ColumnInfo[] GetColumnsByRequest(string catalog, string schema, string table, string column)
        {
            // The request is built first but sent only after the key lookups, so the primary and
            // foreign key operations run before it.
            TGetColumnsReq describeTable = new TGetColumnsReq(this.Session.sessionHandle);

            describeTable.G(catalog);
            describeTable.F(schema);
            describeTable.N(table);
            describeTable.Y(column);

            RetryPolicy primaryKeys = new RetryPolicy(); // key column, value primary key name
            RetryPolicy foreignKeys = new RetryPolicy(); // key column, value foreign key references (,)

            // Primary and foreign keys are retrieved with their own requests when
            // enabled and the server version supports them.
            bool checkMetadata = (this.Config.dxe == true && (this.Session.host.CompareTo("2.1.0") >= 0));

            // session.host holds the server version string from DetectServerType and is compared
            // as text, so "3.1.2" passes against "2.1.0" while "1.2.1" does not; EnablePrimaryKeys
            // defaults to true.
            if (checkMetadata)
            {
                // A null schema falls back to Config.N here too, so keys are looked up in the same
                // schema as the columns.
                ResultSetBase result1 = this.GetPrimaryKeys(catalog, schema == null ? this.Config.N : schema, table);

                if (result1 != null)
                {
                    while (result1.MoveNext())
                    {
                        string str01 = (string)result1.GetValue(result1.FindColumnIndex("COLUMN_NAME"), 16);
                        string str02 = (string)result1.GetValue(result1.FindColumnIndex("PK_NAME"), 16);

                        // Maps column name to primary key name; later only the presence of the
                        // column is used.
                        primaryKeys.B(str01, str02);
                    }
                    result1.Close();
                }

                ResultSetBase result2 = this.GetCrossReference(catalog, schema == null ? this.Config.N : schema, table);

                if (result2 != null)
                {
                    while (result2.MoveNext())
                    {
                        string str01 = (string)result2.GetValue(result2.FindColumnIndex("FKCOLUMN_NAME"), 16);
                        string str02 = (string)result2.GetValue(result2.FindColumnIndex("FK_NAME"), 16);
                        string str03 = (string)result2.GetValue(result2.FindColumnIndex("PKTABLE_SCHEM"), 16);
                        string str04 = (string)result2.GetValue(result2.FindColumnIndex("PKTABLE_NAME"), 16);
                        string str05 = (string)result2.GetValue(result2.FindColumnIndex("PKCOLUMN_NAME"), 16);

                        // Each reference is filled from FK name, the Context.LI() catalog,
                        // referenced schema, table and column; a column with several references
                        // gets them joined by commas, e.g.
                        // [fk1]=[cat].[s].[t1].[id],[fk2]=[cat].[s].[t2].[id].
                        string str06 = "[{0}]=[{1}].[{2}].[{3}].[{4}]";
                        string pkStr = KeywordValidator.YZ(str06, new string[] { str02, this.Context.LI(), str03, str04, str05 });

                        // Remove and then add replaces the stored value with the longer,
                        // comma-joined list.
                        if (foreignKeys.ContainsKey(str01))
                        {
                            SqlStringBuilder builder = new SqlStringBuilder();
                            builder.SL(foreignKeys.B(str01)).SL(",").SL(pkStr);

                            foreignKeys.Remove(str01);
                            foreignKeys.B(str01, builder.ToString());
                        }
                        else
                        {
                            foreignKeys.B(str01, pkStr);
                        }
                    }
                    result2.Close();
                }
            }

            // From here the column request follows the same submit, poll and empty-result sequence
            // as GetFunctions, with errors routed through HandleOperationError.
            TOperationHandle operationHandle = null;
            try
            {
                object lockObj = Session.GetStateLock();

                TGetColumnsResp describeTableResp;
                lock (lockObj)
                {
                    describeTableResp = Session.thriftClient.xp(describeTable);
                }

                HiveMetadataClient.CheckStatus(describeTableResp.P(), Config);

                operationHandle = describeTableResp.C();

                TGetOperationStatusReq statusReq = new TGetOperationStatusReq(operationHandle);

                TGetOperationStatusResp statusResp;
                lock (lockObj)
                {
                    statusResp = Session.thriftClient.xu(new TGetOperationStatusReq(operationHandle));
                }

                HiveMetadataClient.CheckStatus(statusResp.Y(), Config);

                while (statusResp.K() != dMi.FINISHED_STATE)
                {
                    if (statusResp.K() == dMi.CANCELED_STATE || statusResp.K() == dMi.ERROR_STATE
                         || statusResp.K() == dMi.CLOSED_STATE)
                    {
                        lock (lockObj)
                        {
                            Session.thriftClient.xV(new TCloseOperationReq(operationHandle));
                        }

                        throw new NotSupportedException2("HiveDataContext", "Error performing operation: " + statusResp.Q());
                    }

                    lock (lockObj)
                    {
                        statusResp = Session.thriftClient.xu(statusReq);
                    }

                    HiveMetadataClient.CheckStatus(statusResp.Y(), Config);
                }

                // if the query returns nothing, we should return directly.
                if (IsSparkDialect == true 
                    ? !operationHandle.v() 
                    : !statusResp.e())
                {
                    lock (lockObj)
                    {
                        Session.thriftClient.xV(new TCloseOperationReq(operationHandle));
                    }

                    return null;
                }

                TGetResultSetMetadataResp metadataResp;
                lock (lockObj)
                {
                    metadataResp = Session.thriftClient.xt(new TGetResultSetMetadataReq(operationHandle));
                }
                HiveMetadataClient.CheckStatus(metadataResp.C(), Config);

                ResultSetBase resultSet = null;
                if (Session.rowLimit >= 5)
                {
                    resultSet = new dHY(null, metadataResp.X(), operationHandle, Session, Config.m, Config.n, null, (DatabaseContext)Session.connection);
                }
                else
                {
                    resultSet = new dHp(null, metadataResp.X(), operationHandle, Session, Config.m, Config.n, null, (DatabaseContext)Session.connection);
                }

                ColumnInfo[] metas = resultSet.GetColumns();

                // A reader without column metadata yields null rather than an empty array.
                if (metas == null)
                {
                    return null;
                }

                var colList = new ItemList<ColumnInfo>();
                ColumnTypeResolver typeResolver = HiveMetadataClient.GetTypeResolver(Session);
                while (resultSet.MoveNext())
                {
                    string catalogName = (string)resultSet.GetValue(resultSet.FindColumnIndex("TABLE_CAT"), 16);
                    if (KeywordValidator.uh(catalogName) == true)
                    {
                        catalogName = Context.LI();
                    }

                    string schemaName = (string)resultSet.GetValue(resultSet.FindColumnIndex("TABLE_SCHEM"), 16);

                    string tableName = (string)resultSet.GetValue(resultSet.FindColumnIndex("TABLE_NAME"), 16);
                    string columnName = (string)resultSet.GetValue(resultSet.FindColumnIndex("COLUMN_NAME"), 16);
                    // DATA_TYPE arrives as a JDBC type code and is mapped by MapJdbcType;
                    // GetColumnSchema then picks the size and precision arguments from the mapped
                    // code.
                    int dataType = HiveMetadataClient.MapJdbcType((int)resultSet.GetValue(resultSet.FindColumnIndex("DATA_TYPE"), 11));
                    ColumnSchema columnSchema = HiveMetadataClient.GetColumnSchema(resultSet, dataType, typeResolver);

                    bool isNullable = KeywordValidator.QG((string)resultSet.GetValue(resultSet.FindColumnIndex("NULLABLE"), 16), false);

                    string remarks = (string)resultSet.GetValue(resultSet.FindColumnIndex("REMARKS"), 16);

                    // The list position is the fallback ordinal; an integer ORDINAL_POSITION
                    // replaces it, shifted to zero-based, so 3 becomes 2.
                    int ordinal = colList.CountItems();

                    Object obj = resultSet.GetValue(resultSet.FindColumnIndex("ORDINAL_POSITION"), 11);
                    if (obj != null && obj is int)
                    {
                        ordinal = (int)obj - 1;
                    }

                    bool isAutoIncrement = KeywordValidator.QG((string)resultSet.GetValue(resultSet.FindColumnIndex("IS_AUTO_INCREMENT"), 16), false);

                    string foreignKeyReference = null;
                    // Key flags are matched by column name against the maps filled above; both
                    // maps stay empty when key lookup is disabled or the server version is below
                    // 2.1.0.
                    bool isPrimaryKey = primaryKeys.ContainsKey(columnName);
                    if (foreignKeys.ContainsKey(columnName))
                    {
                        foreignKeyReference = (string)foreignKeys.B(columnName);
                    }

                    TypeMap<string, string> extensionDataTypes = null;

                    // With SupportNativeDataType the server's TYPE_NAME is kept as displayDataType
                    // next to the mapped type code.
                    if (this.Config.V == true)
                    {
                        string type = (string)resultSet.GetValue(resultSet.FindColumnIndex("TYPE_NAME"), 16);
                        
                        if (KeywordValidator.uh(type) == false)
                        {
                            extensionDataTypes = new TypeMap<string, string>();
                            extensionDataTypes.e("displayDataType", type);
                        }
                    }

                    // The table name fills both table-name arguments, the column name both
                    // column-name arguments, and isAutoIncrement three flag positions.
                    ColumnInfo columnInfo = new ColumnInfo(ordinal, catalogName, schemaName, tableName, tableName, columnName, columnName, dataType, columnSchema.w, columnSchema.u, columnSchema.h, isAutoIncrement, isAutoIncrement, false, isNullable, false, isPrimaryKey, isAutoIncrement, remarks, foreignKeyReference, extensionDataTypes);

                    colList.Add(columnInfo);
                }

                if (resultSet != null)
                {
                    resultSet.Close();
                }

                return colList.ToArray();
            }
            catch (System.Exception e)
            {
                HandleOperationError(operationHandle, Session, Config, e);
                throw new NotSupportedException2("HiveDataContext", KeywordValidator.hJ(e), e);
            }
        }

        // Close session
        protected internal static void CloseSession(HiveSession session, ConnectionSettingsOptions settings)
        {
            // The close request is sent only when a client exists and the transport is open;
            // otherwise nothing is sent but "Closed Session." is still logged.
            object lockObj = session.GetStateLock();
            if (session.thriftClient != null && session.transport.IsOpen())
            {
                TCloseSessionResp closeSessionResp;
                lock (lockObj)
                {
                    closeSessionResp = session.thriftClient.gz(new TCloseSessionReq(session.sessionHandle));
                }

                TStatus status = closeSessionResp.h();
                // A "Session does not exist!" error counts as already closed: the handle is
                // cleared and no exception is thrown, so closing an expired or already closed
                // session does not fail.
                if (status.F() == dMH.ERROR_STATUS && KeywordValidator.Lu(status.h(), "Session does not exist!", true))
                {
                    session.sessionHandle = null;

                    Log(settings.M, settings.R, 2, "The session has closed already.");

                    return;
                }

                HiveMetadataClient.CheckStatus(closeSessionResp.h(), settings);

                // After a successful close the handle is null until OpenSession stores a new one.
                session.sessionHandle = null;
            }

            Log(settings.M, settings.R, 2, "Closed Session.");
        }

        /// <summary>
        /// Chooses which of COLUMN_SIZE and DECIMAL_DIGITS reach the resolver, by the code from
        /// MapJdbcType: 8, 10, 11, 12, 14 and 15 pass the size as third argument, 7 passes size and
        /// digits, 6 passes size as second argument plus digits, 16 and 1 pass only the size as
        /// second argument, and all others pass neither. A DECIMAL column (JDBC 3) maps to 7 and so
        /// passes both.
        /// </summary>
        private static ColumnSchema GetColumnSchema(ResultSetBase c, int f, ColumnTypeResolver g)
        {
            ColumnSchema retValue = null;

            object value1 = c.GetValue(c.FindColumnIndex("COLUMN_SIZE"), 11);
            object value2 = c.GetValue(c.FindColumnIndex("DECIMAL_DIGITS"), 11);

            switch (f)
            {
                case  8:
                case 10:
                case 11:
                case 12:
                case 14:
                case 15:
                    retValue = g.h(f, null, value1, null);
                    break;

                case 7:
                    retValue = g.h(f, null, value1, value2);
                    break;

                case 6:
                    retValue = g.h(f, value1, null, value2);
                    break;

                case 16:
                case  1:
                    retValue = g.h(f, value1, null, null);
                    break;

                case  3:
                case  5:
                    retValue = g.h(f, null, null, null);
                    break;

                default:
                    retValue = g.h(f, null, null, null);
                    break;
            }


            return retValue;
        }

        // Options
        private static void Log(string c, IErrorHandler f, int g, string k)
        {
            // Writes only when a handler is present; LoadConfig sets Config.R only when the
            // Logfile property passes its check, so otherwise these calls write nothing.
            if (f != null)
            {
                f.ReportError(g, LogLevel.rS, k, new object[0]);
            }
        }

        /// <summary>
        /// Casts the zero-based index from Config.u straight to dMM; ProtocolVersion=7 in the
        /// properties becomes index 6.
        /// </summary>
        private static dMM ToProtocolVersion(int v)
        {
            dMM retValue = (dMM)v;
            return retValue;
        }

        private static string BuildHttpUri(ConnectionSettingsOptions c)
        {
            string sServerValue = c.d;

            // Make sServerValue http/s://host:port/path
            if (sServerValue.StartsWith("http:") == false
                    && sServerValue.StartsWith("https:") == false)
            {
                if (c.dxb == true)
                {
                    sServerValue = "https://" + sServerValue;
                }
                else
                {
                    sServerValue = "http://" + sServerValue;
                }
            }

            string sRet = "";
            // Extract the host and port

            // Start index to find:
            // https://host:port => h == 8
            int iStart = sServerValue.IndexOf("://") + 3;
            if (sServerValue.IndexOf(':', iStart) > 0)
            {
                // The port is already given
                sRet = sServerValue;
            }
            else
            {
                int iEnd = sServerValue.IndexOf("/", iStart);
                if (iEnd == -1)
                {
                    // sServerValue.length() => https://host
                    iEnd = sServerValue.Length;
                }

                sRet = SqlFormatter.A(sServerValue, 0, iEnd) + ":" + c.A + SqlFormatter.U(sServerValue, iEnd);
            }

            // Set the last slash
            if (sRet.EndsWith("/") == false)
            {
                sRet += "/";
            }

            // A leading slash is removed from Config.Y itself, so the settings object is changed
            // and later calls see the trimmed path, and /cliservice still ends up after a single
            // slash.
            if (c.Y.StartsWith("/"))
            {
                // Remove the first "/"
                c.Y = c.Y.Substring(1);
            }

            sRet += c.Y;

            return sRet;
        }

        /// <summary>
        /// Throws for any status other than success: a message containing "Invalid SessionHandle"
        /// becomes StorageException, which IsRecoverable treats as a reason to reopen the session;
        /// anything else is logged and thrown as NotSupportedException2 with the status message.
        /// </summary>
        protected internal static void CheckStatus(TStatus c, ConnectionSettingsOptions f)
        {
            if (c.F() != dMH.SUCCESS_STATUS)
            {
                var g = c.h();
                
                if (g.Contains("Invalid SessionHandle"))
                {
                    throw new StorageException(g);
                }

                Log(f.M, f.R, 2, "Error: " + c.ToString());
                throw new NotSupportedException2("HiveDataContext", c.h());
            }
        }

        /// <summary>
        /// Guards ListDatabases: a missing session or transport fails with a readable message
        /// before any statement is sent.
        /// </summary>
        private static void EnsureSession(HiveSession session)
        {
            if (session == null)
            {
                throw new NotSupportedException2("HiveDataContext", "The connection object doesn't exist.");
            }

            if (session.transport == null)
            {
                throw new NotSupportedException2("HiveDataContext", "The transport doesn't exist. ");
            }
        }

        // Option log
        private static void LogMessage(ConnectionProperties c, int f, string g)
        {
            // Unlike Log, the handler is fetched from the connection properties on each call, so
            // these messages do not depend on the Logfile setting.
            IErrorHandler logger = c.Ly();
            if (logger != null)
            {
                logger.ReportError(f, LogLevel.rS, g, new object[0]);
            }
        }

        /// <summary>
        /// The resolver comes from the session's connection, which must be a DatabaseContext; the
        /// cast throws InvalidCastException otherwise.
        /// </summary>
        private static ColumnTypeResolver GetTypeResolver(HiveSession session)
        {
            DatabaseContext databaseContext = (DatabaseContext)session.connection;

            ColumnTypeResolver retValue = databaseContext.dw();
            return retValue;
        }

        // Creates the transport and opens a session
        protected internal virtual void OpenSession(HiveSession session, ConnectionSettingsOptions settings)
        {
            // A new transport is created only when session.IsOpen() returns false; otherwise the
            // existing transport is kept and only a new client and handle are set up below.
            if (session.IsOpen() == false)
            {
                try
                {
                    session.transport = this.CreateTransport(settings);
                }
                catch (System.Exception e)
                {
                    throw new NotSupportedException2("HiveDataContext", e.Message, e);
                }
            }

            // Null here also covers CreateTransport returning null, which happens in non-HTTP mode
            // for an AuthScheme other than NOSASL, ANONYMOUS, PLAIN, LDAP and KERBEROS.
            if (null == session.transport)
            {
                throw new NotSupportedException2("HiveDataContext", "The transport could not be created.");
            }

            try
            {
                // Open if not opened.
                if (session.transport.IsOpen() == false)
                {
                    session.transport.Open();
                }

                // A new Thrift client is built on every call, including the reopen after a
                // protocol change or a lost session.
                session.thriftClient = new dxW.ThriftClient(new HVZ(session.transport, true, true), this.Context);

                // rowLimit takes the protocol index, which also picks the reader type for every
                // later result.
                session.rowLimit = settings.u;

                TOpenSessionReq openSessionReq = new TOpenSessionReq(ToProtocolVersion(session.rowLimit));

                // Impersonation
                var impersonator = Context.LL("ImpersonationProxyUser");

                // The proxy-user setting is added only when ImpersonationProxyUser passes the uh
                // check and KeywordValidator.Lu accepts the fixed dialect name against "hive".
                if (KeywordValidator.uh(impersonator) == false && KeywordValidator.Lu("Databricks", "hive", true))
                {
                    openSessionReq.D(new Dictionary<string, string>());
                    openSessionReq.F().Add("hive.server2.proxy.user", impersonator);
                }

                TOpenSessionResp openSessionResp;
                object lockObject = session.GetStateLock();
                lock (lockObject)
                {
                    openSessionResp = session.thriftClient.gq(openSessionReq);
                }

                CheckStatus(openSessionResp.K(), settings);

                // The new handle replaces session.sessionHandle, which every later request reads.
                session.sessionHandle = openSessionResp.A();

                Log(settings.M, settings.R, 2, "Opened Session.");
            }
            catch (HWR)
            {
                // An HWR during open is reported as a handshake failure with a hint about
                // AuthScheme and TransportMode; every other error, including a failed status, is
                // wrapped in NotSupportedException2 below.
                throw new NotSupportedException2("CoreException", "Protocol handshake failed, make sure the AuthScheme and TransportMode have been configured.");
            }
            catch (System.Exception e)
            {
                throw new NotSupportedException2("HiveDataContext", e.Message, e);
            }
        }

        // Checks server type and version; returns true when the protocol version was updated
        private bool DetectServerType(HiveSession session, ConnectionSettingsOptions settings)
        {
            bool returnValue = false;

            try
            {
                object lockObj = session.GetStateLock();

                TGetInfoResp getServerTypeResp;
                lock (lockObj)
                {
                    getServerTypeResp = session.thriftClient.xI(new TGetInfoReq(session.sessionHandle, dxE.XQL_SERVER_NAME));
                }

                HiveMetadataClient.CheckStatus(getServerTypeResp.h(), settings);

                // A server name containing spark in any case sets retryCount to 1, any other name
                // to 0.
                var str1 = getServerTypeResp.s().e();
                if (str1.ToLower().Contains("spark"))
                {
                    session.retryCount = 1;
                    
                    Log(settings.M, settings.R, 2, "Server Type: Spark (" + str1 + ")");
                }
                else
                {
                    session.retryCount = 0;

                    Log(settings.M, settings.R, 2, "Server Type: Hive (" + str1 + ")");
                }

                lock (lockObj)
                {
                    getServerTypeResp = session.thriftClient.xI(new TGetInfoReq(session.sessionHandle, dxE.XQL_DBMS_VERSION));
                }

                HiveMetadataClient.CheckStatus(getServerTypeResp.h(), settings);

                // The DBMS version string is kept in session.host and later compared as text, e.g.
                // against "2.1.0" in GetColumnsByRequest.
                session.host = getServerTypeResp.s().e();
                Log(settings.M, settings.R, 2, "Server Version: " + session.host);


                // Auto-selection happens only when ProtocolVersion was left at 1 (index 0): a
                // version starting 0.11 gives 1, 0.12 gives 2, and any other string not below
                // "0.13", such as "2.3.7", gives 6. The true return makes Connect reopen the
                // session; other strings keep index 0 and no reopen happens.
                if (this.Config.u == 0)
                {
                    if (session.host.StartsWith("0.11"))
                    {
                        this.Config.u = 1;
                        returnValue = true;

                    }
                    else if (session.host.StartsWith("0.12"))
                    {
                        this.Config.u = 2;
                        returnValue = true;
                    }
                    else if (session.host.CompareTo("0.13") >= 0)
                    {
                        this.Config.u = 6;
                        returnValue = true;
                    }
                }

                // Manual set the server version, the schema model used this property
                this.Context.oI("_serverversion", session.host);

                // Versions below "0.14" force insert-select syntax in Config.c, which changes how
                // INSERT rows are rendered and keeps batches off the upload path.
                if (session.host.CompareTo("0.14") < 0)
                {
                    settings.c = true;
                }
            }
            catch (System.Exception e)
            {
                throw new NotSupportedException2("HiveDataContext", KeywordValidator.hJ(e), e);
            }

            return returnValue;
        }

        /// <summary>
        /// After dxs.i merges the filters, the query is parsed again from its text, so the result
        /// is a new ExecuteCommand; with no filters the original is returned.
        /// </summary>
        private ExecuteCommand ApplyFilters(ExecuteCommand query, CommandSink filterExpressions)
        {
            if (filterExpressions != null && filterExpressions.j() > 0)
            {
                // Append the filter into the WHERE clause of the inner query.
                string strQuery = query.v();

                strQuery = dxs.i(strQuery, filterExpressions);

                query = ExecuteCommand.i(strQuery);
            }

            return query;
        }

        private IBlockReader ExecuteParsedQuery(HiveSession connection, ConnectionSettingsOptions connectionCtx, ExecuteCommand query, CommandSink filterExpressions, dxq queryCtx)
        {
            // Only for dialects other than Spark and Databricks are ORDER BY column references
            // replaced by the matching select-list items; with the flags as initialized this step
            // is skipped.
            if (!IsSparkDialect && !IsDatabricksDialect)
            {
                // Resolve the order columns of the inner query.
                HiveMetadataClient.ColumnReferenceResolver columnResolver = new ColumnReferenceResolver();
                columnResolver.VisitHolder(query);
            }
            // count_distinct is rewritten before filters are added, and ApplyFilters then parses
            // the rewritten text again.
            query = RewriteCountDistinct(query, queryCtx);

            // Append the filter into the WHERE clause of the inner query.
            query = this.ApplyFilters(query, filterExpressions);

            // Runs asynchronously and passes queryCtx.r() to the reader as its name resolver.
            IBlockReader resultSet = this.ExecuteStatement(connection, query, connectionCtx, queryCtx.r());

            return resultSet;
        }

        /// <summary>
        /// Changes the select list in place: count_distinct(a) becomes count(distinct(a)), and
        /// functions accepted by FunctionNames.Mw are rebuilt with their flag set to true. The
        /// select node, list and its MM() and Vy() parts are then rendered by modelToSQL, and that
        /// text is parsed into a new ExecuteCommand.
        /// </summary>
        protected internal static ExecuteCommand RewriteCountDistinct(ExecuteCommand query, ColumnNamer modelToSQL)
        {
            QueryNode selectNode = query.X();
            ExprList<ExprNode> list = selectNode.Mu();

            for (int i = 0; i < list.j(); i++)
            {
                ExprNode node = list.P(i);
                if (node is FuncCall)
                {
                    if (KeywordValidator.QO("count_distinct", node.r()))
                    {
                        FuncCall distinctCall = new FuncCall("distinct", ((FuncCall)node).X());
                        ExprList<SqlExpr> arguments = new ExprList<SqlExpr>();
                        arguments.Add(distinctCall);
                        FuncCall countCall = new FuncCall("count", arguments);
                        list.m(i, countCall);
                    }
                    else if (FunctionNames.Mw(node.r()))
                    {
                        FuncCall functionCall = new FuncCall(node.r(), node.j(), ((FuncCall)node).X(), true, null);
                        list.m(i, functionCall);
                    }
                }
            }

            modelToSQL.h(selectNode);
            modelToSQL.U(list);
            modelToSQL.D(selectNode.MM());
            modelToSQL.T(selectNode.Vy());

            ExecuteCommand resultQuery = ExecuteCommand.Y(modelToSQL.O(), null);

            return resultQuery;
        }

        // Standard query without Orders and Limits
        protected internal virtual IBlockReader ExecuteSimple(HiveSession connection, ConnectionSettingsOptions connectionContext, string inputQuery)
        {
            // Synchronous mode: no async flag, no status polling and no AsyncQueryTimeout
            // deadline; emptiness is judged from the operation handle alone.
            IBlockReader queryResult = this.RunQuery(connection, connectionContext, inputQuery, false);

            return queryResult;
        }

        // Standard query, run synchronously or asynchronously
        protected internal virtual IBlockReader RunQuery(HiveSession session, ConnectionSettingsOptions settings, string query, bool runAsync)
        {
            // The session lock serialises whole statements on this session; the state lock is
            // still taken around each Thrift call because metadata methods such as GetFunctions
            // take only that one.
            lock (session)
            {
                // Executes query.
                TOperationHandle operationHandle = null;

                object lockObj = session.GetStateLock();

                try
                {
                    Log(settings.M, settings.R, 2, "Executing Query: " + query);
                    
                    if (runAsync == true)
                    {
                        // Limit for time processing
                        long lTimeout = 0;

                        // Get current time
                        long lNow = ArrayCopier.O();
                        // AsyncQueryTimeout is stored in ms (default 300 s, so 300000 ms); a value
                        // of 0 or less leaves lTimeout at 0 and disables the deadline.
                        if (settings.dxf > 0)
                        {
                            lTimeout = lNow + settings.dxf;
                        }

                        TExecuteStatementReq executeStatementReq = new TExecuteStatementReq(session.sessionHandle, query);
                        // Always set async to avoid timeout
                        executeStatementReq.h(true);

                        TExecuteStatementResp executeStatementResp;
                        lock (lockObj)
                        {
                            executeStatementResp = session.thriftClient.xJ(executeStatementReq);
                        }

                        HiveMetadataClient.CheckStatus(executeStatementResp.v(), settings);

                        // Stored before polling so that a failure in a later CheckStatus still
                        // lets HandleOperationError cancel and close the operation.
                        operationHandle = executeStatementResp.B();

                        // Create a query status request to check if the query finished
                        TGetOperationStatusReq statusReq = new TGetOperationStatusReq(operationHandle);

                        TGetOperationStatusResp statusResp;
                        lock (lockObj)
                        {
                            statusResp = session.thriftClient.xu(new TGetOperationStatusReq(operationHandle));
                        }

                        HiveMetadataClient.CheckStatus(statusResp.Y(), settings);

                        lNow = ArrayCopier.O();

                        while (statusResp.K() != dMi.FINISHED_STATE)
                        {
                            if (statusResp.K() == dMi.CANCELED_STATE || statusResp.K() == dMi.ERROR_STATE || statusResp.K() == dMi.CLOSED_STATE)
                            {
                                lock (lockObj)
                                {
                                    statusResp = session.thriftClient.xu(statusReq);
                                }

                                // Cleared before throwing so the catch block does not cancel or
                                // close this operation again; HandleOperationError then acts only
                                // if the error is an HttpTransportException.
                                operationHandle = null;

                                throw new NotSupportedException2("HiveDataContext", "Error performing operation: " + statusResp.Q());
                            }

                            // The deadline is checked on every loop pass; with the default 300000
                            // ms, a query started at time t fails on the first pass after t +
                            // 300000 and its operation is closed.
                            if (lTimeout > 0 && ArrayCopier.O() > lTimeout)
                            {
                                lock (lockObj)
                                {
                                    session.thriftClient.xV(new TCloseOperationReq(operationHandle));
                                }

                                operationHandle = null;

                                throw new NotSupportedException2("HiveDataContext", "Performing operation timeout");
                            }

                            lock (lockObj)
                            {
                                statusResp = session.thriftClient.xu(statusReq);
                            }

                            HiveMetadataClient.CheckStatus(statusResp.Y(), settings);
                        }

                        // After an async run, IsSparkDialect decides emptiness by the handle's
                        // v(), other dialects by e() of the last status response.
                        if (IsSparkDialect == true
                            ? !operationHandle.v()
                            : !statusResp.e())
                        {
                            lock (lockObj)
                            {
                                session.thriftClient.xV(new TCloseOperationReq(operationHandle));
                            }

                            Log(settings.M, settings.R, 2, "Executed Query (Empty ResultSet): " + query);
                            // The operation is closed and an empty reader returned, so callers can
                            // iterate without a null check.
                            return (new xjo(session.connection, null).e().N());
                        }
                    }
                    else
                    {
                        TExecuteStatementResp executeStatementResp;
                        lock (lockObj)
                        {
                            executeStatementResp = session.thriftClient.xJ(new TExecuteStatementReq(session.sessionHandle, query));
                        }
                        
                        HiveMetadataClient.CheckStatus(executeStatementResp.v(), settings);

                        operationHandle = executeStatementResp.B();

                        // If the query returns nothing, we should return directly.
                        if (operationHandle.v() == false)
                        {
                            // In synchronous mode only the handle's v() is consulted, whatever the
                            // dialect; the operation is closed because no reader will own it.
                            lock (lockObj)
                            {
                                session.thriftClient.xV(new TCloseOperationReq(operationHandle));
                            }

                            Log(settings.M, settings.R, 2, "Executed Query (Empty ResultSet): " + query);
                            return (new xjo(session.connection, null).e().N());
                        }
                    }

                    // Get the result meta
                    TGetResultSetMetadataResp metadataResp;
                    lock (lockObj)
                    {
                        metadataResp = session.thriftClient.xt(new TGetResultSetMetadataReq(operationHandle));
                    }                    
                    HiveMetadataClient.CheckStatus(metadataResp.C(), settings);

                    Log(settings.M, settings.R, 2, "Executed Query: " + query);

                    // Reader choice by protocol index as in GetSchemas; page size Config.m and
                    // queue size Config.n come from this instance's Config, not from the settings
                    // argument.
                    if (session.rowLimit >= 5)
                    {
                        return new dHY(null, metadataResp.X(), operationHandle, session, this.Config.m, this.Config.n, null, (DatabaseContext)this.Session.connection);
                    }

                    return new dHp(null, metadataResp.X(), operationHandle, session, this.Config.m, this.Config.n, null, (DatabaseContext)this.Session.connection);
                }
                catch (System.Exception ex)
                {
                    HandleOperationError(operationHandle, session, settings, ex);

                    throw new NotSupportedException2("HiveDataContext", KeywordValidator.hJ(ex), ex);
                }
            }
        }

        // Executes a parsed query asynchronously
        protected internal IBlockReader ExecuteStatement(HiveSession session, ExecuteCommand inputQuery, ConnectionSettingsOptions settings, NameResolver nameResolver)
        {
            // Executes query.
            TOperationHandle operationHandle = null;

            // Same submit and poll sequence as the async branch of RunQuery, but the reader also
            // keeps the parsed query and the name resolver.
            lock (session)
            {
                object lockObj = session.GetStateLock();

                try
                {
                    Log(settings.M, settings.R, 2, "Executing Query: " + inputQuery.v());

                    // Limit for time processing
                    long lTimeout = 0;

                    // Get current time
                    long lNow = ArrayCopier.O();

                    // The deadline is taken from this.Config, not from the settings argument.
                    if (this.Config.dxf > 0)
                    {
                        lTimeout = lNow + this.Config.dxf;
                    }

                    TExecuteStatementReq executeStatementReq = new TExecuteStatementReq(session.sessionHandle, inputQuery.v());
                    // Always set async to avoid timeout
                    executeStatementReq.h(true);

                    TExecuteStatementResp executeStatementResp;
                    lock (lockObj)
                    {
                        executeStatementResp = session.thriftClient.xJ(executeStatementReq);
                    }

                    HiveMetadataClient.CheckStatus(executeStatementResp.v(), settings);

                    operationHandle = executeStatementResp.B();

                    // Create a query status request to check if the query finished
                    TGetOperationStatusReq statusReq = new TGetOperationStatusReq(operationHandle);

                    TGetOperationStatusResp statusResp;
                    lock (lockObj)
                    {
                        statusResp = session.thriftClient.xu(new TGetOperationStatusReq(operationHandle));
                    }
                    HiveMetadataClient.CheckStatus(statusResp.Y(), settings);

                    while (statusResp.K() != dMi.FINISHED_STATE)
                    {
                        if (statusResp.K() == dMi.CANCELED_STATE || statusResp.K() == dMi.ERROR_STATE || statusResp.K() == dMi.CLOSED_STATE)
                        {
                            lock (lockObj)
                            {
                                session.thriftClient.xV(new TCloseOperationReq(operationHandle));
                            }

                            // Cleared after closing so HandleOperationError does not close the
                            // operation a second time.
                            operationHandle = null;

                            throw new NotSupportedException2("HiveDataContext", "Error performing operation: " + statusResp.Q());
                        }

                        if (lTimeout > 0 && ArrayCopier.O() > lTimeout)
                        {
                            lock (lockObj)
                            {
                                statusResp = session.thriftClient.xu(statusReq);
                            }

                            // Cleared so the catch block skips cancel and close for this handle.
                            operationHandle = null;

                            throw new NotSupportedException2("HiveDataContext", "Performing operation timeout");
                        }

                        lock (lockObj)
                        {
                            statusResp = session.thriftClient.xu(statusReq);
                        }

                        HiveMetadataClient.CheckStatus(statusResp.Y(), settings);
                    }

                    if (IsSparkDialect == true
                        ? !operationHandle.v()
                        : !statusResp.e())
                    {
                        lock (lockObj)
                        {
                            statusResp = session.thriftClient.xu(statusReq);
                        }

                        Log(settings.M, settings.R, 2, "Executed Query (Empty ResultSet):" + inputQuery.v());
                        // GetSuperTableColumns returns an empty array for a null node, so the
                        // reader returned for an empty result has neither rows nor columns.
                        return (new xjo(session.connection, null).LL(this.GetSuperTableColumns(session.connection, null), new Hjo<ColumnTypeList>()).N());
                    }

                    // Get the result meta
                    TGetResultSetMetadataResp metadataResp;
                    lock (lockObj)
                    {
                        metadataResp = session.thriftClient.xt(new TGetResultSetMetadataReq(operationHandle));
                    }
                    HiveMetadataClient.CheckStatus(metadataResp.C(), settings);

                    Log(settings.M, settings.R, 2, "Executed Query: " + inputQuery.v());

                    if (session.rowLimit >= 5)
                    {
                        // Unlike RunQuery, the reader receives the parsed query and the name
                        // resolver.
                        return new dHY(inputQuery, metadataResp.X(), operationHandle, session, settings.m, Config.n, nameResolver, (DatabaseContext)session.connection);
                    }

                    return new dHp(inputQuery, metadataResp.X(), operationHandle, session, settings.m, Config.n, nameResolver, (DatabaseContext)session.connection);
                }
                catch (System.Exception e)
                {
                    HandleOperationError(operationHandle, session, settings, e);

                    throw new NotSupportedException2("HiveDataContext", KeywordValidator.hJ(e), e);
                }
            }
        }

        // Initialize connection properties to Config
        private void LoadConfig()
        {
            // TransportMode is uppercased so CreateTransport's comparison with HTTP matches any
            // casing; the defaults are BINARY, localhost, port 10000 and path cliservice.
            this.Config.B = KeywordValidator.QF(Context.LL("TransportMode"), "BINARY").ToUpper();
            this.Config.d = KeywordValidator.QF(Context.LL("server"), "localhost");
            this.Config.A = KeywordValidator.QR(Context.LL("port"), 10000);
            this.Config.Y = KeywordValidator.QF(Context.LL("HTTPPath"), "cliservice");

            this.Config.X = Context.LL("user");
            this.Config.j = Context.LL("password");

            // Config.N drives GetSchemas, the USE statement in Connect and the schema fallback in
            // GetColumns.
            this.Config.N = Context.LL("database");

            this.Config.M = Context.LL("_userconnection");
            // PageSize (10000) and ResultQueueSize (5, below) reach every reader built later as
            // Config.m and Config.n.
            this.Config.m = KeywordValidator.QR(Context.LL("PageSize"), 10000);
            
            this.Config.dxb = KeywordValidator.QG(Context.LL("UseSSL"), false);
            this.Config.f = KeywordValidator.QG(Context.LL(""), false);
            // DetectServerType may turn this on for servers below 0.14 even when the property is
            // false.
            this.Config.c = KeywordValidator.QG(Context.LL("UseInsertSelectSyntax"), false);

            this.Config.L = Context.LL("FailoverHosts");
            this.Config.w = KeywordValidator.QF(Context.LL("AuthScheme"), "PLAIN");
            // ProtocolVersion is one-based in the properties and zero-based here: the default 1
            // gives 0, which lets DetectServerType pick a version, and 7 gives 6.
            this.Config.u = KeywordValidator.QR(Context.LL("ProtocolVersion"), 1) - 1; // Enum index

            // Without NOSASL, missing credentials default to anonymous
            bool isNoSaslAuthScheme = KeywordValidator.QO(this.Config.w, "NOSASL");
            // With AuthScheme PLAIN and neither user nor password set, both become anonymous,
            // which also passes the user and password check in CreateTransport.
            if (isNoSaslAuthScheme == false)
            {
                if (KeywordValidator.uh(this.Config.X) == true
                        && KeywordValidator.uh(this.Config.j) == true)
                {
                    this.Config.X = "anonymous";
                    this.Config.j = "anonymous";
                }
            }

            this.Config.n = KeywordValidator.QR(Context.LL("ResultQueueSize"), 5);

            // A handler for Log is taken only when a Logfile property is present.
            this.Config.C = Context.LL("Logfile");
            if (KeywordValidator.uh(this.Config.C) == false)
            {
                this.Config.R = Context.Ly();
            }

            // DescribeCommand defaults to DESCRIBE and is used verbatim as the first word of the
            // FORMATTED describe statements.
            this.Config.s = KeywordValidator.QF(Context.LL("DescribeCommand"), "DESCRIBE");
            this.Config.h = KeywordValidator.QG(Context.LL("DetectView"), true);
            this.Config.dxe = KeywordValidator.QG(Context.LL("EnablePrimaryKeys"), true);
            
            // MaxSQLLength (default 4194304) is the limit compared with the segment builder in
            // UploadBatch.AppendRow.
            this.Config.b = KeywordValidator.QR(Context.LL("MaxSQLLength"), 4194304);

            // Query timeout given in seconds, default = 5 minutes
            this.Config.dxf = KeywordValidator.QR(Context.LL("AsyncQueryTimeout"), 300) * 1000; // Waiting the queryStatus time in loop

            this.Config.V = KeywordValidator.QG(Context.LL("SupportNativeDataType"), false);

            // SSH
            this.Config.dxg = KeywordValidator.QG(Context.LL("UseSSH"), false);
            this.Config.E = Context.LL("SSHAuthMode");
            this.Config.U = Context.LL("SSHUser");
            this.Config.p = Context.LL("SSHPassword");
            this.Config.H = Context.LL("SSHServer");
            this.Config.dxh = Context.LL("SSHPort");
            this.Config.T = Context.LL("SSHServerFingerPrint");
            this.Config.o = Context.LL("SSHClientCert");
            this.Config.I = Context.LL("SSHClientCertType");
            this.Config.K = Context.LL("SSHClientCertSubject");
            this.Config.g = Context.LL("SSHClientCertPassword");
        }

        /// <summary>
        /// Builds the transport in two layers: the carrier (HTTP, SSH tunnel, plain socket or SSL
        /// socket) and, for non-HTTP modes, the SASL wrapper chosen by AuthScheme; HTTP mode passes
        /// the scheme and credentials as request parameters instead.
        /// </summary>
        protected internal TransportBase CreateTransport(ConnectionSettingsOptions c)
        {
            TransportBase f = null;

            var transportType = c.B;
            var authScheme = c.w;

            // Only HTTP selects this branch; every other value, including BINARY, uses the socket
            // branches.
            if (transportType.Equals("HTTP"))
            {
                HLG httpParams = new HLG(new HdH("thrift"), true);

                httpParams.kq("authscheme", c.w);
                httpParams.kq("user", c.X);
                httpParams.kq("password", c.j);
                httpParams.kq("usehttpkeepalive", "true");

                // Enable HTTP KeepAlive
                if (Context is ConnectionContext)
                {
                    // Only a ConnectionContext supplies a connectionpoolkey; other property types
                    // send none.
                    httpParams.kq("connectionpoolkey", ((ConnectionContext)Context).s());
                }
                

                // Load proxy configuration
                RequestPopulator.of(httpParams, Context);

                f = new ThriftHttpTransport(HiveMetadataClient.BuildHttpUri(c), httpParams, Context);
            }
            else
            {
                // SSH takes priority over SSL: with UseSSH the SSL settings go to the tunnel as
                // parameters instead of building an SslTransport.
                TransportBase baseTransport = null;

                // Using SSH to connect, use proxy object.
                if (c.dxg)
                {
                    HLG sshParams = new HLG(new HdH("thrift"), true);

                    // Load proxy configuration
                    RequestPopulator.of(sshParams, Context);

                    sshParams.kz("SSHAuthMode", c.E);
                    sshParams.kz("SSHUser", c.U);
                    sshParams.kz("SSHPassword", c.p);
                    sshParams.kz("SSHServer", c.H);
                    sshParams.kz("SSHPort", c.dxh);
                    sshParams.kz("SSHServerFingerPrint", c.T);
                    sshParams.kz("SSHClientCert", c.o);
                    sshParams.kz("SSHClientCertType", c.I);
                    sshParams.kz("SSHClientCertSubject", c.K);
                    sshParams.kz("SSHClientCertPassword", c.g);

                    sshParams.kz("UseSSL", KeywordValidator.wZ(c.dxb));
                    sshParams.kz("SSLClientCert", Context.LL("SSLClientCert"));
                    sshParams.kz("SSLClientCertSubject", Context.LL("SSLClientCertSubject"));
                    sshParams.kz("SSLClientCertPassword", Context.LL("SSLClientCertPassword"));
                    sshParams.kz("SSLClientCertType", Context.LL("SSLClientCertType"));

                    baseTransport = new SshTunnelTransport(c.d, c.A, sshParams, Context.Ly());

                    if (Context is IMessageWriter)
                    {
                        ((SshTunnelTransport)baseTransport).SetCallback((IMessageWriter)Context);
                    }
                }
                else
                {
                    if (!c.dxb)
                    {
                        HLG socketParams = new HLG(new HdH("thrift"), true);

                        // Load proxy configuration
                        RequestPopulator.of(socketParams, Context);

                        baseTransport = new SocketTransport(c.d, c.A, socketParams, Context.Ly());

                        if (Context is IMessageWriter)
                        {
                            ((SocketTransport)baseTransport).SetCallback((IMessageWriter)Context);
                        }
                    }
                    else
                    {
                        // The SSL branch configures a NativeConnection from the properties and
                        // hands it to SslTransport together with the proxy parameters.
                        NativeConnection sslConnection = new NativeConnection(c.d, c.A);

                        // To support keystore
                        sslConnection.Y(Context);

                        HLG sslParams = new HLG(new HdH("thrift"), true);

                        // Load proxy configuration
                        RequestPopulator.of(sslParams, Context);
                        baseTransport = new SslTransport(c.d, c.A, sslParams, Context.Ly(), sslConnection);

                        if (Context is IMessageWriter)
                        {
                            ((SslTransport)baseTransport).SetCallback((IMessageWriter)Context);
                        }
                    }
                }

                // NOSASL - connect to the server without any security
                // ANONYMOUS - the server allows only ANONYMOUS clients
                // PLAIN - the server allows PLAIN
                // LDAP - the server allows LDAP
                // KERBEROS - the server allows KERBEROS
                if (SqlFormatter.C(authScheme, "NOSASL") == 0)
                {
                    // NOSASL uses the carrier as is. AuthScheme is not uppercased by LoadConfig,
                    // so matching rests on SqlFormatter.C; a scheme matching none of the four
                    // checks leaves f null and OpenSession reports that the transport could not be
                    // created.
                    f = baseTransport;
                }
                else if (SqlFormatter.C(authScheme, "ANONYMOUS") == 0)
                {
                    // ANONYMOUS uses the PLAIN SASL client with the configured user and password,
                    // which LoadConfig fills with anonymous when both are unset.
                    f = new SaslTransport(baseTransport, new PlainSaslClient(c.X, c.j));
                }
                else if ((SqlFormatter.C(authScheme, "PLAIN") == 0
                        || SqlFormatter.C(authScheme, "LDAP") == 0))
                {
                    if (KeywordValidator.uh(c.X) == true
                            || KeywordValidator.uh(c.j) == true)
                    {
                        throw new NotSupportedException2("CoreException", "The User/Password is required with PLAIN/LDAP authentication method.");
                    }

                    f = new SaslTransport(baseTransport, new PlainSaslClient(c.X, c.j));
                }
                else if (SqlFormatter.C(authScheme, "KERBEROS") == 0)
                {
                    // KERBEROS uses the GSSAPI client with a QOP from saslQop, default auth; user
                    // and password are not used.
                    var saslQop = KeywordValidator.QF(Context.LL("saslQop"), "auth");

                    var saslClient = new GssapiSaslClient(Context);
                    saslClient.SetNegotiated(true);
                    f = new SaslTransport(baseTransport, saslClient);

                    ((SaslTransport)f).ApplyQop(saslQop);
                }
            }

            return f;
        }

        // Get the server list from ZooKeeper
        private string DiscoverZooKeeperServers(string hosts, string server, int timeout)
        {
            // Returns a comma-terminated host:port list such as h2:10001,h3:10002, built from the
            // children of /<namespace>; the string is empty when no child yields an address.
            HEt zooKeeper = null;

            System.Text.StringBuilder retList = new System.Text.StringBuilder();
            try
            {
                dxN watcher = new dxN();

                // The same timeout in ms is used for the client session and for waiting on the
                // watcher; a TimeoutException becomes a plain Exception with a fixed message.
                zooKeeper = new HEt(hosts, new System.TimeSpan(0, 0, 0, 0, timeout), watcher, new dxB(Context.Ly()));

                watcher.N(new System.TimeSpan(0, 0, 0, 0, timeout));

                IEnumerable<string> children = zooKeeper.uo("/" + server, false);

                using (IEnumerator<string> childEnumerator = children.GetEnumerator())
                {
                    // Check for result
                    while (childEnumerator.MoveNext() == true)
                    {
                        System.Text.StringBuilder fail = new System.Text.StringBuilder();

                        string str1 = childEnumerator.Current;

                        LogMessage(Context, 3, "ZooKeeper Hive Server: " + str1);

                        // A child name such as
                        // serverUri=h2:10001;version=3.1.2;sequence=0000000001 is split at ; and
                        // then at =, and the serverUri value gives h2:10001 directly.
                        var strArray = str1.Split(';');

                        foreach (string str3 in strArray)
                        {
                            // <key>=<value>
                            var strArray_1 = str3.Split('=');
                            if (strArray_1 != null
                                && strArray_1.Length == 2
                                && KeywordValidator.QO("serverUri", strArray_1[0]))
                            {
                                // Then the format will be <host>:<port>
                                var strArray_2 = strArray_1[1].Split(':');
                                // Only a value that splits into exactly two parts at the colon is
                                // used; anything else falls through to reading the node data.
                                if (strArray_2 != null && strArray_2.Length == 2)
                                {
                                    if (strArray_2.Length == 2)
                                    {
                                        // Build a failover list
                                        fail.Append(strArray_2[0]).Append(":").Append(strArray_2[1]);
                                    }
                                }
                            }
                        }


                        // Without a usable serverUri in the name, the node's data is read and
                        // parsed by ParseServerDetails; a node with a null stat or without host or
                        // port adds nothing.
                        if (fail.Length == 0)
                        {
                            var nodeStat = zooKeeper.uJ("/" + server + "/" + str1, true);

                            if (nodeStat != null)
                            {
                                var nodeData = zooKeeper.Lt("/" + server + "/" + str1, null, null);

                                LogMessage(Context, 3, "ZooKeeper Hive Data: " + KeywordValidator.hB(nodeData));

                                string fail0 = this.ParseServerDetails(KeywordValidator.hB(nodeData));
                                if (KeywordValidator.uh(fail0) == false)
                                {
                                    retList.Append(fail0).Append(",");

                                    LogMessage(Context, 1, "ZooKeeper Hive Connection String Details: " + fail0);
                                }
                            }
                        }
                        else
                        {
                            retList.Append(fail).Append(",");
                        }
                    }
                }
            }
            catch (TimeoutException)
            {
                throw new System.Exception("Timeout: Failed to connect to ZooKeeper.");
            }
            finally
            {
                if (zooKeeper != null)
                {
                    // The ZooKeeper client is disposed on success and on failure.
                    zooKeeper.Dispose();
                }
            }

            // Set all servers
            string allServers = retList.ToString();

            return allServers;
        }

        /// <summary>
        /// The whole data string is lowercased first, so the returned host name is lowercase.
        /// Example: hive.server2.thrift.bind.host=h4;hive.server2.thrift.port=10000 gives h4:10000;
        /// entries that SqlFormatter.Q does not split into two parts are skipped, and a missing
        /// host or port gives null.
        /// </summary>
        private string ParseServerDetails(string str)
        {
            string hostName = null;
            string portNumber = null;


            var ary0 = str.ToLower().Split(';');

            foreach (string string_2 in ary0)
            {
                string strLeft = "";
                string strRight = "";

                // <key>=<value>
                var ary_1 = SqlFormatter.Q(string_2, "=");

                if (ary_1 != null && ary_1.Length == 2)
                {
                    strLeft = ary_1[0].ToLower();
                    strRight = ary_1[1];
                }
                else
                {
                    continue;
                }

                if (strLeft.Equals("hive.server2.thrift.bind.host"))
                {
                    hostName = strRight;
                }
                else if (strLeft.Equals("hive.server2.thrift.port"))
                {
                    portNumber = strRight;
                }
            } // For

            if (KeywordValidator.uh(hostName) == false
                    && KeywordValidator.uh(portNumber) == false)
            {
                return hostName + ":" + portNumber; // Return a single string
            }

            return null;
        }

        /// <summary>
        /// Rewrites the server and port properties as parallel comma lists and reloads Config.d and
        /// Config.A from them. With overrideTW true the configured server and port go first: if LS
        /// yields h2:10001 and h3:10002 and the configuration is h1 on 10000, server becomes
        /// h1,h2,h3 and port 10000,10001,10002; entries that do not split into exactly host and
        /// port are skipped.
        /// </summary>
        private void UpdateServerList(string str, bool overrideTW)
        {
            if (KeywordValidator.uh(str) == false)
            {
                SqlStringBuilder hostName = new SqlStringBuilder();
                SqlStringBuilder portage = new SqlStringBuilder();

                string[] strArray01 = KeywordValidator.LS(str, true, ",");

                if (strArray01.Length > 0 && overrideTW == true)
                {
                    // Put the host and port from the connection string first in the list.
                    hostName.SL(this.Config.d).SL(",");
                    portage.SL(this.Config.A).SL(",");
                }

                for (int i = 0; i < strArray01.Length; i++)
                {
                    string[] strArray02 = KeywordValidator.LS(strArray01[i], true, ":");

                    if (strArray02.Length == 2)
                    {
                        hostName.SL(strArray02[0]);
                        portage.SL(strArray02[1]);

                        if (i + 1 < strArray01.Length)
                        {
                            hostName.SL(",");
                            portage.SL(",");
                        }
                    }
                }

                // Update server and port
                this.Context.oI("server", hostName.ToString());
                this.Context.oI("port", portage.ToString());

                // Context is updated first and Config read back from it, so both hold the same
                // lists and a later LoadConfig sees them too.
                this.Config.d = this.Context.LL("server");
                this.Config.A = KeywordValidator.QR(this.Context.LL("port"), 10000);
            }
        }

        /// <summary>
        /// Flattens every column of every table returned by databaseContext.LE(node) into one
        /// array; a connection that is not a DatabaseContext or a null node gives an empty array.
        /// </summary>
        private ColumnInfo[] GetSuperTableColumns(DataContext dataContext, CommandParameters node)
        {
            ColumnInfo[] array = new ColumnInfo[0];
            DatabaseContext databaseContext = null;

            if (dataContext is DatabaseContext)
            {
                databaseContext = (DatabaseContext)dataContext;
            }

            if (databaseContext == null || node == null)
            {
                return array;
            }

            TypeMap<string, RowCollection> tables = databaseContext.LE(node);
            var enmKey = tables.B();
            var list = new ItemList<ColumnInfo>();
            while (enmKey.fd())
            {
                RowCollection rows = tables.B((string)enmKey.fL());

                for (int index = 0; index < rows.O(); index++)
                {
                    list.Add(rows.j(index));
                }
            }

            array = new ColumnInfo[list.CountItems()];
            for (int num = 0; num < array.Length; num++)
            {
                array[num] = list.GetItemAt(num);
            }

            return array;
        }

        /// <summary>
        /// Renders a single-row INSERT from a parsed statement: the prefix from AppendInsertPrefix,
        /// then the values ordered by the table's columns, wrapped as ( SELECT STACK (1, values))
        /// AS T with insert-select syntax or as (values) after VALUES otherwise.
        /// </summary>
        private string BuildMergedInsertQuery(ExecuteCommand query, CommandSink filterExpressions)
        {
            SqlStringBuilder builder = new SqlStringBuilder();
            AppendInsertPrefix(query, Config, builder, Session);

            Mid tableReference = query.i().Ma();

            // Table columns from RequestPopulator.h fix the order of the values built by
            // BuildColumnMap.
            ColumnInfo[] columns = RequestPopulator.h(Context, tableReference.GetRawText(), tableReference.GetAliasName(), tableReference.GetTableName());
            dxq queryBuilder = new dxq(Session);
            if (filterExpressions != null)
            {
                // Parameter values are applied to the parsed statement through RequestPopulator.i
                // before the column map is built.
                RequestPopulator.i(query, filterExpressions, Session.connection.La());
            }

            var columnValues = BuildColumnMap(filterExpressions, columns, query.W());
            var valuesText = queryBuilder.D(columnValues);

            if (Config.c == true)
            {
                builder.SL("( SELECT STACK (").SL("1")
                    .SL(", ").SL(valuesText.ToString())
                    .SL(")) AS T");
            }
            else
            {
                builder.SL("(").SL(valuesText).SL(")");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Appends one row in the form its segment needs: bare values for insert-select (they
        /// become STACK arguments), bare values for the upload file (one CSV line per row) and a
        /// parenthesised tuple for VALUES statements; separators between rows are added by
        /// AppendRow.
        /// </summary>
        private static void AppendInsertValues(ExecuteCommand query, ColumnInfo[] columns, dxq queryBuilder, CommandSink filterExpressions, SqlStringBuilder sb, ConnectionSettingsOptions settings, bool useUpload, MHK sqlContext)
        {
            if (filterExpressions != null)
            {
                RequestPopulator.i(query, filterExpressions, sqlContext);
            }

            var columnValues = BuildColumnMap(filterExpressions, columns, query.W());

            if (settings.c == true)
            {
                queryBuilder.W(columnValues, sb);
            }
            else
            {
                if (useUpload == false)
                {
                    sb.SL("(");

                    queryBuilder.W(columnValues, sb);

                    sb.SL(")");
                }
                else
                {
                    queryBuilder.W(columnValues, sb);
                }
            }
        }

        /// <summary>
        /// Each DELETE row adds its condition in parentheses with spaces around it; AppendRow joins
        /// rows with OR, giving a WHERE clause such as (id = 1) OR (id = 2).
        /// </summary>
        private static void AppendDeleteCondition(ExecuteCommand query, dxq queryBuilder, CommandSink filterExpressions, SqlStringBuilder sb, MHK sqlContext)
        {
            if (filterExpressions != null)
            {
                RequestPopulator.i(query, filterExpressions, sqlContext);
            }

            sb.SL(" (");
            sb.SL(queryBuilder.m(query.r().MM()));
            sb.SL(") ");
        }

        /// <summary>
        /// Renders the INSERT target for the statement's table with the Q(true) format option, then
        /// appends SELECT T.* FROM for insert-select syntax or VALUES otherwise; the caller adds
        /// the rows.
        /// </summary>
        private static void AppendInsertPrefix(ExecuteCommand query, ConnectionSettingsOptions c, SqlStringBuilder sb, HiveSession session)
        {
            dxq queryBuilder = new dxq(session);

            FormatOptions formatOptions = dxq.Y.e();
            formatOptions.Q(true);
            queryBuilder.r(formatOptions);

            CommandParameters expr = query.i();

            queryBuilder.h(new InsertNode(null));

            queryBuilder.e(expr.Ma());

            sb.SL(queryBuilder.O());

            if (c.c == true)
            {
                sb.SL("SELECT T.* FROM ");
            }
            else
            {
                sb.SL("VALUES ");
            }
        }

        /// <summary>
        /// Renders the DELETE target for the statement's table and appends WHERE, after which
        /// DequeueSegment adds the OR-joined conditions.
        /// </summary>
        private static void AppendDeletePrefix(ExecuteCommand query, SqlStringBuilder sb, HiveSession session)
        {
            dxq queryBuilder = new dxq(session);

            CommandParameters expr = query.i();

            queryBuilder.h(new DeleteStatement(null));
            queryBuilder.e(expr.Ma());

            sb.SL(queryBuilder.O());

            sb.SL(" WHERE ");
        }
        
        /// <summary>
        /// Produces one expression per table column in table metadata order, keyed by lowercased
        /// column name so names match without regard to case. Values come from the explicit column
        /// list when there is one, otherwise positionally from the bound parameters (only if their
        /// count equals the column count) or from the VALUES rows; columns with no value get a NULL
        /// literal.
        /// </summary>
        protected internal static ExprList<ExprNode> BuildColumnMap(CommandSink filterExpressions, ColumnInfo[] tableMetaData, InsertNode insertNode)
        {
            ExprList<ExprNode> result = new ExprList<ExprNode>();

            TypeMap<string, ExprNode> valuesByColumn = new TypeMap<string, ExprNode>();

            ExprList<ExprNode> metaData = insertNode.Mu();

            // No explicit column list: for table (id, name, age) with three parameters p0, p1 and
            // p2, id takes p0, name p1 and age p2.
            if (metaData.j() == 0)
            {
                if (filterExpressions != null && filterExpressions.j() == tableMetaData.Length)
                {
                    for (int index = 0; index < filterExpressions.j(); index++)
                    {
                        MHR parameter = filterExpressions.P(index);

                        ColumnInfo tableMeta = tableMetaData[index];

                        valuesByColumn.e(tableMeta.Vt().ToLower(), new ColumnRef(tableMeta.Vt(), new Literal(new LiteralFactory(parameter.P(), parameter.F(), null))));
                    }
                }
                else
                {
                    // Each VALUES row is mapped positionally onto the table columns, and later
                    // rows overwrite earlier ones under the same keys, so only the last row's
                    // values remain.
                    if (insertNode.v().j() > 0)
                    {
                        ExprList<SqlExpr[]> setValues = insertNode.v();

                        for (int i = 0; i < setValues.j(); i++)
                        {
                            var curRow = setValues.P(i);
                            for (int j = 0; j < tableMetaData.Length; j++)
                            {
                                valuesByColumn.e(tableMetaData[j].Vt().ToLower(), new ColumnRef(tableMetaData[j].Vt(), curRow[j]));
                            }
                        }
                    }
                }
            }
            else
            {
                // With an explicit list such as INSERT INTO t (name, id), each listed column is
                // keyed by its lowercased name; when MS() is true the node's Mb() descriptor
                // becomes a literal, otherwise the node is used as is.
                for (int iX = 0; iX < metaData.j(); iX++)
                {
                    ExprNode columnNode = metaData.P(iX);
                    var columnName = columnNode.r().ToLower();

                    if (columnNode.MS())
                    {
                        valuesByColumn.e(columnName, new ColumnRef(columnName, new Literal(columnNode.Mb().GetDescriptor())));
                    }
                    else
                    {
                        valuesByColumn.e(columnName, columnNode);
                    }
                }
            }

            // Table (id, name, age) with the list (name, id) yields [id value, name value, NULL],
            // so omitted columns become explicit NULLs.
            for (int i = 0; i < tableMetaData.Length; i++)
            {
                var lowerName = tableMetaData[i].Vt().ToLower();

                if (valuesByColumn.ContainsKey(lowerName))
                {
                    result.Add(valuesByColumn.B(lowerName));
                }
                else
                {
                    result.Add(new ColumnRef(tableMetaData[i].Vt(), new Literal(new LiteralFactory(LiteralType.NULL, "NULL"))));
                }
            }

            return result;
        }

        // Handles SELECT * FROM NativeQuery(...)
        private static IOperation GetNativeQuery(ConnectionProperties context, CommandExecution options)
        {
            // Only a SELECT whose FROM is a NativeQuery(...) table reference with a join spec is
            // handled; any other query returns null so GetQuery builds a normal operation.
            if (options.v() != null && options.v().X() != null)
            {
                var selectNode = options.v().X();
                if (selectNode.Ma() != null && selectNode.Ma().HasJoinSpec() == true)
                {
                    var tableReference = selectNode.Ma();
                    if (KeywordValidator.QO("NativeQuery", tableReference.GetTableName()))
                    {
                        // The select must consist of a single pseudo column, as in SELECT *, with
                        // every other clause empty; anything else raises an error naming
                        // NativeQuery.
                        var checkFields = (selectNode.Mu().j() == 1) && (selectNode.Mu().P(0) is PseudoColumnNode) && (selectNode.MM() == null) && (selectNode.Vy() == null || selectNode.Vy().j() == 0) && (selectNode.VJ() == null || selectNode.VJ().j() == 0) && (selectNode.Vo() == null || selectNode.Vo().j() == 0) && (selectNode.F() == null) && (selectNode.G() == null);
                        // Check fields
                        if (!checkFields)
                        {
                            throw ErrorMessages.r("NativeQuery", "The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.", new object[0]);
                        }

                        ExecuteCommand parsedQueryToCheck;
                        // The inner statement comes from the scope when the argument is a
                        // ScopeLink; otherwise the argument is rendered to text and parsed again.
                        if (tableReference.GetJoinSpec().N().P(0) is ScopeLink)
                        {
                            parsedQueryToCheck = new ExecuteCommand(((ScopeLink)(tableReference.GetJoinSpec().N().P(0))).GetScope());
                        }
                        else
                        {
                            string inputQueryToCheck = tableReference.GetJoinSpec().N().P(0).MR().O("");
                            parsedQueryToCheck = ExecuteCommand.i(inputQueryToCheck);
                        }

                        KW nativeOperation = new KW(context, new CommandExecution(parsedQueryToCheck, options.e(), options.i(), options.N()));
                        nativeOperation.LS(true);

                        return nativeOperation;
                    }
                }
            }

            return null;
        }

        // Error handler
        private void HandleOperationError(TOperationHandle operationHandle, HiveSession session, ConnectionSettingsOptions settings, System.Exception e)
        {
            // Cleanup depends on whether an operation exists: with a handle, the operation is
            // cancelled and then closed, each step ignoring its own errors, and the session is
            // kept; without one, only an HttpTransportException closes the session and transport
            // and opens a fresh session, and any other error is left to the caller's rethrow.
            object lockObj = session.GetStateLock();

            if (operationHandle != null)
            {
                try
                {
                    lock (lockObj)
                    {
                        session.thriftClient.xM(new TCancelOperationReq(operationHandle));
                    }
                }
                catch (System.Exception)
                {
                }

                try
                {
                    lock (lockObj)
                    {
                        session.thriftClient.xV(new TCloseOperationReq(operationHandle));
                    }
                }
                catch (System.Exception)
                {
                }

                return;
            }

            if (e is HttpTransportException)
            {
                try
                {
                    // Close session
                    HiveMetadataClient.CloseSession(session, settings);
                }
                catch (System.Exception)
                {
                }

                // Close transport
                session.transport.Close();

                // Rebuild session
                this.OpenSession(session, settings);
            }
        }

        // Reads the result set to its end and closes it
        private void DrainResultSet(IBlockReader reader)
        {
            try
            {
                // Rows are read to the end and discarded; the reader is closed even if reading
                // throws.
                while ((reader.MoveNext() == true))
                {
                }
            }
            finally
            {
                if ((reader != null))
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Maps java.sql.Types codes from DATA_TYPE to the codes GetColumnSchema switches on;
        /// unlisted codes give -99. Examples: VARCHAR 12 gives 16, BIGINT -5 gives 12, DECIMAL 3
        /// gives 7, and the binary codes -2, -3 and 2004 give 1.
        /// </summary>
        public static int MapJdbcType(int jdbcType)
        {
            int hiveType;

            switch (jdbcType)
            {
                case -3:
                case -2:
                    hiveType = 1;
                    break;
                case 2004:
                    hiveType = 1;
                    break;

                // -7 and 16 are BIT and BOOLEAN in java.sql.Types and share code 3.
                case -7:
                case 16:
                    hiveType = 3;
                    break;

                case 91: // java.sql.Types.DATE
                    hiveType = 5;
                    break;

                case 93: // java.sql.Types.TIMESTAMP
                    hiveType = 6;
                    break;

                case 2:  // java.sql.Types.NUMERIC
                case 3:  // java.sql.Types.DECIMAL
                    hiveType = 7;
                    break;

                case 8: // java.sql.Types.DOUBLE
                    hiveType = 8;
                    break;

                case -6: // java.sql.Types.TINYINT
                    hiveType = 14;
                    break;

                case 5: // java.sql.Types.SMALLINT
                    hiveType = 10;
                    break;

                case 4: // java.sql.Types.INTEGER
                    hiveType = 11;
                    break;

                case -5: // java.sql.Types.BIGINT
                    hiveType = 12;
                    break;

                case 6: // java.sql.Types.FLOAT
                    hiveType = 15;
                    break;

                case 1: // java.sql.Types.CHAR
                case 12:// java.sql.Types.VARCHAR
                // 2005 is CLOB in java.sql.Types and is grouped with the character types.
                case 2005:
                    hiveType = 16;
                    break;

                case 92: // java.sql.Types.TIME
                    hiveType = 17;
                    break;

                case 2000: // java.sql.Types.JAVA_OBJECT
                case 2002: // java.sql.Types.STRUCT
                case 2003: // java.sql.Types.ARRAY
                    hiveType = 16;
                    break;

                default:
                    hiveType = -99;
                    break;
            }

            return hiveType;
        }

        /// <summary>
        /// Collects rows for one query and cuts them into segments of roughly MaxSQLLength
        /// characters, each with its [start, end) row range. In upload mode it also handles the
        /// local CSV file, its upload under /FileStore/shared_uploads on DBFS and the LOAD DATA
        /// statement, called in the order PrepareTempFile, WriteToTempFile, CloseTempFile,
        /// UploadFile, LoadIntoTable.
        /// </summary>
        internal sealed class UploadBatch
        {
            /// <summary>
            /// Loaded once when the first row arrives and used to order each row's values.
            /// </summary>
            private ColumnInfo[] columns;
            private dxq queryBuilder;
            private ConnectionProperties context;
            private HiveSession session;
            private ConnectionSettingsOptions settings;
            private ExecuteCommand query;
            /// <summary>
            /// Builder for the segment being filled; replaced by a new one whenever a segment is
            /// enqueued.
            /// </summary>
            private SqlStringBuilder currentValues;
            private Queue<HiveMetadataClient.BatchSegment> segments;

            /// <summary>
            /// Set by PrepareTempFile; remotePath lies inside the folder CreateDbfsDirectory
            /// requests.
            /// </summary>
            private String fileName;
            private String localPath;
            private String remotePath;
            private HtW fileWriter;
            private bool useUpload;

            /// <summary>
            /// Set through SetFilterMode for DELETE batches; changes the row separator and
            /// rendering.
            /// </summary>
            private bool isDelete = false;

            /// <summary>
            /// First row index of the segment being filled.
            /// </summary>
            private int segmentStart;

            /// <summary>
            /// One past the last row appended; FlushBatch uses it as the end of the final segment.
            /// </summary>
            private int rangeEnd;

            /// <summary>
            /// The query builder gets the Q(true) format option, as in AppendInsertPrefix.
            /// </summary>
            public UploadBatch(ExecuteCommand query, ConnectionProperties context, ConnectionSettingsOptions settings, HiveSession session, bool upload)
            {
                this.query = query;
                this.settings = settings;
                this.context = context;
                currentValues = new SqlStringBuilder();

                segments = new Queue<BatchSegment>();
                this.session = session;
                this.queryBuilder = new dxq(session);

                FormatOptions ctx = dxq.Y.e();
                ctx.Q(true);
                queryBuilder.r(ctx);

                useUpload = upload;
            }

            /// <summary>
            /// Returns Config.c, the insert-select flag; ExecuteBatch keeps such batches off the
            /// upload path.
            /// </summary>
            public bool IsInsertSelect()
            {
                return settings.c;
            }

            // Creates the directory for the uploaded files, like /FileStore/shared_uploads
            public void CreateDbfsDirectory()
            {
                // Calls the DBFS mkdirs REST endpoint on the server host with the password as
                // bearer token and path /FileStore/shared_uploads/<user>; failures are only
                // logged, so a missing folder surfaces later when the upload fails.
                try
                {
                    var httpRequest = new HttpRequestWrapper();
                    httpRequest.Wj(@"testPoolKey");
                    httpRequest.IR("1.1"); //http version is 1.1.
                    httpRequest.fc("https://" + settings.d + @"/api/2.0/dbfs/mkdirs");
                    httpRequest.WR("Bearer " + settings.j);
                    httpRequest.WQ(@"application/json");
                    httpRequest.v(@"*/*");
                    httpRequest.e("Accept-Encoding", @"gzip, deflate, br");
                    httpRequest.It(context.Ly());
                    var request = new PendingRequest(httpRequest, true);
                    request.X("{\"path\":\"/FileStore/shared_uploads/" + settings.X + "\"}");
                    request.B();
                }
                catch (Exception)
                {
                    if (context.Ly() != null)
                    {
                        context.Ly().ReportError(3, LogLevel.rS, "Error to make upload dir", new object[0]);
                    }
                }
            }
            /// <summary>
            /// Names the file tempUploadFile plus the ArrayCopier.O() value plus .csv, joins it
            /// with KeywordValidator.m() for the local path and with
            /// /FileStore/shared_uploads/&lt;user&gt;/ for the remote one, and opens the writer;
            /// must run before WriteToTempFile.
            /// </summary>
            public void PrepareTempFile()
            {
                this.fileName = "tempUploadFile" + ArrayCopier.O().ToString() + ".csv";
                this.localPath = KeywordValidator.F(KeywordValidator.m(), fileName);

                this.remotePath = "/FileStore/shared_uploads/" + settings.X + "/" + fileName;

                this.fileWriter = new HtW(localPath, "rw");
            }

            /// <summary>
            /// Writes the text through KeywordValidator.hk to the open file; ExecuteBatch adds the
            /// line breaks between segments.
            /// </summary>
            public void WriteToTempFile(string v)
            {
                this.fileWriter.i(KeywordValidator.hk(v));
            }
            /// <summary>
            /// Finishes the file so UploadFile can send it by its local path.
            /// </summary>
            public void CloseTempFile()
            {
                this.fileWriter.i();
            }
            /// <summary>
            /// Sends the local file to the DBFS put endpoint as path and contents, retrying
            /// StorageException failures; it returns true whenever it returns, since every final
            /// failure is thrown.
            /// </summary>
            public bool UploadFile()
            {
                var httpRequest = new HttpRequestWrapper();
                httpRequest.Wj(@"testPoolKey");
                httpRequest.IR("1.1"); //http version is 1.1.
                httpRequest.fc("https://" + settings.d + @"/api/2.0/dbfs/put");
                httpRequest.WR("Bearer " + settings.j);
                httpRequest.v(@"*/*");
                httpRequest.It(context.Ly());
                httpRequest.e("Accept-Encoding", @"gzip, deflate, br");
                httpRequest.e("Connection", @"keepalive");

                var request = new PendingRequest(httpRequest, true);

                request.G("path", remotePath);
                request.h("contents", localPath);
                System.Exception ee = null;

                // retryDelay (ms, passed to Thread.Sleep) and maxRetries come from ConfigHelper;
                // with maxRetries 3 there are at most four attempts, because only the fourth
                // failure makes attempt exceed 3.
                int retryDelay = ConfigHelper.X(context);
                int maxRetries = ConfigHelper.j(context);
                int attempt = 0;
                while (true)
                {
                    try
                    {
                        attempt++;
                        request.e();
                        ee = null;
                        break;
                    }
                    catch (NotSupportedException2 ex)
                    {
                        // A StorageException is retried whether it is thrown directly or found
                        // along the InnerException chain; any other NotSupportedException2 is
                        // rethrown at once.
                        StorageException retryable = null;
                        if (ex is StorageException)
                        {
                            retryable = (StorageException)ex;
                        }
                        else if (KeywordValidator.Ea(ex, typeof(StorageException)))
                        {
                            Exception cause = ex.InnerException;
                            while (cause != null)
                            {
                                if (cause is StorageException)
                                {
                                    retryable = (StorageException)cause;
                                    break;
                                }
                                cause = cause.InnerException;
                            }
                        }
                        if (retryable == null)
                        {
                            throw;
                        }
                        if (attempt > maxRetries)
                        {
                            ee = retryable;
                            break;
                        }
                        // A positive Y() on the exception replaces the delay for this and every
                        // later wait.
                        if (retryable.Y() > 0)
                        {
                            retryDelay = retryable.Y();
                        }
                        if (context.Ly() != null)
                        {
                            var logger = context.Ly();

                            logger.ReportError(1, LogLevel.rS, Formatter.r("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { attempt, KeywordValidator.hJ(retryable) }), new object[0]);
                        }
                        Thread.Sleep(retryDelay);
                    }
                    catch (Exception e)
                    {
                        // Other exception types stop the loop and are thrown after it without a
                        // retry.
                        ee = e;
                        break;
                    }
                }
                if (ee != null)
                {
                    throw ee;
                }

                var success = ee == null;
                return success;
            }
            /// <summary>
            /// Builds LOAD DATA LOCAL INPATH 'dbfs:&lt;remotePath&gt;' INTO TABLE &lt;name&gt;,
            /// escaping single quotes in the path with a backslash and taking the table name from
            /// query.i().F(); it submits once and checks a single status reply.
            /// </summary>
            public void LoadIntoTable(HiveSession session)
            {
                string tableName = query.i().F();
                string loadQuery = "LOAD DATA LOCAL INPATH 'dbfs:" + remotePath.Replace("'", "\\'") + "' INTO TABLE " + tableName + ";";

                object lockObj = session.GetStateLock();
                TExecuteStatementReq executeStatementReq = new TExecuteStatementReq(session.sessionHandle, loadQuery);

                TExecuteStatementResp executeStatementResp;
                lock (lockObj)
                {
                    // Exec sync function
                    executeStatementResp = session.thriftClient.xJ(executeStatementReq);
                }
                HiveMetadataClient.CheckStatus(executeStatementResp.v(), settings);

                TGetOperationStatusResp statusResp;
                lock (lockObj)
                {
                    statusResp = session.thriftClient.xu(new TGetOperationStatusReq(executeStatementResp.B()));
                }
                HiveMetadataClient.CheckStatus(statusResp.Y(), settings);
            }
            /// <summary>
            /// Calls the DBFS delete endpoint on remotePath with recursive true; errors are only
            /// logged because this runs during cleanup.
            /// </summary>
            public void DeleteUploadFile()
            {
                try
                {
                    var httpRequest = new HttpRequestWrapper();
                    httpRequest.Wj(@"testPoolKey");
                    httpRequest.IR("1.1"); //http version is 1.1.
                    httpRequest.fc("https://" + settings.d + @"/api/2.0/dbfs/delete");
                    httpRequest.WR("Bearer " + settings.j);
                    httpRequest.WQ(@"application/json");
                    httpRequest.v(@"*/*");
                    httpRequest.It(context.Ly());
                    httpRequest.e("Accept-Encoding", @"gzip, deflate, br");
                    var request = new PendingRequest(httpRequest, true);

                    request.X("{\"path\":\"" + remotePath + "\",\"recursive\":true}");
                    request.B();
                }
                catch (Exception)
                {
                    if (context.Ly() != null)
                    {
                        context.Ly().ReportError(3, LogLevel.rS, "Error to delete upload file", new object[0]);
                    }
                }
            }
            /// <summary>
            /// Removes the local CSV through KeywordValidator.wR; ExecuteBatch calls it in finally.
            /// </summary>
            public void DeleteLocalFile()
            {
                KeywordValidator.wR(this.localPath);
            }
            /// <summary>
            /// QueueOperation compares this query with Equals to decide whether a row joins this
            /// batch.
            /// </summary>
            public ExecuteCommand GetTable()
            {
                return this.query;
            }

            /// <summary>
            /// Adds one row to the current segment, first closing the segment when the builder
            /// already exceeds MaxSQLLength. With MaxSQLLength 100, rows 0 and 1 share a builder;
            /// if it then holds 120 characters, row 2 closes segment [0, 2), starts a new builder
            /// without a separator, and FlushBatch later enqueues [2, 3).
            /// </summary>
            public void AppendRow(int rowIndex, CommandSink values)
            {
                this.rangeEnd = rowIndex + 1;
                // The first row fixes the segment start and loads the table columns once for the
                // whole batch.
                if (this.columns == null)
                {
                    this.segmentStart = rowIndex;
                    Mid tableReference = query.i().Ma();

                    this.columns = RequestPopulator.h(this.context, tableReference.GetRawText(), tableReference.GetAliasName(), tableReference.GetTableName());
                }

                // The size is checked before the row is added, so a segment can exceed
                // MaxSQLLength by one row's text.
                if (this.currentValues.O() > settings.b)
                {
                    int segmentEnd = rowIndex;

                    this.segments.Enqueue(new BatchSegment(this.currentValues, new int[] { this.segmentStart, segmentEnd }));
                    this.segmentStart = segmentEnd;
                    this.currentValues = new SqlStringBuilder();
                }
                else if (this.currentValues.O() > 0)
                {
                    // Separators: OR between DELETE conditions, a comma between tuples or STACK
                    // arguments, and a line break between CSV lines in upload mode.
                    if (this.useUpload == false || this.isDelete == true || this.settings.c == true)
                    {
                        if (this.isDelete == true)
                        {
                            this.currentValues.SL(" OR ");
                        }
                        else
                        {
                            this.currentValues.SL(", ");
                        }
                    }
                    else
                    {
                        this.currentValues.SL("\n");
                    }
                }

                if (this.isDelete == true)
                {
                    HiveMetadataClient.AppendDeleteCondition(this.query, this.queryBuilder, values, this.currentValues, this.session.connection.La());
                }
                else
                {
                    HiveMetadataClient.AppendInsertValues(this.query, this.columns, this.queryBuilder, values, this.currentValues, this.settings, this.useUpload, this.session.connection.La());
                }
            }

            /// <summary>
            /// Enqueues the rows added since the last cut as the final segment [segmentStart,
            /// rangeEnd) and starts an empty builder.
            /// </summary>
            public void FlushBatch(int rowCount)
            {
                this.segments.Enqueue(new BatchSegment(this.currentValues, new int[] { this.segmentStart, this.rangeEnd }));
                currentValues = new SqlStringBuilder();
            }

            public bool HasPendingSegments()
            {
                return this.segments.Count > 0;
            }

            /// <summary>
            /// Builds the next segment's text into schema and returns its [start, end) range.
            /// Upload mode gets only the raw rows for the CSV file; otherwise the DELETE or INSERT
            /// prefix comes first, and with insert-select syntax the rows are wrapped in STACK with
            /// the row count, so range [2, 5) gives ( SELECT STACK (3, ...)) AS T.
            /// </summary>
            public int[] DequeueSegment(SqlStringBuilder schema, bool useNativeBatchUploadData)
            {
                BatchSegment segment = this.segments.Dequeue();

                int[] info = segment.Range;

                if (useNativeBatchUploadData == true)
                {
                    schema.SL(segment.Query.ToString());
                    return info;
                }

                if (this.isDelete == true)
                {
                    HiveMetadataClient.AppendDeletePrefix(this.query, schema, this.session);
                }
                else
                {
                    HiveMetadataClient.AppendInsertPrefix(this.query, this.settings, schema, this.session);
                }

                if (this.settings.c == true)
                {
                    schema.SL("( SELECT STACK (")
                        .SL(segment.Range[1] - segment.Range[0])
                        .SL(", ")
                        .SL(segment.Query.ToString())
                        .SL(")) AS T");
                }
                else
                {
                    schema.SL(segment.Query.ToString());
                }

                return info;
            }

            public void SetFilterMode(bool filterMode)
            {
                this.isDelete = filterMode;
            }
        }

        /// <summary>
        /// Pairs one segment's row text with its [start, end) range; the range array is the one
        /// stored in batchErrors when the segment fails.
        /// </summary>
        internal sealed class BatchSegment
        {
            public SqlStringBuilder Query;
            public int[] Range;

            public BatchSegment(SqlStringBuilder builder, int[] ints)
            {
                Range = ints;
                Query = builder;
            }
        }

        /// <summary>
        /// Answers column lookups from DESC output instead of a Thrift request; CountColumns runs
        /// the statement and caches the result, and GetColumnInfo only reads that cache, so it must
        /// follow CountColumns.
        /// </summary>
        internal sealed class ColumnDescriber : xiK
        {
            private HiveSession session;
            private ConnectionSettingsOptions settings;
            private HiveTypeNode columns;

            private ColumnTypeResolver typeResolver;
            private HiveMetadataClient owner;

            public ColumnDescriber(HiveSession session, ConnectionSettingsOptions settings, ColumnTypeResolver database, HiveMetadataClient owner)
            {
                this.session = session;
                this.settings = settings;
                this.typeResolver = database;
                this.owner = owner;
            }

            /// <summary>
            /// Any failure, including a missing table, is reported as zero columns instead of an
            /// exception.
            /// </summary>
            protected internal override int CountColumns(Mid options)
            {
                try
                {
                    this.columns = this.DescribeColumns(options);
                }
                catch (System.Exception)
                {
                    return 0;
                }

                return this.columns.cM();
            }

            protected internal override HiveTypeNode GetColumnInfo(Mid options, int index)
            {
                HiveTypeNode column = this.columns.co(index);

                return column;
            }

            /// <summary>
            /// Builds DESC `schema`.`table`, leaving out the schema part when it is empty and
            /// doubling backticks, and reads name, type and comment from columns 0 to 2 of each
            /// row.
            /// </summary>
            private HiveTypeNode DescribeColumns(Mid options)
            {
                String table = options.GetTableName();
                String schema = options.GetAliasName();

                SqlStringBuilder cmd = new SqlStringBuilder();
                cmd.SL("DESC ");

                if (KeywordValidator.uh(schema) == false)
                {
                    cmd.SL("`").SL(HiveMetadataClient.EscapeIdentifier(schema)).SL("`.");
                }
                cmd.SL("`").SL(HiveMetadataClient.EscapeIdentifier(table)).SL("`");

                // The cache is reset before the statement runs, so a failed DESC leaves an empty
                // node instead of the previous table's columns.
                this.columns = HiveTypeNode.X(table);

                IBlockReader rs = this.owner.ExecuteSimple(this.session, this.settings, cmd.ToString());
                try
                {
                    while (rs.MoveNext())
                    {
                        string col_name = (string)rs.GetValue(0, 16);
                        string data_type = (string)rs.GetValue(1, 16);
                        string comment = (string)rs.GetValue(2, 16);

                        // Reading stops at the partition section header, so nothing listed after
                        // it is added.
                        if (KeywordValidator.QO(col_name, "# Partition Information")
                                || KeywordValidator.QO(col_name, "# Partitioning"))
                        {
                            break;
                        }

                        // Rows without a name or without a type are skipped.
                        if (KeywordValidator.uh(col_name) == true
                                || KeywordValidator.uh(data_type) == true)
                        {
                            continue;
                        }

                        HiveTypeNode column = HiveTypeParser.Parse(col_name, data_type, comment, options, typeResolver);

                        // When Y() of the parsed node is false, the column is kept as a string
                        // column, with the raw type text from B() stored as displayDataType.
                        if (column.Y() == true)
                        {
                            this.columns.j(column);
                        }
                        else
                        {
                            // Describe the column as a string
                            int typeCode = TypeCodeMapper.ParseTypeCode("string");

                            var sColumnType = column.B();
                            RetryPolicy extension = null;
                            if (KeywordValidator.uh(sColumnType) == false)
                            {
                                extension = new RetryPolicy();
                                extension.B("displayDataType", sColumnType);
                            }

                            ColumnSchema pb = typeResolver.h(typeCode, null, null, null);

                            this.columns.j(HiveTypeNode.X((Object)col_name, new ColumnInfo(0,
                            options.GetRawText(),
                            options.GetAliasName(),
                            table,
                            col_name,
                            typeCode,
                            pb.w,
                            pb.u,
                            pb.h,
                            false,
                            true,
                            false,
                            true,
                            false,
                            false,
                            false,
                            comment,
                            null,
                            extension)));
                        }
                    }
                }
                finally
                {
                    if (rs != null)
                    {
                        rs.Close();
                    }
                }

                return this.columns;
            }
        }
                
        /// <summary>
        /// Replaces ORDER BY items that are plain column references with the matching select-list
        /// expression; used only by ExecuteParsedQuery for dialects other than Spark and
        /// Databricks.
        /// </summary>
        internal sealed class ColumnReferenceResolver : QueryRewriter
        {
            protected override OrderItem RewriteOrderItem(OrderItem orderItem)
            {
                ExprList<ExprNode> list = CurrentNode.Mu();

                SqlExpr orderExpression = orderItem.C();

                // Order expressions other than a ColumnRef are returned unchanged.
                if (!(orderExpression is ColumnRef))
                {
                    return orderItem;
                }

                int index = -1;
                ColumnRef columnRef = (ColumnRef)orderExpression;
                for (int o = 0; o < list.j(); o++)
                {
                    string owner = null;

                    Mid ref1 = list.P(o).Mw();
                    
                    if (ref1 != null)
                    {
                        owner = ref1.GetTableName();
                    }

                    string colName = list.P(o).r();

                    // When both sides carry a table reference, owner and column name must both
                    // match; otherwise the column name alone decides, and the first match wins.
                    if (owner != null && columnRef.Mw() != null)
                    {
                        if (KeywordValidator.QO(owner, columnRef.T()) && KeywordValidator.QO(colName, columnRef.r()))
                        {
                            index = o;
                        }
                    }
                    else if (KeywordValidator.QO(colName, columnRef.r()))
                    {
                        index = o;
                    }

                    if (index != -1)
                    {
                        break;
                    }
                }

                if (index != -1)
                {
                    // Only the expression is replaced; the order item's other three properties are
                    // copied over.
                    orderItem = new OrderItem(list.P(index), orderItem.s(), orderItem.F(), orderItem.v());
                }

                return orderItem;
            }
        }
    }
}
