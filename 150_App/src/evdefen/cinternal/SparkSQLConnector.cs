/*
 * Connects to Spark SQL or Hive servers through the HiveServer2 Thrift CLI API and serves
 * metadata, queries and batched inserts over one shared connection. su loads the settings,
 * resolves the host list through ZooKeeper or the failover hosts, opens a session, and lets
 * DetectServer pick a protocol version before server configurations and the default database are
 * applied. The metadata methods (sW, j, i, Q) use either Thrift metadata requests or SHOW/DESCRIBE
 * statements, chosen by the static flag x and by settings, and they lock the connection around
 * each request. P turns a parsed statement into SQL and returns a reader through ExecuteSelect,
 * ExecuteQuery or ExecuteReader. Batched INSERT rows go through st into BulkInsertCommand objects,
 * sP runs them as size-limited statements, and sZ and Gc report the outcome of each row until sW
 * clears the batch.
 */
using System;
using System.Collections.Generic;
using System.Text;
using esp200F;

namespace evdefen.cinternal {
    /// <summary>
    /// Connector for Spark SQL / Hive servers reached through the Thrift CLI service.
    /// Provides metadata (schemas, tables, views, columns, keys), query execution and batched INSERT support.
    /// </summary>
    internal class SparkSQLConnector : hw, hY, OJ {
        /// <summary>
        /// The connection to the Thrift server.
        /// </summary>
        private wsb connection;

        /// <summary>
        /// Connection settings loaded from the connection string.
        /// </summary>
        private ConnectionParameters parameters;

        /// <summary>
        /// The provider context holding the configuration and diagnostics.
        /// </summary>
        private vb context;

        /// <summary>
        /// Number of rows added to the INSERT batch.
        /// </summary>
        private int dataCount;

        /// <summary>
        /// INSERT commands of the current batch.
        /// </summary>
        private Mpb<BulkInsertCommand> commands;

        /// <summary>
        /// Errors raised while executing the batch, with the row range each one affects.
        /// </summary>
        private JMC<System.Exception, int[]> exceptions;

        /// <summary>
        /// Only stores the context and default ConnectionParameters; settings are read later by
        /// LoadParameters, which su and se call, and the connection field stays null until su runs.
        /// </summary>
        public SparkSQLConnector(vb c) {
            context = c;
            this.parameters = new ConnectionParameters();
        }

        public bool sj() {
            bool result = false;
            return result;
        }

        public void sf(bool c) {
        }

        public void sN() {
        }

        public void sy() {
        }

        public void si() {
        }

        public int so() {
            int result = 0;
            return result;
        }

        public void sK(int c) {
        }

        public void sr() {
        }

        /// <summary>
        /// Returns the catalog list.
        /// </summary>
        public MQQ[] sd() {
            // Exactly one catalog is reported, the value context.Aj returns; the schema, table and
            // column readers substitute the same value when the server returns an empty catalog.
            string[] catalogs = new string[1];
            catalogs[0] = context.Aj();
            MQQ[] result = MQQ.T(catalogs);
            return result;
        }

