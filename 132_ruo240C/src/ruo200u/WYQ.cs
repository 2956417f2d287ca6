/*
 * Acts as the user connection for SQL Server work. It finds its TDS connection by the
 * "_userconnection" value through a WYO manager whose dictionary is static, so every instance
 * shares it, and forwards transaction, metadata and execution calls to that connection. hA opens
 * the connection, records the database and builds the batch handler; hn closes it and drops its
 * dictionary entry. Batch calls go to the handler made in hA, so VV and hJ throw until hA has
 * completed.
 */
namespace ruo200u {
    internal class WYQ : Rn, Rd, nR {
        /// <summary>
        /// Cast from the data context in the constructor; connection-name and option lookups go
        /// through it, and it is handed on to WYO, WYX, WYa and WYz.
        /// </summary>
        private nE context;

        /// <summary>
        /// Created in the constructor with this instance as owner; because WYO's dictionary is
        /// static, instances that read the same "_userconnection" name share one WWv.
        /// </summary>
        private WYO dataManager;

        /// <summary>
        /// Null until hA runs; the batch members below check for null and then do nothing or return
        /// 0, null or an empty array.
        /// </summary>
        private Rd batchHandler;

        /// <summary>
        /// Created on the first call to T() and then cached for the life of this object.
        /// </summary>
        private ll fileServer;

        /// <summary>
        /// Built on the first hA and reused by later opens, so only batchHandler is rebuilt for
        /// each opened connection.
        /// </summary>
        private WYz batchFactory;

        private readonly Hv dialect;

        /// <summary>
        /// Assigned as the last step of hA; VV and hJ pass it to EnsureOpen, so they throw before
        /// the first successful hA.
        /// </summary>
        private WWv openedConnection;

        /// <summary>
        /// The data source given at construction, returned unchanged by hU.
        /// </summary>
        private Rn outerConnection;

        // Summary:
        //     Retrieves the FileServer for accessing the UserFileSystem.
        public ll T() {
            ll server;
            // The file server is built with this context and this instance as owner on the first
            // call, and that same object is returned afterwards.
            bool skip = !(fileServer == null);
            if (!skip) {
                fileServer = new ll(context, this);
            }

            server = fileServer;
            return server;
        }

        // Summary:
        //     Gets the OAuth AccessToken.
        //
        // Throws:
        //   System.Exception:
        //     Thrown if one of the parameters are improperly set or if a SQLException is
        //     thrown upon reading the OAuth file.
        private void PrepareManagedIdentity() {
            WnF handler;
            ll server;
            Fia request;
            FnW parameters;
            string clientId;
            // Does nothing unless Xz.vf matches "AzureMSI" against the value read with Cw("").
            // Otherwise it gets a request from the file server, sets its resource parameter and
            // sends it through a new WnF handler.
            bool skip = !Xz.vf("AzureMSI", context.Cw(""));
            if (!skip) {
                handler = new WnF();
                server = T();
                request = server.M((lj)null, (ji)null);
                parameters = request.ds();
                parameters.ko("resource", "https://database.windows.net/");
                clientId = context.Cw("oauthclientid");
                // client_id is added only when Xz.Ho(clientId) returns false; otherwise the
                // request carries the resource parameter alone.
                skip = Xz.Ho(clientId);
                if (!skip) {
                    parameters.ko("client_id", clientId);
                }

                request.sg(handler, parameters);
            }
        }

        // Summary:
        //     Factory constructor for UserConnection.
        //
        // Parameters:
        //   dataContext:
        //     The IDataContext object.
        //
        //   sqlServerDataSource:
        //     The SQLServerDataSource object.
        public WYQ(dQ dataContext, Rn sqlServerDataSource) : this(dataContext, sqlServerDataSource, new WRH()) {
        }

