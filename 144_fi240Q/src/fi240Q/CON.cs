/*
 * Connects to a HiveServer2-style Thrift service and presents it as a data source. It builds a
 * transport from settings, opens a session, runs SQL, answers catalog, schema, table, column and
 * function requests, and batches INSERT and DELETE rows. JY loads settings into K, creates the
 * connection k and opens its session. Each later query or catalog call sends a request under a
 * lock, polls its status, fetches result metadata and wraps the operation handle in a Chs or ChW
 * reader. MX queues batch rows in BatchWriter objects, and qc sends them either as SQL or through
 * an uploaded file. Failures pass through CleanupOperation and are rethrown as tW.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace fi240Q
{
    /// <summary>
    /// Each instance serves one RI context, and k stays null until JY runs. Jt is the one method
    /// here that copes with a null k, by building a temporary connection of its own.
    /// </summary>
    internal class CON : jL, VB, OhK
    {
        /// <summary>
        /// Connection created by JY. T fills in its transport (E), client (Q), protocol version (B)
        /// and session handle (V), and Q clears V once the session is closed. Execution methods
        /// lock k itself for a whole exchange, and lock the object from k.iR() around each single
        /// request.
        /// </summary>
        protected internal ChR k;
        /// <summary>
        /// Settings holder that LoadSettings fills from the context's entries. DetectServer may
        /// later change the protocol version K.t and UseInsertSelectSyntax (K.W), and SetServers
        /// rewrites the host K.C and port K.I.
        /// </summary>
        protected internal COe K;
        /// <summary>
        /// Context passed to the constructor. Every connection entry read in this class comes
        /// through it, and SetServers and DetectServer also pass values back to it.
        /// </summary>
        protected internal RI dsc;
        /// <summary>
        /// Running row number across all batch writers since the last JZ reset. MX passes it to
        /// AddRow as the row index, and qc sizes its result array with it.
        /// </summary>
        private int _pendingRowCount;
        /// <summary>
        /// Writers in the order they were created, one per run of equal consecutive statements. MX
        /// compares only against the last writer, so statements A, B, A produce three writers.
        /// </summary>
        private OGI<BatchWriter> _batchWriters;
        /// <summary>
        /// Maps each failed chunk's exception to its half-open row range {start, end}; ql and qP
        /// scan it in a loop. It is created only on the first failure, so null means that no chunk
        /// failed.
        /// </summary>
        private FMP<Exception, int[]> _batchErrors;
        /// <summary>
        /// Read once in JY from the upload setting. Any exception while reading it leaves the flag
        /// false.
        /// </summary>
        private bool _useUploadApi;
        /// <summary>
        /// Cleared in JY and set by qc after its first call to CreateUploadDirectory, so the
        /// directory is requested at most once per JY.
        /// </summary>
        private bool _uploadDirectoryCreated;
        /// <summary>
        /// Set by MX when a DELETE row is queued, and reset only by creating a new instance.
        /// </summary>
        private bool _hasDeleteRows = false;

        public CON(RI context)
        {
            dsc = context;
            K = new COe();
        }

        public bool JX()
        {
            bool result = false;
            return result;
        }

        public void qM(bool value)
        {
        }

        public void JR()
        {
        }

        public void JO()
        {
        }

        public void JG()
        {
        }

        public int Jf()
        {
            int result = 0;
            return result;
        }

        public void qJ(int value)
        {
        }

        public void JS()
        {
        }

        /// <summary>
        /// Reports exactly one catalog, the value of dsc.dc(). The same value is used as the
        /// fallback catalog by JN, s, GetTablesByType and GetColumns when the server returns an
        /// empty one.
        /// </summary>
        public FFK[] Jb()
        {
            string[] catalogs = new string[1];
            catalogs[0] = dsc.dc();
            FFK[] result = FFK.y(catalogs);
            return result;
        }

        /// <summary>
        /// Lists schemas along one of three paths. If a default database K.L is configured
        /// (jF.oI(K.L) false), that schema is returned alone without contacting the server. If the
        /// UseShowDatabasesQuery entry is on, or dsa is set, s() runs SHOW DATABASES. Otherwise a
        /// GetSchemas Thrift request is sent and its rows are read.
        /// </summary>
        public FhR[] JN(string catalog)
        {
            var list = new OGI<FhR>();
            if (!jF.oI(K.L))
            {
                list.Add(new FhR(dsc.dc(), K.L, null));
                return list.r();
            }

            // jF.oc reads the UseShowDatabasesQuery entry with false as its second argument.
            var useShowSchemas = jF.oc(dsc.dJ("UseShowDatabasesQuery"), false);
            if (dsa || useShowSchemas)
            {
                return s();
            }
            Log(K.U, K.drg, 2, "Executing Query: GetSchemasReq");
            PY results = null;
            // Holding k for the whole exchange stops other statements on this connection from
            // running between the schema request, its metadata request and the row reads. The
            // inner lock on k.iR() covers each single call to the client.
            lock (k)
            {
                TSessionHandle hiveSessionHandle = k.V;
                TOperationHandle operationHandle = null;
                try
                {
                    var lockObject = k.iR();
                    TGetSchemasReq getSchemasReq = new TGetSchemasReq(hiveSessionHandle);
                    if (!jF.oI(catalog))
                    {
                        getSchemasReq.F(catalog);
                    }
                    TGetSchemasResp getSchemasResp = null;
                    lock (lockObject)
                    {
                        getSchemasResp = k.Q.ac(getSchemasReq);
                    }
                    operationHandle = getSchemasResp.B();
                    // n throws unless the reply's status is a success. An invalid-session message
                    // becomes Gj and anything else becomes tW, so the operation handle is used
                    // only after an accepted reply.
                    n(getSchemasResp.w(), K);
                    TGetResultSetMetadataResp resultMetaDataResp = null;
                    lock (lockObject)
                    {
                        resultMetaDataResp = k.Q.af(new TGetResultSetMetadataReq(operationHandle));
                    }
                    n(getSchemasResp.w(), K);
                    // k.B is the protocol version that T copied from K.t. Values below 5 use the
                    // Chs reader and the rest use ChW, and every method here that wraps an
                    // operation handle makes the same split.
                    if (k.B < 5)
                    {
                        results = new Chs(null, resultMetaDataResp.o(), getSchemasResp.B(), k, K.drc, K.n, null, (sV)(object)k.W);
                    }
                    else
                    {
                        results = new ChW(null, resultMetaDataResp.o(), getSchemasResp.B(), k, K.drc, K.n, null, (sV)(object)k.W);
                    }
                    // Column 0 of each row is the schema name. Column 1, read only when the result
                    // has more than one column, gives the catalog; when jF.oI reports it empty,
                    // dsc.dc() is used instead.
                    while (results.WK())
                    {
                        string catalogName = "";
                        if (results.WN() > 1)
                        {
                            catalogName = (string)results.JK(1, 16);
                        }
                        if (jF.oI(catalogName))
                        {
                            catalogName = dsc.dc();
                        }
                        list.Add(new FhR(catalogName, (string)results.JK(0, 16), null));
                    }
                    Log(K.U, K.drg, 2, "Executed Query: GetSchemasReq");
                }
                catch (Exception ex)
                {
                    // CleanupOperation cancels and closes the operation when a handle was
                    // obtained. With no handle and an hLC error it reconnects the session instead.
                    // The error is then rethrown as tW with the inner exception kept.
                    CleanupOperation(operationHandle, k, K, ex);
                    throw new tW("HiveDataContext", jF.na(ex), ex);
                }
                finally
                {
                    if (results != null)
                    {
                        results.Wa();
                    }
                }
            }
            return list.r();
        }

        /// <summary>
        /// Column lookup takes one of two paths. When the UseDescTableQuery entry is on,
        /// DescColumnReader runs DESC on the table. Otherwise the Thrift GetColumns path in
        /// GetColumns is used.
        /// </summary>
        public FFt[] b(string catalog, string schema, string table, string column)
        {
            bool useDesc = jF.oc(dsc.dJ("UseDescTableQuery"), false);
            if (useDesc)
            {
                FBO tableRef = FBO.T(catalog, schema, table).B();
                eP typeMapper = GetTypeMapper(k);
                DescColumnReader reader = new DescColumnReader(k, K, typeMapper, this);
                return reader.v(tableRef);
            }
            else
            {
                // A null schema is replaced by the configured database K.L, so an unqualified
                // lookup searches the session's default database.
                return GetColumns(catalog, schema == null ? K.L : schema, table, column);
            }
        }

        public FhP[] Mq(string catalog, string schema, string table)
        {
            FhP[] result = null;
            return result;
        }

        public FFx[] t(string catalog, string schema, string table, int scope)
        {
            FFx[] result = new FFx[0];
            return result;
        }

        /// <summary>
        /// A null types array asks for both tables and views. Otherwise only entries that jF.ob
        /// finds for "TABLE" or "VIEW" count.
        /// </summary>
        public FhY[] X(string catalog, string schema, string table, string[] types)
        {
            bool includeTable = false;
            bool includeView = false;
            if (types == null)
            {
                includeTable = true;
                includeView = true;
            }
            else
            {
                if (jF.ob(types, "TABLE"))
                {
                    includeTable = true;
                }
                if (jF.ob(types, "VIEW"))
                {
                    includeView = true;
                }
            }

            // A types array in which neither name is found, such as one holding only "SYSTEM
            // TABLE", returns an empty array without any server call.
            if (!includeTable && !includeView)
            {
                return new FhY[0];
            }

            var list = new OGI<FhY>();
            var useShowTable = jF.oc(dsc.dJ("UseShowTablesQuery"), false);
            // The show-tables path handles both kinds in one pass. The Thrift path sends one
            // GetTables request per requested type, so asking for both costs two round trips, and
            // tables are listed before views.
            if (dsa || useShowTable)
            {
                AddTables(list, GetTablesByShowQuery(catalog, schema, table, includeTable, includeView));
            }
            else
            {
                if (includeTable)
                {
                    AddTables(list, GetTablesByType(catalog, schema, table, "TABLE"));
                }
                if (includeView)
                {
                    AddTables(list, GetTablesByType(catalog, schema, table, "VIEW"));
                }
            }

            return list.r();
        }

        /// <summary>
        /// No entries are returned when the UseDescTableQuery entry is on or dsa is set; otherwise
        /// NB.I is called with the data context from k.W.
        /// </summary>
        public FhF[] MW(string catalog, string schema, string table)
        {
            bool useDesc = jF.oc(dsc.dJ("UseDescTableQuery"), false);
            FhF[] result;
            if (dsa || useDesc)
            {
                result = new FhF[0];
            }
            else
            {
                result = NB.I((sV)(object)k.W, catalog, schema, table);
            }
            return result;
        }

        public FhA[] Md(string catalog, string schema, string procedure)
        {
            FhA[] result = new FhA[0];
            return result;
        }

        public Fhe[] ME(string catalog, string schema, string procedure)
        {
            Fhe[] result = new Fhe[0];
            return result;
        }

        /// <summary>
        /// Lists functions using the usual Thrift sequence: send GetFunctions, then poll
        /// GetOperationStatus until the state is FINISHED. If there is no result set, the operation
        /// is closed and an empty array returned. Otherwise the result metadata is fetched and each
        /// row's named columns are copied into an FhA.
        /// </summary>
        public FhA[] Ml(string catalog, string schema, string function)
        {
            TGetFunctionsReq req = new TGetFunctionsReq();
            req.aS(k.V);
            req.aR(catalog);
            req.aO(schema);
            // When jF.oI(function) is true, the pattern "%" is sent instead, so every function
            // name matches.
            req.aG(jF.oI(function) ? "%" : function);
            object lockObject = k.iR();

            TGetFunctionsResp resp = null;
            lock (lockObject)
            {
                resp = k.iV().aW(req);
            }
            n(resp.v(), K);

            TOperationHandle operationHandle = resp.o();
            TGetOperationStatusReq getReq = new TGetOperationStatusReq(operationHandle);

            TGetOperationStatusResp statusResp = null;
            lock (lockObject)
            {
                statusResp = k.Q.al(new TGetOperationStatusReq(operationHandle));
            }
            n(statusResp.r(), K);

            // Status is polled again straight away with no delay. A CANCELED, ERROR or CLOSED
            // state closes the operation and throws with the server's error text. Unlike y and j,
            // no deadline is checked here.
            while (statusResp.p() != CFt.FINISHED_STATE)
            {
                if (statusResp.p() == CFt.CANCELED_STATE || statusResp.p() == CFt.ERROR_STATE || statusResp.p() == CFt.CLOSED_STATE)
                {
                    lock (lockObject)
                    {
                        k.Q.aU(new TCloseOperationReq(operationHandle));
                    }
                    throw new tW("HiveDataContext", "Error performing operation: " + statusResp.g());
                }
                lock (lockObject)
                {
                    statusResp = k.Q.al(getReq);
                }
                n(statusResp.r(), K);
            }

            // With dsa false the test is statusResp.w(); with dsa true it is the handle's x(). A
            // false result is treated as "no result set", the same case that y logs as an empty
            // result set.
            if (dsa ? !operationHandle.x() : !statusResp.w())
            {
                lock (lockObject)
                {
                    k.Q.aU(new TCloseOperationReq(operationHandle));
                }
                return new FhA[0];
            }

            TGetResultSetMetadataResp metaResp = null;
            lock (lockObject)
            {
                metaResp = k.Q.af(new TGetResultSetMetadataReq(operationHandle));
            }
            n(metaResp.v(), K);

            ChF results = null;
            if (k.B < 5)
            {
                results = new Chs(null, metaResp.o(), operationHandle, k, K.drc, K.n, null, (sV)(object)k.W);
            }
            else
            {
                results = new ChW(null, metaResp.o(), operationHandle, k, K.drc, K.n, null, (sV)(object)k.W);
            }
            var list = new OGI<FhA>();
            // Each column index comes from results.n with the column's name, so the order of
            // columns in the reply does not matter. The reader is released in finally even if a
            // cast throws.
            try
            {
                while (results.WK())
                {
                    var cat = (string)results.JK(results.n("FUNCTION_CAT"), 16);
                    var schem = (string)results.JK(results.n("FUNCTION_SCHEM"), 16);
                    var name = (string)results.JK(results.n("FUNCTION_NAME"), 16);
                    var specName = (string)results.JK(results.n("SPECIFIC_NAME"), 16);
                    var typ = (string)results.JK(results.n("FUNCTION_TYPE"), 16);
                    var remarks = (string)results.JK(results.n("REMARKS"), 16);
                    list.Add(new FhA(cat, schem, name, specName, typ, false, remarks, null));
                }
            }
            finally
            {
                results.Wa();
            }
            return list.r();
        }

        public Fhe[] MP(string catalog, string schema, string function)
        {
            Fhe[] result = new Fhe[0];
            return result;
        }

        /// <summary>
        /// A query that selects from the NativeQuery pseudo-table gets a request that carries the
        /// embedded SQL. Any other query gets a plain Re over the parsed query.
        /// </summary>
        public RA JZ(Fhs query)
        {
            RA request = CreateNativeQueryRequest(dsc, query);
            if (request != null)
            {
                return request;
            }
            else
            {
                return new Re(dsc, query);
            }
        }

        public FhV qc(RA request)
        {
            FhV result = null;
            return result;
        }

        /// <summary>
        /// Chooses one of three execution routes. Raw SQL with the parameters filled in by CFB.x is
        /// used when K.dqy is set, when request.EE() is true, or when the statement has no table.
        /// Parsed SELECTs go through ExecuteSelect. Other statements are regenerated by COY and run
        /// in async mode.
        /// </summary>
        public PY MU(RA request, FhU parameters, int flags)
        {
            Fhs query = request.El();
            OZW statement = query.B();
            // Raw text runs synchronously through F, so no AsyncQueryTimeout deadline applies on
            // this route.
            if (K.dqy || request.EE() || statement.B() == null)
            {
                string sql = statement.F();
                sql = CFB.x(sql, parameters);
                return F(k, K, sql);
            }
            else
            {
                COY builder = new COY(k);
                builder.RN(COY.E.u());
                // statement.I() holds the SELECT part; if it is present, the query is rewritten
                // and run with a column map through j.
                if (statement.I() != null)
                {
                    return ExecuteSelect(k, K, statement, parameters, builder);
                }
                else if (statement.tW() != null)
                {
                    // A statement with an insert part (tW) becomes a single-row INSERT built by
                    // BuildValuesClause from the table's full column list.
                    return y(k, K, BuildValuesClause(statement, parameters), true);
                }
                else
                {
                    // Parameters are substituted and the text reparsed first, so the builder
                    // regenerates SQL from a statement that already holds literal values.
                    if (parameters != null && parameters.B() > 0)
                    {
                        statement = ApplyParameters(statement, parameters);
                    }
                    OYN table = statement.B();
                    builder.D(table);
                    return y(k, K, builder.s(), true);
                }
            }
        }

        /// <summary>
        /// Checks connectivity with a GetInfo request for the DBMS name. With an open connection k
        /// it uses k's session. Otherwise it loads settings, builds a temporary connection, opens a
        /// session, sends the request and then closes it; k stays untouched.
        /// </summary>
        public void Jt()
        {
            TGetInfoResp resp = null;
            if (k != null)
            {
                lock (k.iR())
                {
                    resp = k.Q.Ka(new TGetInfoReq(k.V, CFI.CLI_DBMS_NAME));
                }
                if (resp != null)
                    n(resp.n(), K);
            }
            else
            {
                LoadSettings();
                // The Timeout entry is multiplied by 1000, so a value of 60 becomes 60000.
                int timeInMilSeconds = jF.oX(dsc.dJ("Timeout"), 60) * 1000;

                ChR connection = new ChR(K.U, K.drf, timeInMilSeconds);
                connection.o(dsc);
                try
                {
                    T(connection, K);
                    lock (connection.iR())
                    {
                        resp = connection.Q.Ka(new TGetInfoReq(connection.V, CFI.CLI_DBMS_NAME));
                    }
                    if (resp != null)
                        n(resp.n(), K);
                }
                finally
                {
                    // The temporary session is closed with Q and the transport's aS is called
                    // next, whether or not GetInfo succeeded; if Q throws, aS is skipped.
                    if (connection != null)
                    {
                        Q(connection, K);
                        connection.E.aS();
                    }
                }
            }
        }

        /// <summary>
        /// Opens the main connection, and the order of steps matters. Settings are loaded before k
        /// is built from K.U and K.drf. Server discovery rewrites the host list before T opens the
        /// transport. If DetectServer picks a new protocol version, the session is closed and
        /// reopened. After that, the configured "set" statements and a "use" of the default
        /// database run, each read to the end and released.
        /// </summary>
        public void JY()
        {
            // Both entries are multiplied by 1000, so 60 and 40 become 60000 and 40000.
            int timeInMilSeconds = jF.oX(dsc.dJ("Timeout"), 60) * 1000;
            int discoveryTimeOutInMilSeconds = jF.oX(dsc.dJ("ZooKeeperTimeout"), 40) * 1000;

            LoadSettings();
            k = new ChR(K.U, K.drf, timeInMilSeconds);
            k.o(dsc);

            bool hasDiscovery = jF.oc(dsc.dJ("HasDiscoveryFromZooKeeper"), false);
            bool useDiscovery = jF.oc(dsc.dJ("UseZooKeeperDiscovery"), false);
            // Discovery runs once per context: afterwards "true" is passed to dsc for
            // HasDiscoveryFromZooKeeper, the entry checked here. When both flags are true, neither
            // branch runs, and K.C and K.I keep whatever the server and port entries hold.
            if (useDiscovery && !hasDiscovery)
            {
                var zooKeeperNamespace = dsc.dJ("ZooKeeperNamespace");
                // The discovery host list is the configured server and port followed by the
                // failover hosts. For example, server zk1, port 2181 and FailoverHosts "zk2:2181"
                // give "zk1:2181,zk2:2181".
                var zooKeeperHosts = K.C + ":" + K.I + "," + dsc.dJ("FailoverHosts");
                var newServerHosts = DiscoverServers(zooKeeperHosts, zooKeeperNamespace, discoveryTimeOutInMilSeconds);
                SetServers(newServerHosts, false);
                dsc.JZ("HasDiscoveryFromZooKeeper", "true");
            }
            else if (!useDiscovery)
            {
                // Without discovery, the configured host stays first and the failover hosts are
                // appended. When jF.oI(K.F) is true, nothing changes.
                SetServers(K.F, true);
            }

            try
            {
                T(k, K);
                // DetectServer returns true only when K.t was 0 and the server version selected a
                // new protocol version. The session opened under the old version is then replaced
                // by one opened with the new K.t.
                lock (k)
                {
                    if (DetectServer(k, K))
                    {
                        Q(k, K);
                        T(k, K);
                    }
                }

                PY results = null;
                if (!jF.oI(dsc.dJ("ServerConfigurations")))
                {
                    // ServerConfigurations is split by jF.Vu on ",", and each part is sent as "set
                    // <part>". For example, "a=1,b=2" runs "set a=1" and then "set b=2".
                    foreach (string kv in jF.Vu(dsc.dJ("ServerConfigurations"), ","))
                    {
                        results = F(k, K, "set " + kv);
                        DrainResults(results);
                    }
                }

                // The configured database is passed through COY.E.k before the "use" statement is
                // formed, so later unqualified names resolve against it.
                if (!jF.oI(K.L))
                {
                    var database = COY.E.k(K.L);
                    results = F(k, K, "use " + database);
                    DrainResults(results);
                }
            }
            catch (tW ex)
            {
                tj events = dsc.dW();
                if (events != null)
                {
                    events.f(1, dW.WP, ex.Message, new object[0]);
                }
                throw;
            }

            // An exception while reading the upload setting switches the upload path off instead
            // of failing the connection.
            try
            {
                _useUploadApi = jF.oc(dsc.dJ("UseDatabricksUploadApi"), false);
            }
            catch (Exception)
            {
                _useUploadApi = false;
            }

            // Resetting the flag makes the next upload batch on this connection request the upload
            // directory again.
            _uploadDirectoryCreated = false;
        }

        /// <summary>
        /// Closes the session and then calls aS on the transport. A failure is reported with the
        /// connection name and rethrown. k itself is kept, so its fields still refer to the closed
        /// transport.
        /// </summary>
        public void JV()
        {
            if (k != null)
            {
                try
                {
                    Q(k, K);
                    k.E.aS();
                }
                catch (Exception ex)
                {
                    tj events = dsc.dW();
                    if (events != null)
                    {
                        events.f(1, dW.t.JO("CoreException"), "Connection [" + K.U + "] disconnect failed. Message [" + jF.na(ex) + "]", new object[0]);
                    }
                    throw;
                }
            }
        }

        public jL JU()
        {
            jL result = null;
            return result;
        }

        public void qq(RA request)
        {
        }

        public virtual void MZ(RA request, OZW statement)
        {
            MX(request, statement, null);
        }

        /// <summary>
        /// Queues one row for a batch; only INSERT and DELETE statements are accepted. A new writer
        /// is started whenever the statement is not Equals to the last writer's statement.
        /// Consecutive rows of the same statement therefore share one writer, and each row gets the
        /// next global index from _pendingRowCount.
        /// </summary>
        public virtual void MX(RA request, OZW statement, FhU parameters)
        {
            if (statement.g() != FBA.Insert && statement.g() != FBA.Delete)
            {
                throw new tW("CoreException", "Only the INSERT and DELETE operation supported.");
            }

            if (_batchWriters == null)
            {
                _batchWriters = new OGI<BatchWriter>();
            }

            BatchWriter writer = null;
            // Only the most recently added writer is a candidate for reuse.
            if (_batchWriters.fU() > 0)
            {
                writer = _batchWriters.US(_batchWriters.fU() - 1);
            }
            if (writer == null)
            {
                writer = new BatchWriter(statement, dsc, K, k, _useUploadApi);
                _batchWriters.Add(writer);
            }
            else if (!writer.Statement().Equals(statement))
            {
                writer = new BatchWriter(statement, dsc, K, k, _useUploadApi);
                _batchWriters.Add(writer);
            }

            // Delete mode is set on the writer before AddRow, so the row is appended as a WHERE
            // condition joined with " OR " rather than as a values tuple.
            if (statement.g() == FBA.Delete)
            {
                _hasDeleteRows = true;
                writer.SetDeleteMode(true);
            }

            // The index is taken before the increment, so the first row of a batch is 0 and the
            // count afterwards equals the number of rows queued.
            writer.AddRow(_pendingRowCount, parameters);
            _pendingRowCount++;
        }

        /// <summary>
        /// Clears all batch state: the row counter, the writers and the recorded errors. After
        /// this, ql returns 1 and qP returns null for every row.
        /// </summary>
        public virtual void JZ()
        {
            _pendingRowCount = 0;
            if (_batchWriters != null)
            {
                _batchWriters.Clear();
                _batchWriters = null;
            }
            if (_batchErrors != null)
            {
                _batchErrors.Clear();
                _batchErrors = null;
            }
        }

        /// <summary>
        /// Runs the queued batch and returns one status per row. For each writer in turn, Flush
        /// queues its last chunk. The chunks are then either run one by one as SQL statements, or
        /// written into one file that is uploaded and loaded in a single step.
        /// </summary>
        public virtual int[] qc()
        {
            if (_batchWriters == null || _batchWriters.fU() == 0)
            {
                // With nothing queued, the result is a one-element array holding 0.
                return new int[1];
            }
            // Every slot starts at 0 and is set to 1 only when its chunk or upload succeeds.
            var res = new int[_pendingRowCount];
            var statementBuilder = new hdR();
            for (int index = 0; index < _batchWriters.fU(); index++)
            {
                Exception exception = null;
                BatchWriter writer = _batchWriters.US(index);
                writer.Flush(_pendingRowCount);
                // The upload path is taken only when the upload setting is on, the writer does not
                // use INSERT…SELECT syntax (K.W), and the statement is not a DELETE.
                bool useUpload = !writer.UsesInsertSelect() && _useUploadApi && writer.Statement().g() != FBA.Delete;

                if (!useUpload)
                {
                    while (writer.HasPending())
                    {
                        statementBuilder.v(0);
                        var range = writer.DequeueStatement(statementBuilder, useUpload);
                        try
                        {
                            // A failing chunk does not stop the batch. Its exception is stored
                            // with its row range, and the remaining chunks still run.
                            F(k, K, statementBuilder.ToString());
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                            if (_batchErrors == null)
                            {
                                _batchErrors = new FMP<Exception, int[]>();
                            }
                            _batchErrors.T(ex, range);
                        }
                        finally
                        {
                            // The range {start, end} is half-open. For example, {3, 6} covers rows
                            // 3, 4 and 5, and each gets 0 while exception is set and 1 otherwise.
                            for (int row = range[0]; row < range[1]; row++)
                            {
                                res[row] = exception != null ? 0 : 1;
                            }
                        }
                    }
                }
                else
                {
                    // The directory request is made once, before the first file is opened, and the
                    // flag is cleared only by JY.
                    if (!_uploadDirectoryCreated)
                    {
                        writer.CreateUploadDirectory();
                        _uploadDirectoryCreated = true;
                    }
                    writer.OpenUploadFile();
                    // Collects the union of all chunk ranges, with {-1, -1} meaning "unset". For
                    // example, chunks {0, 4} and {4, 7} merge into {0, 7}, because the whole file
                    // succeeds or fails together.
                    var newrange = new int[] { -1, -1 };
                    while (writer.HasPending())
                    {
                        statementBuilder.v(0);
                        var range = writer.DequeueStatement(statementBuilder, useUpload);
                        if (range[0] < newrange[0] || newrange[0] < 0)
                        {
                            newrange[0] = range[0];
                        }
                        if (range[1] > newrange[1] || newrange[1] < 0)
                        {
                            newrange[1] = range[1];
                        }
                        writer.WriteLine(statementBuilder.ToString());
                        writer.WriteLine("\n");
                    }

                    writer.CloseUploadFile();
                    // Rows count as loaded only when both the upload and the LOAD DATA statement
                    // succeed. A failed load deletes the remote file and is not recorded in
                    // _batchErrors, so its rows stay 0. An exception from UploadFile leaves qc
                    // after the local file is removed.
                    bool loaded = false;
                    try
                    {
                        bool uploaded = writer.UploadFile();
                        if (uploaded)
                        {
                            try
                            {
                                writer.LoadUploadedFile(k);
                                loaded = true;
                            }
                            catch (Exception)
                            {
                                writer.DeleteUploadedFile();
                            }
                        }
                        else
                        {
                            writer.DeleteUploadedFile();
                        }
                    }
                    finally
                    {
                        // The local temporary file is deleted on every outcome of this block.
                        writer.DeleteLocalFile();
                        if (loaded)
                        {
                            for (int row = newrange[0]; row < newrange[1]; row++)
                            {
                                res[row] = 1;
                            }
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Returns 0 when the row falls inside the half-open range of any recorded failure, and 1
        /// otherwise, including when nothing failed. For example, a stored range {10, 20} gives 0
        /// for rows 10 to 19 and 1 for row 20.
        /// </summary>
        public virtual int ql(int row)
        {
            if (_batchErrors == null) return 1;
            var enumerator = _batchErrors.u();
            while (enumerator.HE())
            {
                int[] range = _batchErrors.u((Exception)enumerator.Hd());
                if (range != null && range.Length == 2)
                {
                    if (row >= range[0] && row < range[1])
                        return 0;
                }
            }
            return 1;
        }

        /// <summary>
        /// Finds the failure whose half-open range contains the row and returns its exception, or
        /// null when no recorded range contains it.
        /// </summary>
        public virtual Exception qP(int row)
        {
            if (_batchErrors == null) return null;
            var enumerator = _batchErrors.u();
            while (enumerator.HE())
            {
                Exception error = (Exception)enumerator.Hd();
                int[] range = _batchErrors.u(error);
                if (range != null && range.Length == 2)
                {
                    if (row >= range[0] && row < range[1])
                        return error;
                }
            }
            return null;
        }

        /// <summary>
        /// Number of rows queued since the last JZ. It is 0 before the first MX call creates the
        /// writer list.
        /// </summary>
        public virtual int qM()
        {
            if (_batchWriters == null)
            {
                return 0;
            }
            return _pendingRowCount;
        }

        public void Jc(string name, string value)
        {
        }

        /// <summary>
        /// Decides whether an error can be recovered by reopening the session. An error that is not
        /// Gj qualifies only if jF.bJ finds "Invalid SessionHandle" in its message. After that, T
        /// is called on k; a Gj thrown by T still counts as recovered, and any other exception
        /// returns false.
        /// </summary>
        public virtual bool PK(Exception error)
        {
            bool flag = true;
            string source = null;
            string message = error.Message;
            if (!(error is Gj))
            {
                if (!jF.bJ(message, "Invalid SessionHandle", true))
                {
                    return false;
                }
            }
            else
            {
                Gj sessionError = (Gj)error;
                source = sessionError.j();
            }
            // A Gj whose source jF.on matches against "Transport" clears k.E before T runs, so T
            // goes through its transport-creation branch again instead of reusing the old
            // transport.
            if (!jF.oI(source) && jF.on(source, "Transport"))
            {
                k.E = null;
            }
            try
            {
                T(k, K);
            }
            catch (Gj)
            {
            }
            catch (Exception)
            {
                flag = false;
            }
            return flag;
        }

        public void Pa(Exception error)
        {
        }

        /// <summary>
        /// Lists schemas with SHOW DATABASES. Column 0 of each row is the schema name, and the
        /// catalog is always dsc.dc(). EnsureConnection throws tW first if k or its transport is
        /// missing.
        /// </summary>
        protected internal FhR[] s()
        {
            EnsureConnection(k);
            OGI<FhR> list = new OGI<FhR>();
            PY results = F(k, K, "SHOW DATABASES");
            try
            {
                while (results.WK())
                {
                    string name = (string)results.JK(0, 16);
                    list.Add(new FhR(dsc.dc(), name, null));
                }
            }
            finally
            {
                if (results != null)
                {
                    results.Wa();
                }
            }
            FhR[] schemas = list.r();
            return schemas;
        }

        /// <summary>
        /// A null array adds nothing; otherwise entries are appended in order, with no duplicate
        /// check.
        /// </summary>
        private static void AddTables(OGI<FhY> target, FhY[] tables)
        {
            FhY tableInfo;
            if (tables != null)
            {
                for (int index = 0; index < tables.Length; index++)
                {
                    tableInfo = tables[index];
                    target.Add(tableInfo);
                }
            }
        }

        /// <summary>
        /// Sends one GetTables request for a single table type, upper-cased first (so "view" is
        /// sent as "VIEW"). Catalog, schema and table are set on the request only when jF.oI
        /// reports them non-empty. Result columns 0 to 4 are copied by position into FhY.
        /// </summary>
        private FhY[] GetTablesByType(string catalog, string schema, string table, string tableType)
        {
            Log(K.U, K.drg, 2, "Executing Query: GetTablesReq [" + tableType.ToUpper() + "]");
            PY results = null;
            OGI<FhY> tables = new OGI<FhY>();
            lock (k)
            {
                TSessionHandle hiveSessionHandle = k.V;
                TOperationHandle operationHandle = null;
                try
                {
                    var lockObject = k.iR();
                    TGetTablesReq getTablesReq = new TGetTablesReq(hiveSessionHandle);
                    if (!jF.oI(catalog))
                        getTablesReq.F(catalog);
                    if (!jF.oI(schema))
                        getTablesReq.h(schema);
                    if (!jF.oI(table))
                        getTablesReq.C(table);
                    // The type list on a fresh request may be null, so a list is created before
                    // the requested type is added.
                    if (getTablesReq.s() == null)
                        getTablesReq.I(new List<string>());
                    getTablesReq.s().Add(tableType.ToUpper());
                    TGetTablesResp getTablesResp = null;
                    lock (lockObject)
                    {
                        getTablesResp = k.Q.aM(getTablesReq);
                    }
                    n(getTablesResp.n(), K);
                    operationHandle = getTablesResp.B();
                    TGetResultSetMetadataResp resultMetaDataResp = null;
                    lock (lockObject)
                    {
                        resultMetaDataResp = k.Q.af(new TGetResultSetMetadataReq(operationHandle));
                    }
                    n(getTablesResp.n(), K);
                    if (k.B < 5)
                    {
                        results = new Chs(null, resultMetaDataResp.o(), getTablesResp.B(), k, K.drc, K.n, null, (sV)(object)k.W);
                    }
                    else
                    {
                        results = new ChW(null, resultMetaDataResp.o(), getTablesResp.B(), k, K.drc, K.n, null, (sV)(object)k.W);
                    }
                    while (results.WK())
                    {
                        var cat = (string)results.JK(0, 16);
                        // An empty catalog from the server falls back to dsc.dc(), matching what
                        // JN and s report.
                        if (jF.oI(cat))
                            cat = dsc.dc();
                        tables.Add(new FhY(cat, (string)results.JK(1, 16), (string)results.JK(2, 16), (string)results.JK(3, 16), null, (string)results.JK(4, 16), false, null));
                    }
                    Log(K.U, K.drg, 2, "Executed Query: GetTablesReq [" + tableType.ToUpper() + "]");
                }
                catch (Exception ex)
                {
                    // With dsa set, a failure is only logged, and the tables read so far are
                    // returned. Otherwise the operation is cleaned up and the error is rethrown as
                    // tW.
                    if (dsa)
                    {
                        Log(K.U, K.drg, 0, "Error [GetTablesReq]: " + ex.Message);
                    }
                    else
                    {
                        CleanupOperation(operationHandle, k, K, ex);
                        throw new tW("HiveDataContext", jF.na(ex), ex);
                    }
                }
                finally
                {
                    if (results != null)
                    {
                        results.Wa();
                    }
                }
            }
            return tables.r();
        }

        /// <summary>
        /// Builds the table list from SHOW TABLES, one schema at a time. Every name found is
        /// reported as a TABLE, unless both dsa and the DetectView entry (K.dri) are on; in that
        /// case each table is described to learn its real type and comment.
        /// </summary>
        private FhY[] GetTablesByShowQuery(string catalog, string schema, string tablePattern, bool includeTables, bool includeViews)
        {
            OGI<string> schemas = new OGI<string>();
            OGI<FhY> tables = new OGI<FhY>();
            // Without a schema, every schema from JN is searched, so the number of SHOW TABLES
            // queries equals the schema count.
            if (jF.oI(schema))
            {
                FhR[] schemaInfos = JN(catalog);
                for (int index = 0; index < schemaInfos.Length; index++)
                {
                    schemas.Add(schemaInfos[index].j());
                }
            }
            else
            {
                schemas.Add(schema);
            }
            for (int index = 0; index < schemas.fU(); index++)
            {
                string schemaName = schemas.US(index);
                OGI<string> tableNames = ListTableNames(schemaName, tablePattern);
                // Detecting types costs one DESCRIBE query per table, on top of the SHOW TABLES
                // query.
                if (dsa && K.dri)
                {
                    AddTablesWithTypes(catalog, schemaName, tableNames, tables, includeTables, includeViews);
                    continue;
                }
                for (int position = 0; position < tableNames.fU(); position++)
                {
                    string tableName = tableNames.US(position);
                    FhY tableInfo = new FhY(catalog, schemaName, tableName, "TABLE", null, null, false, null);
                    tables.Add(tableInfo);
                }
            }
            return tables.r();
        }

        /// <summary>
        /// Backticks in the schema are doubled by EscapeIdentifier, so a backtick stays part of the
        /// quoted name; for example a`b is sent as `a``b`.
        /// </summary>
        private OGI<string> ListTableNames(string schema, string tablePattern)
        {
            PY results = F(k, K, "SHOW TABLES IN `" + EscapeIdentifier(schema) + "`");
            OGI<string> names = new OGI<string>();
            try
            {
                // The name column is found by FindNameColumn from the result's column list instead
                // of being assumed to be first.
                int index = (int)FindNameColumn(results.Wi())[0];
                while (results.WK())
                {
                    string name = (string)results.JK(index, 16);
                    // A tablePattern for which jF.oI is false keeps only the names that jF.on
                    // accepts against it; otherwise every name is kept.
                    if (!jF.oI(tablePattern))
                    {
                        if (jF.on(name, tablePattern))
                        {
                            names.Add(name);
                        }
                    }
                    else
                    {
                        names.Add(name);
                    }
                }
            }
            finally
            {
                if (results != null)
                {
                    results.Wa();
                }
            }
            OGI<string> result = names;
            return result;
        }

        /// <summary>
        /// Describes each listed table one at a time. A table is added as TABLE when includeTables
        /// is set and its type is TABLE or unknown. It is added as VIEW when includeViews is set
        /// and its type is VIEW. An unknown type therefore appears only under includeTables, with a
        /// null type.
        /// </summary>
        private void AddTablesWithTypes(string catalog, string schema, OGI<string> tableNames, OGI<FhY> tables, bool includeTables, bool includeViews)
        {
            for (int index = 0; index < tableNames.fU(); index++)
            {
                string type = null;
                string comment = null;
                string tableName = tableNames.US(index);
                hdF details = DescribeTable(schema, tableName);
                // A null result means the describe query failed, and DescribeTable has already
                // reported it; the table is left out.
                if (details == null) continue;
                if (details.ContainsKey("TableType"))
                {
                    string tableType = (string)details.y("TableType");
                    if (jF.on(tableType, "TABLE"))
                    {
                        type = "TABLE";
                    }
                    else if (jF.on(tableType, "VIEW"))
                    {
                        type = "VIEW";
                    }
                }
                if (details.ContainsKey("Comment"))
                {
                    comment = (string)details.y("Comment");
                }
                if (includeTables && (type == null || jF.on("TABLE", type)))
                {
                    tables.Add(new FhY(catalog, schema, tableName, type, null, comment, false, null));
                }
                if (includeViews && !jF.oI(type) && jF.on(type, "VIEW"))
                {
                    tables.Add(new FhY(catalog, schema, tableName, type, null, comment, false, null));
                }
            }
        }

        /// <summary>
        /// Runs "&lt;K.G&gt; FORMATTED `schema`.`table`", where K.G comes from the DescribeCommand
        /// entry, and scans the rows as key/value pairs. Any key that GetTableType recognises sets
        /// TableType, and a key matching "Comment" stores its value. A failed query is reported as
        /// an event and returns null, so the caller skips the table.
        /// </summary>
        private hdF DescribeTable(string schema, string table)
        {
            hdR query = new hdR();
            // Both names are escaped and backquoted separately, so a dot inside a name is not read
            // as a separator.
            query.GM(K.G).GM(" FORMATTED `").GM(EscapeIdentifier(schema)).GM("`.`").GM(EscapeIdentifier(table)).GM("`");
            PY results = null;
            tj events;
            try
            {
                results = F(k, K, query.ToString());
            }
            catch (Exception ex)
            {
                events = dsc.dW();
                if (events != null)
                {
                    events.f(2, dW.t.JV(K.U), jF.@do(" Failed to query table information, table name: {0}.{1}, error: {2}", new string[] { schema, table, jF.na(ex) }), new object[0]);
                }
                return null;
            }
            hdF details = new hdF();
            string type = null;
            try
            {
                object[] columnInfo = FindNameColumn(results.Wi());
                int nameIndex = (int)columnInfo[0];
                bool singleColumn = (bool)columnInfo[1];
                while (results.WK())
                {
                    string key = (string)results.JK(nameIndex, 16);
                    // In single-column output (a "result" column) there is no value column. The
                    // key text is used as the value as well, so GetTableType tests the same text
                    // on both sides.
                    string value = singleColumn ? key : (string)results.JK(nameIndex + 1, 16);
                    type = GetTableType(key, value);
                    if (type != null)
                    {
                        details.L("TableType", type);
                    }
                    if (jF.on(key, "Comment"))
                    {
                        details.L("Comment", value);
                    }
                }
            }
            finally
            {
                if (results != null)
                {
                    results.Wa();
                }
            }
            return details;
        }

        /// <summary>
        /// Returns VIEW or TABLE for a row whose key is the table type, and TABLE for a provider
        /// row whose value matches "delta". For any other key it returns null, so DescribeTable
        /// leaves TableType as it was.
        /// </summary>
        private string GetTableType(string key, string value)
        {
            string type = null;
            if (jF.bJ(key, "Table Type:", true) || jF.on(key, "Type"))
            {
                if (jF.bJ(value, "VIEW", true))
                {
                    type = "VIEW";
                }
                else
                {
                    type = "TABLE";
                }
            }
            else if (jF.bJ(key, "Provider", true) && jF.bJ(value, "delta", true))
            {
                type = "TABLE";
            }
            return type;
        }

        /// <summary>
        /// Returns {index, singleColumn}. The first column that jF.on matches to tablename or
        /// col_name wins. A column matching "result" also wins, but marks the output as
        /// single-column. With no match the index stays 0; for example, a match on the second
        /// column gives {1, false}.
        /// </summary>
        private static object[] FindNameColumn(FFt[] columns)
        {
            int index = 0;
            bool singleColumn = false;
            for (int position = 0; position < columns.Length; position++)
            {
                string name = columns[position].D();
                if (jF.on(name, "tablename") || jF.on(name, "col_name"))
                {
                    index = position;
                    break;
                }
                else if (jF.on(name, "result"))
                {
                    singleColumn = true;
                    index = position;
                    break;
                }
            }

            object[] result = new object[2];
            result[0] = index;
            result[1] = singleColumn;
            return result;
        }

        /// <summary>
        /// Returns an open reader over the server's primary-key rows, or null in two cases: jF.oI
        /// reports the schema or table empty (a warning event is raised), or the operation produced
        /// no result set. GetColumns reads the returned reader and releases it with Wa.
        /// </summary>
        private ChF GetPrimaryKeys(string catalog, string schema, string table)
        {
            if (jF.oI(schema) || jF.oI(table))
            {
                if (dsc.dW() != null)
                {
                    tj events = dsc.dW();
                    events.f(2, dW.WP, "Get primary keys failed as the schema or table is empty.", new object[0]);
                }
                return null;
            }
            TOperationHandle operationHandle = null;
            try
            {
                TGetPrimaryKeysReq request = new TGetPrimaryKeysReq(k.V);
                request.I(catalog);
                request.j(schema);
                request.F(table);
                var lockObject = k.iR();
                TGetPrimaryKeysResp primaryKeysResp = null;
                lock (lockObject)
                {
                    primaryKeysResp = k.Q.ad(request);
                }
                n(primaryKeysResp.u(), K);
                operationHandle = primaryKeysResp.v();
                TGetOperationStatusReq statusReq = new TGetOperationStatusReq(operationHandle);
                TGetOperationStatusResp statusResp = null;
                lock (lockObject)
                {
                    statusResp = k.Q.al(new TGetOperationStatusReq(operationHandle));
                }
                n(statusResp.r(), K);
                while (statusResp.p() != CFt.FINISHED_STATE)
                {
                    if (statusResp.p() == CFt.CANCELED_STATE || statusResp.p() == CFt.ERROR_STATE || statusResp.p() == CFt.CLOSED_STATE)
                    {
                        lock (lockObject)
                        {
                            k.Q.aU(new TCloseOperationReq(operationHandle));
                        }
                        throw new tW("HiveDataContext", "Error performing operation: " + statusResp.g());
                    }
                    lock (lockObject)
                    {
                        statusResp = k.Q.al(statusReq);
                    }
                    n(statusResp.r(), K);
                }
                // As in Ml, a false check means "no result set", so the operation is closed here
                // and null tells the caller there are no keys.
                if (dsa ? !operationHandle.x() : !statusResp.w())
                {
                    lock (lockObject)
                    {
                        k.Q.aU(new TCloseOperationReq(operationHandle));
                    }
                    return null;
                }
                TGetResultSetMetadataResp resultMetaDataResp = null;
                lock (lockObject)
                {
                    resultMetaDataResp = k.Q.af(new TGetResultSetMetadataReq(operationHandle));
                }
                n(resultMetaDataResp.v(), K);
                if (k.B < 5)
                {
                    return new Chs(null, resultMetaDataResp.o(), operationHandle, k, K.drc, K.n, null, (sV)(object)k.W);
                }
                return new ChW(null, resultMetaDataResp.o(), operationHandle, k, K.drc, K.n, null, (sV)(object)k.W);
            }
            catch (Exception ex)
            {
                CleanupOperation(operationHandle, k, K, ex);
                throw new tW("HiveDataContext", jF.na(ex), ex);
            }
        }

        /// <summary>
        /// Runs a cross-reference request for the given table and follows the same polling,
        /// empty-result and reader steps as GetPrimaryKeys, but without its check for an empty
        /// schema or table. The caller releases the returned reader.
        /// </summary>
        private ChF GetForeignKeys(string catalog, string schema, string table)
        {
            TOperationHandle operationHandle = null;
            try
            {
                TGetCrossReferenceReq request = new TGetCrossReferenceReq(k.V);
                request.u(catalog);
                request.w(schema);
                request.m(table);
                var lockObject = k.iR();
                TGetCrossReferenceResp fkResp = null;
                lock (lockObject)
                {
                    fkResp = k.Q.aE(request);
                }
                n(fkResp.B(), K);
                operationHandle = fkResp.F();
                TGetOperationStatusReq statusReq = new TGetOperationStatusReq(operationHandle);
                TGetOperationStatusResp statusResp = null;
                lock (lockObject)
                {
                    statusResp = k.Q.al(new TGetOperationStatusReq(operationHandle));
                }
                n(statusResp.r(), K);
                while (statusResp.p() != CFt.FINISHED_STATE)
                {
                    if (statusResp.p() == CFt.CANCELED_STATE || statusResp.p() == CFt.ERROR_STATE || statusResp.p() == CFt.CLOSED_STATE)
                    {
                        lock (lockObject)
                        {
                            k.Q.aU(new TCloseOperationReq(operationHandle));
                        }
                        throw new tW("HiveDataContext", "Error performing operation: " + statusResp.g());
                    }
                    lock (lockObject)
                    {
                        statusResp = k.Q.al(statusReq);
                    }
                    n(statusResp.r(), K);
                }
                if (dsa ? !operationHandle.x() : !statusResp.w())
                {
                    lock (lockObject)
                    {
                        k.Q.aU(new TCloseOperationReq(operationHandle));
                    }
                    return null;
                }
                TGetResultSetMetadataResp resultMetaDataResp = null;
                lock (lockObject)
                {
                    resultMetaDataResp = k.Q.af(new TGetResultSetMetadataReq(operationHandle));
                }
                n(resultMetaDataResp.v(), K);
                if (k.B < 5)
                {
                    return new Chs(null, resultMetaDataResp.o(), operationHandle, k, K.drc, K.n, null, (sV)(object)k.W);
                }
                return new ChW(null, resultMetaDataResp.o(), operationHandle, k, K.drc, K.n, null, (sV)(object)k.W);
            }
            catch (Exception ex)
            {
                CleanupOperation(operationHandle, k, K, ex);
                throw new tW("HiveDataContext", jF.na(ex), ex);
            }
        }

        /// <summary>
        /// Builds the column list in two phases. If primary keys are enabled and the server is new
        /// enough, key names are first gathered into maps keyed by column name. GetColumns then
        /// runs, and each row becomes an FFt carrying its mapped type, its key flags and,
        /// optionally, its native type name.
        /// </summary>
        private FFt[] GetColumns(string catalog, string schema, string table, string column)
        {
            TGetColumnsReq getColumnsReq = new TGetColumnsReq(k.V);
            getColumnsReq.r(catalog);
            getColumnsReq.j(schema);
            getColumnsReq.C(table);
            getColumnsReq.y(column);
            hdF pks = new hdF();
            hdF fks = new hdF();
            // K.M comes from EnablePrimaryKeys. k.eak is the version string that DetectServer
            // stored, compared with string.CompareTo; for example, "3.1.2" passes and "1.2.1" does
            // not.
            if (K.M && k.eak.CompareTo("2.1.0") >= 0)
            {
                ChF pkSet = GetPrimaryKeys(catalog, schema == null ? K.L : schema, table);
                if (pkSet != null)
                {
                    while (pkSet.WK())
                    {
                        string columnName = (string)pkSet.JK(pkSet.n("COLUMN_NAME"), 16);
                        string pkName = (string)pkSet.JK(pkSet.n("PK_NAME"), 16);
                        pks.L(columnName, pkName);
                    }

                    pkSet.Wa();
                }

                ChF fkSet = GetForeignKeys(catalog, schema == null ? K.L : schema, table);
                if (fkSet != null)
                {
                    while (fkSet.WK())
                    {
                        string fkcolumnName = (string)fkSet.JK(fkSet.n("FKCOLUMN_NAME"), 16);
                        string fkName = (string)fkSet.JK(fkSet.n("FK_NAME"), 16);
                        string pktableSchem = (string)fkSet.JK(fkSet.n("PKTABLE_SCHEM"), 16);
                        string pkTableName = (string)fkSet.JK(fkSet.n("PKTABLE_NAME"), 16);
                        string pkcolumnName = (string)fkSet.JK(fkSet.n("PKCOLUMN_NAME"), 16);
                        // Each reference has the form [fk]=[catalog].[schema].[table].[column],
                        // with the catalog taken from dsc.dc().
                        string reference = jF.@do("[{0}]=[{1}].[{2}].[{3}].[{4}]", new string[] { fkName, dsc.dc(), pktableSchem, pkTableName, pkcolumnName });

                        // A column that belongs to several foreign keys gets its references joined
                        // with commas, for example
                        // [fk1]=[c].[s].[t1].[id],[fk2]=[c].[s].[t2].[id].
                        if (fks.ContainsKey(fkcolumnName))
                        {
                            hdR builder = new hdR();
                            builder.GM(fks.y(fkcolumnName)).GM(",").GM(reference);
                            fks.Remove(fkcolumnName);
                            fks.L(fkcolumnName, builder.ToString());
                        }
                        else
                        {
                            fks.L(fkcolumnName, reference);
                        }
                    }

                    fkSet.Wa();
                }
            }

            // The GetColumns operation goes through the same steps as Ml: request, poll until
            // FINISHED, close and return null when there is no result set, then fetch the result
            // metadata.
            TOperationHandle operationHandle = null;
            try
            {
                var lockObject = k.iR();
                TGetColumnsResp getColumnsResp = null;
                lock (lockObject)
                {
                    getColumnsResp = k.Q.aq(getColumnsReq);
                }
                n(getColumnsResp.A(), K);
                operationHandle = getColumnsResp.s();
                TGetOperationStatusReq getReq = new TGetOperationStatusReq(operationHandle);
                TGetOperationStatusResp statusResp = null;
                lock (lockObject)
                {
                    statusResp = k.Q.al(new TGetOperationStatusReq(operationHandle));
                }
                n(statusResp.r(), K);
                while (statusResp.p() != CFt.FINISHED_STATE)
                {
                    if (statusResp.p() == CFt.CANCELED_STATE || statusResp.p() == CFt.ERROR_STATE || statusResp.p() == CFt.CLOSED_STATE)
                    {
                        lock (lockObject)
                        {
                            k.Q.aU(new TCloseOperationReq(operationHandle));
                        }
                        throw new tW("HiveDataContext", "Error performing operation: " + statusResp.g());
                    }
                    lock (lockObject)
                    {
                        statusResp = k.Q.al(getReq);
                    }
                    n(statusResp.r(), K);
                }
                if (dsa ? !operationHandle.x() : !statusResp.w())
                {
                    lock (lockObject)
                    {
                        k.Q.aU(new TCloseOperationReq(operationHandle));
                    }
                    return null;
                }
                TGetResultSetMetadataResp resultMetaDataResp = null;
                lock (lockObject)
                {
                    resultMetaDataResp = k.Q.af(new TGetResultSetMetadataReq(operationHandle));
                }
                n(resultMetaDataResp.v(), K);
                ChF columnSet = null;
                if (k.B < 5)
                {
                    columnSet = new Chs(null, resultMetaDataResp.o(), operationHandle, k, K.drc, K.n, null, (sV)(object)k.W);
                }
                else
                {
                    columnSet = new ChW(null, resultMetaDataResp.o(), operationHandle, k, K.drc, K.n, null, (sV)(object)k.W);
                }
                FFt[] metadata = columnSet.Wi();
                // A reader without column metadata gives null rather than an empty array.
                if (metadata == null)
                {
                    return null;
                }
                var list = new OGI<FFt>();
                eP typeMapper = GetTypeMapper(k);
                while (columnSet.WK())
                {
                    var cat = (string)columnSet.JK(columnSet.n("TABLE_CAT"), 16);
                    if (jF.oI(cat))
                        cat = dsc.dc();
                    var schem = (string)columnSet.JK(columnSet.n("TABLE_SCHEM"), 16);
                    var tableName = (string)columnSet.JK(columnSet.n("TABLE_NAME"), 16);
                    var name = (string)columnSet.JK(columnSet.n("COLUMN_NAME"), 16);
                    // DATA_TYPE is converted by v before mapping: 4 becomes 11, 12 becomes 16, and
                    // codes missing from v's table become -99.
                    int dataType = v((int)columnSet.JK(columnSet.n("DATA_TYPE"), 11));
                    OYA type = GetDataType(columnSet, dataType, typeMapper);
                    bool nullable = jF.oc((string)columnSet.JK(columnSet.n("NULLABLE"), 16), false);
                    string remarks = (string)columnSet.JK(columnSet.n("REMARKS"), 16);
                    // The ordinal defaults to the column's position in the list. It is replaced by
                    // ORDINAL_POSITION minus one when that value is an int, so position 1 becomes
                    // index 0.
                    int ordinal = list.fU();
                    object ordinalpos = columnSet.JK(columnSet.n("ORDINAL_POSITION"), 11);
                    if (ordinalpos != null && ordinalpos is int)
                    {
                        ordinal = (int)ordinalpos - 1;
                    }
                    bool identity = jF.oc((string)columnSet.JK(columnSet.n("IS_AUTO_INCREMENT"), 16), false);
                    string foreignKey = null;
                    // Key flags match the reported column name exactly against the names gathered
                    // from the key queries.
                    bool pk = pks.ContainsKey(name);
                    if (fks.ContainsKey(name))
                    {
                        foreignKey = (string)fks.y(name);
                    }
                    FMP<string, string> extAttributes = null;
                    // When SupportNativeDataType (K.q) is on and TYPE_NAME is present, the
                    // server's own type name is kept as the displayDataType attribute.
                    if (K.q)
                    {
                        var nativeTypeName = (string)columnSet.JK(columnSet.n("TYPE_NAME"), 16);
                        if (!jF.oI(nativeTypeName))
                        {
                            extAttributes = new FMP<string, string>();
                            extAttributes.T("displayDataType", nativeTypeName);
                        }
                    }
                    var columnInfo = new FFt(ordinal, cat, schem, tableName, tableName, name, name, dataType, type.e, type.b, type.r, identity, identity, false, nullable, false, pk, identity, remarks, foreignKey, extAttributes);
                    list.Add(columnInfo);
                }
                // The reader is released only on this success path; on an exception,
                // CleanupOperation closes the operation instead.
                if (columnSet != null)
                {
                    columnSet.Wa();
                }
                return list.r();
            }
            catch (Exception ex)
            {
                CleanupOperation(operationHandle, k, K, ex);
                throw new tW("HiveDataContext", jF.na(ex), ex);
            }
        }

        /// <summary>
        /// Closes the session when a client exists and the transport's aY() is true. Success clears
        /// V. Any other failing status throws through n and leaves V set.
        /// </summary>
        protected internal static void Q(ChR connection, COe settings)
        {
            if (connection.Q != null && connection.E.aY())
            {
                var lockObject = connection.iR();
                TCloseSessionResp closeResp = null;
                lock (lockObject)
                {
                    closeResp = connection.Q.KK(new TCloseSessionReq(connection.V));
                }
                TStatus status = closeResp.F();
                // The reply "Session does not exist!" is treated as already closed: V is cleared,
                // a message is logged, and no error is thrown.
                if (status.e() == CFj.ERROR_STATUS && jF.bJ(status.s(), "Session does not exist!", true))
                {
                    connection.V = null;
                    Log(settings.U, settings.drg, 2, "The session has closed already.");
                    return;
                }
                n(closeResp.F(), settings);
                connection.V = null;
            }
            Log(settings.U, settings.drg, 2, "Closed Session.");
        }

        /// <summary>
        /// Decides which of COLUMN_SIZE and DECIMAL_DIGITS reach typeMapper.D, based on the
        /// converted code. Codes 8, 10, 11, 12, 14 and 15 pass the size as the third argument. Code
        /// 7 passes the size third and the digits fourth. Code 6 passes the size second and the
        /// digits fourth. Codes 1 and 16 pass the size second, and all other codes pass neither.
        /// </summary>
        private static OYA GetDataType(ChF columns, int dataType, eP typeMapper)
        {
            var columnSize = columns.JK(columns.n("COLUMN_SIZE"), 11);
            var decimalDigits = columns.JK(columns.n("DECIMAL_DIGITS"), 11);

            OYA ret = null;
            switch (dataType)
            {
                case 8:
                case 10:
                case 11:
                case 12:
                case 14:
                case 15:
                    ret = typeMapper.D(dataType, null, columnSize, null);
                    break;
                case 7:
                    ret = typeMapper.D(dataType, null, columnSize, decimalDigits);
                    break;
                case 6:
                    ret = typeMapper.D(dataType, columnSize, null, decimalDigits);
                    break;
                case 1:
                case 16:
                    ret = typeMapper.D(dataType, columnSize, null, null);
                    break;
                case 3:
                case 5:
                    ret = typeMapper.D(dataType, null, null, null);
                    break;
                default:
                    ret = typeMapper.D(dataType, null, null, null);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Sends a message to the event sink when one is given. K.drg, passed by most callers, is
        /// set by LoadSettings only when jF.oI reports the Logfile entry empty.
        /// </summary>
        private static void Log(string connectionName, tj events, int level, string message)
        {
            if (events != null) events.f(level, dW.WP, message, new object[0]);
        }

        private static CFG ToProtocolVersion(int version)
        {
            // K.t holds the ProtocolVersion entry minus one, and that number is cast directly; an
            // entry of 7 is therefore sent as 6.
            CFG ret = (CFG)version;
            return ret;
        }

        private static string BuildHttpUrl(COe settings)
        {
            string url = settings.C;
            if (!url.StartsWith("http:") && !url.StartsWith("https:"))
            {
                if (settings.dqx)
                {
                    url = "https://" + url;
                }
                else
                {
                    url = "http://" + url;
                }
            }
            string returnValue = "";
            int fb = url.IndexOf("://") + 3;

            // The URL already contains a port.
            if (url.IndexOf(':', fb) > 0)
            {
                returnValue = url;
            }
            else
            {
                // Seek for after domain portion and before path individually.
                int colonSlashSlasInx = url.IndexOf("/", fb);
                if (colonSlashSlasInx == -1)
                {
                    // If no `/`, then this URL contains only the domain.
                    colonSlashSlasInx = url.Length;
                }
                returnValue = hdP.h(url, 0, colonSlashSlasInx) + ":" + settings.I
                    + hdP.h(url, colonSlashSlasInx);
            }

            // Guarantees exactly one separator between the host part and the path appended below.
            if (!returnValue.EndsWith("/"))
            {
                returnValue += "/";
            }
            // The leading slash is removed from settings.x itself, so the stored HTTPPath is
            // changed for later calls as well.
            if (settings.x.StartsWith("/"))
            {
                settings.x = settings.x.Substring(1);
            }

            returnValue += settings.x;
            return returnValue;
        }

        /// <summary>
        /// Checks the status of every Thrift reply here, and any non-success status throws. A
        /// message containing "Invalid SessionHandle" throws Gj, which PK treats as recoverable.
        /// Any other message is logged and thrown as tW with the server's text.
        /// </summary>
        protected internal static void n(TStatus status, COe settings)
        {
            if (status.e() != CFj.SUCCESS_STATUS)
            {
                string message = status.s();
                if (message.Contains("Invalid SessionHandle"))
                {
                    throw new Gj(message);
                }
                else
                {
                    Log(settings.U, settings.drg, 2, "Error: " + status.ToString());
                    throw new tW("HiveDataContext", status.s());
                }
            }
        }

        /// <summary>
        /// Throws tW with a distinct message when either the connection or its transport is
        /// missing, before any query is attempted.
        /// </summary>
        private static void EnsureConnection(ChR connection)
        {
            if (connection == null)
            {
                throw new tW("HiveDataContext", "The connection object doesn't exist.");
            }
            if (connection.E == null)
            {
                throw new tW("HiveDataContext", "The transport doesn't exist. ");
            }
        }

        private static void LogEvent(RI context, int level, string message)
        {
            tj events = context.dW();
            if (events != null)
            {
                events.f(level, dW.WP, message, new object[0]);
            }
        }

        private static eP GetTypeMapper(ChR connection)
        {
            sV context = (sV)(object)connection.W;
            eP typeMapper = context.ER();
            return typeMapper;
        }

        /// <summary>
        /// Doubles backticks for use inside `…` quoting, so my`tbl becomes my``tbl. A null name is
        /// returned as null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("`", "``");
        }

        /// <summary>
        /// Opens a session on the given connection. If needed, a transport is built and opened;
        /// then a new client wraps it, the protocol version is copied from settings.t, and an
        /// OpenSession request is sent. On success the session handle is stored in V.
        /// </summary>
        protected internal virtual void T(ChR connection, COe settings)
        {
            // When connection.g() is false, h builds the transport from settings, and any
            // exception from it is wrapped in tW.
            if (!connection.g())
            {
                try
                {
                    connection.E = h(settings);
                }
                catch (Exception ex)
                {
                    throw new tW("HiveDataContext", ex.Message, ex);
                }
            }

            if (connection.E == null)
            {
                throw new tW("HiveDataContext", "The transport could not be created.");
            }
            try
            {
                if (!connection.E.aY())
                {
                    connection.E.aV();
                }
                // A new client is created on every call, so a reconnect after a transport change
                // never reuses the previous client.
                connection.Q = new CFh.Gn((hNN)(new hNY(connection.E, true, true)), dsc);
                connection.B = settings.t;
                TOpenSessionReq hiveSessionOpenRequest = new TOpenSessionReq(ToProtocolVersion(connection.B));

                // When an ImpersonationProxyUser entry is given and the jF.bJ check on the fixed
                // product name passes, it is sent in the session configuration as
                // hive.server2.proxy.user.
                var proxyUser = dsc.dJ("ImpersonationProxyUser");
                if (!jF.oI(proxyUser) && jF.bJ("ApacheHive", "hive", true))
                {
                    hiveSessionOpenRequest.x(new Dictionary<string, string>());
                    hiveSessionOpenRequest.D().Add("hive.server2.proxy.user", proxyUser);
                }

                var lockObject = connection.iR();
                TOpenSessionResp openResp = null;
                lock (lockObject)
                {
                    openResp = connection.Q.KH(hiveSessionOpenRequest);
                }
                n(openResp.Q(), settings);
                connection.V = openResp.s();
                Log(settings.U, settings.drg, 2, "Opened Session.");
            }
            catch (hYG)
            {
                // A handshake failure (hYG) is reported as a configuration problem with AuthScheme
                // or TransportMode, without the inner exception.
                throw new tW("CoreException", "Protocol handshake failed, make sure the AuthScheme and TransportMode have been configured.");
            }
            catch (Exception ex)
            {
                throw new tW("HiveDataContext", ex.Message, ex);
            }
        }

        /// <summary>
        /// Asks the server for its DBMS name and version. A name containing "spark" in any case
        /// sets connection.O to 1, otherwise 0. The version is stored in eak and passed to dsc
        /// under "_serverversion". Returns true only when a new protocol version was chosen.
        /// </summary>
        private bool DetectServer(ChR connection, COe settings)
        {
            bool retVal = false;
            try
            {
                var lockObject = connection.iR();
                TGetInfoResp respServerProdName = null;
                lock (lockObject)
                {
                    respServerProdName = connection.Q.Ka(new TGetInfoReq(connection.V, CFI.CLI_DBMS_NAME));
                }
                n(respServerProdName.n(), settings);
                string serverProdName = respServerProdName.j().n();
                if (serverProdName.ToLower().Contains("spark"))
                {
                    connection.O = 1;
                    Log(settings.U, settings.drg, 2, "Server Type: Spark (" + serverProdName + ")");
                }
                else
                {
                    connection.O = 0;
                    Log(settings.U, settings.drg, 2, "Server Type: Hive (" + serverProdName + ")");
                }

                TGetInfoResp respServerVer = null;
                lock (lockObject)
                {
                    respServerVer = connection.Q.Ka(new TGetInfoReq(connection.V, CFI.CLI_DBMS_VER));
                }
                n(respServerVer.n(), settings);
                connection.eak = respServerVer.j().n();
                Log(settings.U, settings.drg, 2, "Server Version: " + connection.eak);
                // A version is chosen only when K.t is 0, which happens when the ProtocolVersion
                // entry is 1 because LoadSettings subtracts one. "0.11…" gives 1, "0.12…" gives 2,
                // and anything comparing at or above "0.13" gives 6. A version such as "0.10"
                // changes nothing and returns false.
                if (K.t == 0)
                {
                    if (connection.eak.StartsWith("0.11"))
                    {
                        K.t = 1;
                        retVal = true;
                    }
                    else if (connection.eak.StartsWith("0.12"))
                    {
                        K.t = 2;
                        retVal = true;
                    }
                    else if (connection.eak.CompareTo("0.13") >= 0)
                    {
                        K.t = 6;
                        retVal = true;
                    }
                }
                dsc.JZ("_serverversion", connection.eak);
                // Servers below "0.14" by string comparison switch on the INSERT…SELECT form
                // (settings.W). BatchWriter and BuildValuesClause then emit SELECT STACK instead
                // of VALUES.
                if (connection.eak.CompareTo("0.14") < 0)
                {
                    settings.W = true;
                }
            }
            catch (Exception ex)
            {
                throw new tW("HiveDataContext", jF.na(ex), ex);
            }
            return retVal;
        }

        /// <summary>
        /// Substitutes the parameter values into the statement's SQL text with CFB.x and reparses
        /// it with OZW.y. With no parameters, the same statement object is returned.
        /// </summary>
        private OZW ApplyParameters(OZW statement, FhU parameters)
        {
            if (parameters != null && parameters.B() > 0)
            {
                string sql = statement.F();
                sql = CFB.x(sql, parameters);
                statement = OZW.y(sql);
            }
            return statement;
        }

        /// <summary>
        /// Runs a parsed SELECT. Unless dsa or dsb is set, ColumnAliasResolver first rewrites
        /// references to selected columns. g then rebuilds the select list, the parameters are
        /// applied, and j runs the text asynchronously, with the builder's column map handed to the
        /// reader.
        /// </summary>
        private PY ExecuteSelect(ChR connection, COe settings, OZW statement, FhU parameters, COY builder)
        {
            if (!dsa && !dsb)
            {
                ColumnAliasResolver resolver = new ColumnAliasResolver();
                resolver.Wl(statement);
            }
            statement = g(statement, (OLF)builder);
            statement = ApplyParameters(statement, parameters);
            return j(connection, statement, settings, builder.e());
        }

        /// <summary>
        /// Rewrites the select list before SQL is generated. Items are replaced inside the query's
        /// own list, which the builder then renders; the text is reparsed with OZW.p.
        /// </summary>
        protected internal static OZW g(OZW statement, OLF builder)
        {
            OZA query = statement.I();
            OLd<OYZ> columns = query.bX();
            for (int index = 0; index < columns.B(); index++)
            {
                OYZ item = columns.Q(index);
                if (item is OLB)
                {
                    // A count_distinct call becomes a count call whose single argument is a
                    // distinct call over the original arguments.
                    if (jF.on("count_distinct", item.C()))
                    {
                        OLB distinct = new OLB("distinct", ((OLB)item).D());
                        var arguments = new OLd<OYx>();
                        arguments.Add(distinct);
                        OLB count = new OLB("count", arguments);
                        columns.j(index, count);
                    }
                    else if (FBG.iq(item.C()))
                    {
                        // A function that FBG.iq accepts is rebuilt as an OLB with the same name,
                        // alias and arguments, plus a true flag.
                        OLB function = new OLB(item.C(), item.L(), ((OLB)item).D(), true, null);
                        columns.j(index, function);
                    }
                }
            }

            builder.D(query);
            builder.m(columns);
            builder.h(query.bb());
            builder.o(query.tW());
            var result = OZW.p(builder.s(), null);
            return result;
        }

        /// <summary>
        /// Synchronous execution: the statement runs without the async flag or a timeout, and y
        /// returns as soon as a handle exists.
        /// </summary>
        protected internal virtual PY F(ChR connection, COe settings, string sql)
        {
            PY results = y(connection, settings, sql, false);
            return results;
        }

        /// <summary>
        /// Runs SQL text and returns a reader. Statements without a result set have their operation
        /// closed and return an empty OtM reader. Otherwise the result metadata is fetched and
        /// wrapped in Chs or ChW, depending on the protocol version.
        /// </summary>
        protected internal virtual PY y(ChR connection, COe settings, string sql, bool asyncMode)
        {
            lock (connection)
            {
                TOperationHandle operationHandle = null;
                var lockObject = connection.iR();
                try
                {
                    Log(settings.U, settings.drg, 2, "Executing Query: " + sql);
                    // Async mode sets w(true) on the request and polls status until FINISHED. It
                    // fails on CANCELED, ERROR or CLOSED, or once the deadline has passed.
                    if (asyncMode)
                    {
                        // settings.y is AsyncQueryTimeout multiplied by 1000 in LoadSettings, and
                        // a value of 0 or less sets no deadline. For example, a start of 1000000
                        // from htM.T() with y at 300000 gives a deadline of 1300000.
                        long timeout = 0;
                        long before = htM.T();
                        if (settings.y > 0)
                        {
                            timeout = before + settings.y;
                        }

                        TExecuteStatementReq req = new TExecuteStatementReq(connection.V, sql);
                        req.w(true);
                        TExecuteStatementResp resp = null;
                        lock (lockObject)
                        {
                            resp = connection.Q.Ki(req);
                        }
                        n(resp.n(), settings);
                        operationHandle = resp.B();

                        TGetOperationStatusReq statusReq = new TGetOperationStatusReq(operationHandle);
                        TGetOperationStatusResp statusResp = null;
                        lock (lockObject)
                        {
                            statusResp = connection.Q.al(new TGetOperationStatusReq(operationHandle));
                        }
                        n(statusResp.r(), settings);
                        while (statusResp.p() != CFt.FINISHED_STATE)
                        {
                            if (statusResp.p() == CFt.CANCELED_STATE || statusResp.p() == CFt.ERROR_STATE || statusResp.p() == CFt.CLOSED_STATE)
                            {
                                lock (lockObject)
                                {
                                    statusResp = connection.Q.al(statusReq);
                                }
                                // The handle is cleared before throwing, so CleanupOperation
                                // neither cancels nor closes it; with a null handle it only
                                // reconnects for an hLC error.
                                operationHandle = null;
                                throw new tW("HiveDataContext", "Error performing operation: " + statusResp.g());
                            }
                            if (timeout > 0 && htM.T() > timeout)
                            {
                                lock (lockObject)
                                {
                                    connection.Q.aU(new TCloseOperationReq(operationHandle));
                                }
                                operationHandle = null;
                                throw new tW("HiveDataContext", "Performing operation timeout");
                            }
                            lock (lockObject)
                            {
                                statusResp = connection.Q.al(statusReq);
                            }
                            n(statusResp.r(), settings);
                        }
                        // As in Ml, a false result means "no result set". The operation is closed
                        // and an empty reader returned instead of fetching metadata.
                        if (dsa ? !operationHandle.x() : !statusResp.w())
                        {
                            lock (lockObject)
                            {
                                connection.Q.aU(new TCloseOperationReq(operationHandle));
                            }
                            Log(settings.U, settings.drg, 2, "Executed Query (Empty ResultSet): " + sql);
                            return new OtM(connection.W, null).e().j();
                        }
                    }
                    else
                    {
                        TExecuteStatementResp resp = null;
                        lock (lockObject)
                        {
                            resp = connection.Q.Ki(new TExecuteStatementReq(connection.V, sql));
                        }
                        n(resp.n(), settings);
                        operationHandle = resp.B();

                        // In synchronous mode only the handle's x() is checked, and no status
                        // polling takes place.
                        if (!operationHandle.x())
                        {
                            lock (lockObject)
                            {
                                connection.Q.aU(new TCloseOperationReq(operationHandle));
                            }
                            Log(settings.U, settings.drg, 2, "Executed Query (Empty ResultSet): " + sql);
                            return new OtM(connection.W, null).e().j();
                        }
                    }
                    TGetResultSetMetadataResp metadataResp = null;
                    lock (lockObject)
                    {
                        metadataResp = connection.Q.af(new TGetResultSetMetadataReq(operationHandle));
                    }
                    n(metadataResp.v(), settings);
                    Log(settings.U, settings.drg, 2, "Executed Query: " + sql);

                    // Below protocol version 5 the Chs reader is used, otherwise ChW. Both get the
                    // page size K.drc and the queue size K.n.
                    if (connection.B < 5)
                    {
                        return new Chs(null, metadataResp.o(), operationHandle, connection, K.drc, K.n, null, (sV)(object)k.W);
                    }
                    return new ChW(null, metadataResp.o(), operationHandle, connection, K.drc, K.n, null, (sV)(object)k.W);
                }
                catch (Exception ex)
                {
                    CleanupOperation(operationHandle, connection, settings, ex);
                    throw new tW("HiveDataContext", jF.na(ex), ex);
                }
            }
        }

        /// <summary>
        /// Like y's async path, but always asynchronous and used for generated SELECTs. The parsed
        /// statement and columnMap go to the reader along with the handle.
        /// </summary>
        protected internal PY j(ChR connection, OZW statement, COe settings, ChM columnMap)
        {
            lock (connection)
            {
                TOperationHandle operationHandle = null;
                var lockObject = connection.iR();
                try
                {
                    Log(settings.U, settings.drg, 2, "Executing Query: " + statement.F());

                    long timeout = 0;
                    long before = htM.T();
                    // The deadline comes from K.y (AsyncQueryTimeout in milliseconds), and a value
                    // of 0 or less means there is no deadline.
                    if (K.y > 0)
                    {
                        timeout = before + K.y;
                    }

                    TExecuteStatementReq req = new TExecuteStatementReq(connection.V, statement.F());
                    req.w(true);
                    TExecuteStatementResp resp = null;
                    lock (lockObject)
                    {
                        resp = connection.Q.Ki(req);
                    }
                    n(resp.n(), settings);
                    operationHandle = resp.B();

                    TGetOperationStatusReq statusReq = new TGetOperationStatusReq(operationHandle);
                    TGetOperationStatusResp statusResp = null;
                    lock (lockObject)
                    {
                        statusResp = connection.Q.al(new TGetOperationStatusReq(operationHandle));
                    }
                    n(statusResp.r(), settings);
                    while (statusResp.p() != CFt.FINISHED_STATE)
                    {
                        if (statusResp.p() == CFt.CANCELED_STATE || statusResp.p() == CFt.ERROR_STATE || statusResp.p() == CFt.CLOSED_STATE)
                        {
                            lock (lockObject)
                            {
                                connection.Q.aU(new TCloseOperationReq(operationHandle));
                            }
                            operationHandle = null;
                            throw new tW("HiveDataContext", "Error performing operation: " + statusResp.g());
                        }
                        if (timeout > 0 && htM.T() > timeout)
                        {
                            lock (lockObject)
                            {
                                statusResp = connection.Q.al(statusReq);
                            }
                            operationHandle = null;
                            throw new tW("HiveDataContext", "Performing operation timeout");
                        }
                        lock (lockObject)
                        {
                            statusResp = connection.Q.al(statusReq);
                        }
                        n(statusResp.r(), settings);
                    }
                    // The empty-result reader gets its columns from GetColumnsFromContext; because
                    // a null table is passed, that column list is empty.
                    if (dsa ? !operationHandle.x() : !statusResp.w())
                    {
                        lock (lockObject)
                        {
                            statusResp = connection.Q.al(statusReq);
                        }
                        Log(settings.U, settings.drg, 2, "Executed Query (Empty ResultSet):" + statement.F());
                        return new OtM(connection.W, null).r(GetColumnsFromContext(connection.W, null), new htN<hts>()).j();
                    }
                    TGetResultSetMetadataResp metadataResp = null;
                    lock (lockObject)
                    {
                        metadataResp = connection.Q.af(new TGetResultSetMetadataReq(operationHandle));
                    }
                    n(metadataResp.v(), settings);
                    Log(settings.U, settings.drg, 2, "Executed Query: " + statement.F());

                    // These readers get settings.drc and connection.W from the arguments, while
                    // K.n comes from the field.
                    if (connection.B < 5)
                    {
                        return new Chs(statement, metadataResp.o(), operationHandle, connection, settings.drc, K.n, columnMap, (sV)(object)connection.W);
                    }
                    return new ChW(statement, metadataResp.o(), operationHandle, connection, settings.drc, K.n, columnMap, (sV)(object)connection.W);
                }
                catch (Exception ex)
                {
                    CleanupOperation(operationHandle, connection, settings, ex);
                    throw new tW("HiveDataContext", jF.na(ex), ex);
                }
            }
        }

        /// <summary>
        /// Copies every connection entry into K, and it runs again on each JY and on each Jt that
        /// has no open connection. The credential check depends on order: AuthScheme is read before
        /// "anonymous" is filled in for user and password.
        /// </summary>
        private void LoadSettings()
        {
            K.o = jF.oG(dsc.dJ("TransportMode"), "BINARY").ToUpper();
            K.C = jF.oG(dsc.dJ("server"), "localhost");
            K.I = jF.oX(dsc.dJ("port"), 10000);
            K.x = jF.oG(dsc.dJ("HTTPPath"), "cliservice");

            K.K = dsc.dJ("user");
            K.R = dsc.dJ("password");
            K.L = dsc.dJ("database");
            K.U = dsc.dJ("_userconnection");
            K.drc = jF.oX(dsc.dJ("PageSize"), 10000);
            K.dqx = jF.oc(dsc.dJ("UseSSL"), false);
            K.dqy = jF.oc(dsc.dJ(""), false);
            K.W = jF.oc(dsc.dJ("UseInsertSelectSyntax"), false);
            K.F = dsc.dJ("FailoverHosts");
            K.dqz = jF.oG(dsc.dJ("AuthScheme"), "PLAIN");
            // ProtocolVersion is stored minus one. An entry of 1 gives 0, which lets DetectServer
            // choose the version.
            K.t = jF.oX(dsc.dJ("ProtocolVersion"), 1) - 1;

            // Unless the scheme matches NOSASL, a missing user and a missing password (both
            // reported empty by jF.oI) are both replaced with "anonymous". A missing password
            // alone is left for h to reject.
            if (!jF.on(K.dqz, "NOSASL"))
            {
                if (jF.oI(K.K) && jF.oI(K.R))
                {
                    K.K = "anonymous";
                    K.R = "anonymous";
                }
            }

            K.n = jF.oX(dsc.dJ("ResultQueueSize"), 5);
            K.drf = dsc.dJ("Logfile");
            // The event sink is stored only when jF.oI reports no Logfile entry; otherwise K.drg
            // stays as it was.
            if (jF.oI(K.drf))
            {
                K.drg = dsc.dW();
            }

            K.G = jF.oG(dsc.dJ("DescribeCommand"), "DESCRIBE");
            K.dri = jF.oc(dsc.dJ("DetectView"), true);
            K.M = jF.oc(dsc.dJ("EnablePrimaryKeys"), true);
            K.dro = jF.oX(dsc.dJ("MaxSQLLength"), 4194304);
            // The timeout entry is multiplied by 1000, so 300 becomes 300000, the value y and j
            // add to the start time.
            K.y = jF.oX(dsc.dJ("AsyncQueryTimeout"), 300) * 1000;
            K.q = jF.oc(dsc.dJ("SupportNativeDataType"), false);

            //ssh
            K.drq = jF.oc(dsc.dJ("UseSSH"), false);
            K.D = dsc.dJ("SSHAuthMode");
            K.drs = dsc.dJ("SSHUser");
            K.e = dsc.dJ("SSHPassword");
            K.P = dsc.dJ("SSHServer");
            K.S = dsc.dJ("SSHPort");
            K.B = dsc.dJ("SSHServerFingerPrint");
            K.A = dsc.dJ("SSHClientCert");
            K.drt = dsc.dJ("SSHClientCertType");
            K.drx = dsc.dJ("SSHClientCertSubject");
            K.J = dsc.dJ("SSHClientCertPassword");
        }

        /// <summary>
        /// Builds the transport from K. HTTP mode gives a ChA client on BuildHttpUrl, with the auth
        /// scheme, user and password in its config. Other modes choose an SSH-configured ChZ, an
        /// SSL CCB or a plain ChL, and then wrap the result according to AuthScheme.
        /// </summary>
        protected internal hYe h(COe settings)
        {
            hYe protocol = null;
            var portocolString = settings.o;
            var authScheme = settings.dqz;
            // K.o was upper-cased by LoadSettings, so a TransportMode of "http" also takes this
            // branch.
            if (portocolString.Equals("HTTP"))
            {
                hIe httpConfig = new hIe(new hCC("thrift"), true);
                httpConfig.Ui("authscheme", settings.dqz);
                httpConfig.Ui("user", settings.K);
                httpConfig.Ui("password", settings.R);
                httpConfig.Ui("usehttpkeepalive", "true");
                if (dsc is YN)
                    httpConfig.Ui("connectionpoolkey", ((YN)(object)dsc).j());

                NB.B(httpConfig, dsc);
                protocol = new ChA(BuildHttpUrl(settings), httpConfig, dsc);
            }
            else
            {
                hYe transport = null;
                // UseSSH takes priority over UseSSL; in the SSH branch the SSL entries are passed
                // into the SSH config instead of choosing CCB.
                if (settings.drq)
                {
                    hIe sshConfig = new hIe(new hCC("thrift"), true);
                    NB.B(sshConfig, dsc);
                    sshConfig.UN("SSHAuthMode", settings.D);
                    sshConfig.UN("SSHUser", settings.drs);
                    sshConfig.UN("SSHPassword", settings.e);
                    sshConfig.UN("SSHServer", settings.P);
                    sshConfig.UN("SSHPort", settings.S);
                    sshConfig.UN("SSHServerFingerPrint", settings.B);
                    sshConfig.UN("SSHClientCert", settings.A);
                    sshConfig.UN("SSHClientCertType", settings.drt);
                    sshConfig.UN("SSHClientCertSubject", settings.drx);
                    sshConfig.UN("SSHClientCertPassword", settings.J);

                    sshConfig.UN("UseSSL", jF.tR(settings.dqx));
                    sshConfig.UN("SSLClientCert", dsc.dJ("SSLClientCert"));
                    sshConfig.UN("SSLClientCertSubject", dsc.dJ("SSLClientCertSubject"));
                    sshConfig.UN("SSLClientCertPassword", dsc.dJ("SSLClientCertPassword"));
                    sshConfig.UN("SSLClientCertType", dsc.dJ("SSLClientCertType"));

                    transport = new ChZ(settings.C, settings.I, sshConfig, dsc.dW());
                    if (dsc is FY)
                        ((ChZ)(object)transport).C((FY)(object)dsc);
                }
                else if (settings.dqx)
                {
                    CCt httpOpts = new CCt(settings.C, settings.I);
                    httpOpts.L(dsc);
                    hIe sslOpts = new hIe(new hCC("thrift"), true);
                    NB.B(sslOpts, dsc);
                    transport = new CCB(settings.C, settings.I, sslOpts, dsc.dW(), httpOpts);
                    if (dsc is FY)
                        ((CCB)(object)transport).e((FY)(object)dsc);
                }
                else
                {
                    hIe conf = new hIe(new hCC("thrift"), true);
                    NB.B(conf, dsc);
                    transport = new ChL(settings.C, settings.I, conf, dsc.dW());
                    if (dsc is FY)
                        ((ChL)(object)transport).n((FY)(object)dsc);
                }
                // Each scheme name is compared with hdP.I. NOSASL uses the bare transport. A
                // scheme matching none of the names leaves protocol null, which T reports as "The
                // transport could not be created."
                if (hdP.I(authScheme, "NOSASL") == 0)
                {
                    protocol = transport;
                }
                else if (hdP.I(authScheme, "ANONYMOUS") == 0)
                {
                    protocol = new ChN(transport, new ChO(settings.K, settings.R));
                }
                else if (hdP.I(authScheme, "PLAIN") == 0 || hdP.I(authScheme, "LDAP") == 0)
                {
                    // This check sees values after LoadSettings has filled in defaults. User u1
                    // with no password throws, while no user and no password were already set to
                    // "anonymous" and pass.
                    if (jF.oI(settings.K) || jF.oI(settings.R))
                    {
                        throw new tW("CoreException", "The User/Password is required with PLAIN/LDAP authentication method.");
                    }
                    protocol = new ChN(transport, new ChO(settings.K, settings.R));
                }
                else if (hdP.I(authScheme, "KERBEROS") == 0)
                {
                    // KERBEROS wraps the transport in ChN with ChB options and applies the saslQop
                    // entry, which jF.oG reads with "auth" as its second argument.
                    var saslqop = jF.oG(dsc.dJ("saslQop"), "auth");
                    ChB kerOpts = new ChB(dsc);
                    kerOpts.aR(true);

                    protocol = new ChN(transport, kerOpts);
                    ((ChN)(object)protocol).D(saslqop);
                }
            }
            return protocol;
        }

        /// <summary>
        /// Reads the child nodes under "/&lt;namespace&gt;" from the discovery service and turns
        /// each one into host:port. The results are joined with a trailing comma, for example
        /// "h1:10000,h2:10001,". A TimeoutException becomes a plain Exception, and the client is
        /// disposed in every case.
        /// </summary>
        private string DiscoverServers(string hosts, string zooKeeperNamespace, int timeout)
        {
            hxI zk = null;
            var sb = new StringBuilder();
            try
            {
                string connStr = null;
                COt watcher = new COt();
                zk = new hxI(hosts, new TimeSpan(0, 0, 0, 0, timeout), watcher, new COd(dsc.dW()));
                watcher.A(new TimeSpan(0, 0, 0, 0, timeout));

                //get each server under hiveserver2 node in zookeeper
                var children = zk.XJ("/" + zooKeeperNamespace, false);
                foreach (var server in children)
                {
                    var serverAddress = new StringBuilder();
                    LogEvent(dsc, 3, "ZooKeeper Hive Server: " + server);
                    // A node name is a ";"-separated list of key=value parts; for example,
                    // "serverUri=h1:10000;sequence=1" yields "h1:10000". Only a serverUri value
                    // with exactly one ":" is used.
                    var parts = server.Split(';');
                    foreach (var part in parts)
                    {
                        var strings = part.Split('=');
                        if (strings != null && strings.Length == 2 && jF.on("serverUri", strings[0]))
                        {
                            var addr = strings[1].Split(':');
                            if (addr != null && addr.Length == 2)
                            {
                                serverAddress.Append(addr[0]).Append(":").Append(addr[1]);
                            }
                        }
                    }
                    // When the name yields no address, the node's data is fetched and parsed by
                    // ParseZooKeeperData. A node whose data gives no host and port is skipped.
                    if (serverAddress.Length == 0)
                    {
                        // try old way
                        var stat = zk.Xc("/" + zooKeeperNamespace + "/" + server, true);
                        if (stat != null)
                        {
                            var data = zk.dU("/" + zooKeeperNamespace + "/" + server, null, null);
                            LogEvent(dsc, 3, "ZooKeeper Hive Data: " + jF.ng(data));
                            connStr = ParseZooKeeperData(jF.ng(data));
                            if (!jF.oI(connStr))
                            {
                                sb.Append(connStr).Append(",");
                                LogEvent(dsc, 1, "ZooKeeper Hive Connection String Details: " + connStr);
                            }
                        }
                    }
                    else
                    {
                        sb.Append(serverAddress).Append(",");
                    }
                }
            }
            catch (TimeoutException)
            {
                throw new Exception("Timeout: Failed to connect to ZooKeeper.");
            }
            finally
            {
                if (zk != null)
                {
                    zk.Dispose();
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Lowercases the whole text, splits it on ";", and splits each pair on "=" with hdP.B,
        /// skipping pairs that do not give two parts. For example,
        /// "hive.server2.thrift.bind.host=H1;hive.server2.thrift.port=10000" gives "h1:10000". The
        /// result is null unless both host and port are found.
        /// </summary>
        private string ParseZooKeeperData(string data)
        {
            string hostname = null, port = null;
            string lwr = data.ToLower();
            foreach (var pair in lwr.Split(';'))
            {
                string key = "", value = "";
                var keyvalue = hdP.B(pair, "=");
                if (keyvalue != null && keyvalue.Length == 2)
                {
                    key = keyvalue[0].ToLower();
                    value = keyvalue[1];
                }
                else
                {
                    continue;
                }
                if (key.Equals("hive.server2.thrift.bind.host"))
                {
                    hostname = value;
                }
                else if (key.Equals("hive.server2.thrift.port"))
                {
                    port = value;
                }
            }
            string retVal = null;
            if (!jF.oI(hostname) && !jF.oI(port))
            {
                retVal = hostname + ":" + port;
            }
            return retVal;
        }

        /// <summary>
        /// Rewrites the server and port entries as parallel comma-separated lists, then reloads K.C
        /// and K.I from them. When jF.oI(servers) is true, nothing changes.
        /// </summary>
        private void SetServers(string servers, bool includeConfigured)
        {
            if (!jF.oI(servers))
            {
                hdR host = new hdR(), port = new hdR();

                var addrs = jF.bF(servers, true, ",");
                // With includeConfigured, the current host and port come first. For example, K.C
                // "h0", K.I 10000 and servers "h1:10001,h2:10002" give server "h0,h1,h2" and port
                // "10000,10001,10002".
                if (addrs.Length > 0 && includeConfigured)
                {
                    host.GM(K.C).GM(",");
                    port.GM(K.I).GM(",");
                }
                for (int index = 0; index < addrs.Length; index++)
                {
                    var addr = jF.bF(addrs[index], true, ":");
                    // An entry that does not split into exactly host and port is left out of both
                    // lists.
                    if (addr.Length == 2)
                    {
                        host.GM(addr[0]);
                        port.GM(addr[1]);
                        if (index + 1 < addrs.Length)
                        {
                            host.GM(",");
                            port.GM(",");
                        }
                    }
                }
                dsc.JZ("server", host.ToString());
                dsc.JZ("port", port.ToString());

                K.C = dsc.dJ("server");
                K.I = jF.oX(dsc.dJ("port"), 10000);
            }
        }

        /// <summary>
        /// Flattens the column groups that the data context returns for a table into one array. A
        /// context that is not an sV, or a null table, gives an empty array.
        /// </summary>
        private FFt[] GetColumnsFromContext(RK context, OYN table)
        {
            FFt[] empty = new FFt[0];
            sV dataContext = null;
            if (context is sV)
            {
                dataContext = (sV)context;
            }
            if (dataContext == null || table == null)
            {
                return empty;
            }
            FMP<string, LK> columnGroups = dataContext.db(table);
            htx keys = columnGroups.u();
            var list = new OGI<FFt>();
            while (keys.HE())
            {
                LK group = columnGroups.u((string)keys.Hd());
                for (int index = 0; index < group.e(); index++)
                {
                    list.Add(group.D(index));
                }
            }

            var ret = new FFt[list.fU()];
            for (int index = 0; index < ret.Length; index++)
            {
                ret[index] = list.US(index);
            }
            return ret;
        }

        /// <summary>
        /// Builds a complete single-row INSERT text: the INSERT prefix, then the row's fields in
        /// the order of the table columns that NB.h returns.
        /// </summary>
        private string BuildValuesClause(OZW statement, FhU parameters)
        {
            hdR output = new hdR();
            AppendInsertPrefix(statement, K, output, k);
            FBO table = statement.B().bf();
            FFt[] columns = NB.h(dsc, table.e(), table.j(), table.u());
            if (parameters != null)
            {
                NB.F(statement, parameters, k.W.df());
            }
            COY builder = new COY(k);
            OLd<OYZ> fields = w(parameters, columns, statement.tW());
            string values = builder.r(fields);
            // With the INSERT…SELECT form (K.W), the row goes inside "( SELECT STACK (1, …)) AS
            // T", where 1 is the row count; otherwise it goes inside "( … )".
            if (K.W)
            {
                output.GM("( SELECT STACK (").GM("1").GM(", ").GM(values.ToString()).GM(")) AS T");
            }
            else
            {
                output.GM("(").GM(values).GM(")");
            }
            return output.ToString();
        }

        /// <summary>
        /// Appends one row's fields to a batch buffer. With K.W the fields are written bare as
        /// STACK arguments. Otherwise they are wrapped in parentheses, unless rawValues (the upload
        /// form) asks for bare values.
        /// </summary>
        private static void AppendValues(OZW statement, FFt[] columns, COY builder, FhU parameters,
            hdR output, COe settings, bool rawValues, FhM formatter)
        {
            if (parameters != null)
            {
                NB.F(statement, parameters, formatter);
            }
            OLd<OYZ> fields = w(parameters, columns, statement.tW());
            if (settings.W)
            {
                builder.C(fields, output);
            }
            else
            {
                if (!rawValues)
                {
                    output.GM("(");
                    builder.C(fields, output);
                    output.GM(")");
                }
                else
                {
                    builder.C(fields, output);
                }
            }
        }

        /// <summary>
        /// Appends one row's WHERE condition as " (&lt;condition&gt;) ", with the parameters
        /// substituted first. AddRow joins successive conditions with " OR ".
        /// </summary>
        private static void AppendDeleteCondition(OZW statement, COY builder, FhU parameters, hdR output, FhM formatter)
        {
            if (parameters != null)
            {
                NB.F(statement, parameters, formatter);
            }
            output.GM(" (");
            output.GM(builder.RL(statement.tt().bb()));
            output.GM(") ");
        }

        /// <summary>
        /// Writes the INSERT header for the statement's table using a COY builder with option
        /// D(true). It is followed by "SELECT T.* FROM " for the STACK form or "VALUES " otherwise.
        /// </summary>
        private static void AppendInsertPrefix(OZW statement, COe settings, hdR output, ChR connection)
        {
            COY builder = new COY(connection);
            OYU dialectOptions = COY.E.u();
            dialectOptions.D(true);
            builder.RN(dialectOptions);
            OYN table = statement.B();
            builder.D(new OxP(null));
            builder.RR(table.bf());

            output.GM(builder.s());
            if (settings.W)
            {
                output.GM("SELECT T.* FROM ");
            }
            else
            {
                output.GM("VALUES ");
            }
        }

        /// <summary>
        /// Writes the DELETE header for the statement's table followed by " WHERE ", ready for the
        /// OR-joined conditions built by AddRow.
        /// </summary>
        private static void AppendDeletePrefix(OZW statement, hdR output, ChR connection)
        {
            COY builder = new COY(connection);
            OYN table = statement.B();
            builder.D(new Oxh(null));
            builder.RR(table.bf());
            output.GM(builder.s());
            output.GM(" WHERE ");
        }

        /// <summary>
        /// Returns one field per table column, in table column order, so the values line up with
        /// the INSERT header. Values come from the INSERT's column list when it has one; otherwise
        /// from the parameters, by position, when their count equals the column count; otherwise
        /// from the VALUES rows, by position.
        /// </summary>
        protected internal static OLd<OYZ> w(FhU parameters, FFt[] columns, OxP insert)
        {
            OLd<OYZ> fields = new OLd<OYZ>();
            FMP<string, OYZ> valuesByName = new FMP<string, OYZ>();
            OLd<OYZ> insertColumns = insert.bX();

            // Names are matched after lower-casing, so a column listed as "ID" in the INSERT fills
            // the table column "id".
            if (insertColumns.B() == 0)
            {
                if (parameters != null && parameters.B() == columns.Length)
                {
                    for (int index = 0; index < columns.Length; index++)
                    {
                        FhW parameter = parameters.Q(index);
                        FFt column = columns[index];
                        valuesByName.T(column.D().ToLower(), new OxG(column.D(), new FBU(new FBW(parameter.j(), parameter.D(), null))));
                    }
                }
                else
                {
                    // Each VALUES row is written into the same map, so when there are several rows
                    // the last row's values are the ones kept.
                    if (insert.n().B() > 0)
                    {
                        OLd<OYx[]> valueRows = insert.n();
                        for (int row = 0; row < valueRows.B(); row++)
                        {
                            OYx[] values = valueRows.Q(row);
                            for (int index = 0; index < columns.Length; index++)
                            {
                                valuesByName.T(columns[index].D().ToLower(), new OxG(columns[index].D(), values[index]));
                            }
                        }
                    }
                }
            }
            else
            {
                // An item for which bG() is false has its value wrapped as a literal from
                // bO().bS(); otherwise the item itself is stored.
                for (int index = 0; index < insertColumns.B(); index++)
                {
                    OYZ item = insertColumns.Q(index);
                    string cname = item.C().ToLower();
                    if (!item.bG())
                    {
                        valuesByName.T(cname, new OxG(cname, new FBU(item.bO().bS())));
                    }
                    else
                    {
                        valuesByName.T(cname, item);
                    }
                }
            }

            // Table columns with no value get an explicit NULL. For example, table (a, b, c) with
            // INSERT (c, a) gives [a, NULL, c].
            for (int index = 0; index < columns.Length; index++)
            {
                string cname2 = columns[index].D().ToLower();
                if (valuesByName.ContainsKey(cname2))
                {
                    fields.Add(valuesByName.u(cname2));
                }
                else
                {
                    //add null columns
                    fields.Add(new OxG(columns[index].D(), new FBU(new FBW(FBQ.Null, "NULL"))));
                }
            }
            return fields;
        }

        /// <summary>
        /// Recognises a SELECT over the NativeQuery table and turns its first argument into the
        /// statement to run. Returns null for any other query, so JZ falls back to a plain Re.
        /// </summary>
        private static RA CreateNativeQueryRequest(RI context, Fhs query)
        {
            if (query.B() != null && query.B().I() != null)
            {
                OZA select = query.B().I();
                if (select.bf() != null && select.bf().z())
                {
                    FBO table = select.bf();
                    if (jF.on("NativeQuery", table.u()))
                    {
                        // Only SELECT * FROM NativeQuery(...) is accepted: a single select item
                        // that is FBR, and no filter, grouping, ordering or other clause. Anything
                        // else throws.
                        if (!(select.bX().B() == 1 && select.bX().Q(0) is FBR && select.bb() == null
                            && (select.tW() == null || select.tW().B() == 0) && (select.tM() == null || select.tM().B() == 0)
                            && (select.tq() == null || select.tq().B() == 0) && select.h() == null && select.F() == null))
                        {
                            throw xG.C("NativeQuery", "The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
                        }

                        OZW nativeStatement;
                        // An FBB argument supplies its text through v(). Any other argument is
                        // rendered with bS().XU("") and reparsed with OZW.y.
                        if (table.B().L().Q(0) is FBB)
                        {
                            nativeStatement = new OZW(((FBB)table.B().L().Q(0)).v());
                        }
                        else
                        {
                            string sql = table.B().L().Q(0).bS().XU("");
                            nativeStatement = OZW.y(sql);
                        }
                        Fhs nativeQuery = new Fhs(nativeStatement, query.n(), query.h(), query.I());
                        Re request = new Re(context, nativeQuery);
                        // The request is marked with dS(true), and MU checks EE() on the request
                        // when deciding whether to run raw SQL.
                        request.dS(true);
                        return request;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// With a handle, it cancels and then closes the operation, each in its own try so that a
        /// failed cancel still attempts the close. Errors from either call are discarded, and the
        /// caller rethrows the original error.
        /// </summary>
        private void CleanupOperation(TOperationHandle operationHandle, ChR connection, COe settings, Exception error)
        {
            if (operationHandle != null)
            {
                var lockObject = connection.iR();
                try
                {
                    lock (lockObject)
                    {
                        connection.Q.aP(new TCancelOperationReq(operationHandle));
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    lock (lockObject)
                    {
                        connection.Q.aU(new TCloseOperationReq(operationHandle));
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // Without a handle, an hLC error triggers a reconnect: the session is closed with
                // errors ignored, aS is called on the transport, and T opens a new session.
                if (error is hLC)
                {
                    try
                    {
                        Q(connection, settings);
                    }
                    catch (Exception)
                    {
                    }
                    connection.E.aS();
                    T(connection, settings);
                }
            }
        }

        /// <summary>
        /// Reads through every row and discards it, then releases the reader with Wa in finally,
        /// even if reading throws.
        /// </summary>
        private void DrainResults(PY results)
        {
            try
            {
                while (results.WK())
                {
                }
            }
            finally
            {
                if (results != null)
                {
                    results.Wa();
                }
            }
        }

        /// <summary>
        /// Converts a DATA_TYPE code into the code that GetDataType and the type mapper expect. For
        /// example, 4 gives 11, 12 and 2005 give 16, 93 gives 6, and any unlisted code gives -99.
        /// </summary>
        public static int v(int sqlType)
        {
            int c = 0;
            switch (sqlType)
            {
                case -3:
                case -2:
                    c = 1;
                    break;
                case 2004:
                    c = 1;
                    break;
                case -7:
                case 16:
                    c = 3;
                    break;
                case 91:
                    c = 5;
                    break;
                case 93:
                    c = 6;
                    break;
                case 2:
                case 3:
                    c = 7;
                    break;
                case 8:
                    c = 8;
                    break;
                case -6:
                    c = 14;
                    break;
                case 5:
                    c = 10;
                    break;
                case 4:
                    c = 11;
                    break;
                case -5:
                    c = 12;
                    break;
                case 6:
                    c = 15;
                    break;
                case 1:
                case 12:
                case 2005:
                    c = 16;
                    break;
                case 92:
                    c = 17;
                    break;
                case 2000:
                case 2002:
                case 2003:
                    c = 16;
                    break;
                default:
                    c = -99;
                    break;
            }
            return c;
        }
        /// <summary>
        /// Lowercases a fixed product name and tests it for a "spark" prefix; "apachehive" does not
        /// have that prefix.
        /// </summary>
        public static bool dsa = "ApacheHive".ToLower().StartsWith("spark");
        /// <summary>
        /// Applies the same test to the fixed name with a second prefix; ExecuteSelect skips
        /// ColumnAliasResolver when either flag is set.
        /// </summary>
        public static bool dsb = "ApacheHive".ToLower().StartsWith("databricks");

        /// <summary>
        /// One chunk of accumulated row text with its half-open row range {start, end}.
        /// </summary>
        internal sealed class PendingBatch
        {
            public hdR Values;
            public int[] Range;

            public PendingBatch(hdR values, int[] range)
            {
                Range = range;
                Values = values;
            }
        }

        /// <summary>
        /// Collects the rows of one statement into text chunks. A chunk is queued once its length
        /// passes MaxSQLLength (K.dro), so it can go over by up to one row. The class also handles
        /// the upload path: a temporary CSV file, the upload request, LOAD DATA, and removing both
        /// copies of the file.
        /// </summary>
        internal sealed class BatchWriter
        {
            private FFt[] _columns;
            private COY _sqlBuilder;
            private RI _context;
            private ChR _connection;
            private COe _settings;
            private OZW _statement;
            private hdR _values;
            private Queue<PendingBatch> _pending;
            private string _uploadFileName;
            private string _localFilePath;
            private string _remoteFilePath;
            private hdL _uploadFile;
            private bool _useUploadApi;
            /// <summary>
            /// First global row index of the chunk being built.
            /// </summary>
            private int _batchStart;
            /// <summary>
            /// One past the last row added, so Flush can queue a half-open range.
            /// </summary>
            private int _batchEnd;
            private bool _deleteMode = false;

            /// <summary>
            /// The builder gets the same D(true) option that AppendInsertPrefix sets, so row values
            /// and headers are generated with one configuration.
            /// </summary>
            public BatchWriter(OZW statement, RI context, COe settings, ChR connection, bool useUploadApi)
            {
                _statement = statement;
                _settings = settings;
                _context = context;
                _values = new hdR();
                _pending = new Queue<PendingBatch>();
                _connection = connection;
                _sqlBuilder = new COY(connection);
                OYU options = COY.E.u();
                options.D(true);
                _sqlBuilder.RN(options);
                _useUploadApi = useUploadApi;
            }

            public bool UsesInsertSelect()
            {
                return _settings.W;
            }

            /// <summary>
            /// Sends a mkdirs request to the file-store endpoint on host K.C for the user's
            /// shared_uploads folder, sending the stored password as the bearer token. Errors are
            /// only reported as an event.
            /// </summary>
            public void CreateUploadDirectory()
            {
                try
                {
                    hs request = new hs();
                    request.DX("testPoolKey");
                    request.Ij("1.1");
                    request.jY("https://" + _settings.C + "/api/2.0/dbfs/mkdirs");
                    request.Dj("Bearer " + _settings.R);
                    request.DP("application/json");
                    request.v("*/*");
                    request.j("Accept-Encoding", "gzip, deflate, br");
                    request.IN(_context.dW());
                    hC client = new hC(request, true);
                    client.w("{\"path\":\"/FileStore/shared_uploads/" + _settings.K + "\"}");
                    client.N();
                }
                catch (Exception)
                {
                    _context.dW().f(3, dW.WP, "Error to make upload dir", new object[0]);
                }
            }

            /// <summary>
            /// Names the file tempUploadFile&lt;htM.T()&gt;.csv and places it in the directory from
            /// jF.r(). The remote path uses the same name under the user's shared_uploads folder,
            /// and the local file is opened "rw".
            /// </summary>
            public void OpenUploadFile()
            {
                _uploadFileName = "tempUploadFile" + htM.T() + ".csv";
                _localFilePath = jF.n(jF.r(), _uploadFileName);
                _remoteFilePath = "/FileStore/shared_uploads/" + _settings.K + "/" + _uploadFileName;
                _uploadFile = new hdL(_localFilePath, "rw");
            }

            public void WriteLine(string text)
            {
                _uploadFile.n(jF.nQ(text));
            }

            public void CloseUploadFile()
            {
                _uploadFile.I();
            }

            /// <summary>
            /// Posts the remote path and the local file's contents to the put endpoint, retrying
            /// when a Gj is found in the exception or its chain of inner exceptions. Any other
            /// exception ends the loop and is thrown after it. Returns true when the request
            /// succeeds.
            /// </summary>
            public bool UploadFile()
            {
                hs request = new hs();
                request.DX("testPoolKey");
                request.Ij("1.1");
                request.jY("https://" + _settings.C + "/api/2.0/dbfs/put");
                request.Dj("Bearer " + _settings.R);
                request.v("*/*");
                request.IN(_context.dW());
                request.j("Accept-Encoding", "gzip, deflate, br");
                request.j("Connection", "keepalive");
                hC client = new hC(request, true);
                client.p("path", _remoteFilePath);
                client.A("contents", _localFilePath);

                Exception lastException = null;
                // The retry count allows that many attempts beyond the first. With a count of 3,
                // attempts 1 to 3 fail and retry, and the fourth failure aborts and throws.
                int retryDelay = Odh.o(_context);
                int retryTimes = Odh.m(_context);
                int attemptNum = 0;
                while (true)
                {
                    try
                    {
                        ++attemptNum;
                        client.g();
                        // Request success.
                        lastException = null;
                        break;
                    }
                    catch (tW ex)
                    {
                        // Find Gj in exception stack.
                        Gj curException = null;
                        if (ex is Gj)
                        {
                            curException = (Gj)ex;
                        }
                        else if (jF.db(ex, typeof(Gj)))
                        {
                            Exception tempException = ex.InnerException;
                            while (tempException != null)
                            {
                                if (tempException is Gj)
                                {
                                    curException = (Gj)tempException;
                                    break;
                                }

                                tempException = tempException.InnerException;
                            }
                        }

                        // A tW with no Gj anywhere in its chain is rethrown at once, without a
                        // retry.
                        if (curException == null)
                        {
                            throw;
                        }
                        else if (attemptNum > retryTimes)
                        {
                            // Abort
                            lastException = curException;
                            break;
                        }
                        else
                        {
                            // A positive delay reported by the Gj replaces the configured delay
                            // for this and later waits. Thread.Sleep reads the value in
                            // milliseconds.
                            if (curException.u() > 0)
                            {
                                retryDelay = curException.u();
                            }
                            if (_context.dW() != null)
                            {
                                tj eventProc = _context.dW();
                                eventProc.f(1, dW.WP, xd.WM("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { attemptNum, jF.na(curException) }), new object[0]);
                            }
                            System.Threading.Thread.Sleep(retryDelay);
                        }
                    }
                    catch (Exception ex)
                    {
                        lastException = ex;
                        break;
                    }
                }

                if (lastException != null)
                {
                    throw lastException;
                }
                return lastException == null;
            }

            /// <summary>
            /// Runs LOAD DATA LOCAL INPATH on the remote path, into the statement's table, without
            /// the async flag. The operation status is read once, and a failing status in either
            /// reply throws through n.
            /// </summary>
            public void LoadUploadedFile(ChR connection)
            {
                string sql = "LOAD DATA LOCAL INPATH 'dbfs:"
                + _remoteFilePath + "' INTO TABLE "
                + _statement.B().Q() + ";";

                var lockObject = connection.iR();
                TExecuteStatementReq req = new TExecuteStatementReq(connection.V, sql);
                TExecuteStatementResp resp = null;
                lock (lockObject)
                {
                    resp = connection.Q.Ki(req);
                }
                n(resp.n(), _settings);

                TGetOperationStatusResp statusResp = null;
                lock (lockObject)
                {
                    statusResp = connection.Q.al(new TGetOperationStatusReq(resp.B()));
                }
                n(statusResp.r(), _settings);
            }

            /// <summary>
            /// Deletes the remote file with recursive set to true. Errors are only reported as an
            /// event, so qc carries on to delete the local file.
            /// </summary>
            public void DeleteUploadedFile()
            {
                try
                {
                    hs request = new hs();
                    request.DX("testPoolKey");
                    request.Ij("1.1");
                    request.jY("https://" + _settings.C + "/api/2.0/dbfs/delete");
                    request.Dj("Bearer " + _settings.R);
                    request.DP("application/json");
                    request.v("*/*");
                    request.IN(_context.dW());
                    request.j("Accept-Encoding", "gzip, deflate, br");
                    hC client = new hC(request, true);
                    client.w("{\"path\":\"" + _remoteFilePath + "\",\"recursive\":true}");
                    client.N();
                }
                catch (Exception)
                {
                    _context.dW().f(3, dW.WP, "Error to delete upload file", new object[0]);
                }
            }

            public void DeleteLocalFile()
            {
                jF.tn(_localFilePath);
            }

            public OZW Statement()
            {
                return _statement;
            }

            /// <summary>
            /// Appends one row to the current chunk. The first call loads the table columns and
            /// fixes _batchStart. A chunk that has passed MaxSQLLength is queued before the row is
            /// added. For example, if rows 0 to 2 passed the limit, row 3 queues {0, 3} and starts
            /// the next chunk.
            /// </summary>
            public void AddRow(int row, FhU parameters)
            {
                _batchEnd = row + 1;
                if (_columns == null)
                {
                    _batchStart = row;
                    FBO table = _statement.B().bf();
                    _columns = NB.h(_context, table.e(), table.j(), table.u());
                }
                // The length test happens before this row is appended, so a chunk always holds at
                // least one row.
                if (_values.o() > _settings.dro)
                {
                    _pending.Enqueue(new PendingBatch(_values, new int[] { _batchStart, row }));
                    _batchStart = row;
                    _values = new hdR();
                }
                else if (_values.o() > 0)
                {
                    // The separator depends on the form: " OR " in delete mode, ", " for SQL
                    // values, and a newline only in the upload form (upload on, not deleting, not
                    // INSERT…SELECT).
                    if (!_useUploadApi || _deleteMode || _settings.W)
                    {
                        if (_deleteMode)
                            _values.GM(" OR ");
                        else
                            _values.GM(", ");
                    }
                    else
                        _values.GM("\n");
                }

                if (_deleteMode)
                {
                    AppendDeleteCondition(_statement, _sqlBuilder, parameters, _values, _connection.W.df());
                }
                else
                {
                    AppendValues(_statement, _columns, _sqlBuilder, parameters, _values, _settings, _useUploadApi, _connection.W.df());
                }
            }

            /// <summary>
            /// Queues the current chunk with range {_batchStart, _batchEnd}; rows 3 to 5 give {3,
            /// 6}. A new empty buffer follows, so calling it again queues an empty chunk.
            /// </summary>
            public void Flush(int row)
            {
                _pending.Enqueue(new PendingBatch(_values, new int[] { _batchStart, _batchEnd }));
                _values = new hdR();
            }

            public bool HasPending()
            {
                return _pending.Count > 0;
            }

            /// <summary>
            /// Writes the next queued chunk into output and returns its row range. In upload form
            /// (rawValues true) only the values are written. For SQL execution, a header chosen by
            /// _deleteMode comes first.
            /// </summary>
            public int[] DequeueStatement(hdR output, bool rawValues)
            {
                PendingBatch batch = _pending.Dequeue();
                int[] res = batch.Range;
                if (!rawValues)
                {
                    if (!_deleteMode)
                    {
                        AppendDeletePrefix(_statement, output, _connection);
                    }
                    else
                    {
                        AppendInsertPrefix(_statement, _settings, output, _connection);
                    }
                    // With the INSERT…SELECT form, the values become STACK arguments with the
                    // chunk's row count first; for example, range {3, 6} gives "( SELECT STACK (3,
                    // …)) AS T".
                    if (_settings.W)
                    {
                        output.GM("( SELECT STACK (")
                            .GM(batch.Range[1] - batch.Range[0])
                            .GM(", ")
                            .GM(batch.Values.ToString())
                            .GM(")) AS T");
                    }
                    else
                    {
                        output.GM(batch.Values.ToString());
                    }
                }
                else
                {
                    output.GM(batch.Values.ToString());
                }
                return res;
            }

            public void SetDeleteMode(bool deleteMode)
            {
                _deleteMode = deleteMode;
            }
        }

        /// <summary>
        /// Reads table columns from DESC output. PM loads them and returns how many there are, or 0
        /// on any failure. WP returns the c-th loaded column, so PM must run before WP.
        /// </summary>
        internal sealed class DescColumnReader : OBW
        {
            private ChR _connection;
            private COe _settings;
            private OBG _columns;
            private eP _typeMapper;
            private CON _owner;

            public DescColumnReader(ChR connection, COe settings, eP typeMapper, CON owner)
            {
                _connection = connection;
                _settings = settings;
                _typeMapper = typeMapper;
                _owner = owner;
            }

            /// <summary>
            /// A failing DESC query or row read is swallowed and reported as zero columns.
            /// </summary>
            protected internal override int PM(FBO a)
            {
                try
                {
                    _columns = LoadColumns(a);
                }
                catch (Exception)
                {
                    return 0;
                }
                return _columns.Pb();
            }

            /// <summary>
            /// Reads _columns as PM left it; its Pc method supplies the c-th entry.
            /// </summary>
            protected internal override OBG WP(FBO a, int c)
            {
                OBG columnInfo = _columns.Pc(c);
                return columnInfo;
            }

            /// <summary>
            /// Runs "DESC `schema`.`table`" through the owner's F; the schema part is left out when
            /// jF.oI reports it empty. Column 0 of each row is the name, column 1 the type and
            /// column 2 the comment.
            /// </summary>
            private OBG LoadColumns(FBO table)
            {
                var tblName = table.u();
                var schemName = table.j();
                hdR query = new hdR();
                query.GM("DESC ");
                if (!jF.oI(schemName))
                {
                    query.GM("`").GM(EscapeIdentifier(schemName)).GM("`.");
                }
                query.GM("`").GM(EscapeIdentifier(tblName)).GM("`");

                _columns = OBG.B(tblName);
                var colInfo = _owner.F(_connection, _settings, query.ToString());

                try
                {
                    while (colInfo.WK())
                    {
                        string name = (string)colInfo.JK(0, 16);
                        string type = (string)colInfo.JK(1, 16);
                        string comment = (string)colInfo.JK(2, 16);
                        // Reading stops at the partition marker, so partition columns that are
                        // listed again in that section are not added twice.
                        if (jF.on(name, "# Partition Information") || jF.on(name, "# Partitioning"))
                        {
                            break;
                        }

                        // Blank separator rows, with no name or no type, are skipped instead of
                        // ending the read.
                        if (jF.oI(name) || jF.oI(type))
                        {
                            continue;
                        }

                        OBG columnInfo = ChU.T(name, type, comment, table, _typeMapper);
                        // When the result of ChU.T reports F() false, the column is kept as a
                        // string-typed FFt (CCF.j("string")). The type text from columnInfo.j() is
                        // saved as displayDataType.
                        if (columnInfo.F())
                        {
                            _columns.F(columnInfo);
                        }
                        else
                        {
                            int dataType = CCF.j("string");
                            hdF attributes = null;
                            string displayType = columnInfo.j();
                            if (!jF.oI(displayType))
                            {
                                attributes = new hdF();
                                attributes.L("displayDataType", displayType);
                            }
                            OYA typeInfo = _typeMapper.D(dataType, null, null, null);
                            _columns.F(OBG.WP(name, new FFt(0, table.e(), table.j(), tblName, name, dataType, typeInfo.e, typeInfo.b, typeInfo.r, false, true, false, true, false, false, false, comment, null, attributes)));
                        }
                    }
                }
                finally
                {
                    if (colInfo != null)
                    {
                        colInfo.Wa();
                    }
                }
                return _columns;
            }
        }

        /// <summary>
        /// Rewriter used by ExecuteSelect. Each OZj whose target is an OxG column is rebuilt to
        /// point at the first matching item in the select list from ayd.bX(), keeping the other
        /// parts of the expression. Expressions with no match are returned unchanged.
        /// </summary>
        internal sealed class ColumnAliasResolver : PO
        {
            protected override OZj WE(OZj expression)
            {
                OLd<OYZ> columns = ayd.bX();
                OYx target = expression.A();
                if (target is OxG)
                {
                    int index = -1;
                    OxG column = (OxG)target;
                    for (int position = 0; position < columns.B(); position++)
                    {
                        string tableName = null;
                        FBO table = columns.Q(position).bR();
                        if (table != null)
                        {
                            tableName = table.u();
                        }
                        string columnName = columns.Q(position).C();
                        // Table and column names are both compared only when the select item has a
                        // table and the reference has bR(); otherwise the column name alone
                        // decides the match.
                        if (tableName != null && column.bR() != null)
                        {
                            if (jF.on(tableName, column.A()) && jF.on(columnName, column.C()))
                            {
                                index = position;
                            }
                        }
                        else
                        {
                            if (jF.on(columnName, column.C()))
                            {
                                index = position;
                            }
                        }
                        if (index != -1) break;
                    }

                    if (index != -1)
                    {
                        OZj result = new OZj(columns.Q(index), expression.L(), expression.Q(), expression.D());
                        return result;
                    }
                }
                return expression;
            }
        }
    }
}