        /// <summary>
        /// Returns the schemas.
        /// </summary>
        /// <param name="c">Catalog</param>
        /// <returns>Schema result set</returns>
        public MrL[] sW(string c) {
            Mpb<MrL> schemas = new Mpb<MrL>();
            MrL[] result;

            // Unless Yi.TI holds for the configured Database, the schema list is that single
            // database under the context.Aj catalog and the server is not queried, so the catalog
            // argument c is not used on this path.
            if (!Yi.TI(this.parameters.Database)) {
                schemas.Add(new MrL(context.Aj(), this.parameters.Database, null));
                result = schemas.v();
            } else {
                // SHOW DATABASES is used when the static flag x is set or when the
                // UseShowDatabasesQuery setting, passed to Yi.SR with false as second argument,
                // gives true; otherwise the Thrift GetSchemas request runs.
                bool useShowDatabases = Yi.SR(context.Ac("UseShowDatabasesQuery"), false);
                if (x || useShowDatabases) {
                    result = this.GetSchemasUsingShowDatabases();
                } else {
                    Log(connection.cyd, connection.G, 2, "Executing Query: GetSchemasReq");
                    vL reader = null;
                    // The lock serialises this request with ExecuteQuery, ExecuteReader and
                    // GetTablesFromServer, which lock the same connection object, so their
                    // requests do not interleave on the shared session.
                    lock (connection) {
                        TSessionHandle session = connection.U;
                        try {
                            TGetSchemasReq request = new TGetSchemasReq(session);
                            // The catalog filter is put on the request only when Yi.TI does not
                            // hold for c; otherwise the request carries just the session handle.
                            if (!Yi.TI(c))
                                request.a(c);

                            TGetSchemasResp response = connection.F.HB(request);
                            CheckStatus(response.X(), this.parameters);

                            TGetResultSetMetadataResp metadata = connection.F.Wt(new TGetResultSetMetadataReq(response.w()));
                            CheckStatus(response.X(), this.parameters);

                            // Asking for up to 2147483647 rows (int.MaxValue) fetches the whole
                            // schema list in one call, so the reader works on rows already in
                            // memory rather than paging.
                            TFetchResultsResp rows = connection.F.Wx(new TFetchResultsReq(response.w(), wvp.FETCH_NEXT, 2147483647L));
                            CheckStatus(response.X(), this.parameters);

                            // The protocol version stored in cyc by OpenSession chooses the reader
                            // class: below 5 it is wsv, 5 and above wsJ; the same split is used
                            // wherever a reader is built.
                            if (connection.cyc < 5)
                                reader = new wsv(metadata.p(), rows.D(), null, (FO)connection.cye);
                            else
                                reader = new wsJ(metadata.p(), rows.D(), null, (FO)connection.cye);

                            while (reader.tx()) {
                                string catalog = "";
                                // Column 0 is always read as the schema name, and column 1 as the
                                // catalog only when the row set has more than one column. The 16
                                // passed to GG is the code b() assigns to character types,
                                // matching the string cast.
                                if (reader.td() > 1)
                                    catalog = (string)reader.GG(1, 16);

                                // When Yi.TI holds for the catalog read from the row, the
                                // context.Aj value replaces it, so every returned schema carries a
                                // catalog.
                                if (Yi.TI(catalog))
                                    catalog = context.Aj();

                                schemas.Add(new MrL(catalog, (string)reader.GG(0, 16), null));
                            }

                            Log(connection.cyd, connection.G, 2, "Executed Query: GetSchemasReq");
                        } finally {
                            // The null check covers failures that happen before the reader is
                            // built; once built, it is closed even when the loop throws.
                            if (reader != null)
                                reader.to();
                        }
                    }
                    result = schemas.v();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the columns of a table.
        /// </summary>
        public MQr[] i(string c, string e, string f) {
            // UseDescTableQuery is read the same way as the other switches, through Yi.SR with
            // false as second argument.
            bool useDescTable = Yi.SR(context.Ac("UseDescTableQuery"), false);
            MQr[] columns;

            // The literal test evaluates the same way as the static field x; when it or
            // UseDescTableQuery holds, columns come from DESC through DescribeColumnReader,
            // otherwise from the Thrift GetColumns request with key lookups in
            // GetColumnsFromServer.
            if ("SparkSQL".ToLower().StartsWith("spark") || useDescTable) {
                // The three name parts form the table description that the reader's L call
                // resolves; the metadata object from GetMetadata supplies type specs for the
                // columns DESC reports.
                MvD table = new MvD(c, e, f);
                sO metadata = GetMetadata(connection);
                DescribeColumnReader reader = new DescribeColumnReader(connection, this.parameters, metadata);
                columns = reader.L(table);
            } else {
                columns = GetColumnsFromServer(c, e, f);
            }

            return columns;
        }

        public MQu[] d(string c, string e, string f, int l) {
            MQu[] result = new MQu[0];
            return result;
        }

        /// <summary>
        /// Returns tables and views, optionally restricted to the given table types.
        /// </summary>
        public MrD[] j(string c, string e, string f, string[] l) {
            Mpb<MrD> tables = new Mpb<MrD>();

            // A null type filter returns tables followed by views; otherwise only the types that
            // Yi.So finds in l are collected, so an array naming neither TABLE nor VIEW gives an
            // empty result.
            if (l == null) {
                AddTables(tables, this.GetTableObjects(c, e, f));
                AddTables(tables, this.GetViewObjects(c, e, f));
            } else {
                if (Yi.So(l, "TABLE"))
                    AddTables(tables, this.GetTableObjects(c, e, f));

                if (Yi.So(l, "VIEW"))
                    AddTables(tables, this.GetViewObjects(c, e, f));
            }

            MrD[] result = tables.v();
            return result;
        }

        public MrM[] Q(string c, string e, string f) {
            bool useDescTable = Yi.SR(context.Ac("UseDescTableQuery"), false);
            MrM[] result;

            // The same test as in i() decides the result: an empty array on that branch, and on
            // the other a delegation to LM.L with the connection's cye object cast to FO.
            if ("SparkSQL".ToLower().StartsWith("spark") || useDescTable) {
                result = new MrM[0];
            } else {
                result = LM.L((FO)connection.cye, c, e, f);
            }

            return result;
        }

        public Mrr[] H(string c, string e, string f) {
            Mrr[] result = new Mrr[0];
            return result;
        }

        public Mri[] W(string c, string e, string f) {
            Mri[] result = new Mri[0];
            return result;
        }

        public ib sP(MrE c) {
            // Wraps the command description in an iY bound to this context; nothing is sent to the
            // server until P runs it.
            ib command = new iY(context, c);
            return command;
        }

        public Mrv sB(ib c) {
            Mrv result = null;
            return result;
        }

        /// <summary>
        /// Open a reader which reads the resultset of a query.
        /// </summary>
        /// <param name="c">Query for execution</param>
        /// <param name="e">Values bound to the query</param>
        /// <param name="f">Fetch size</param>
        /// <returns>Reader of the resultset</returns>
        public vL P(ib c, MrF e, int f) {
            // Dispatch follows the parsed statement: when parsed.T() is present, a non-null
            // parsed.b() goes to ExecuteSelect, a non-null parsed.Cr() to the single-row INSERT,
            // and anything else is regenerated from T() alone; without T() the raw text runs as
            // is.
            MrE command = c.xZ();
            Mvh parsed = command.M();
            wAz builder = new wAz();
            // The builder gets the options object from wAz.F.I() before any SQL is generated;
            // ExecuteSelect later passes the builder's T() to ExecuteReader for the paged reader.
            builder.FQ(wAz.F.I());
            vL reader;

            if (parsed.T() != null) {
                if (parsed.b() != null) {
                    reader = ExecuteSelect(connection, this.parameters, parsed, e, builder);
                } else if (parsed.Cr() != null) {
                    // The INSERT path builds one statement for a single row through
                    // BuildInsertQuery and runs it with polling enabled, so AsyncQueryTimeout
                    // applies to it.
                    reader = ExecuteQuery(connection, this.parameters, BuildInsertQuery(parsed, e), true);
                } else {
                    // Values are merged only when the bound set's h() is above zero; ApplyValues
                    // then reparses the text, replacing parsed with a new object.
                    if (e.h() > 0) {
                        parsed = this.ApplyValues(parsed, e);
                    }

                    MYK from = parsed.T();
                    builder.v(from);
                    // Only the T() part is emitted by the builder, and the statement runs with
                    // polling enabled; all rows are fetched before the reader is returned.
                    reader = ExecuteQuery(connection, this.parameters, builder.D(), true);
                }
            } else {
                string tempCmd = parsed.p();
                // LM.R merges the bound values into the raw statement text before it is sent.
                tempCmd = LM.R(tempCmd, e);
                // This branch uses the synchronous ExecuteQuery form, so there is no status
                // polling and AsyncQueryTimeout does not apply.
                reader = ExecuteQuery(connection, this.parameters, tempCmd);
            }

            return reader;
        }

        /// <summary>
        /// Opens and closes a session on a new connection to check that the server can be reached.
        /// </summary>
        public void se() {
            // A separate wsb is used so the connection field of a live connector is left alone.
            // The Timeout setting goes through Yi.SF with 30 as second argument and is multiplied
            // by 1000, so a result of 30 becomes 30000.
            int timeout = Yi.SF(context.Ac("Timeout"), 30) * 1000;
            wsb testConnection = new wsb(this.parameters.ConnectionName, this.parameters.LogFile, timeout);
            testConnection.L(context);

            LoadParameters();

            // An existing session on the test connection is closed first and errors from that
            // close are ignored; the session is then opened and closed at once, so transport,
            // authentication or handshake failures reach the caller as exceptions.
            lock (testConnection) {
                if (testConnection.U != null) {
                    try {
                        CloseSession(testConnection, this.parameters);
                    } catch (System.Exception) {
                    }
                }
                OpenSession(testConnection, this.parameters);
                CloseSession(testConnection, this.parameters);
            }
        }

        /// <summary>
        /// Connect to Spark server.
        /// </summary>
        public void su() {
            // Timeout and ZooKeeperTimeout go through Yi.SF with 60 and 40 as second arguments and
            // are multiplied by 1000; DiscoverFromZooKeeper builds TimeSpan values from its
            // argument as milliseconds, so 40 becomes 40000 ms.
            int timeout = Yi.SF(context.Ac("Timeout"), 60) * 1000;
            int zooKeeperTimeout = Yi.SF(context.Ac("ZooKeeperTimeout"), 40) * 1000;

            // LoadParameters must run before the wsb is built, because ConnectionName and LogFile
            // passed to its constructor come from it.
            LoadParameters();

            connection = new wsb(this.parameters.ConnectionName, this.parameters.LogFile, timeout);
            connection.L(context);

            // Discovery runs once per context: after a lookup the _HasDiscoveryFromZooKeeper
            // setting is written as true, so later calls with ZooKeeper enabled skip both branches
            // and keep the server list already stored in the context.
            bool hasDiscovery = Yi.SR(context.Ac("_HasDiscoveryFromZooKeeper"), false);
            bool useZooKeeper = Yi.SR(context.Ac("UseZooKeeperDiscovery"), false);
            if (useZooKeeper && !hasDiscovery) {
                string zooKeeperNamespace = context.Ac("ZooKeeperNamespace");

                // The ZooKeeper host list is the configured server:port followed by a comma and
                // FailoverHosts, e.g. server zk1, port 2181 and FailoverHosts zk2:2181 give
                // zk1:2181,zk2:2181.
                string hosts = this.parameters.Server + ":" + this.parameters.Port + "," + context.Ac("FailoverHosts");
                string resolvedUrl = DiscoverFromZooKeeper(hosts, zooKeeperNamespace, zooKeeperTimeout);

                // The discovered list replaces the server and port settings outright because the
                // second argument is false, unlike the failover branch, which keeps the current
                // server first.
                this.UpdateServerList(resolvedUrl, false);
                context.sW("_HasDiscoveryFromZooKeeper", "true");
            } else if (!useZooKeeper) {
                // Without ZooKeeper, FailoverHosts are appended after the configured server and
                // port, so the transport receives the combined comma lists.
                this.UpdateServerList(this.parameters.FailoverHosts, true);
            }

            try {
                OpenSession(connection, this.parameters);

                // DetectServer needs an open session for its GetInfo calls; when it chooses a new
                // protocol version the session is closed and reopened so the handshake in
                // OpenSession sends that version.
                lock (connection) {
                    if (this.DetectServer(connection, this.parameters)) {
                        CloseSession(connection, this.parameters);
                        OpenSession(connection, this.parameters);
                    }
                }

                if (!Yi.TI(context.Ac("ServerConfigurations"))) {
                    // Yi.vF turns the ServerConfigurations value into an array using the comma
                    // argument, and each element is sent as its own "set " statement on the new
                    // session, in order.
                    string[] configurations = Yi.vF(context.Ac("ServerConfigurations"), ",");
                    foreach (string config in configurations) {
                        ExecuteQuery(connection, this.parameters, "set " + config);
                    }
                }

                if (!Yi.TI(this.parameters.Database)) {
                    // The database name passes through wAz.F.w before the use statement, which
                    // makes unqualified names in later statements resolve against it for this
                    // session.
                    string database = wAz.F.w(this.parameters.Database);
                    ExecuteQuery(connection, this.parameters, "use " + database);
                }
            } catch (bJ ex) {
                // Only bJ failures are written to diagnostics, and only when context.Am returns an
                // object; they are then rethrown, while other exception types propagate without
                // this logging.
                iQ diagnostics = context.Am();
                if (diagnostics != null)
                    diagnostics.sP(1, "CoreException", ex.Message);

                throw ex;
            }
        }

        /// <summary>
        /// Close the session and the transport.
        /// </summary>
        public void sm() {
            // With no connection (su never ran) this does nothing. Otherwise the session is closed
            // and then Wt is called on the transport s; any failure is written to diagnostics with
            // the connection name and Yi.KK text and rethrown.
            if (connection != null) {
                try {
                    CloseSession(connection, this.parameters);
                    connection.s.Wt();
                } catch (System.Exception e) {
                    iQ diagnostics = context.Am();
                    if (diagnostics != null)
                        diagnostics.sP(1, "CoreException", "Connection [" + this.parameters.ConnectionName + "] disconnect failed. Message [" + Yi.KK(e) + "]");
                    throw e;
                }
            }
        }

        public hw sx() {
            hw result = null;
            return result;
        }

        public void sl(ib c) {
        }

        /// <summary>
        /// Add a row to the INSERT batch.
        /// Only INSERT operations are supported.
        /// </summary>
        public void sV(Mvh c) {
            // Anything but INSERT is rejected before the row is passed to st with no bound values.
            if (c.w() != Msv.INSERT)
                throw new bJ("CoreException", "Only the INSERT operation supported.");

            this.st(c, null);
        }

        /// <summary>
        /// Add a row with bound values to the INSERT batch.
        /// </summary>
        public void st(Mvh c, MrF e) {
            if (c.w() != Msv.INSERT)
                throw new bJ("CoreException", "Only the INSERT operation supported.");

            // The command list is created lazily and nulled again by sW, so its presence also
            // tells sB whether a batch exists.
            if (commands == null) {
                commands = new Mpb<BulkInsertCommand>();
            }

            BulkInsertCommand eachCommand = null;
            // Only the last command is compared with the incoming query: consecutive rows for one
            // query share a BulkInsertCommand, while queries A, B, A in turn produce three
            // commands.
            if (commands.ei() > 0)
                eachCommand = commands.dA(commands.ei() - 1);

            if (eachCommand == null) {
                eachCommand = new BulkInsertCommand(c, context, this.parameters);
                commands.Add(eachCommand);
            } else {
                // Mvh.Equals decides whether the row joins the current command; a row whose query
                // differs starts a new command at the end of the list.
                if (eachCommand.GetQuery().Equals(c) == false) {
                    eachCommand = new BulkInsertCommand(c, context, this.parameters);
                    commands.Add(eachCommand);
                }
            }

            // dataCount is the row index across the whole batch, not per command, so row numbers
            // stay unique across commands and index directly into the results array that sP
            // builds.
            eachCommand.AddRow(dataCount, e);

            dataCount++;
        }

        /// <summary>
        /// Clear the INSERT batch.
        /// </summary>
        public void sW() {
            // Resets the batch completely: the row counter, the commands and the recorded errors
            // are dropped, so sZ and Gc report success for every row afterwards and sB returns 0.
            dataCount = 0;
            if (commands != null) {
                commands.Clear();
                commands = null;
            }

            if (exceptions != null) {
                exceptions.Clear();
                exceptions = null;
            }
        }

        /// <summary>
        /// Execute all the rows of the INSERT batch.
        /// </summary>
        /// <returns>Result of each row: 1 on success, 0 on failure</returns>
        public int[] sP() {
            // With no rows queued, a one-element array holding 0 is returned rather than an empty
            // array.
            if (commands == null || commands.ei() == 0) {
                int[] result = new int[1];
                return result;
            } else {
                int nIndexCommands = 0;
                // results has one slot per row added since the last sW, and each slot is filled
                // from the row range returned with the statement that covered it.
                int[] results = new int[dataCount];
                JQu query = new JQu();
                while (nIndexCommands < commands.ei()) {
                    BulkInsertCommand command = commands.dA(nIndexCommands);
                    // Flush queues the rows not yet placed in a pending batch, so every row of the
                    // command is in the queue before its statements are sent.
                    command.Flush(dataCount);

                    while (command.HasPending()) {
                        System.Exception error = null;
                        query.T(0);

                        int[] range = command.NextBatch(query);

                        // A failing statement does not stop the batch: its exception is stored
                        // together with its row range, and the loop continues with the next
                        // pending batch and then the next command.
                        try {
                            ExecuteQuery(connection, this.parameters, query.ToString());
                        } catch (System.Exception ex) {
                            error = ex;
                            if (exceptions == null) {
                                exceptions = new JMC<System.Exception, int[]>();
                            }
                            exceptions.C(ex, range);
                        } finally {
                            // Rows in the half-open range from range[0] up to but not including
                            // range[1] get 1 when their statement succeeded and 0 when it failed;
                            // e.g. range {3,5} sets results[3] and results[4].
                            for (int row = range[0]; row < range[1]; row++) {
                                results[row] = (error == null) ? 1 : 0;
                            }
                        }
                    }

                    nIndexCommands++;
                }
                return results;
            }
        }

        /// <summary>
        /// Returns 0 if the row failed in the batch, otherwise 1.
        /// </summary>
        public int sZ(int c) {
            // Without recorded errors every row counts as successful. Otherwise each stored range
            // is checked, and a row fails when range[0] <= c < range[1] for any of them; rows
            // outside every range, including indexes past the batch, return 1.
            if (exceptions == null) {
                return 1;
            } else {
                JQb enumerator = exceptions.S();
                while (enumerator.Qt()) {
                    int[] ranges = exceptions.M((System.Exception)enumerator.QA());
                    if (ranges != null && ranges.Length == 2) {
                        if (c >= ranges[0] && c < ranges[1])
                            return 0;
                    }
                }
                return 1;
            }
        }

        /// <summary>
        /// Returns the exception raised for the row in the batch.
        /// </summary>
        /// <returns>The exception, or null when the row succeeded</returns>
        public System.Exception Gc(int c) {
            // Uses the same range test as sZ and returns the exception of the first matching entry
            // in the map's enumeration order, or null when no range contains the row.
            if (exceptions == null) {
                return null;
            } else {
                JQb enumerator = exceptions.S();
                while (enumerator.Qt()) {
                    System.Exception currentValue = (System.Exception)enumerator.QA();

                    int[] ranges = exceptions.M(currentValue);
                    if (ranges != null && ranges.Length == 2) {
                        if (c >= ranges[0] && c < ranges[1]) {
                            return currentValue;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Number of rows in the INSERT batch.
        /// </summary>
        public int sB() {
            int count;

            // The count is tied to the command list rather than dataCount alone, so it reads 0
            // after sW and before the first st.
            if (commands == null) {
                count = 0;
            } else {
                count = this.dataCount;
            }

            return count;
        }

        /// <summary>
        /// Check if a reconnect should be done after the exception.
        /// </summary>
        /// <returns>true when the session was reopened</returns>
        public bool jc(System.Exception c) {
            // Reconnection is tried only for session-expiry failures: a YY, which CheckStatus
            // throws for an invalid session handle, or a message that Yi.st matches with Invalid
            // SessionHandle. Any other exception returns false without touching the connection.
            bool bResult = true;

            string text = c.Message;
            // All exception related to expired session.
            if (!(c is YY) && !Yi.st(text, "Invalid SessionHandle", true)) {
                bResult = false;
                return bResult;
            }

            try {
                // A new session is opened on the existing connection object; a YY thrown while
                // doing so still leaves the result true, while any other exception makes it false.
                OpenSession(connection, this.parameters);
            } catch (YY) {
            } catch (System.Exception) {
                bResult = false;
            }

            return bResult;
        }

        public void js(System.Exception c) {
        }

        /// <summary>
        /// Get the schemas using SHOW DATABASES.
        /// </summary>
        /// <returns>Schema result set</returns>
        private MrL[] GetSchemasUsingShowDatabases() {
            // CheckConnection throws bJ when the connection or its transport is missing, before
            // SHOW DATABASES is sent.
            CheckConnection(connection);

            Mpb<MrL> collection = new Mpb<MrL>();

            vL reader = ExecuteQuery(connection, this.parameters, "SHOW DATABASES");

            try {
                while (reader.tx()) {
                    // Only the first column of each SHOW DATABASES row is read; every schema gets
                    // the context.Aj catalog.
                    string schema = (string)reader.GG(0, 16);
                    collection.Add(new MrL(context.Aj(), schema, null));
                }
            } finally {
                if (reader != null) {
                    reader.to();
                }
            }

            MrL[] result = collection.v();
            return result;
        }

        /// <summary>
        /// Appends every entry of e to c in order; a null array adds nothing, so the table and view
        /// helpers may return null.
        /// </summary>
        private static void AddTables(Mpb<MrD> c, MrD[] e) {
            if (e != null) {
                foreach (MrD table in e) {
                    c.Add(table);
                }
            }
        }

        /// <summary>
        /// Core part of GetTables for TABLE type.
        /// </summary>
        /// <param name="c">Catalog</param>
        /// <param name="e">Schema</param>
        /// <param name="f">Table Name</param>
        /// <returns>The table information with TABLE type</returns>
        private MrD[] GetTableObjects(string c, string e, string f) {
            // SHOW TABLES is used when x is set or UseShowTablesQuery gives true through Yi.SR;
            // otherwise a Thrift GetTables request limited to the TABLE type runs.
            bool useShowTables = Yi.SR(context.Ac("UseShowTablesQuery"), false);

            if (x || useShowTables)
                return this.GetTablesUsingShowTables(c, e, f);
            else
                return GetTablesFromServer(c, e, f, "TABLE");
        }

        /// <summary>
        /// Core part of GetTables for VIEW type.
        /// </summary>
        /// <param name="c">Catalog</param>
        /// <param name="e">Schema</param>
        /// <param name="f">Table Name</param>
        /// <returns>The table information with VIEW type</returns>
        private MrD[] GetViewObjects(string c, string e, string f) {
            // Under x, views are found through SHOW TABLES plus DESCRIBE only when DetectView is
            // on, which is true in both the ConnectionParameters constructor and the
            // LoadParameters fallback; with it off no views are reported.
            if (x) {
                if (this.parameters.DetectView)
                    return this.GetViewsUsingShowTables(c, e, f);
                else
                    return new MrD[0];
            } else {
                return GetTablesFromServer(c, e, f, "VIEW");
            }
        }

        /// <summary>
        /// Get tables of a type using TGetTablesReq.
        /// </summary>
        /// <param name="c">Catalog</param>
        /// <param name="e">Schema name</param>
        /// <param name="f">Table name</param>
        /// <param name="l">Table type: VIEW or TABLE</param>
        /// <returns>Table result set</returns>
        private MrD[] GetTablesFromServer(string c, string e, string f, string l) {
            // The type is uppercased for both the log line and the request, so table or Table
            // behave like TABLE.
            Log(connection.cyd, connection.G, 2, "Executing Query: GetTablesReq [" + l.ToUpper() + "]");
            vL reader = null;
            Mpb<MrD> tables = new Mpb<MrD>();

            lock (connection) {
                TSessionHandle session = connection.U;
                try {
                    TGetTablesReq request = new TGetTablesReq(session);
                    if (!Yi.TI(c))
                        request.Y(c);
                    if (!Yi.TI(e))
                        request.n(e);
                    if (!Yi.TI(f))
                        request.U(f);

                    // The request's type list is created when absent and then receives the single
                    // uppercased type, so each call asks the server for exactly one table type.
                    if (request.U() == null)
                        request.v(new List<string>());

                    request.U().Add(l.ToUpper());

                    TGetTablesResp response = connection.F.Hf(request);
                    CheckStatus(response.E(), this.parameters);

                    TGetResultSetMetadataResp metadata = connection.F.Wt(new TGetResultSetMetadataReq(response.n()));
                    CheckStatus(response.E(), this.parameters);

                    TFetchResultsResp rows = connection.F.Wx(new TFetchResultsReq(response.n(), wvp.FETCH_NEXT, 2147483647L));
                    CheckStatus(response.E(), this.parameters);

                    if (connection.cyc < 5)
                        reader = new wsv(metadata.p(), rows.D(), null, (FO)connection.cye);
                    else
                        reader = new wsJ(metadata.p(), rows.D(), null, (FO)connection.cye);

                    while (reader.tx()) {
                        string cat = (string)reader.GG(0, 16);

                        if (Yi.TI(cat))
                            cat = context.Aj();

                        // Columns 0 to 3 of each row are read as catalog, schema, name and type,
                        // the order of the GetTables result set; the remaining MrD arguments are
                        // left null or false.
                        tables.Add(new MrD(cat, (string)reader.GG(1, 16), (string)reader.GG(2, 16), (string)reader.GG(3, 16), null, null, false, null));
                    }

                    Log(connection.cyd, connection.G, 2, "Executed Query: GetTablesReq [" + l.ToUpper() + "]");
                } catch (System.Exception ex) {
                    // Under x a failure is logged at level 0 and the rows collected so far are
                    // returned, possibly none; otherwise the exception propagates to the caller.
                    if (x)
                        Log(connection.cyd, connection.G, 0, "Error [GetTablesReq]: " + ex.Message);
                    else
                        throw ex;
                } finally {
                    if (reader != null)
                        reader.to();
                }
            }

            MrD[] result = tables.v();
            return result;
        }

        /// <summary>
        /// Get views using SHOW TABLES.
        /// </summary>
        /// <param name="c">Catalog</param>
        /// <param name="e">Schema</param>
        /// <param name="f">Table name</param>
        /// <returns>The view information</returns>
        private MrD[] GetViewsUsingShowTables(string c, string e, string f) {
            Mpb<string> schemas = new Mpb<string>();
            Mpb<MrD> results = new Mpb<MrD>();

            // Without a schema, every schema returned by sW(c) is scanned, so the cost is one SHOW
            // TABLES per schema plus one DESCRIBE per table name.
            if (Yi.TI(e)) {
                // If schema wasn't specified, iterate all the schemas.
                MrL[] allSchemas = sW(c);
                for (int i = 0; i < allSchemas.Length; i++) {
                    schemas.Add(allSchemas[i].Y());
                }
            } else
                schemas.Add(e);

            for (int i = 0; i < schemas.ei(); i++) {
                string schema = schemas.dA(i);
                Mpb<string> names = ShowTables(schema, f);

                // Under x each name is described and only names whose type comes back as VIEW are
                // kept; the other branch labels every name TABLE.
                if (x) {
                    this.AddViewsByDescribe(c, schema, names, results);
                } else {
                    for (int j = 0; j < names.ei(); j++) {
                        MrD table = new MrD(c, schema, names.dA(j), "TABLE", null, null, false, null);
                        results.Add(table);
                    }
                }
            }

            MrD[] result = results.v();
            return result;
        }

        /// <summary>
        /// Get tables using SHOW TABLES.
        /// </summary>
        /// <param name="c">Catalog</param>
        /// <param name="e">Schema</param>
        /// <param name="f">Table name</param>
        /// <returns>The table information</returns>
        private MrD[] GetTablesUsingShowTables(string c, string e, string f) {
            Mpb<string> schemas = new Mpb<string>();
            Mpb<MrD> results = new Mpb<MrD>();

            if (Yi.TI(e)) {
                // If schema wasn't specified, iterate all the schemas.
                MrL[] allSchemas = sW(c);
                for (int i = 0; i < allSchemas.Length; i++) {
                    schemas.Add(allSchemas[i].Y());
                }
            } else
                schemas.Add(e);

            for (int i = 0; i < schemas.ei(); i++) {
                string schema = schemas.dA(i);
                Mpb<string> names = ShowTables(schema, f);

                // Names are checked by DESCRIBE only when x and DetectView both hold; otherwise
                // every SHOW TABLES name is returned with type TABLE, views included.
                if (x && this.parameters.DetectView) {
                    AddTablesByDescribe(c, schema, names, results);
                } else {
                    for (int j = 0; j < names.ei(); j++) {
                        MrD table = new MrD(c, schema, names.dA(j), "TABLE", null, null, false, null);
                        results.Add(table);
                    }
                }
            }

            MrD[] result = results.v();
            return result;
        }

        /// <summary>
        /// Run SHOW TABLES on a schema and keep the names matching the table name.
        /// </summary>
        private Mpb<string> ShowTables(string c, string e) {
            // The schema is escaped by EscapeIdentifier and enclosed in backticks, so a schema
            // name containing a backtick still forms a single identifier.
            vL reader = ExecuteQuery(connection, this.parameters, "SHOW TABLES IN `" + EscapeIdentifier(c) + "`");

            Mpb<string> names = new Mpb<string>();

            try {
                // The position of the table name column differs between servers.
                int column = (int)FindResultColumn(reader.tj())[0];

                while (reader.tx()) {
                    string name = (string)reader.GG(column, 16);

                    // The table name filter is applied here on the client with Yi.Si against each
                    // returned name; when Yi.TI holds for the filter, every name is kept.
                    if (Yi.TI(e) == false) {
                        if (Yi.Si(name, e) == true) {
                            names.Add(name);
                        }
                    } else
                        names.Add(name);
                }
            } finally {
                if (reader != null)
                    reader.to();
            }

            return names;
        }

        /// <summary>
        /// Add the tables whose DESCRIBE output reports TABLE type.
        /// </summary>
        private void AddTablesByDescribe(string c, string e, Mpb<string> f, Mpb<MrD> l) {
            // Each name costs one DESCRIBE FORMATTED statement through DescribeTableType; only
            // names whose detected type matches TABLE are added, labelled TABLE.
            int i = 0;
            while (i < f.ei()) {
                string table = f.dA(i);
                string type = this.DescribeTableType(e, table);

                if (Yi.Si(type, "TABLE")) {
                    l.Add(new MrD(c, e, table, "TABLE", null, null, false, null));
                }
                ++i;
            }
        }

        /// <summary>
        /// Add the tables whose DESCRIBE output reports VIEW type.
        /// </summary>
        private void AddViewsByDescribe(string c, string e, Mpb<string> f, Mpb<MrD> l) {
            // Mirrors AddTablesByDescribe but keeps the names whose detected type matches VIEW,
            // labelled VIEW.
            int i = 0;
            while (i < f.ei()) {
                string table = f.dA(i);
                string type = this.DescribeTableType(e, table);

                if (Yi.Si(type, "VIEW")) {
                    l.Add(new MrD(c, e, table, "VIEW", null, null, false, null));
                }
                ++i;
            }
        }

        /// <summary>
        /// Helper function to get the table type from DESCRIBE FORMATTED.
        /// </summary>
        private string DescribeTableType(string c, string e) {
            JQu command = new JQu();
            // Builds the configured DescribeCommand followed by FORMATTED and the escaped,
            // backtick-quoted schema and table; with DESCRIBE this gives DESCRIBE FORMATTED
            // `db`.`t1`.
            command.io(this.parameters.DescribeCommand).io(" FORMATTED ").io("`").io(EscapeIdentifier(c)).io("`.`").io(EscapeIdentifier(e)).io("`");

            vL reader = ExecuteQuery(connection, this.parameters, command.ToString());

            string result = null;
            try {
                object[] position = FindResultColumn(reader.tj());
                int column = (int)position[0];
                // When the server returned a single result column, the label and its value are
                // read from the same cell; otherwise the value is taken from the column right
                // after the label column.
                bool singleColumn = (bool)position[1];

                while (reader.tx()) {
                    string name = (string)reader.GG(column, 16);
                    string value = singleColumn ? name : (string)reader.GG(column + 1, 16);
                    // Rows are scanned in order until GetTableType recognises one; when none
                    // matches, the method returns null and the callers skip the name.
                    result = this.GetTableType(name, value);
                    if (result != null)
                        break;
                }
            } finally {
                if (reader != null) reader.to();
            }

            return result;
        }

        private string GetTableType(string c, string e) {
            string type = null;

            // A row labelled Table Type: or Type gives VIEW when its value matches VIEW and TABLE
            // otherwise; a Provider row whose value matches delta also gives TABLE. Any other row
            // returns null so DescribeTableType keeps scanning.
            if (Yi.st(c, "Table Type:", true) || Yi.Si(c, "Type")) {
                if (Yi.st(e, "VIEW", true))
                    type = "VIEW";
                else
                    type = "TABLE";
            } else if (Yi.st(c, "Provider", true) && Yi.st(e, "delta", true))
                type = "TABLE";

            return type;
        }

        /// <summary>
        /// Escapes backticks so that a name can be placed inside a quoted identifier.
        /// </summary>
        private static string EscapeIdentifier(string name) {
            if (name == null)
                return null;

            // Null passes through unchanged; every backtick is doubled, e.g. a`b becomes a``b,
            // which is how a backtick is written inside a backtick-quoted name.
            return name.Replace("`", "``");
        }

        /// <summary>
        /// Returns the index of the column holding the names, as some servers return the information in different columns.
        /// The second item tells whether the server returned a single 'result' column.
        /// </summary>
        private static object[] FindResultColumn(MQr[] c) {
            // The first column named tablename or col_name is taken; a column named result also
            // ends the search and sets the flag. With no match the position stays 0 and the flag
            // false, so column 0 is used.
            int position = 0;
            bool singleColumn = false;
            for (int i = 0; i < c.Length; ++i) {
                string name = c[i].R();

                if (Yi.Si(name, "tablename") || Yi.Si(name, "col_name")) {
                    position = i;
                    break;
                }

                if (Yi.Si(name, "result")) {
                    singleColumn = true;
                    position = i;
                    break;
                }
            }

            return new object[2] { position, singleColumn };
        }

        /// <summary>
        /// Get primary key information on a table.
        /// </summary>
        private wsN GetPrimaryKeys(string c, string e, string f) {
            // Catalog, schema and table are set on the request without any Yi.TI checks, unlike
            // GetTablesFromServer, so null values are passed as they are.
            TGetPrimaryKeysReq request = new TGetPrimaryKeysReq(connection.U);

            request.O(c);
            request.X(e);
            request.D(f);

            TGetPrimaryKeysResp response = connection.F.HZ(request);

            CheckStatus(response.h(), this.parameters);

            TOperationHandle operation = response.g();
            TGetOperationStatusReq statusRequest = new TGetOperationStatusReq(operation);
            TGetOperationStatusResp status = connection.F.Ws(new TGetOperationStatusReq(operation));

            CheckStatus(status.M(), this.parameters);

            // The status is requested again until it reaches FINISHED; a CANCELED, ERROR or CLOSED
            // state closes the operation and throws bJ carrying the status text from v().
            while (status.Y() != wvh.FINISHED_STATE) {
                status = connection.F.Ws(statusRequest);

                CheckStatus(status.M(), this.parameters);

                if (status.Y() == wvh.CANCELED_STATE || status.Y() == wvh.ERROR_STATE || status.Y() == wvh.CLOSED_STATE) {
                    connection.F.WA(new TCloseOperationReq(operation));
                    throw new bJ("HiveDataContext", "Error performing operation: " + status.v());
                }
            }

            wsN returnResult;

            // When operation.WZ() is false the operation is closed and null is returned;
            // GetColumnsFromServer treats null as no keys.
            if (!operation.WZ()) {
                connection.F.WA(new TCloseOperationReq(operation));
                returnResult = null;
            } else {
                TGetResultSetMetadataResp metadata = connection.F.Wt(new TGetResultSetMetadataReq(operation));

                CheckStatus(metadata.F(), this.parameters);

                // This reader receives the open operation, the connection and PageSize rather than
                // rows fetched up front, the same form ExecuteReader returns, and the operation is
                // left open for it.
                if (connection.cyc < 5)
                    returnResult = new wsv(null, metadata.p(), operation, connection, this.parameters.PageSize, null, (FO)connection.cye);
                else
                    returnResult = new wsJ(null, metadata.p(), operation, connection, this.parameters.PageSize, null, (FO)connection.cye);
            }

            return returnResult;
        }

        /// <summary>
        /// Returns foreign key information.
        /// </summary>
        private wsN GetForeignKeys(string c, string e, string f) {
            // Follows the same request, poll and reader sequence as GetPrimaryKeys with a
            // cross-reference request; the caller reads its rows by FKCOLUMN_NAME as columns of
            // this table.
            TGetCrossReferenceReq request = new TGetCrossReferenceReq(connection.U);

            request.v(c);
            request.k(e);
            request.I(f);

            TGetCrossReferenceResp response = connection.F.Wc(request);

            CheckStatus(response.k(), this.parameters);

            TOperationHandle operation = response.F();
            TGetOperationStatusReq statusRequest = new TGetOperationStatusReq(operation);
            TGetOperationStatusResp status = connection.F.Ws(new TGetOperationStatusReq(operation));

            CheckStatus(status.M(), this.parameters);

            while (status.Y() != wvh.FINISHED_STATE) {
                status = connection.F.Ws(statusRequest);

                CheckStatus(status.M(), this.parameters);

                if (status.Y() == wvh.CANCELED_STATE || status.Y() == wvh.ERROR_STATE || status.Y() == wvh.CLOSED_STATE) {
                    connection.F.WA(new TCloseOperationReq(operation));
                    throw new bJ("HiveDataContext", "Error performing operation: " + status.v());
                }
            }

            wsN returnResult;

            if (!operation.WZ()) {
                connection.F.WA(new TCloseOperationReq(operation));
                returnResult = null;
            } else {
                TGetResultSetMetadataResp metadata = connection.F.Wt(new TGetResultSetMetadataReq(operation));

                CheckStatus(metadata.F(), this.parameters);

                if (connection.cyc < 5)
                    returnResult = new wsv(null, metadata.p(), operation, connection, this.parameters.PageSize, null, (FO)connection.cye);
                else
                    returnResult = new wsJ(null, metadata.p(), operation, connection, this.parameters.PageSize, null, (FO)connection.cye);
            }

            return returnResult;
        }

        /// <summary>
        /// Get columns using TGetColumnsReq, including primary and foreign keys on servers from 2.1.0.
        /// </summary>
        /// <param name="c">Catalog</param>
        /// <param name="e">Schema name</param>
        /// <param name="f">Table name</param>
        /// <returns>Column result set</returns>
        private MQr[] GetColumnsFromServer(string c, string e, string f) {
            // Issues a Thrift GetColumns request and polls it to completion the same way as
            // GetPrimaryKeys, then reads the column rows through a reader built from the open
            // operation.
            TGetColumnsReq request = new TGetColumnsReq(connection.U);

            request.F(c);
            request.C(e);
            request.I(f);

            TGetColumnsResp response = connection.F.Hl(request);

            CheckStatus(response.p(), this.parameters);

            TOperationHandle operation = response.F();
            TGetOperationStatusReq statusRequest = new TGetOperationStatusReq(operation);
            TGetOperationStatusResp status = connection.F.Ws(new TGetOperationStatusReq(operation));

            CheckStatus(status.M(), this.parameters);

            while (status.Y() != wvh.FINISHED_STATE) {
                status = connection.F.Ws(statusRequest);

                CheckStatus(status.M(), this.parameters);

                if (status.Y() == wvh.CANCELED_STATE || status.Y() == wvh.ERROR_STATE || status.Y() == wvh.CLOSED_STATE) {
                    connection.F.WA(new TCloseOperationReq(operation));
                    throw new bJ("HiveDataContext", "Error performing operation: " + status.v());
                }
            }

            // A finished operation with WZ() false returns null instead of an empty array, as does
            // a reader without column metadata.
            if (!operation.WZ()) {
                connection.F.WA(new TCloseOperationReq(operation));
                return null;
            }

            TGetResultSetMetadataResp metadata = connection.F.Wt(new TGetResultSetMetadataReq(operation));

            CheckStatus(metadata.F(), this.parameters);

            wsN reader;
            if (connection.cyc < 5)
                reader = new wsv(null, metadata.p(), operation, connection, this.parameters.PageSize, null, (FO)connection.cye);
            else
                reader = new wsJ(null, metadata.p(), operation, connection, this.parameters.PageSize, null, (FO)connection.cye);

            MQr[] resultColumns = reader.tj();

            if (resultColumns == null)
                return null;

            JQs pks = new JQs();
            JQs hasFKSet = new JQs();

            // The key lookups run only when the server version string stored by DetectServer
            // compares at or above 2.1.0 as a string.
            if (connection.c.CompareTo("2.1.0") >= 0) {
                // Getting Primary Keys
                wsN result = GetPrimaryKeys(c, (e == null) ? this.parameters.Database : e, f);
                if (result != null) {
                    while (result.tx()) {
                        string columnName = (string)result.GG(result.p("COLUMN_NAME"), 16);
                        string pkName = (string)result.GG(result.p("PK_NAME"), 16);
                        // pks maps each column name to its primary key name; later only membership
                        // is checked to set the primary key flag.
                        pks.q(columnName, pkName);
                    }
                }

                // Getting Foreign Keys
                wsN references = this.GetForeignKeys(c, (e == null) ? this.parameters.Database : e, f);
                if (references != null) {
                    while (references.tx()) {
                        string columnName = (string)references.GG(references.p("FKCOLUMN_NAME"), 16);

                        string foreignKeyName = (string)references.GG(references.p("FK_NAME"), 16);
                        string referencedSchema = (string)references.GG(references.p("PKTABLE_SCHEM"), 16);
                        string referencedTable = (string)references.GG(references.p("PKTABLE_NAME"), 16);
                        string referencedColumn = (string)references.GG(references.p("PKCOLUMN_NAME"), 16);
                        // Each foreign key becomes text following the pattern
                        // [{0}]=[{1}].[{2}].[{3}].[{4}], e.g. key fk1 referencing sales.orders.id
                        // under catalog cat gives [fk1]=[cat].[sales].[orders].[id].
                        string constraint = Yi.vQ("[{0}]=[{1}].[{2}].[{3}].[{4}]", new string[] { foreignKeyName, context.Aj(), referencedSchema, referencedTable, referencedColumn });

                        // A column with several foreign keys gets them joined with commas, e.g.
                        // [fk1]=...,[fk2]=...; the old entry is removed and the combined text
                        // added again.
                        if (hasFKSet.ContainsKey(columnName)) {
                            JQu builder = new JQu();
                            builder.io(hasFKSet.M(columnName)).io(",").io(constraint);

                            hasFKSet.Remove(columnName);
                            hasFKSet.q(columnName, builder.ToString());
                        } else
                            hasFKSet.q(columnName, constraint);
                    }
                }
            }

            Mpb<MQr> collection = new Mpb<MQr>();

            sO ms = GetMetadata(connection);

            while (reader.tx()) {
                // Fields are located by passing the JDBC-style column names (TABLE_CAT,
                // COLUMN_NAME and so on) to reader.p, so the position of columns in the server's
                // row set does not matter.
                string catalog = (string)reader.GG(reader.p("TABLE_CAT"), 16);
                if (Yi.TI(catalog))
                    catalog = context.Aj();

                string schema = (string)reader.GG(reader.p("TABLE_SCHEM"), 16);
                string table = (string)reader.GG(reader.p("TABLE_NAME"), 16);
                string column = (string)reader.GG(reader.p("COLUMN_NAME"), 16);
                // DATA_TYPE is read as an int and mapped by b() from JDBC codes to internal ones,
                // e.g. 12 (VARCHAR) becomes 16 and 4 (INTEGER) becomes 11; GetColumnSpec then
                // switches on the mapped code.
                int dataType = b((int)reader.GG(reader.p("DATA_TYPE"), 11));

                MYE spec = GetColumnSpec(reader, dataType, ms);

                // NULLABLE and IS_AUTO_INCREMENT are read as strings and converted by Yi.SR with
                // false as second argument.
                bool nullable = Yi.SR((string)reader.GG(reader.p("NULLABLE"), 16), false);
                string remarks = (string)reader.GG(reader.p("REMARKS"), 16);
                // The ordinal defaults to the current list position; an int ORDINAL_POSITION from
                // the server overrides it after subtracting one, e.g. 3 becomes 2.
                int ordinal = collection.ei();
                object obj = reader.GG(reader.p("ORDINAL_POSITION"), 11);
                if (obj != null && (obj is int)) {
                    ordinal = (int)obj - 1;
                }

                bool isAutoIncrement = Yi.SR((string)reader.GG(reader.p("IS_AUTO_INCREMENT"), 16), false);

                string constraint = null;

                bool hasPK = pks.ContainsKey(column);
                if (hasFKSet.ContainsKey(column)) {
                    constraint = (string)hasFKSet.M(column);
                }

                // The table and column names are each passed twice and isAutoIncrement in three
                // positions; constraint carries the joined foreign key text or null, and hasPK
                // sets the primary key flag.
                MQr items = new MQr(ordinal,
                    catalog, schema,
                    table, table, column, column,
                    dataType,
                    spec.Y, spec.S, spec.U, isAutoIncrement, isAutoIncrement, false,
                    nullable,
                    // bPseudo_
                    false,
                    // bPrimaryKey
                    hasPK,
                    // bIsIdentity
                    isAutoIncrement,
                    // sDescription
                    remarks,
                    constraint,
                    null);

                collection.Add(items);
            }

            return collection.v();
        }

        /// <summary>
        /// Close the session.
        /// </summary>
        /// <param name="c">Actual Spark connection</param>
        private static void CloseSession(wsb c, ConnectionParameters e) {
            // A close request is sent only when the client F exists and transport s reports WG()
            // as true; otherwise only the closing log line is written and U keeps its value.
            if (c.F != null && c.s.WG()) {
                TCloseSessionResp resp = c.F.Hi(new TCloseSessionReq(c.U));
                TStatus status = resp.L();
                // A Session does not exist error counts as already closed: U is cleared and
                // nothing is thrown. Any other error throws from CheckStatus before U is cleared,
                // so the handle stays set.
                if (status.w() == wvs.ERROR_STATUS && Yi.st(status.k(), "Session does not exist!", true)) {
                    c.U = null;
                    Log(c.cyd, c.G, 2, "The session has closed already.");
                    return;
                }
                CheckStatus(resp.L(), e);
                c.U = null;
            }
            Log(c.cyd, c.G, 2, "Closed Session.");
        }

        /// <summary>
        /// Get column size information from the reader.
        /// </summary>
        private static MYE GetColumnSpec(wsN c, int e, sO f) {
            // COLUMN_SIZE and DECIMAL_DIGITS are read for every column, but each internal type
            // passes only some of them to f.O.
            object objColumnSize = c.GG(c.p("COLUMN_SIZE"), 11);
            object objDecimalDigits = c.GG(c.p("DECIMAL_DIGITS"), 11);

            MYE returnResult = null;

            // The cases are the codes b() produces: 2, 8, 10, 11, 12 and 15 (integer and floating
            // types) pass the size third, 7 (NUMERIC, DECIMAL) adds the digits, 6 (TIMESTAMP)
            // passes size second with digits, 1 and 16 (binary, character) pass size second, and 3
            // and 5 (boolean, date) pass nothing, like the default.
            switch (e) {
                case 2:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15: {
                    returnResult = f.O(e, null, objColumnSize, null);
                    break;
                }
                case 7: {
                    returnResult = f.O(e, null, objColumnSize, objDecimalDigits);
                    break;
                }
                case 6: {
                    returnResult = f.O(e, objColumnSize, null, objDecimalDigits);
                    break;
                }
                case 1:
                case 16: {
                    returnResult = f.O(e, objColumnSize, null, null);
                    break;
                }
                case 3:
                case 5: {
                    returnResult = f.O(e, null, null, null);
                    break;
                }
                default: {
                    returnResult = f.O(e, null, null, null);
                    break;
                }
            }

            return returnResult;
        }

        /// <summary>
        /// Logging function.
        /// </summary>
        private static void Log(string c, string e, int f, string l) {
            // Nothing is written when Yi.TI holds for the log file name e; otherwise the object
            // from pu.g(e) receives level f and the text formatted as [Connection: {0}]\t{1}, e.g.
            // [Connection: main] followed by a tab and Opened Session.
            if (!Yi.TI(e)) {
                pu logger = pu.g(e);
                logger.g(f, "[Connection: {0}]\t{1}", new string[] { c, l });
            }
        }

        /// <summary>
        /// Returns an int as TProtocolVersion type.
        /// </summary>
        /// <param name="c">Protocol version int.</param>
        /// <returns>Protocol version type</returns>
        private static wvv ToProtocolVersion(int c) {
            // A plain cast, so the stored ProtocolVersion number is sent unchanged; because
            // LoadParameters subtracts one from the configured value, a configured 1 is sent as 0.
            wvv version = (wvv)c;
            return version;
        }

        /// <summary>
        /// Make Spark host URL.
        /// </summary>
        /// <param name="c">Connection parameters.</param>
        /// <returns>Spark host URL</returns>
        private static string GetHttpUrl(ConnectionParameters c) {
            string url = c.Server;
            string result;

            bool startsWithProtocol = url.StartsWith("http:") || url.StartsWith("https:");
            if (startsWithProtocol == false) {
                if (c.UseSsl)
                    url = "https://" + url;
                else
                    url = "http://" + url;
            }

            result = "";
            int hostStart = url.IndexOf("://") + 3;
            if (url.IndexOf(':', hostStart) > 0)
                result = url; // it already includes the port.
            else {
                int pathStart = url.IndexOf("/", hostStart);
                if (pathStart == -1) {
                    pathStart = url.Length;
                }
                result = JQD.D(url, 0, pathStart) + ":" + c.Port + JQD.h(url, pathStart);
            }

            if (result.EndsWith("/") == false) {
                result += "/";
            }

            result += c.HttpPath;
            return result;
        }

        /// <summary>
        /// Throw an exception if the status reports an error.
        /// </summary>
        private static void CheckStatus(TStatus c, ConnectionParameters e) {
            // Any status other than SUCCESS_STATUS throws: an Invalid SessionHandle message
            // becomes YY without logging, so jc can reopen the session, and every other error is
            // logged and thrown as bJ with the status message.
            if (c.w() != wvs.SUCCESS_STATUS) {
                string errorMessageFromTStatus = c.k();
                // An expired session is reported so that the caller can reconnect.
                if (errorMessageFromTStatus.Contains("Invalid SessionHandle")) {
                    throw new YY(errorMessageFromTStatus);
                }
                Log(e.ConnectionName, e.LogFile, 2, "Error: " + c.ToString());
                throw new bJ("HiveDataContext", c.k());
            }
        }

        /// <summary>
        /// Throw an exception if the connection is invalid.
        /// </summary>
        /// <param name="c">Actual Spark connection</param>
        private static void CheckConnection(wsb c) {
            // Checks that the connection object and its transport s both exist, throwing bJ with a
            // different message for each case.
            if (c == null)
                throw new bJ("HiveDataContext", "The connection object doesn't exist.");

            if (c.s == null)
                throw new bJ("HiveDataContext", "The transport doesn't exist. ");
        }

        /// <summary>
        /// Write a message to the diagnostics.
        /// </summary>
        private static void LogDiagnostic(vb c, int e, string f) {
            // Writes only when c.Am() returns an object; e is the first argument to sP, and
            // DiscoverFromZooKeeper passes 3 for node details and 1 for resolved addresses.
            iQ diagnostics = c.Am();
            if (diagnostics != null) {
                diagnostics.sP(e, "CoreException", f);
            }
        }

        /// <summary>
        /// Get Meta information.
        /// </summary>
        /// <param name="c">Current connection instance</param>
        private static sO GetMetadata(wsb c) {
            // Casts the connection's cye to FO and returns its tH() result; the cast throws
            // InvalidCastException when cye is of another type.
            FO metadata = (FO)c.cye;
            sO ms = metadata.tH();

            sO returnResult = ms;
            return returnResult;
        }

        /// <summary>
        /// Open Spark session.
        /// </summary>
        /// <param name="c">Current connection instance</param>
        private void OpenSession(wsb c, ConnectionParameters e) {
            System.Exception exception;

            // A transport is created only when c.q() returns false; errors from CreateTransport
            // are rethrown as bJ carrying only the message text.
            if (c.q() == false) {
                try {
                    c.s = CreateTransport(e);
                } catch (System.Exception ex) {
                    exception = ex;
                    throw new bJ("HiveDataContext", exception.Message);
                }
            }

            if (c.s == null) {
                throw new bJ("HiveDataContext", "The transport could not be created.");
            }

            try {
                // The transport is opened with WA only when WG() is false, and a new client F is
                // built over it on every call, so a reopened session also gets a new client.
                if (c.s.WG() == false) {
                    c.s.WA();
                }

                c.F = new wvw.qf(new wwA(c.s, true, true), context);

                // cyc is set from e.ProtocolVersion before the handshake, so reader selection
                // elsewhere matches the version requested here, including the value DetectServer
                // may have chosen.
                c.cyc = e.ProtocolVersion;

                TOpenSessionReq request = new TOpenSessionReq(ToProtocolVersion(c.cyc));
                string proxyUser = context.Ac("ImpersonationProxyUser");

                // The proxy user configuration entry is added only when ImpersonationProxyUser
                // passes Yi.TI and Yi.st matches the SparkSQL literal against hive.
                if (Yi.TI(proxyUser) == false && Yi.st("SparkSQL", "hive", true)) {
                    request.I(new Dictionary<string, string>());
                    request.h().Add("hive.server2.proxy.user", proxyUser);
                }

                TOpenSessionResp resp = c.F.Hy(request);

                CheckStatus(resp.q(), this.parameters);

                // The session handle from the response goes into U, where every other request
                // reads it. Any failure in this block, including a YY from CheckStatus, is
                // rethrown as bJ with the original as inner exception.
                c.U = resp.J();
                Log(c.cyd, c.G, 2, "Opened Session.");
            } catch (System.Exception ex) {
                exception = ex;
                throw new bJ("HiveDataContext", exception.Message, exception);
            }
        }

        /// <summary>
        /// Detect the server type and version, and choose the protocol version when it wasn't set.
        /// </summary>
        /// <returns>true when the protocol version was changed and the session has to be reopened</returns>
        private bool DetectServer(wsb c, ConnectionParameters e) {
            bool changed = false;

            try {
                // Two GetInfo calls read the DBMS name and version: a name containing spark in any
                // case sets S to 1 and any other name sets 0, and the version string is kept in c.
                TGetInfoResp resp = c.F.HQ(new TGetInfoReq(c.U, wvb.CLI_DBMS_NAME));

                CheckStatus(resp.F(), this.parameters);

                string serverName = resp.S().g();
                if (serverName.ToLower().Contains("spark")) {
                    c.S = 1;
                    Log(c.cyd, c.G, 2, "Server Type: Spark (" + serverName + ")");
                } else {
                    c.S = 0;
                    Log(c.cyd, c.G, 2, "Server Type: Hive (" + serverName + ")");
                }

                resp = c.F.HQ(new TGetInfoReq(c.U, wvb.CLI_DBMS_VER));

                CheckStatus(resp.F(), this.parameters);

                c.c = resp.S().g();

                Log(c.cyd, c.G, 2, "Server Version: " + c.c);

                // A version is chosen only when ProtocolVersion is 0 (configured as 1 or left at
                // the fallback): prefix 0.11 gives 1, prefix 0.12 gives 2, and any version
                // comparing at or above 0.13 as a string gives 6. Older versions keep 0 and the
                // method returns false.
                if (this.parameters.ProtocolVersion == 0) {
                    if (c.c.StartsWith("0.11")) {
                        this.parameters.ProtocolVersion = 1;

                        changed = true;
                    } else if (c.c.StartsWith("0.12")) {
                        this.parameters.ProtocolVersion = 2;

                        changed = true;
                    } else if (c.c.CompareTo("0.13") >= 0) {
                        this.parameters.ProtocolVersion = 6;

                        changed = true;
                    }
                }

                // The detected server version is written into the context as _serverversion for
                // the rest of the provider.
                context.sW("_serverversion", c.c);

                // Servers comparing at or above 0.14 as a string switch e to the INSERT ... SELECT
                // STACK form; below that the UseInsertSelectSyntax setting decides.
                if (c.c.CompareTo("0.14") >= 0) {
                    e.UseInsertSelectSyntax = true;
                }
            } catch (System.Exception exception) {
                // Every failure in detection, including YY from CheckStatus, is rethrown as bJ
                // with the Yi.KK text of the original.
                throw new bJ("HiveDataContext", Yi.KK(exception));
            }

            bool returnResult = changed;
            return returnResult;
        }

        /// <summary>
        /// Apply the bound values to the query.
        /// </summary>
        private Mvh ApplyValues(Mvh c, MrF e) {
            Mvh returnResult;

            // With a null or empty value set the parsed query is returned unchanged; otherwise its
            // text from p() gets the values merged by LM.R and is parsed again by Mvh.R into a new
            // object.
            if (e != null && e.h() > 0) {
                string buildQuery = c.p();

                buildQuery = LM.R(buildQuery, e);
                c = Mvh.R(buildQuery);
            }

            returnResult = c;
            return returnResult;
        }

        /// <summary>
        /// Execute a SELECT query.
        /// </summary>
        /// <param name="c">Current connection</param>
        /// <param name="e">Connection parameters</param>
        /// <param name="f">Parsed query</param>
        /// <param name="l">Values bound to the query</param>
        /// <param name="m">Query builder</param>
        private vL ExecuteSelect(wsb c, ConnectionParameters e, Mvh f, MrF l, wAz m) {
            // Rewrites run only when pseudocolumns are excluded: column references are rewritten
            // by ColumnReferenceRewriter when x is not set, then count_distinct is rewritten. With
            // pseudocolumns included only value binding touches the query.
            if (!e.IncludePseudocolumns) {
                if (!x) {
                    ColumnReferenceRewriter rewriter = new ColumnReferenceRewriter();
                    rewriter.R(f);
                }

                f = RewriteCountDistinct(f, m);
            }

            f = this.ApplyValues(f, l);

            // The statement runs through ExecuteReader with PageSize and the builder's T(), so
            // rows are read from the open operation rather than fetched at once.
            vL reader = this.ExecuteReader(c, f, e.PageSize, m.T());

            return reader;
        }

        /// <summary>
        /// Replace count_distinct(x) with count(distinct x) in the selected columns.
        /// </summary>
        private static Mvh RewriteCountDistinct(Mvh c, MYu e) {
            MvF select = c.b();
            Mhw<MhA> columns = select.eK();

            // Each selected call named count_distinct (matched by Yi.Si) becomes
            // count(distinct(...)): a distinct node wraps the original arguments and becomes the
            // single argument of a new count node at the same index.
            for (int i = 0; i < columns.h(); i++) {
                MhA column = columns.T(i);
                if (column is MAM && Yi.Si("count_distinct", column.E())) {
                    MAM distinct = new MAM("distinct", ((MAM)column).n());
                    Mhw<Mhh> arguments = new Mhw<Mhh>();
                    arguments.Add(distinct);
                    MAM count = new MAM("count", arguments);
                    columns.I(i, count);
                }
            }

            // The builder regenerates the statement from the edited select, and Mvh.J parses that
            // text, so the returned Mvh is a new object rather than c.
            e.v(select);
            e.Fb(columns);
            e.n(select.el());
            e.O(select.ui());

            Mvh result = Mvh.J(e.D(), null);
            return result;
        }

        /// <summary>
        /// Execute a query.
        /// </summary>
        /// <param name="c">Connection which will execute a query.</param>
        /// <param name="e">Connection parameters.</param>
        /// <param name="f">Query to be executed.</param>
        /// <returns>Reader for reading query execution result.</returns>
        private static vL ExecuteQuery(wsb c, ConnectionParameters e, string f) {
            // The synchronous form: no status polling and no AsyncQueryTimeout deadline.
            vL reader = ExecuteQuery(c, e, f, false);

            return reader;
        }

        /// <summary>
        /// Execute a query and fetch all its rows; an empty resultset gives an empty reader.
        /// </summary>
        /// <param name="l">Run asynchronously and wait for the operation to finish.</param>
        private static vL ExecuteQuery(wsb c, ConnectionParameters e, string f, bool l) {
            // The connection lock is held across execution, polling, fetching and closing, so
            // statements from different callers on the same wsb run one at a time.
            lock (c) {
                TOperationHandle operation = null;
                try {
                    Log(c.cyd, c.G, 2, "Executing Query: " + f);

                    if (l) {
                        long deadline = 0L;

                        long start = JLX.U();

                        // A positive AsyncQueryTimeout sets the deadline to the JLX.U() reading
                        // plus the timeout; LoadParameters multiplies the setting by 1000, so 300
                        // becomes 300000, and zero or less disables the deadline.
                        if (e.AsyncQueryTimeout > 0)
                            deadline = start + e.AsyncQueryTimeout;

                        TExecuteStatementReq request = new TExecuteStatementReq(c.U, f);
                        request.p(true);

                        TExecuteStatementResp response = c.F.HH(request);

                        CheckStatus(response.F(), e);

                        operation = response.E();

                        TGetOperationStatusReq statusRequest = new TGetOperationStatusReq(operation);
                        TGetOperationStatusResp status = c.F.Ws(new TGetOperationStatusReq(operation));

                        CheckStatus(status.M(), e);

                        // The status is requested again until FINISHED; a CANCELED, ERROR or
                        // CLOSED state or passing the deadline closes the operation, clears the
                        // handle so the catch block does not close it again, and throws bJ.
                        while (status.Y() != wvh.FINISHED_STATE) {
                            status = c.F.Ws(statusRequest);
                            CheckStatus(status.M(), e);

                            if (status.Y() == wvh.CANCELED_STATE || status.Y() == wvh.ERROR_STATE || status.Y() == wvh.CLOSED_STATE) {
                                c.F.WA(new TCloseOperationReq(operation));
                                operation = null;
                                throw new bJ("HiveDataContext", "Error performing operation: " + status.v());
                            }

                            if (deadline > 0L && JLX.U() > deadline) {
                                c.F.WA(new TCloseOperationReq(operation));
                                operation = null;
                                throw new bJ("HiveDataContext", "Performing operation timeout");
                            }
                        }
                    } else {
                        TExecuteStatementResp response = c.F.HH(new TExecuteStatementReq(c.U, f));

                        CheckStatus(response.F(), e);

                        operation = response.E();
                    }

                    // When operation.WZ() is false the operation is closed and a reader built by
                    // MJg with X(0) is returned, so callers still get a reader object.
                    if (operation.WZ() == false) {
                        c.F.WA(new TCloseOperationReq(operation));

                        Log(c.cyd, c.G, 2, "Executed Query (Empty ResultSet): " + f);
                        // a dummy reader
                        return new MJg(c.cye, null).X(0).U();
                    }

                    TGetResultSetMetadataResp metadata = c.F.Wt(new TGetResultSetMetadataReq(operation));

                    CheckStatus(metadata.F(), e);

                    // All rows are fetched in one call of up to 2147483647 rows, and the operation
                    // is closed before the reader is built, so the reader holds everything in
                    // memory.
                    TFetchResultsResp rows = c.F.Wx(new TFetchResultsReq(operation, wvp.FETCH_NEXT, 2147483647L));

                    CheckStatus(rows.X(), e);

                    c.F.WA(new TCloseOperationReq(operation));
                    operation = null;

                    Log(c.cyd, c.G, 2, "Executed Query: " + f);

                    if (c.cyc < 5)
                        return new wsv(metadata.p(), rows.D(), null, (FO)c.cye);

                    return new wsJ(metadata.p(), rows.D(), null, (FO)c.cye);
                } catch (System.Exception exception) {
                    // Any failure closes a still-open operation and is rethrown as bJ with the
                    // original as inner exception, which also wraps the bJ thrown inside the
                    // polling loop.
                    if (operation != null)
                        c.F.WA(new TCloseOperationReq(operation));

                    throw new bJ("HiveDataContext", Yi.KK(exception), exception);
                }
            }
        }

        /// <summary>
        /// Execute a query asynchronously and return a reader which fetches the rows page by page.
        /// </summary>
        private vL ExecuteReader(wsb c, Mvh e, int f, wsY l) {
            // Uses the same locking, start and polling as the polling ExecuteQuery, but reads the
            // deadline from this.parameters and leaves the operation open on success, handing it
            // to the reader with the connection and page size f.
            lock (c) {
                TOperationHandle operation = null;
                try {
                    Log(c.cyd, c.G, 2, "Executing Query: " + e.p());

                    long deadline = 0L;

                    long start = JLX.U();

                    if (this.parameters.AsyncQueryTimeout > 0)
                        deadline = start + this.parameters.AsyncQueryTimeout;

                    TExecuteStatementReq request = new TExecuteStatementReq(c.U, e.p());

                    request.p(true);
                    TExecuteStatementResp response = c.F.HH(request);

                    CheckStatus(response.F(), this.parameters);

                    operation = response.E();
                    TGetOperationStatusReq statusRequest = new TGetOperationStatusReq(operation);
                    TGetOperationStatusResp status = c.F.Ws(new TGetOperationStatusReq(operation));

                    CheckStatus(status.M(), this.parameters);

                    while (status.Y() != wvh.FINISHED_STATE) {
                        status = c.F.Ws(statusRequest);
                        CheckStatus(status.M(), this.parameters);

                        if (status.Y() == wvh.CANCELED_STATE || status.Y() == wvh.ERROR_STATE || status.Y() == wvh.CLOSED_STATE) {
                            c.F.WA(new TCloseOperationReq(operation));
                            operation = null;
                            throw new bJ("HiveDataContext", "Error performing operation: " + status.v());
                        }

                        if (deadline > 0L && JLX.U() > deadline) {
                            c.F.WA(new TCloseOperationReq(operation));
                            operation = null;
                            throw new bJ("HiveDataContext", "Performing operation timeout");
                        }
                    }

                    // For an empty result the column list comes from GetTableColumns, which here
                    // receives a null MYK and so returns an empty array.
                    if (operation.WZ() == false) {
                        c.F.WA(new TCloseOperationReq(operation));

                        Log(c.cyd, c.G, 2, "Executed Query (Empty ResultSet):" + e.p());

                        // We should return a actual object not an empty list.
                        return new MJg(c.cye, null).T(this.GetTableColumns(c.cye, null), new JQJ<JQM>()).U();
                    }

                    TGetResultSetMetadataResp metadata = c.F.Wt(new TGetResultSetMetadataReq(operation));

                    CheckStatus(metadata.F(), this.parameters);

                    Log(c.cyd, c.G, 2, "Executed Query: " + e.p());

                    if (c.cyc < 5)
                        return new wsv(e, metadata.p(), operation, c, f, l, (FO)c.cye);

                    return new wsJ(e, metadata.p(), operation, c, f, l, (FO)c.cye);
                } catch (System.Exception exception) {
                    if (operation != null)
                        c.F.WA(new TCloseOperationReq(operation));

                    throw new bJ("HiveDataContext", Yi.KK(exception), exception);
                }
            }
        }

        /// <summary>
        /// Load Configuration parameters into in-memory value.
        /// </summary>
        private void LoadParameters() {
            // TransportMode is uppercased so CreateTransport can compare it exactly with HTTP;
            // several Yi.Sb and Yi.SF second arguments here repeat the constructor defaults, e.g.
            // localhost and 10000.
            this.parameters.TransportMode = Yi.Sb(context.Ac("TransportMode"), "BINARY").ToUpper();

            this.parameters.Server = Yi.Sb(context.Ac("server"), "localhost");
            this.parameters.Port = Yi.SF(context.Ac("port"), 10000);

            this.parameters.HttpPath = Yi.Sb(context.Ac("HTTPPath"), "cliservice");

            this.parameters.User = context.Ac("user");
            this.parameters.Password = context.Ac("password");
            this.parameters.Database = context.Ac("database");
            this.parameters.ConnectionName = context.Ac("_userconnection");
            this.parameters.PageSize = Yi.SF(context.Ac("PageSize"), 10000);
            this.parameters.UseSsl = Yi.SR(context.Ac("UseSSL"), false);
            this.parameters.IncludePseudocolumns = Yi.SR(context.Ac("pseudocolumns"), false);
            this.parameters.UseInsertSelectSyntax = Yi.SR(context.Ac("UseInsertSelectSyntax"), false);

            // Failover host
            this.parameters.FailoverHosts = context.Ac("FailoverHosts");

            this.parameters.AuthScheme = Yi.Sb(context.Ac("AuthScheme"), "PLAIN");

            // The stored value is one lower than configured, so 1, also the second argument,
            // becomes 0, which DetectServer treats as undecided, and a configured 7 becomes 6.
            this.parameters.ProtocolVersion = Yi.SF(context.Ac("ProtocolVersion"), 1) - 1;

            // With the NOSASL scheme and Yi.TI holding for both user and password, both are set to
            // anonymous.
            if (Yi.Si(this.parameters.AuthScheme, "NOSASL")) {
                // User doesn't need credentials on NOSASL
                if (Yi.TI(this.parameters.User) && Yi.TI(this.parameters.Password)) {
                    this.parameters.User = "anonymous";
                    this.parameters.Password = "anonymous";
                }
            }

            // KDC
            string kerberosKDC = context.Ac("KerberosKDC");
            if (!Yi.TI(kerberosKDC)) {
                // A KerberosKDC value split by JQD.X into two parts gives host and port, e.g.
                // kdc1:750 gives kdc1 and 750, where int.Parse throws FormatException on a
                // non-numeric port; any other shape is the host, with the port from
                // KerberosKDCPort and 88 as second argument.
                string[] parts = JQD.X(kerberosKDC, ":");
                if (parts.Length == 2) {
                    this.parameters.KerberosKdc = parts[0].Trim();
                    this.parameters.KerberosKdcPort = int.Parse(parts[1].Trim());
                } else {
                    this.parameters.KerberosKdc = kerberosKDC;
                    this.parameters.KerberosKdcPort = Yi.SF(context.Ac("KerberosKDCPort"), 88);
                }
            }

            // Realm
            this.parameters.KerberosRealm = context.Ac("KerberosRealm");

            // SPN
            this.parameters.KerberosSpn = context.Ac("kerberosspn");

            // Keytab
            this.parameters.KerberosKeytabFile = context.Ac("kerberoskeytabfile");

            // KerberosUseTCP
            this.parameters.KerberosUseTcp = Yi.SR(context.Ac("KerberosUseTCP"), false);

            // KerberosTicketCache
            this.parameters.KerberosTicketCache = context.Ac("KerberosTicketCache");

            // Service KDC
            string kerberosServiceKDC = context.Ac("KerberosServiceKDC");
            // The service KDC follows the same host:port rule, falling back to
            // KerberosServiceKDCPort with 88 as second argument.
            if (Yi.TI(kerberosServiceKDC) == false) {
                string[] parts = JQD.X(kerberosServiceKDC, ":");
                if (parts.Length == 2) {
                    this.parameters.KerberosServiceKdc = parts[0].Trim();
                    this.parameters.KerberosServiceKdcPort = int.Parse(parts[1].Trim());
                } else {
                    this.parameters.KerberosServiceKdc = kerberosServiceKDC;
                    this.parameters.KerberosServiceKdcPort = Yi.SF(context.Ac("KerberosServiceKDCPort"), 88);
                }
            }

            // Service Realm
            this.parameters.KerberosServiceRealm = context.Ac("KerberosServiceRealm");

            this.parameters.ResultQueueSize = Yi.SF(context.Ac("ResultQueueSize"), 4);

            this.parameters.LogFile = context.Ac("Logfile");

            if (!Yi.TI(this.parameters.LogFile)) {
                // When Yi.TI does not hold for Logfile, pu.R receives it with the Verbosity and
                // maxlogfilesize values before any connection logs.
                pu.R(this.parameters.LogFile, Yi.SF(context.Ac("Verbosity"), 1), context.Ac("maxlogfilesize"));
            }

            this.parameters.DescribeCommand = Yi.Sb(context.Ac("DescribeCommand"), "DESCRIBE");

            this.parameters.DetectView = Yi.SR(context.Ac("DetectView"), true);
            // The MaxPostLength fallback argument is 1024 * 1024 * 4 = 4194304; BulkInsertCommand
            // compares the size of its value text against this limit.
            this.parameters.MaxPostLength = Yi.SF(context.Ac("MaxPostLength"), 1024 * 1024 * 4);
            // AsyncQueryTimeout is multiplied by 1000, e.g. 300 becomes 300000, the unit
            // ExecuteQuery and ExecuteReader add to the JLX.U() reading.
            this.parameters.AsyncQueryTimeout = Yi.SF(context.Ac("AsyncQueryTimeout"), 300) * 1000;
        }

        /// <summary>
        /// Create actual transport which uses any of the transport protocols supported by Spark.
        /// </summary>
        private wpb CreateTransport(ConnectionParameters c) {
            wpb transport = null;

            string transportMode = c.TransportMode;
            string authScheme = c.AuthScheme;

            // HTTP(S) based transport.
            if (transportMode.Equals("HTTP")) {
                // HTTP mode hands auth scheme, user, password and a keep-alive flag to the client
                // settings as a name-to-index map plus a value list, adding a pool key when the
                // context is an rL; the URL comes from GetHttpUrl.
                JQs names = new JQs();
                JQM values = new JQM();
                names.q("authscheme", 0);
                values.Add(c.AuthScheme);
                names.q("user", 1);
                values.Add(c.User);
                names.q("password", 2);
                values.Add(c.Password);
                names.q("usehttpkeepalive", 3);
                values.Add("true");

                if (context is rL) {
                    names.q("connectionpoolkey", 4);
                    values.Add(((rL)context).b());
                }

                JFX settings = new JFX(false);
                settings.S(names);
                settings.U(values);

                JCM client = new JCM(new Jsh("thrift", settings), true);
                LM.E(client, context);
                // On the HTTP path AuthScheme does not wrap the transport in wss; it only travels
                // inside the client settings.
                transport = new wsh(GetHttpUrl(c), client, c.ConnectionName);
            } else {
                wpb returnTransport = null;
                // The binary path uses wsL when UseSsl is set and wsC otherwise, passing the
                // context to each when it implements JN.
                if (c.UseSsl) {
                    JCM client = new JCM(new Jsh("thrift"), true);
                    LM.E(client, context);

                    returnTransport = new wsL(c.Server, c.Port, client);

                    if (context is JN)
                        ((wsL)returnTransport).L((JN)context);
                } else {
                    JCM client = new JCM(new Jsh("thrift"), true);
                    LM.E(client, context);

                    returnTransport = new wsC(c.Server, c.Port, client);
                    if (context is JN)
                        ((wsC)returnTransport).h((JN)context);
                }

                // The socket transport is wrapped by AuthScheme: NOSASL uses it bare, PLAIN and
                // LDAP wrap it in wss with user and password, and KERBEROS wraps it with a wvX
                // built from the Kerberos settings. Any other scheme leaves transport null, which
                // OpenSession reports as The transport could not be created.
                if (JQD.C(authScheme, "NOSASL") == 0)
                    transport = returnTransport;
                else if (JQD.C(authScheme, "PLAIN") == 0 || JQD.C(authScheme, "LDAP") == 0)
                    transport = new wss(returnTransport, new wvz(c.User, c.Password));
                else if (JQD.C(authScheme, "KERBEROS") == 0) {
                    wvE saslProperties
                        = new wvE(c.KerberosKdcPort, c.KerberosKdc, c.KerberosRealm, c.User, c.KerberosSpn, c.Password, c.KerberosKeytabFile, c.KerberosUseTcp, c.Server);

                    if (!Yi.TI(c.KerberosTicketCache))
                        saslProperties.L(c.KerberosTicketCache);

                    if (!Yi.TI(c.KerberosServiceKdc))
                        saslProperties.h(c.KerberosServiceKdc);

                    if (!Yi.TI(c.KerberosServiceRealm))
                        saslProperties.M(c.KerberosServiceRealm);

                    string realms = context.Ac("IntermediateRealms");
                    string kdcHosts = context.Ac("IntermediateKDCHosts");
                    // must be in the same order as the IntermediateKDCHosts.
                    string kdcPorts = context.Ac("IntermediateKDCPorts");

                    // Intermediate realms are paired by position with hosts and ports, stopping at
                    // the shorter of the realm and host lists; a missing port becomes 88, e.g.
                    // realms A,B with hosts h1,h2 and ports 750 give (A, h1, 750) and (B, h2, 88).
                    if (!Yi.TI(realms)) {
                        string[] realmList = Yi.sm(realms, true, ",");
                        string[] hostList = Yi.sm(kdcHosts, true, ",");
                        string[] portList = null;

                        if (!Yi.TI(kdcPorts))
                            portList = Yi.sm(kdcPorts, true, ",");

                        for (int i = 0; i < realmList.Length; i++) {
                            if (i >= hostList.Length)
                                break;

                            string cur_realm = realmList[i];
                            string cur_kdc = hostList[i];
                            string cur_port = ((portList == null) || (i >= portList.Length)) ? "88" : portList[i];

                            saslProperties.w(cur_realm, cur_kdc, Yi.SF(cur_port, 88));
                        }
                    }

                    // The service KDC port is passed even when no service KDC was configured; it
                    // then holds whatever LoadParameters left, otherwise 0.
                    saslProperties.p(c.KerberosServiceKdcPort);

                    wvX spnegoAuth = new wvX(saslProperties);
                    spnegoAuth.U(context);
                    spnegoAuth.Wy(true);

                    transport = new wss(returnTransport, spnegoAuth);
                }
            }

            wpb returnResult = transport;
            return returnResult;
        }

        /// <summary>
        /// Resolve the Hive server addresses registered in ZooKeeper.
        /// </summary>
        /// <param name="c">ZooKeeper hosts</param>
        /// <param name="e">ZooKeeper namespace</param>
        /// <param name="f">Timeout in milliseconds</param>
        /// <returns>Comma separated server addresses</returns>
        private string DiscoverFromZooKeeper(string c, string e, int f) {
            wbE zooKeeper = null;
            StringBuilder servers = new StringBuilder();
            try {
                wAD retryPolicy = new wAD();
                // The same timeout f, in milliseconds, is used for the ZooKeeper session and the
                // retry policy; the client is disposed on every path, and errors other than
                // TimeoutException propagate unchanged.
                zooKeeper = new wbE(c, new TimeSpan(0, 0, 0, 0, f), retryPolicy, new wAK(context.Am()));
                retryPolicy.w(new TimeSpan(0, 0, 0, 0, f));

                // Each child of /namespace describes one server; its name is split on ; and a
                // serverUri=host:port part is copied directly, e.g. serverUri=h1:10000;version=x
                // gives h1:10000.
                IEnumerable<string> children = zooKeeper.de("/" + e, false);
                foreach (string child in children) {
                    StringBuilder serverUri = new StringBuilder();
                    LogDiagnostic(context, 3, "ZooKeeper Hive Server: " + child);

                    string[] url = child.Split(';');

                    for (int i = 0; i < url.Length; i++) {
                        string part = url[i];
                        string[] keyValue = part.Split('=');
                        if (keyValue != null && keyValue.Length == 2 && Yi.Si("serverUri", keyValue[0])) {
                            string[] hostPort = keyValue[1].Split(':');
                            if (hostPort != null && hostPort.Length == 2) {
                                if (hostPort.Length == 2) {
                                    serverUri.Append(hostPort[0]).Append(":").Append(hostPort[1]);
                                }
                            }
                        }
                    }

                    // If serverUri isn't available, read the server configuration stored in the node.
                    if (serverUri.Length == 0) {
                        // Children without a serverUri part have their node data read and parsed
                        // by ParseHiveServerAddress, and only a non-empty address is appended.
                        whi stat = zooKeeper.dj("/" + e + "/" + child, true);
                        if (stat != null) {
                            byte[] data = zooKeeper.AH("/" + e + "/" + child, null, null);
                            LogDiagnostic(context, 3, "ZooKeeper Hive Data: " + Yi.KU(data));
                            string address = this.ParseHiveServerAddress(Yi.KU(data));
                            if (Yi.TI(address) == false) {
                                servers.Append(address).Append(",");
                                LogDiagnostic(context, 1, "ZooKeeper Hive Connection String Details: " + address);
                            }
                        }
                    } else {
                        // Every address is followed by a comma, so two servers give
                        // h1:10000,h2:10001, with a trailing comma; UpdateServerList splits this
                        // text again.
                        servers.Append(serverUri).Append(",");
                    }
                }
            } catch (TimeoutException) {
                // A ZooKeeper TimeoutException is rethrown as a plain Exception with a fixed
                // message.
                throw new Exception("Timeout: Failed to connect to ZooKeeper.");
            } finally {
                if (zooKeeper != null)
                    zooKeeper.Dispose();
            }

            string result = servers.ToString();
            return result;
        }

        /// <summary>
        /// Read the host address/port from the server configuration.
        /// </summary>
        private string ParseHiveServerAddress(string c) {
            string hostName = null;
            string port = null;
            // The whole text is lowercased before splitting on ;, so the host name comes back
            // lowercase; parts that JQD.X does not split into exactly two pieces are skipped.
            string[] urlParts = c.ToLower().Split(';');
            foreach (string part in urlParts) {
                string key;
                string value;

                key = "";
                value = "";
                string[] paramKeyValuePair = JQD.X(part, "=");
                if ((paramKeyValuePair != null) && (paramKeyValuePair.Length == 2)) {
                    key = paramKeyValuePair[0].ToLower();
                    value = paramKeyValuePair[1];
                } else {
                    continue;
                }

                // Only the keys hive.server2.thrift.bind.host and hive.server2.thrift.port are
                // used; a later occurrence of either overwrites an earlier one.
                if (key.Equals("hive.server2.thrift.bind.host"))
                    hostName = value;
                else if (key.Equals("hive.server2.thrift.port"))
                    port = value;
            }

            string returnResult;
            // Both parts must pass Yi.TI:
            // hive.server2.thrift.bind.host=h1;hive.server2.thrift.port=10000 gives h1:10000,
            // while a missing port gives null.
            if (Yi.TI(hostName) == false && Yi.TI(port) == false) {
                returnResult = hostName + ":" + port;
            } else {
                returnResult = null;
            }

            return returnResult;
        }

        /// <summary>
        /// Update the server and port settings with the given host list.
        /// </summary>
        private void UpdateServerList(string c, bool e) {
            // Rebuilds the server and port settings as parallel comma lists. With e true the
            // current pair stays first: server a, port 10000 and c = b:10001,c:10002 give servers
            // a,b,c and ports 10000,10001,10002.
            if (Yi.TI(c) == false) {
                JQu serverBuilder = new JQu();
                JQu portBuilder = new JQu();

                string[] hosts = Yi.sm(c, true, ",");

                if ((hosts.Length > 0) && (e == true)) {
                    serverBuilder.io(this.parameters.Server).io(",");
                    portBuilder.io(this.parameters.Port).io(",");
                }

                for (int i = 0; i < hosts.Length; i++) {
                    string[] hostPort = Yi.sm(hosts[i], true, ":");
                    // Entries that Yi.sm does not split into exactly host and port add nothing to
                    // either list.
                    if (hostPort.Length == 2) {
                        serverBuilder.io(hostPort[0]);
                        portBuilder.io(hostPort[1]);

                        if (i + 1 < hosts.Length) {
                            serverBuilder.io(",");
                            portBuilder.io(",");
                        }
                    }
                }

                context.sW("server", serverBuilder.ToString());
                context.sW("port", portBuilder.ToString());

                // Reload new server/port.
                this.parameters.Server = context.Ac("server");
                this.parameters.Port = Yi.SF(context.Ac("port"), 10000);
            }
        }

        /// <summary>
        /// Function to retrieve column information of the tables of a query.
        /// </summary>
        private MQr[] GetTableColumns(vh c, MYK e) {
            MQr[] returnResult = new MQr[0];

            FO metadata = null;
            // An empty array is returned when c is not an FO or no MYK is given; otherwise the
            // columns of every table that metadata.Ae returns for e are concatenated in the map's
            // enumeration order.
            if (c is FO)
                metadata = (FO)c;

            // to avoid null
            if ((metadata == null) || (e == null)) {
                return returnResult;
            } else {
                JMC<string, rr> urTables = metadata.Ae(e);
                JQb enumerator = urTables.S();

                Mpb<MQr> columns = new Mpb<MQr>();
                while (enumerator.Qt()) {
                    rr curTable = urTables.M((string)enumerator.QA());
                    for (int i = 0; i < curTable.T(); ++i) {
                        columns.Add(curTable.C(i));
                    }
                }

                returnResult = new MQr[columns.ei()];
                for (int i = 0; i < returnResult.Length; ++i) {
                    returnResult[i] = columns.dA(i);
                }
            }

            return returnResult;
        }

        /// <summary>
        /// Build a single-row INSERT query.
        /// </summary>
        /// <param name="c">parsed query.</param>
        /// <param name="e">the values that should be applied in query.</param>
        /// <returns>Built query.</returns>
        private string BuildInsertQuery(Mvh c, MrF e) {
            JQu query = new JQu();
            // The statement opens with AppendInsertPrefix, gets the target table's columns from
            // LM.Y, and wraps the single row as ( SELECT STACK (1, ...)) AS T under the select
            // syntax or as (...) otherwise.
            AppendInsertPrefix(c, this.parameters, query);

            MvD table = c.T().ef();
            MQr[] columns = LM.Y(context, table.O(), table.a(), table.X());

            if (e != null) {
                // When values are bound, LM.b receives the parsed query and the values before the
                // row values are resolved against the columns.
                LM.b(c, e, null);
            }

            wAz builder = new wAz();
            Mhw<MhA> values = GetInsertValues(e, columns, c.Cr());
            string text = builder.X(values);

            if (this.parameters.UseInsertSelectSyntax) {
                query.io("( SELECT STACK (").io("1").io(", ").io(text).io(")) AS T");
            } else {
                query.io("(").io(text).io(")");
            }

            return query.ToString();
        }

        /// <summary>
        /// Append the values of one row of an INSERT.
        /// </summary>
        private static void AppendInsertValues(Mvh c, MQr[] e, wAz f, MrF l, JQu m, ConnectionParameters o) {
            // Unlike BuildInsertQuery, no STACK wrapper is added here: under the select syntax the
            // row values are appended bare because NextBatch wraps a whole batch in one STACK
            // call, while the VALUES form gives each row its own parentheses.
            if (l != null) {
                LM.b(c, l, null);
            }

            Mhw<MhA> values = GetInsertValues(l, e, c.Cr());

            if (o.UseInsertSelectSyntax) {
                f.X(values, m);
            } else {
                m.io("(");
                f.X(values, m);
                m.io(")");
            }
        }

        /// <summary>
        /// Append the INSERT INTO part, followed by VALUES or SELECT.
        /// </summary>
        private static void AppendInsertPrefix(Mvh c, ConnectionParameters e, JQu f) {
            // The builder is configured with options that receive M(true), then emits the
            // statement from an empty MAY aimed at the target table; VALUES or SELECT T.* FROM
            // follows according to UseInsertSelectSyntax.
            wAz builder = new wAz();
            MYL options = wAz.F.I();
            options.M(true);
            builder.FQ(options);

            MYK from = c.T();
            builder.v(new MAY(null));
            builder.Fy(from.ef());

            f.io(builder.D());

            if (e.UseInsertSelectSyntax) {
                f.io("SELECT T.* FROM ");
            } else {
                f.io("VALUES ");
            }
        }

        /// <summary>
        /// Get the value of each column for an INSERT; missing columns get NULL.
        /// </summary>
        private static Mhw<MhA> GetInsertValues(MrF c, MQr[] e, MAY f) {
            Mhw<MhA> returnResult = new Mhw<MhA>();

            JMC<string, MhA> map = new JMC<string, MhA>();

            Mhw<MhA> columnData = f.eK();
            // Values come from the first source available: columns named on the statement, keyed
            // by lowercased name; else bound values when their count equals the table's column
            // count, matched by position; else the statement's literal value sets, also matched by
            // position.
            if (columnData.h() == 0) {
                if (c != null && c.h() == e.Length) {
                    for (int i = 0; i < e.Length; i++) {
                        Mrs value = c.T(i);
                        MQr column = e[i];

                        // Spark is case-insensitive.
                        map.C(column.R().ToLower(),
                            new MAw(column.R(), new Msb(new Msp(value.n(), value.O(), null))));
                    }
                } else {
                    if (f.g().h() > 0) {
                        Mhw<Mhh[]> rawSet = f.g();
                        for (int i = 0; i < rawSet.h(); ++i) {
                            Mhh[] set = rawSet.T(i);

                            for (int j = 0; j < e.Length; j++) {
                                map.C(
                                    e[j].R().ToLower(),
                                    new MAw(e[j].R(), set[j])
                                );
                            }
                        }
                    }
                }
            } else {
                for (int i = 0; i < columnData.h(); ++i) {
                    map.C(columnData.T(i).E().ToLower(), columnData.T(i));
                }
            }

            // The output follows table column order, not statement order, and a column without a
            // value gets a NULL literal; e.g. table (a, b, c) with an INSERT naming c and a gives
            // a's value, NULL, then c's value.
            for (int i = 0; i < e.Length; i++) {
                string columnName = e[i].R().ToLower();
                if (map.ContainsKey(columnName)) {
                    returnResult.Add(map.M(columnName));
                } else {
                    returnResult.Add(new MAw(e[i].R(), new Msb(new Msp(MsY.Null, "NULL"))));
                }
            }

            return returnResult;
        }

        /// <summary>
        /// Convert a JDBC type code to the internal data type.
        /// </summary>
        /// <param name="c">JDBC data type</param>
        /// <returns>Actual type</returns>
        public static int b(int c) {
            int returnResultType;

            // Maps JDBC type codes (named in the trailing comments) to internal codes: binary and
            // BLOB to 1, character, CLOB and the JAVA_OBJECT, STRUCT and ARRAY types to 16, and
            // any other code to -99, which GetColumnSpec handles with its default case.
            switch (c) {
                case -3: // VARBINARY
                case -2: // BINARY
                    returnResultType = 1;
                    break;
                case 2004: // BLOB
                    returnResultType = 1;
                    break;
                case -7: // BIT
                case 16: // BOOLEAN
                    returnResultType = 3;
                    break;
                case 91: // DATE
                    returnResultType = 5;
                    break;
                case 93: // TIMESTAMP
                    returnResultType = 6;
                    break;
                case 2: // NUMERIC
                case 3: // DECIMAL
                    returnResultType = 7;
                    break;
                case 8: // DOUBLE
                    returnResultType = 8;
                    break;
                case -6: // TINYINT
                    returnResultType = 2;
                    break;
                case 5: // SMALLINT
                    returnResultType = 10;
                    break;
                case 4: // INTEGER
                    returnResultType = 11;
                    break;
                case -5: // BIGINT
                    returnResultType = 12;
                    break;
                case 6: // FLOAT
                    returnResultType = 15;
                    break;
                case 1: // CHAR
                case 12: // VARCHAR
                case 2005: // CLOB
                    returnResultType = 16;
                    break;
                case 92: // TIME
                    returnResultType = 17;
                    break;
                case 2000: // JAVA_OBJECT
                case 2002: // STRUCT
                case 2003: // ARRAY
                    returnResultType = 16;
                    break;
                default:
                    returnResultType = -99;
                    break;
            }

            return returnResultType;
        }

        /// <summary>
        /// The lowercased literal is sparksql, which starts with spark, so this is true; it selects
        /// the SHOW and DESCRIBE paths in the metadata methods, the logging-only error handling in
        /// GetTablesFromServer and skips ColumnReferenceRewriter in ExecuteSelect.
        /// </summary>
        public static bool x = "SparkSQL".ToLower().StartsWith("spark");

        /// <summary>
        /// Connection settings.
        /// </summary>
        internal sealed class ConnectionParameters {
            public string TransportMode;
            public string Server;
            public int Port;
            public string User;
            public string Password;
            public string HttpPath;
            public int ProtocolVersion;
            public bool UseSsl;
            public bool IncludePseudocolumns;
            public string Database;
            public string ConnectionName;
            public string AuthScheme;
            public string KerberosKdc;
            public int KerberosKdcPort;
            public string KerberosRealm;
            public string KerberosSpn;
            public string KerberosKeytabFile;
            public bool KerberosUseTcp;
            public string KerberosTicketCache;
            public string KerberosServiceKdc;
            public int KerberosServiceKdcPort;
            public string KerberosServiceRealm;
            public int PageSize;
            public int ResultQueueSize;
            public bool UseInsertSelectSyntax;
            public string LogFile;
            public string FailoverHosts;
            public string DescribeCommand;
            public bool DetectView;
            public int MaxPostLength;
            public int AsyncQueryTimeout;

            /// <summary>
            /// Several defaults match the second arguments LoadParameters passes for the same
            /// settings; fields not set here start at 0, false or null, e.g. MaxPostLength is 0 and
            /// DescribeCommand null until LoadParameters runs.
            /// </summary>
            public ConnectionParameters() {
                TransportMode = "BINARY";
                this.Server = "localhost";
                this.Port = 10000;
                this.User = null;
                Password = null;
                HttpPath = "cliservice";
                this.ProtocolVersion = 0;
                Database = null;
                this.ConnectionName = null;
                AuthScheme = "PLAIN";
                UseSsl = false;
                IncludePseudocolumns = false;
                LogFile = "";
                this.DetectView = true;
            }
        }

        /// <summary>
        /// Values of a group of INSERT rows and the range of rows they cover.
        /// </summary>
        internal sealed class PendingBatch {
            /// <summary>
            /// Range is half-open: {start, end} covers rows start to end - 1, which is how sP fills
            /// its results and how sZ tests membership.
            /// </summary>
            public JQu Values;
            public int[] Range;

            public PendingBatch(JQu c, int[] e) {
                Range = e;
                Values = c;
            }
        }

        /// <summary>
        /// Collects the rows of an INSERT command and splits them into batches no longer than MaxPostLength.
        /// </summary>
        internal sealed class BulkInsertCommand {
            private MQr[] columns;
            private wAz builder;
            private vb context;
            private ConnectionParameters parameters;
            private Mvh query;
            private JQu values;
            private Queue<PendingBatch> batches;
            /// <summary>
            /// firstRow is the first row not yet moved into a pending batch and endRow is one past
            /// the last row added, so together they give the range of the rows in values.
            /// </summary>
            private int firstRow;
            private int endRow;

            public BulkInsertCommand(Mvh c, vb e, ConnectionParameters f) {
                this.query = c;
                this.parameters = f;
                context = e;
                values = new JQu();
                this.batches = new Queue<PendingBatch>();
                this.builder = new wAz();
                MYL options = wAz.F.I();
                options.M(true);
                this.builder.FQ(options);
            }

            public Mvh GetQuery() {
                Mvh result = this.query;
                return result;
            }

            /// <summary>
            /// The first row of a command fixes firstRow and loads the target table's columns once
            /// through LM.Y; c is the batch-wide row index from st.
            /// </summary>
            public void AddRow(int c, MrF e) {
                endRow = c + 1;
                if (this.columns == null) {
                    firstRow = c;
                    MvD table = this.query.T().ef();
                    this.columns = LM.Y(context, table.O(), table.a(), table.X());
                }

                // The size check happens before the new row is appended, so a batch can exceed
                // MaxPostLength by one row: with a limit of 100 and 40-character rows, rows 0 to 2
                // reach 124 characters, and row 3 queues [0,3) and starts a new batch.
                if (values.T() > this.parameters.MaxPostLength) {
                    int row = c;
                    this.batches.Enqueue(new PendingBatch(values, new int[] { firstRow, row }));
                    firstRow = row;
                    values = new JQu();
                } else {
                    if (values.T() > 0) {
                        values.io(", ");
                    }
                }

                SparkSQLConnector.AppendInsertValues(this.query, this.columns, this.builder, e, values, this.parameters);
            }

            public void Flush(int c) {
                // Queues the rows still held as the last batch of this command, covering
                // [firstRow, endRow), and starts an empty value buffer.
                this.batches.Enqueue(new PendingBatch(values, new int[] { firstRow, endRow }));
                values = new JQu();
            }

            public bool HasPending() {
                bool result = this.batches.Count > 0;
                return result;
            }

            public int[] NextBatch(JQu c) {
                PendingBatch batch = this.batches.Dequeue();
                // Writes a complete statement by appending to c: the INSERT prefix, then the batch
                // values, wrapped under the select syntax as ( SELECT STACK (n, ...)) AS T with n
                // rows, e.g. range {3,5} gives STACK (2, ...).
                SparkSQLConnector.AppendInsertPrefix(this.query, this.parameters, c);
                int[] range = batch.Range;

                if (this.parameters.UseInsertSelectSyntax) {
                    c.io("( SELECT STACK (").io(batch.Range[1] - batch.Range[0]).io(", ").io(batch.Values.ToString()).io(")) AS T");
                } else {
                    c.io(batch.Values.ToString());
                }

                return range;
            }
        }

        /// <summary>
        /// Reads the columns of a table with DESC.
        /// </summary>
        internal sealed class DescribeColumnReader : DA {
            private wsb connection;
            private ConnectionParameters parameters;
            private Dw table;
            private sO metadata;

            public DescribeColumnReader(wsb c, ConnectionParameters e, sO f) {
                connection = c;
                this.parameters = e;
                metadata = f;
            }

            /// <summary>
            /// Describes the table and returns its column count; any failure in DESC is caught and
            /// reported as 0 columns, so a missing table reads like one without columns.
            /// </summary>
            protected internal override int oo(MvD c) {
                int count;
                try {
                    this.table = this.DescribeTable(c);
                } catch (System.Exception) {
                    count = 0;
                    return count;
                }
                count = this.table.jt();
                return count;
            }

            protected internal override Dw Ac(MvD c, int e) {
                // Returns column e of the table stored by the last oo call, so oo must run first
                // for the same table.
                Dw column = this.table.ox(e);
                return column;
            }

            private Dw DescribeTable(MvD c) {
                string tableName = c.X();
                string schema = c.a();
                JQu command = new JQu();
                // Builds DESC with the escaped, backtick-quoted table, preceded by the quoted
                // schema and a dot when Yi.TI does not hold for the schema.
                command.io("DESC ");

                if (!Yi.TI(schema)) {
                    command.io("`").io(EscapeIdentifier(schema)).io("`.");
                }
                command.io("`").io(EscapeIdentifier(tableName)).io("`");

                this.table = Dw.L(tableName);
                vL reader = SparkSQLConnector.ExecuteQuery(connection, this.parameters, command.ToString());
                try {
                    while (reader.tx()) {
                        string name = (string)reader.GG(0, 16);
                        string type = (string)reader.GG(1, 16);
                        string comment = (string)reader.GG(2, 16);

                        // Reading stops at the # Partition Information row, after which DESC lists
                        // partition columns a second time, so they are not added twice.
                        if (Yi.Si(name, "# Partition Information"))
                            break;

                        // Rows where Yi.TI holds for the name or the type, such as blank separator
                        // lines, are skipped.
                        if (Yi.TI(name) || Yi.TI(type))
                            continue;

                        // wsw.R maps the server's type text; when the result's Y() is false the
                        // column is kept as a string-typed MQr, with the server's type text from
                        // k() stored as displayDataType when Yi.TI does not hold for it.
                        Dw column = wsw.R(name, type, c, metadata);
                        if (column.Y()) {
                            this.table.h(column);
                        } else {
                            int dataType = wsr.WH("string");
                            JQs properties = null;
                            string displayType = column.k();
                            if (!Yi.TI(displayType)) {
                                properties = new JQs();
                                properties.q("displayDataType", displayType);
                            }

                            MYE spec = metadata.O(dataType, null, null, null);
                            this.table.h(Dw.g(name, new MQr(0, c.O(), c.a(), tableName, name, dataType, spec.Y, spec.S, spec.U, false, true, false, true, false, false, false, null, null, properties)));
                        }
                    }
                } finally {
                    if (reader != null)
                        reader.to();
                }

                return this.table;
            }
        }

        /// <summary>
        /// Replaces a column reference with the matching selected column.
        /// </summary>
        internal sealed class ColumnReferenceRewriter : Ab {
            /// <summary>
            /// For an Mvp whose expression is an MAw, the selected columns of ass are searched for
            /// the first one with the same name, also requiring the same table name when both sides
            /// carry a table; on a match a new Mvp is built around that column, keeping the other
            /// three parts of c.
            /// </summary>
            protected override Mvp Gf(Mvp c) {
                Mhw<MhA> columns = ass.eK();
                Mhh expression = c.n();

                if (!(expression is MAw))
                    return c;

                int index = -1;
                MAw reference = (MAw)expression;

                for (int i = 0; i < columns.h(); i++) {
                    string tableName = null;
                    MvD table = columns.T(i).ut();
                    if (table != null)
                        tableName = table.X();

                    string name = columns.T(i).E();

                    if (tableName != null && reference.ut() != null) {
                        if (Yi.Si(tableName, reference.a()) && Yi.Si(name, reference.E()))
                            index = i;
                    } else {
                        if (Yi.Si(name, reference.E()))
                            index = i;
                    }

                    if (index != -1)
                        break;
                }

                if (index != -1)
                    return new Mvp(columns.T(index), c.h(), c.I(), c.D());

                return c;
            }
        }
    }
}