        /// <summary>
        /// The two-argument constructor forwards here with a new WRH dialect, and hC later skips
        /// its ";" suffix when the dialect is WRH. WYO receives this instance and passes it to each
        /// WYg it creates.
        /// </summary>
        public WYQ(dQ dataContext, Rn sqlServerDataSource, Hv dialect) {
            context = (nE)dataContext.S();
            dataManager = new WYO(context, this);
            this.dialect = dialect;
            outerConnection = sqlServerDataSource;
        }

        // Summary:
        //     Determines the connection's "AutoCommit" mode.
        //
        // Returns:
        //     The "AutoCommit" mode.
        //
        // Throws:
        //   System.Exception:
        //     Thrown if a SQLException is encountered while calling the associated method
        //     in the TDSConnection object.
        public bool hk() {
            // Like the other transaction members, this goes through GetOpenConnection. That call
            // throws "The connection is not open." before the WWv is touched if the named
            // connection is not open.
            bool autoCommit = GetOpenConnection().oA();
            return autoCommit;
        }

        // Summary:
        //     Sets the "AutoCommit" mode.
        //
        // Parameters:
        //   autoCommit:
        //     True if AutoCommit is to be turned on; false otherwise.
        //
        // Throws:
        //   System.Exception:
        //     Thrown if a SQLException is encountered while calling the associated method
        //     in the TDSConnection object.
        public void hz(bool autoCommit) {
            GetOpenConnection().Xn(autoCommit);
        }

        public void hf() {
        }

        // Summary:
        //     Commits the database transaction.
        //
        // Throws:
        //   System.Exception:
        //     Thrown if a SQLException is encountered while calling the associated method
        //     in the TDSConnection object.
        public void hl() {
            GetOpenConnection().oB();
        }

        // Summary:
        //     Rollbacks the database transaction.
        //
        // Throws:
        //   System.Exception:
        //     Thrown if a SQLException is encountered while calling the associated method
        //     in the TDSConnection object.
        public void hd() {
            GetOpenConnection().of();
        }

        // Summary:
        //     Retrieves the transaction isolation level.
        //
        // Returns:
        //     The transaction isolation level.
        //
        // Throws:
        //   System.Exception:
        //     Thrown if a SQLException is encountered while calling the associated method
        //     in the TDSConnection object.
        public int hs() {
            int level = GetOpenConnection().on();
            return level;
        }

        // Summary:
        //     Sets the transaction isolation level.
        //
        // Parameters:
        //   transactionIsolation:
        //     The new transaction isolation level.
        //
        // Throws:
        //   System.Exception:
        //     Thrown if a SQLException is encountered while calling the associated method
        //     in the TDSConnection object.
        public void VI(int transactionIsolation) {
            GetOpenConnection().XB(transactionIsolation);
        }

        public void hB() {
        }

        public iQ wB(string name) {
            // Always throws zl naming getRelationalCatalogs; wf does the same for
            // getRelationalUsers.
            throw new zl(Xz.qP("The method '{0}' is not supported yet.", "getRelationalCatalogs"));
        }

        public iQ wf(string name) {
            throw new zl(Xz.qP("The method '{0}' is not supported yet.", "getRelationalUsers"));
        }

        public udu[] P(string catalog, string schema, string table, int type) {
            WWv connection = GetOpenConnection();
            WYE metadata;
            udu[] result;
            // Shared by the metadata methods below: an open connection gets a WYX built from its
            // stream (od) and settings factory (oy), and the else branch yields an empty array.
            bool skip = !connection.ok();
            if (!skip) {
                metadata = new WYX(context, connection.od(), connection.oy());
                result = metadata.hX(catalog, schema, table, type);
            } else {
                result = new udu[]{};
            }

            return result;
        }

        public uCj[] hP() {
            WWv connection = GetOpenConnection();
            WYE metadata;
            uCj[] result;
            // This test is the reverse of the other methods. The server is queried only when Xz.Ho
            // accepts the settings' Q value and the connection is open. Otherwise the result is
            // uCj.K over a one-element array holding Q, so Q = "Sales" gives a single entry built
            // from "Sales" and no WYX is created.
            bool skip = !Xz.Ho(connection.oP().Q) || !connection.ok();
            if (!skip) {
                metadata = new WYX(context, connection.od(), connection.oy());
                result = metadata.or();
            } else {
                string[] names = new string[]{connection.oP().Q};
                result = uCj.K(names);
            }

            return result;
        }

        public udM[] hg(string catalog) {
            WWv connection = GetOpenConnection();
            WYE metadata;
            udM[] result;
            bool skip = !connection.ok();
            if (!skip) {
                metadata = new WYX(context, connection.od(), connection.oy());
                result = metadata.Xd(catalog);
            } else {
                // Without an open connection, one udM is returned carrying the requested catalog,
                // with null for its other two arguments.
                udM[] schemas = new udM[]{new udM(catalog, null, null)};
                result = schemas;
            }

            return result;
        }

        public udO[] k(string catalog, string schema, string table, string[] types) {
            WWv connection = GetOpenConnection();
            WYE metadata;
            udO[] result;
            bool skip = !connection.ok();
            if (!skip) {
                metadata = new WYX(context, connection.od(), connection.oy());
                result = metadata.ho(catalog, schema, table, types);
            } else {
                result = new udO[]{};
            }

            return result;
        }

        public uCt[] z(string catalog, string schema, string table) {
            WWv connection = GetOpenConnection();
            WYE metadata;
            uCt[] result;
            bool skip = !connection.ok();
            if (!skip) {
                metadata = new WYX(context, connection.od(), connection.oy());
                result = metadata.ws(catalog, schema, table);
            } else {
                result = new uCt[]{};
            }

            return result;
        }

        public udE[] hI(string catalog, string schema, string table) {
            WWv connection = GetOpenConnection();
            WYE metadata;
            udE[] result;
            bool skip = !connection.ok();
            if (!skip) {
                metadata = new WYX(context, connection.od(), connection.oy());
                result = metadata.wU(catalog, schema, table);
            } else {
                result = new udE[]{};
            }

            return result;
        }

        public udt[] hh(string catalog, string schema, string table) {
            WWv connection = GetOpenConnection();
            WYE metadata;
            udt[] result;
            bool skip = !connection.ok();
            if (!skip) {
                metadata = new WYX(context, connection.od(), connection.oy());
                // Only catalog and schema reach Ps; the table argument is not passed on.
                result = metadata.Ps(catalog, schema);
            } else {
                result = new udt[]{};
            }

            return result;
        }

        public udg[] hV(string catalog, string schema, string table) {
            WWv connection = GetOpenConnection();
            WYE metadata;
            udg[] result;
            bool skip = !connection.ok();
            if (!skip) {
                metadata = new WYX(context, connection.od(), connection.oy());
                result = metadata.wk(catalog, schema, table);
            } else {
                result = new udg[]{};
            }

            return result;
        }

        public lC hQ(udp function) {
            // The wrapper is bound to the result of GetStatementConnection. That is a newly opened
            // connection when the named one is marked not reusable, and hC reads it back through
            // Y().
            lC statement = new WYa(context, function, GetStatementConnection());
            return statement;
        }

        public udS hE(lC statement) {
            // Returns null for any statement without looking anything up.
            udS result = null;
            return result;
        }

        private void EnsureOpen(WWv connection) {
            // Throws when the connection is null or its ok() is false; hC, VV and hJ call it
            // before doing any work.
            bool isOpen = connection != null && connection.ok();
            if (!isOpen) {
                throw new System.Exception("The connection is not open.");
            }
        }

        public iQ hC(lC statement, udd parameters, int maxRows) {
            WWv connection = null;
            udp function;
            uiv query;
            string sql;
            WWO command;
            uiO procedure;
            udg[] procedureParams;
            WYF procedureResult;
            uYW outputParams;
            ubY call;
            WFO executed;
            WEX target;
            udi[] columns;
            uYH<object[]> rows;
            int count;
            MF format;
            iQ result;
            // A WYa carries the connection it was created with; any other lC gets one from
            // GetStatementConnection, which may open a new connection.
            bool skip = statement is WYa;
            if (!skip) {
                connection = GetStatementConnection();
            } else {
                connection = ((WYa)statement).Y();
            }

            EnsureOpen(connection);
            function = statement.Uz();
            query = function.F();
            // With the settings' djh flag set, SH.F merges the parameters into the raw text from
            // query.W(); otherwise WEj.T renders the query through the dialect.
            skip = !connection.oP().djh;
            if (!skip) {
                sql = SH.F(query.W(), parameters);
            } else {
                skip = parameters == null;
                if (!skip) {
                    sql = WEj.T(dialect, query, parameters);
                } else {
                    sql = WEj.T(dialect, query, null);
                }
            }

            // For type 27, the generated SQL is parsed into a procedure call, its parameter
            // definitions are looked up through context.hr, and it runs as a WYS command.
            // Parameters whose e() is 2 or 4 are collected and passed to the WWQ result together
            // with the procedure result.
            skip = !(function.F().Y() == (uHS)27);
            if (!skip) {
                procedure = unK.R(new uHK(sql), new WRH());
                procedureParams = context.hr(procedure.K(), procedure.u(), procedure.F());
                command = new WYS(connection.od(), procedure.H(), WEj.e(parameters, procedureParams, connection.oP()), connection.oy());
                procedureResult = (WYF)command.oJ();
                // The same pair of WEj calls with 170 follows each of the three execution paths in
                // this method.
                WEj.O<WXp>(connection, 170, procedureResult.F(), 3);
                WEj.q(170, procedureResult.F());
                outputParams = new uYW();
                foreach (udg procedureParam in procedureParams) {
                    skip = procedureParam.e() != 2 && !(procedureParam.e() == 4);
                    if (!skip) {
                        outputParams.G(procedureParam);
                    }
                }

                result = new WWQ(procedureResult, MF.bdo, outputParams.H(), context.wo());
            } else {
                // For type 18, the procedure comes from the already parsed call (Ta().yJ()) rather
                // than from reparsing the SQL text, and it runs as a WYn command. Output
                // parameters are gathered as in the type 27 branch.
                skip = !(function.F().Y() == (uHS)18);
                if (!skip) {
                    call = function.F().Ta();
                    procedure = call.yJ();
                    procedureParams = context.hr(procedure.K(), procedure.u(), procedure.F());
                    command = new WYn(connection.od(), procedure.H(), WEj.e(parameters, procedureParams, connection.oP()), connection.oy());
                    procedureResult = (WYF)command.oJ();
                    WEj.O<WXp>(connection, 170, procedureResult.F(), 3);
                    WEj.q(170, procedureResult.F());
                    outputParams = new uYW();
                    foreach (udg procedureParam in procedureParams) {
                        skip = procedureParam.e() != 2 && !(procedureParam.e() == 4);
                        if (!skip) {
                            outputParams.G(procedureParam);
                        }
                    }

                    result = new WWQ(procedureResult, MF.bdo, outputParams.H(), context.wo());
                } else {
                    // A ";" is appended only for type 28, and only when the dialect is not WRH.
                    skip = dialect is WRH || !(function.F().Y() == (uHS)28);
                    if (!skip) {
                        sql += ";";
                    }

                    command = new WYW(connection.od(), connection.oy(), sql);
                    executed = command.oJ();
                    // A WYa keeps the executed statement so that Vh can later close it through
                    // T().
                    skip = !(statement is WYa);
                    if (!skip) {
                        ((WYa)statement).N(executed);
                    }

                    WEj.O<WXp>(connection, 170, executed.F(), 3);
                    WEj.q(170, executed.F());
                    // For type 4, the statement is closed and a one-row result is built for the
                    // target resolved from query.T().yJ(). When WYE.p accepts the columns, WEj.K
                    // reads the row from the connection; otherwise WEj.Y builds it from the query
                    // and parameters. The WWp is given a count of 1.
                    skip = !(function.F().Y() == (uHS)4);
                    if (!skip) {
                        executed.p();
                        procedure = query.T().yJ();
                        target = WEX.i(procedure, connection.oP());
                        columns = WYE.S(context, target.T, target.Y, procedure.F(), true);
                        rows = new uYH<object[]>();
                        skip = !WYE.p(columns);
                        if (!skip) {
                            rows.Add(WEj.K(connection.od(), connection.oy()));
                        } else {
                            rows.Add(WEj.Y(query, parameters, columns));
                        }

                        result = new WWp(columns, rows, 1, MF.bdo);
                    } else {
                        // Types 3 and 6 both close the statement and return the value of
                        // executed.S(), cast to int, as a count-only WWp.
                        skip = !(function.F().Y() == (uHS)3);
                        if (!skip) {
                            count = (int)executed.S();
                            executed.p();
                            result = new WWp(count);
                        } else {
                            skip = !(function.F().Y() == (uHS)6);
                            if (!skip) {
                                count = (int)executed.S();
                                executed.p();
                                result = new WWp(count);
                            } else {
                                // Any other type returns a WWg that reads from the still-open
                                // statement. Its format comes from context.Ct(), or from
                                // MF.bdo.v() when context is null, and is then adjusted from the
                                // BooleanAsBit option.
                                format = null;
                                skip = context == null;
                                if (!skip) {
                                    format = context.Ct();
                                } else {
                                    format = MF.bdo.v();
                                }

                                format.a(Xz.vt(context.Cw("BooleanAsBit"), true));
                                result = new WWg(executed, format, context.wo());
                            }
                        }
                    }
                }
            }

            return result;
        }

        public void hy() {
            WWv connection = null;
            try {
                // dataManager.F builds a separate connection named "__" and opens it, and the
                // finally block closes it. If F throws, the assignment never happens and there is
                // nothing to close.
                connection = dataManager.F(context);
            } finally {
                bool skip = connection == null;
                if (!skip) {
                    connection.os();
                }
            }
        }

        public void hA() {
            string initiateOAuth, accessToken;
            WWv connection;
            string database;
            // With AzureAD selected, hA returns without opening when Xz.vf matches initiateoauth
            // against "OFF" and Xz.Ho accepts the access token value; any other combination
            // continues.
            bool skip = !Xz.vf("AzureAD", context.Cw(""));
            if (!skip) {
                initiateOAuth = context.Cw("initiateoauth");
                accessToken = context.Cw("oauthaccesstoken");
                skip = !Xz.vf(initiateOAuth, "OFF") || !Xz.Ho(accessToken);
                if (!skip) {
                    return;
                }
            }

            // GetConnection(false) fetches or creates the named connection without requiring it to
            // be open, and oU then opens it.
            PrepareManagedIdentity();
            connection = GetConnection(false);
            database = connection.oP().Q;
            connection.oU();
            // Q is read before opening, but the value stored under "Database" is re-read after oU.
            // It is written only when the earlier read satisfied Xz.Ho.
            skip = !Xz.Ho(database);
            if (!skip) {
                context.hr("Database", connection.oP().Q);
            }

            skip = !(batchFactory == null);
            if (!skip) {
                batchFactory = new WYz(context);
            }

            // openedConnection is assigned last, so if any earlier step throws, VV and hJ still
            // fail in EnsureOpen.
            batchHandler = batchFactory.K(connection);
            openedConnection = connection;
        }

        public void hn() {
            string name = context.Cw("_userconnection");
            try {
                // dataManager.S creates and caches a connection when the name is missing, so
                // disconnecting an unknown name builds one only to close it.
                try {
                    WWv connection = dataManager.S(name);
                    connection.os();
                } catch (System.Exception ex) {
                    lO log = context.Cn();
                    bool skip = log == null;
                    if (!skip) {
                        log.VC(2, "TDSDataContext", "disconnect error " + Xz.eP(ex));
                    }
                }
            } finally {
                // The entry is removed even after a failed close, so the next lookup of this name
                // through S creates a fresh WWv.
                dataManager.p(name);
            }
        }

        public Rn hU() {
            Rn result = outerConnection;
            return result;
        }

        public void Vh(lC statement) {
            // Only WYa statements keep an executed WFO, and for them T() closes it if one was
            // stored; other lC types are ignored.
            bool skip = !(statement is WYa);
            if (!skip) {
                ((WYa)statement).T();
            }
        }

        private WWv GetOpenConnection() {
            WWv connection = GetConnection(true);
            return connection;
        }

        private WWv GetConnection(bool requireOpen) {
            string name = context.Cw("_userconnection");
            WWv connection = dataManager.S(name);
            WWv result;
            // With requireOpen false the connection is returned as found; hA relies on this to get
            // a connection it can then open itself.
            bool skip = !requireOpen || connection.ok();
            if (!skip) {
                throw new System.Exception("The connection is not open.");
            }

            result = connection;
            return result;
        }

        private WWv GetStatementConnection() {
            string name = context.Cw("_userconnection");
            WWv connection = dataManager.S(name);
            WWv result;
            // When the named connection is marked not reusable (ol is false), WYO.F builds and
            // opens a new connection named "__". That connection is not added to the shared
            // dictionary.
            bool reusable = connection.ol();
            if (!reusable) {
                result = dataManager.F(context);
            } else {
                result = connection;
            }

            return result;
        }

        public void VV(uiv query) {
            // Requires hA to have completed; with no handler, the query is dropped without error.
            EnsureOpen(openedConnection);
            bool skip = batchHandler == null;
            if (!skip) {
                batchHandler.VV(query);
            }
        }

        // Summary:
        //     Sets the batched statement to be used in the next execution.
        //
        // Parameters:
        //   batched:
        //     The query string.
        //
        //   param:
        //     The parameters used for the execute batch statement.
        public void hs(uiv batched, udd param) {
            // Unlike VV and hJ, this does not call EnsureOpen; before hA it simply does nothing.
            bool skip = batchHandler == null;
            if (!skip) {
                batchHandler.hs(batched, param);
            }
        }

        // Summary:
        //     Executes the previously batched statements.
        public void ht() {
            bool skip = batchHandler == null;
            if (!skip) {
                batchHandler.ht();
            }
        }

        // Summary:
        //     Retrieves the updated counts from the last batch execution.
        //
        // Returns:
        //     The number of updated rows for each previously batched statement.
        //
        // Throws:
        //   System.Exception:
        //     Thrown if the connection has not already been initialized and established.
        public int[] hJ() {
            // Throws before hA; once a handler exists the counts come from it, otherwise the
            // result is an empty array.
            EnsureOpen(openedConnection);
            int[] counts;
            bool skip = batchHandler == null;
            if (!skip) {
                counts = batchHandler.hJ();
            } else {
                counts = new int[]{};
            }

            return counts;
        }

        // Summary:
        //     Returns the update count for the statement at the specified index position.
        //
        // Parameters:
        //   index:
        //     The index of the statement whose update count is to be retrieved.
        //
        // Returns:
        //     The update count of the statement at the specified index position.
        public int VC(int index) {
            // Returns 0 for any index when no handler exists; the index is not checked here.
            int count;
            bool skip = batchHandler == null;
            if (!skip) {
                count = batchHandler.VC(index);
            } else {
                count = 0;
            }

            return count;
        }

        public System.Exception Vw(int index) {
            System.Exception error;
            bool skip = batchHandler == null;
            if (!skip) {
                error = batchHandler.Vw(index);
            } else {
                error = null;
            }

            return error;
        }

        public int hr() {
            int count;
            bool skip = batchHandler == null;
            if (!skip) {
                count = batchHandler.hr();
            } else {
                count = 0;
            }

            return count;
        }
    }
}
