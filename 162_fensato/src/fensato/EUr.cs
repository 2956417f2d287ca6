/*
 * Provides a database connection over a pool of cluster nodes, reading catalog metadata and
 * executing parsed statements. The constructor takes or creates a node pool, shared through a
 * static dictionary keyed by connection name. WJ picks a working node and builds the
 * per-connection services that most metadata and execution methods rely on. Wk closes every
 * session in the pool and unregisters it. tO turns each parsed statement into translated query
 * text and returns either a paging reader built on EUb or an EIE count result. Batch calls are
 * forwarded to an EIS built when services are initialized.
 */
using System;

namespace fensato
{
    /// <summary>
    /// Connection object: the metadata methods and tO need the session set by WJ or WN, and
    /// schemaInfo, translator, batch and preparedStatements exist only after WJ has run
    /// InitializeServices.
    /// </summary>
    internal class EUr : Ky, KL
    {
        private IO connectionInfo;
        private string connectionName;
        private zy formatSettings;
        private EUW session;
        private EUI schemaInfo;
        private ETM translator;
        private string queryOption;
        private bool queryOptionEnabled;
        /// <summary>
        /// Set only by InitializeServices. A null value lets WJ tell an opened connection from one
        /// that WN has only tested.
        /// </summary>
        private EIS batch;
        private EUP nodePool;
        /// <summary>
        /// Maps a statement key (statement.T()) to the prepared form stored by Wy. An insert run by
        /// tO looks for its key here first.
        /// </summary>
        private OJM<string, ETd> preparedStatements;
        private Cy typeMap;

        /// <summary>
        /// Shared by every EUr in the process. Instances with the same connection name get the same
        /// EUP, and every non-My info uses the empty-string key.
        /// </summary>
        private static readonly OJM<string, EUP> NodePools = new OJM<string, EUP>();

        public EUr() : this((IO)null, (string)null, false)
        {
        }

        public EUr(IO info) : this(info, (string)null, false)
        {
        }

        /// <summary>
        /// Each overload ends here. Settings come from the info only when it is a My. Otherwise the
        /// name is empty and defaults are used for formats and type mapping.
        /// </summary>
        public EUr(IO info, string option, bool optionEnabled)
        {
            queryOption = option;
            queryOptionEnabled = optionEnabled;
            connectionInfo = info;
            if (info is My)
            {
                connectionName = ((My)info).Em();
                formatSettings = ((My)info).Jz();
                // When PP.sz holds for the DateTimeStringFormat property, a fixed date-time
                // pattern with fractional seconds and an offset is put into the format settings.
                if (PP.sz(info.JJ("DateTimeStringFormat")))
                {
                    formatSettings.Eo("yyyy-MM-dd'T'HH:mm:ss.fff zzz");
                }

                typeMap = ((My)info).Mk();
            }
            else
            {
                connectionName = "";
                formatSettings = zy.i;
                typeMap = new Ch(null);
            }

            // Reuses a pool that another instance registered under the same name. Otherwise a new
            // pool is named, given the info's logger (or null without an info) and registered.
            if (NodePools.ContainsKey(connectionName))
            {
                nodePool = NodePools.m(connectionName);
            }
            else
            {
                nodePool = new EUP();
                nodePool.U(connectionName);
                nodePool.S(connectionInfo != null ? connectionInfo.Jy() : null);
                NodePools.n(connectionName, nodePool);
            }
        }

        /// <summary>
        /// Throws when no session has been assigned yet or when qz() reports the session as not
        /// open.
        /// </summary>
        private void EnsureOpen(EJz connection)
        {
            if (connection == null || !connection.qz())
            {
                throw EUU.h("DataContext", "The connection is not open.", new object[0]);
            }
        }

        /// <summary>
        /// This and the neighbouring accessors only check that the session is open and then return
        /// a fixed value or do nothing.
        /// </summary>
        public bool Wt()
        {
            EnsureOpen(session);
            return false;
        }

        public void Wq(bool value)
        {
        }

        public void WO()
        {
            EnsureOpen(session);
        }

        public void WE()
        {
            EnsureOpen(session);
        }

        public void WA()
        {
            EnsureOpen(session);
        }

        public int Wu()
        {
            EnsureOpen(session);
            return 0;
        }

        public void Wx(int value)
        {
            EnsureOpen(session);
        }

        public void WM()
        {
        }

        /// <summary>
        /// A My info supplies its own catalog list. Any other info is reported as a single catalog,
        /// named by its Jl() value.
        /// </summary>
        public VzS[] WW()
        {
            if (connectionInfo is My)
            {
                return ((My)connectionInfo).JG();
            }

            string[] catalogs = new string[1];
            catalogs[0] = connectionInfo.Jl();
            return VzS.b(catalogs);
        }

        /// <summary>
        /// CheckSession may first swap the session for another node, so the schema list is read
        /// from whichever node is then active.
        /// </summary>
        public OWb[] Ws(string catalog)
        {
            CheckSession();
            EIW schemas = new EIW(session, catalog);
            return schemas.V();
        }

        public OWC[] d(string catalog, string schema, string table, string[] tableTypes)
        {
            EnsureOpen(session);
            CheckSession();
            // A null type list means both tables and views. Types matching neither TABLE nor VIEW
            // under PP.xc add nothing.
            if (tableTypes == null)
            {
                tableTypes = new string[] { "TABLE", "VIEW" };
            }

            VJf tables = new VJf();
            // Each list entry is handled on its own, so a type given twice runs its lookup twice
            // against the same result list.
            foreach (string tableType in tableTypes)
            {
                if (PP.xc("TABLE", tableType))
                {
                    AddTables(catalog, schema, tables);
                }

                if (PP.xc("VIEW", tableType))
                {
                    AddViews(catalog, schema, tables);
                }
            }

            return tables.D();
        }

        /// <summary>
        /// Adds table metadata for one schema, or for every schema in the catalog when no schema is
        /// known. A failure outside a single schema is rethrown with the connection name and
        /// schema.
        /// </summary>
        private void AddTables(string catalog, string schema, VJf tables)
        {
            try
            {
                if (catalog == null)
                {
                    catalog = connectionInfo.Jl();
                }

                // A schema for which PP.sz holds is replaced by the default schema from the
                // session configuration (c().F).
                if (PP.sz(schema))
                {
                    schema = session.c().F;
                }

                // A non-empty schema reads just that keyspace and returns. An empty or null schema
                // falls through and walks every schema from EIW.
                if (schema != null && schema.Length > 0)
                {
                    EUN keyspace = EUN.a(session, catalog, schema);
                    keyspace.K(typeMap);
                    AddTableSchema(catalog, schema, session.c(), keyspace, typeMap, tables);
                    return;
                }

                // While walking schemas, an error in one schema is logged at level 1 and the walk
                // moves on, so the result can be partial without any exception.
                EIW schemas = new EIW(session, catalog);
                foreach (OWb entry in schemas.V())
                {
                    EUN entryKeyspace = EUN.a(session, entry.c(), entry.V());
                    entryKeyspace.K(typeMap);
                    try
                    {
                        AddTableSchema(entry.c(), entry.V(), session.c(), entryKeyspace, typeMap, tables);
                    }
                    catch (Exception error)
                    {
                        session.Av(1, PP.BV(error));
                    }
                }
            }
            catch (Exception ex)
            {
                throw EUU.h("getTables", "The connection '{0}' failed to get the table metadata for '{1}': {2}.", new object[] { connectionName, schema, PP.BV(ex) });
            }
        }

        /// <summary>
        /// The Relational mode without the w flag uses the EIM reader with the type map; every
        /// other configuration uses EIC. The calls run in a fixed order: catalog, schema, config,
        /// then xk() before the tables are read with xM().
        /// </summary>
        private static void AddTableSchema(string catalog, string schema, EUy config, EUN keyspace, Cy typeMap, VJf tables)
        {
            EId reader;
            if (config.lq.Equals("Relational") && !config.w)
            {
                reader = new EIM(keyspace, typeMap);
            }
            else
            {
                reader = new EIC(keyspace);
            }

            reader.V(catalog);
            reader.L(schema);
            reader.g(config);
            reader.xk();
            tables.r(reader.xM());
        }

        /// <summary>
        /// Works like AddTables, but the single-schema path is taken for any non-null schema. An
        /// empty string that survives the default lookup therefore reads one keyspace here, while
        /// AddTables would walk all schemas.
        /// </summary>
        private void AddViews(string catalog, string schema, VJf tables)
        {
            try
            {
                if (catalog == null)
                {
                    catalog = connectionInfo.Jl();
                }

                if (PP.sz(schema))
                {
                    schema = session.c().F;
                }

                // When a schema is known, the views come straight from that keyspace's xW() and
                // the method returns.
                if (schema != null)
                {
                    EUN keyspace = EUN.a(session, catalog, schema);
                    keyspace.K(typeMap);
                    AddViewSchema(keyspace, tables);
                    return;
                }

                EIW schemas = new EIW(session, catalog);
                foreach (OWb entry in schemas.V())
                {
                    EUN entryKeyspace = EUN.a(session, entry.c(), entry.V());
                    entryKeyspace.K(typeMap);
                    try
                    {
                        AddViewSchema(entryKeyspace, tables);
                    }
                    catch (Exception error)
                    {
                        session.Av(1, PP.BV(error));
                    }
                }
            }
            catch (Exception ex)
            {
                throw EUU.h("getViews", "The connection '{0}' failed to get the table metadata for '{1}': {2}.", new object[] { connectionName, schema, PP.BV(ex) });
            }
        }

        /// <summary>
        /// Appends the views that the keyspace reports through xW() to the shared result list.
        /// </summary>
        private static void AddViewSchema(EUN keyspace, VJf tables)
        {
            tables.r(keyspace.xW());
        }

        /// <summary>
        /// Column lookup follows the same pattern as the table lookup: a null catalog takes the
        /// info's Jl(), and a non-empty schema reads one keyspace. Otherwise every schema is
        /// walked, and a schema that fails is logged at level 0 and skipped.
        /// </summary>
        public Vzb[] H(string catalog, string schema, string table, string column)
        {
            EnsureOpen(session);
            if (catalog == null)
            {
                catalog = connectionInfo.Jl();
            }

            CheckSession();
            AV columns = new AV();
            if (schema != null && schema.Length > 0)
            {
                EUN keyspace = EUN.a(session, catalog, schema);
                keyspace.K(typeMap);
                AddColumns(catalog, schema, keyspace, columns, table);
                return columns.L();
            }

            EIW schemas = new EIW(session, catalog);
            foreach (OWb entry in schemas.V())
            {
                EUN entryKeyspace = EUN.a(session, entry.c(), entry.V());
                entryKeyspace.K(typeMap);
                try
                {
                    AddColumns(entry.c(), entry.V(), entryKeyspace, columns, table);
                }
                catch (Exception ex)
                {
                    session.Av(0, PP.BV(ex));
                }
            }

            return columns.L();
        }

        /// <summary>
        /// Chooses the column source. In Relational mode without w, a table name that matches none
        /// of the keyspace's xJ() names is read through the EIM relational reader. Matched names,
        /// and every other mode, go on to the schemaInfo check.
        /// </summary>
        private void AddColumns(string catalog, string schema, EUN keyspace, AV columns, string table)
        {
            if (session.c().lq.Equals("Relational") && !session.c().w)
            {
                bool matched = false;
                foreach (string name in keyspace.xJ())
                {
                    if (PP.xc(name, table))
                    {
                        matched = true;
                    }
                }

                // matched is true only if PP.xc accepted at least one name. A table found among
                // xJ() therefore skips the relational reader.
                if (!matched)
                {
                    EId relationalReader = new EIM(keyspace, typeMap);
                    relationalReader.g(session.c());
                    relationalReader.V(catalog);
                    relationalReader.L(schema);
                    relationalReader.xk();
                    columns.r(relationalReader.yp(table));
                    return;
                }
            }

            // schemaInfo is assigned only in InitializeServices, so WJ must have run before
            // columns are requested. When f() holds, the EIf reader also gets the connection info.
            // Otherwise the keyspace answers directly through yv(table).
            if (schemaInfo.f())
            {
                EId reader = new EIf(keyspace, typeMap, connectionInfo);
                reader.g(session.c());
                reader.V(catalog);
                reader.L(schema);
                reader.xk();
                columns.r(reader.yp(table));
            }
            else
            {
                columns.r(keyspace.yv(table));
            }
        }

        public OWL[] tN(string catalog, string schema, string table)
        {
            return null;
        }

        public Vzf[] R(string catalog, string schema, string table, int scope)
        {
            return new Vzf[0];
        }

        /// <summary>
        /// The info is cast to My, so this lookup needs a My connection info.
        /// </summary>
        public VzA[] tJ(string catalog, string schema, string table)
        {
            return fS.T((My)connectionInfo, catalog, schema, table);
        }

        public OWU[] tk(string catalog, string schema, string table)
        {
            return new OWU[0];
        }

        public OWI[] tM(string catalog, string schema, string table)
        {
            return new OWI[0];
        }

        public IT WG(OWT statement)
        {
            return new Id(connectionInfo, statement);
        }

        /// <summary>
        /// Prepares only statements whose parsed root is a VdN; anything else returns null. The
        /// statement is translated, sent to the session for preparation, and the prepared form is
        /// stored under statement.T() for tO to use later.
        /// </summary>
        public OWr Wy(IT command)
        {
            EnsureOpen(session);
            CheckSession();
            OWT statement = command.kq();
            VCN parsed = statement.g();
            if (parsed.I() == null || !(parsed.I() is VdN))
            {
                return null;
            }

            VTh query = ETO.S(parsed.I(), connectionInfo, translator);
            string text = ETO.S(query, session.c().x);
            EdJ prepared = session.r(text);
            ETd entry = new ETd(prepared.V(), prepared.L());
            // The returned metadata has the columns of an empty EIE count result and no parameter
            // description.
            preparedStatements.n(statement.T(), entry);
            return new OWr(Vzz.j(new EIE(0).Jd()), null);
        }

        /// <summary>
        /// Runs a statement and picks the result type by statement kind. Select returns a paging
        /// reader. Insert, Create, Drop and all other kinds return an EIE count. Every failure is
        /// rethrown with the connection name and the untranslated text.
        /// </summary>
        public SN tO(IT command, OWK parameters, int behavior)
        {
            EnsureOpen(session);
            CheckSession();
            OWT statement = command.kq();
            // A VCX statement skips translation entirely: its raw text goes to an ETK reader.
            if (statement.g().I() is VCX)
            {
                return new ETK(session, statement.g().n(), false);
            }

            VTh query = statement.g().I();
            string sql = statement.g().n();
            VTI<VTf> selectItems = new VTI<VTf>();
            // With a parsed query and without the w flag, the select list is captured before
            // translation and a VMV wrapper is unwrapped through ds(). Parameters are inlined into
            // the raw text only when there is no parsed query or w is set.
            if (query != null && !session.c().w)
            {
                selectItems = query.dy();
                if (query is VMV)
                {
                    query = (VTh)query.ds();
                }

                query = ETO.S(query, connectionInfo, translator);
            }
            else if (parameters != null && parameters.I() > 0)
            {
                sql = fS.U(sql, parameters);
            }

            // Computed from the select list captured above. When no translation happened, ETO.S
            // sees an empty list.
            bool singleExpression = ETO.S(selectItems);
            VfV statementType = statement.g().a();
            try
            {
                if (statementType == VfV.Select)
                {
                    // The checks below run in order and the first one that matches returns. A
                    // Relational table that EIA classifies as anything other than None is answered
                    // from an EdE plan, before filtering, query options or single-expression
                    // handling are considered.
                    if (session.c().lq.Equals("Relational") && query != null)
                    {
                        EIA tableInfo = EIA.r(connectionInfo, query.dG().Q() != null ? query.dG().Q() : session.c().F, query.dG().h());
                        // The schema is the query's own qualifier (dG().Q()) when it has one, or
                        // the session default otherwise. A Virtual table gets an ETX reader and
                        // any other kind an ETN reader, both with the same EIK column resolver.
                        if (tableInfo.L() != EIz.None)
                        {
                            ETA plan = new EdE(connectionInfo, (ETV)tableInfo).Y(session.c()).U(query);
                            plan.xA();
                            if (tableInfo.L() == EIz.Virtual)
                            {
                                return new ETX(session, plan.U(), plan.Y(), new EIK(connectionInfo, (VMQ)query, session.c(), typeMap));
                            }

                            return new ETN(session, plan.U(), plan.Y(), new EIK(connectionInfo, (VMQ)query, session.c(), typeMap));
                        }
                    }

                    // allowFiltering becomes true only when the dfx setting is on, w is off and
                    // the ETP checker accepts the statement. It is then passed to each text
                    // rendering that follows.
                    bool allowFiltering = false;
                    if (query != null && session.c().dfx && !session.c().w)
                    {
                        ETP checker = new ETP();
                        checker.MC(connectionInfo);
                        checker.EW(statement);
                        if (checker.V())
                        {
                            allowFiltering = true;
                        }
                    }

                    // An enabled query option takes priority over the remaining select paths. The
                    // option string goes to Edf with the rendered text.
                    if (IsQueryOptionEnabled() && !session.c().w)
                    {
                        string cql = ETO.L(query, sql, session.c().x, allowFiltering);
                        return new Edf(session, cql, queryOption, new EIh(connectionInfo.Jl(), EUM.U(session.c(), query.dG()), session.c(), typeMap));
                    }

                    // A single-expression select builds one result column from the first select
                    // item and reads it through EUJ, which fetches pages automatically.
                    if (singleExpression && !session.c().w)
                    {
                        string cql = ETO.o(query, session.c().x);
                        EIy resolver = new EIr(connectionInfo.Jl(), EUM.U(session.c(), query.dG()), session.c(), typeMap);
                        EIQ[] resultColumns = new EIQ[1];
                        resultColumns[0] = new EIQ(null, null, query.dy().j(0).U(), -1, null, null);
                        return new EUJ(session, cql, resolver.yF(resultColumns));
                    }

                    // When schemaInfo.f() holds and ETy.n accepts the statement, the rows are read
                    // through ETf, which also receives the format settings, translator and
                    // behaviour.
                    if (schemaInfo.f() && statement.g().I() != null && ETy.n(schemaInfo.K(), statement.g().r()))
                    {
                        EIy resolver = new EIK(connectionInfo, (VMQ)statement.g().r(), session.c(), typeMap);
                        string cql = ETO.L(query, sql, session.c().x, allowFiltering);
                        return new ETf(session, cql, resolver, formatSettings, translator, NM.c(behavior));
                    }

                    // With w set, the text goes through unchanged apart from any parameters
                    // inlined above.
                    if (session.c().w)
                    {
                        return new ETK(session, sql, NM.c(behavior));
                    }

                    string text = ETO.L(query, sql, session.c().x, allowFiltering);
                    EIy columnResolver = new EIP(connectionInfo.Jl(), EUM.U(session.c(), query.dG()), session.c(), typeMap, (VMQ)statement.g().r());
                    return new ETK(session, text, columnResolver, formatSettings, NM.c(behavior));
                }

                // Insert: runs the statement and then reports one row plus a key value taken from
                // the statement's own literals.
                if (statementType == VfV.Insert)
                {
                    EdK options = new EdK();
                    // With dgd on and w off, options gets one h(null, EIU.K, -1) entry for each
                    // item the ETh visitor collects from the query. For example, three collected
                    // items add three entries.
                    if (session.c().dgd && !session.c().w)
                    {
                        VTI<VTM> items = new VTI<VTM>();
                        query.Ap(new ETh(items, new ETL()));
                        VTd<VTM> itemEnumerator = items.a();
                        try
                        {
                            while (itemEnumerator.MoveNext())
                            {
                                options.h(null, EIU.K, -1);
                            }
                        }
                        finally
                        {
                            if (itemEnumerator != null)
                            {
                                ((IDisposable)itemEnumerator).Dispose();
                            }
                        }
                    }

                    // A statement prepared earlier by Wy runs as its prepared form with the
                    // parameters. Otherwise the text, translated unless w is set, is executed with
                    // the options built above.
                    if (preparedStatements.ContainsKey(statement.T()))
                    {
                        ETd prepared = preparedStatements.m(statement.T());
                        session.Q(prepared, parameters);
                    }
                    else
                    {
                        string cql = sql;
                        if (!session.c().w)
                        {
                            cql = ETO.S(query, sql, session.c().x, false, session.c().dgd);
                        }

                        session.D(cql, options);
                    }

                    // The row count is fixed at 1 and is not read from the server.
                    int rowCount = 1;
                    string generatedKey = null;
                    AV keyColumns = null;
                    VdN insert = null;
                    if (query != null)
                    {
                        insert = (VdN)query;
                    }

                    if (insert != null)
                    {
                        VMP target = insert.dG();
                        if (target != null)
                        {
                            Vzb[] tableColumns = connectionInfo.WM(target.V(), target.Q(), target.h());
                            keyColumns = new AV(tableColumns);
                            VJI<Vzb> keys = new VJI<Vzb>();
                            // keyColumns holds every column of the target table. Only the columns
                            // for which qC(index) holds are used to look up values.
                            for (int index = 0; index < keyColumns.K(); index++)
                            {
                                if (keyColumns.qC(index))
                                {
                                    keys.Add(keyColumns.P(index));
                                }
                            }

                            EEE<Vzb> keyEnumerator = keys.m();
                            try
                            {
                                // For each selected column, every non-null literal assigned to it
                                // overwrites generatedKey, so the last one visited wins. With two
                                // selected columns that both have literals, the second column's
                                // value is returned.
                                while (keyEnumerator.MoveNext())
                                {
                                    Vzb key = keyEnumerator.Current;
                                    VTI<VTf> values = insert.V(key.K(), null);
                                    VTd<VTf> valueEnumerator = values.a();
                                    try
                                    {
                                        while (valueEnumerator.MoveNext())
                                        {
                                            VMN literal = valueEnumerator.Current.e();
                                            if (literal != null)
                                            {
                                                generatedKey = literal.r("");
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        if (valueEnumerator != null)
                                        {
                                            ((IDisposable)valueEnumerator).Dispose();
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                if (keyEnumerator != null)
                                {
                                    ((IDisposable)keyEnumerator).Dispose();
                                }
                            }
                        }
                    }

                    return new EIE(rowCount, keyColumns, generatedKey, formatSettings);
                }

                // Create and Drop run the translated text, or the raw text when w is set, call c()
                // on the result, and report a count of zero.
                if (statementType == VfV.Create || statementType == VfV.Drop)
                {
                    string cql = sql;
                    if (!session.c().w)
                    {
                        cql = ETO.L(query, sql, session.c().x, false);
                    }

                    EdJ result = session.D(cql, null);
                    // Called on the result before the count is returned.
                    result.c();
                    return new EIE(0);
                }

                // Other statement kinds default to one affected row. When the text was translated,
                // ETy.h computes the count before the statement is sent.
                int affected = 1;
                if (query != null && !session.c().w)
                {
                    affected = ETy.h(session, query, session.c().x, session.c().dfx);
                }

                string commandText = sql;
                if (!session.c().w)
                {
                    commandText = ETO.L(query, sql, session.c().x, false);
                }

                session.D(commandText, null);
                return new EIE(affected);
            }
            catch (Exception ex)
            {
                // sql is the pre-translation text (with parameters inlined when that happened), so
                // the message shows what the caller supplied rather than what was sent.
                throw EUU.h("Query", "The connection '{0}' query failed to execute query '{1}': {2}.", new object[] { connectionName, sql, PP.BV(ex) });
            }
        }

        /// <summary>
        /// Tests the connection by picking a node and listing schemas. An empty list counts as
        /// failure. Every error is rethrown as a plain Exception with the original message
        /// appended. Services are not initialized here, so WJ still has to run them afterwards.
        /// </summary>
        public void WN()
        {
            if (session == null)
            {
                EUM.b(connectionInfo, nodePool);
            }

            EUL node = nodePool.S();
            session = node.b;
            try
            {
                // Ws also runs CheckSession, so with several nodes the session may be replaced
                // during the test.
                OWb[] schemas = Ws((string)null);
                if (schemas.Length == 0)
                {
                    throw new Exception("Query metadata failed.");
                }

                session.Av(2, "Connection tested successfully");
            }
            catch (Exception ex)
            {
                throw new Exception("Test connection failed, error: " + PP.BV(ex));
            }
        }

        /// <summary>
        /// Opens the connection. Without a session it fills the pool through EUM.b, takes a node
        /// and builds the services. When only WN has run (session set, batch null), it builds the
        /// services on the node already chosen.
        /// </summary>
        public void WJ()
        {
            if (session == null)
            {
                EUM.b(connectionInfo, nodePool);
                EUL node = nodePool.S();
                session = node.b;
                InitializeServices();
            }
            else if (batch == null)
            {
                InitializeServices();
            }
        }

        /// <summary>
        /// Closes the session of every node in this pool. Other EUr instances with the same
        /// connection name hold the same pool, so their sessions are closed as well.
        /// </summary>
        public void Wk()
        {
            for (int index = 0; index < nodePool.f.dH(); index++)
            {
                EUL node = nodePool.f.AR(index);
                node.b.Q();
            }

            session = null;
            batch = null;
            preparedStatements.Clear();
            // Unregistering the name means the next EUr with that name creates a fresh pool.
            if (NodePools.ContainsKey(connectionName))
            {
                nodePool.f.Clear();
                NodePools.U(connectionName);
            }
        }

        public Ky tz()
        {
            return null;
        }

        public void Wv(IT command)
        {
        }

        private bool IsQueryOptionEnabled()
        {
            return queryOptionEnabled;
        }

        public void tF(IT command, VCN parsed)
        {
            tA(command, parsed, null);
        }

        /// <summary>
        /// Commands are checked against the open session and then queued on batch. Before WJ has
        /// built batch they are dropped without error.
        /// </summary>
        public void tA(IT command, VCN parsed, OWK parameters)
        {
            EnsureOpen(session);
            if (batch != null)
            {
                batch.tA(command, parsed, parameters);
            }
        }

        public void Wi()
        {
            if (batch != null)
            {
                batch.Wi();
            }
        }

        /// <summary>
        /// Returns the batch results, or an empty array when no batch exists.
        /// </summary>
        public int[] Ws()
        {
            EnsureOpen(session);
            if (batch != null)
            {
                return batch.Ws();
            }

            return new int[0];
        }

        public int Wz(int index)
        {
            if (batch != null)
            {
                return batch.Wz(index);
            }

            return 0;
        }

        public Exception Nu(int index)
        {
            if (batch != null)
            {
                return batch.Nu(index);
            }

            return null;
        }

        public int WG()
        {
            if (batch != null)
            {
                return batch.WG();
            }

            return 0;
        }

        public void tp(string name, string value)
        {
        }

        /// <summary>
        /// Runs only when the pool has more than one node and a session is set. A failed schema
        /// probe closes the session, moves that node's "host:port" address to the end of the pool
        /// and selects a node again through EUP.S.
        /// </summary>
        private void CheckSession()
        {
            if (nodePool.f.dH() > 1 && session != null)
            {
                try
                {
                    EIW probe = new EIW(session, connectionInfo.Jl());
                    probe.V();
                }
                catch (Exception)
                {
                    // The address passed to D is built from the session configuration (c().M and
                    // dft) in the same form EUL.w produces, so D can find the node by its c field.
                    session.Q();
                    nodePool.D(EUL.w(session.c().M, session.c().dft));
                    EUL node = nodePool.S();
                    session = node.b;
                }
            }
        }

        /// <summary>
        /// Order matters: the translator uses the schemaInfo built on the line before. Replacing
        /// the dictionary discards any statements prepared through the previous services.
        /// </summary>
        private void InitializeServices()
        {
            schemaInfo = EUM.w(connectionInfo);
            translator = new ETM(schemaInfo.K());
            batch = new EIS(session, connectionInfo);
            preparedStatements = new OJM<string, ETd>();
        }
    }

    /// <summary>
    /// Pool entry pairing a node's address (c) with its session (b).
    /// </summary>
    internal sealed class EUL
    {
        public string c;
        public EUW b;

        /// <summary>
        /// Joins the values with a colon, e.g. w("h1", 9042) gives "h1:9042".
        /// </summary>
        public static string w(string host, int port)
        {
            return host + ":" + port;
        }
    }

    /// <summary>
    /// Ordered list of nodes for one connection name. S tries them from the front, and D moves a
    /// node to the back, so nodes that failed are tried last next time.
    /// </summary>
    internal sealed class EUP
    {
        public VJI<EUL> f = new VJI<EUL>();

        private ry logger;
        private string name;
        /// <summary>
        /// Taken only by D. The other members read and change f without taking it.
        /// </summary>
        private object syncRoot = new object();

        public void S(ry log)
        {
            logger = log;
        }

        public void U(string connectionName)
        {
            name = connectionName;
        }

        /// <summary>
        /// Returns the first node whose address matches under PP.xc, or null when none does.
        /// </summary>
        public EUL o(string address)
        {
            EUL found = null;
            EEE<EUL> enumerator = f.m();
            try
            {
                while (enumerator.MoveNext())
                {
                    EUL node = enumerator.Current;
                    if (PP.xc(address, node.c))
                    {
                        found = node;
                        break;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            return found;
        }

        /// <summary>
        /// Walks the nodes from the front and stops at the first one whose session is already
        /// connected (r()) or connects through V(). Only the nodes tried before that one can have
        /// failed.
        /// </summary>
        public EUL S()
        {
            EUL connected = null;
            VJI<string> failed = new VJI<string>();
            Exception lastError = null;
            for (int index = 0; index < f.dH(); index++)
            {
                EUL node = f.AR(index);
                if (node.b.r())
                {
                    connected = node;
                }
                else
                {
                    try
                    {
                        node.b.V();
                        connected = node;
                    }
                    catch (Exception ex)
                    {
                        // Each failure is wrapped with its message, logged under the pool name
                        // when a logger was set, and recorded for reordering.
                        lastError = new Exception(EUU.K("The connection failed, Error is '{0}'.", new object[] { ex.Message }), ex);
                        if (logger != null)
                        {
                            logger.tu(0, "[Connection: " + name + "]", lastError.Message);
                        }

                        failed.Add(node.c);
                    }
                }

                if (connected != null)
                {
                    break;
                }
            }

            // Failed nodes are moved to the back in the order they failed. For example, [A, B, C]
            // where A fails and B connects becomes [B, C, A].
            EEE<string> failedEnumerator = failed.m();
            try
            {
                while (failedEnumerator.MoveNext())
                {
                    D(failedEnumerator.Current);
                }
            }
            finally
            {
                if (failedEnumerator != null)
                {
                    ((IDisposable)failedEnumerator).Dispose();
                }
            }

            // With more than one node, a generic cluster error is thrown. With a single node, that
            // node's wrapped connection error is rethrown.
            if (connected == null)
            {
                if (f.dH() > 1)
                {
                    throw EUU.h(null, "No Cluster node is available.", new object[0]);
                }

                throw lastError;
            }

            return connected;
        }

        /// <summary>
        /// Removing and re-adding the node moves it to the end of the list. An unknown address
        /// leaves the list unchanged.
        /// </summary>
        public void D(string address)
        {
            lock (syncRoot)
            {
                EUL node = o(address);
                if (node != null)
                {
                    f.Remove(node);
                    f.Add(node);
                }
            }
        }
    }

    /// <summary>
    /// The column property read depends on S(): EUN.e when it holds, "SystemDataType" otherwise.
    /// </summary>
    internal class EUK : VEU
    {
        public override string Eu(Vzb column)
        {
            if (S())
            {
                return column.Bv(EUN.e);
            }

            return column.Bv("SystemDataType");
        }
    }

    /// <summary>
    /// Forward-only reader over a paged server result. The first page is fetched in the
    /// constructor, and later pages are requested with the paging state of the previous page.
    /// </summary>
    internal abstract class EUb : EUS
    {
        protected internal readonly EUW dgl;
        /// <summary>
        /// Gates the page cache. Pages are stored and reused from pageCache only while S holds.
        /// </summary>
        protected internal readonly bool S = false;

        private readonly string query;
        private readonly string initialPagingState;
        private readonly bool autoFetch;
        private EdJ currentPage;
        private OJM<string, EdJ> pageCache = new OJM<string, EdJ>();
        private OJM<string, int> columnIndexes;

        /// <summary>
        /// Cache key for the page loaded without a paging state, kept separate from keys taken from
        /// real paging states.
        /// </summary>
        private static readonly byte[] FirstPageKey = new byte[] { 255, 255, 255, 255 };

        /// <summary>
        /// The query runs inside the constructor, so a failing first request surfaces as a
        /// construction failure.
        /// </summary>
        protected internal EUb(EUW session, string query, string pagingState, bool autoFetch, bool reserved)
        {
            dgl = session;
            this.query = query;
            initialPagingState = pagingState;
            this.autoFetch = autoFetch;
            LoadFirstPage();
        }

        /// <summary>
        /// A non-empty state decoded from initialPagingState resumes the query at that point.
        /// Otherwise the query runs from the start.
        /// </summary>
        private void LoadFirstPage()
        {
            byte[] state = EIO.L(initialPagingState);
            if (state != null && state.Length > 0)
            {
                currentPage = dgl.r(query, state, (EdK)null);
                if (S)
                {
                    pageCache.n(PP.PG(state), currentPage);
                }
            }
            else
            {
                currentPage = dgl.D(query, null);
                if (S)
                {
                    pageCache.n(PP.PG(FirstPageKey), currentPage);
                }
            }
        }

        /// <summary>
        /// Built once, from the columns of the page current on first use. It maps each column name
        /// (e()) to its position, and later pages are assumed to keep the same column order.
        /// </summary>
        private void BuildColumnIndexes()
        {
            if (columnIndexes != null)
            {
                return;
            }

            columnIndexes = new OJM<string, int>();
            EIQ[] columns = f();
            if (columns != null)
            {
                for (int index = 0; index < columns.Length; index++)
                {
                    columnIndexes.n(columns[index].e(), index);
                }
            }
        }

        /// <summary>
        /// When autoFetch is set and the current page is exhausted, further pages are requested
        /// until one has a row or no more pages exist, so an empty page does not end the read.
        /// </summary>
        public bool xu()
        {
            bool hasRow = currentPage.Q();
            // n() returns false once no more pages exist, which ends the loop even when every page
            // was empty.
            while (autoFetch && !hasRow && n())
            {
                hasRow = currentPage.Q();
            }

            return hasRow;
        }

        /// <summary>
        /// Returns false when no more pages exist. Fetch errors are logged and rethrown.
        /// The old page is released before it is replaced, so callers must not keep rows from it.
        /// </summary>
        protected internal bool n()
        {
            if (!m())
            {
                return false;
            }

            try
            {
                byte[] state = currentPage.o();
                string key = PP.PG(state);
                // A cached page is rewound with n(-1) before reuse. Otherwise the old page is
                // released with K() and the next page is requested using its paging state.
                if (pageCache.ContainsKey(key))
                {
                    currentPage = pageCache.m(key);
                    currentPage.n(-1);
                }
                else
                {
                    dgl.Av(2, EUU.K("Request Next Page, Page State {0}.", new object[] { key }));
                    currentPage.K();
                    currentPage = dgl.r(query, state, (EdK)null);
                    if (S)
                    {
                        pageCache.n(key, currentPage);
                    }

                    dgl.Av(2, EUU.K("Response Page Row {0}, Page State {1}.", new object[] { currentPage.X(), PP.PG(currentPage.o()) }));
                }

                return true;
            }
            catch (Exception ex)
            {
                dgl.Av(0, PP.BV(ex));
                throw;
            }
        }

        /// <summary>
        /// Returns to the first page: from the cache when S allows it, otherwise by running the
        /// query again. A failure is logged at level 0 and reported as false instead of thrown.
        /// </summary>
        public bool X()
        {
            if (S)
            {
                string key = "";
                try
                {
                    key = PP.PG(FirstPageKey);
                }
                catch (Exception)
                {
                }

                if (pageCache.ContainsKey(key))
                {
                    currentPage = pageCache.m(key);
                    currentPage.n(-1);
                    return true;
                }
            }

            try
            {
                LoadFirstPage();
                return true;
            }
            catch (Exception ex)
            {
                dgl.Av(0, PP.BV(ex));
                return false;
            }
        }

        public bool V(int row)
        {
            return currentPage.n(row);
        }

        /// <summary>
        /// Releases the current page and every cached page. Afterwards currentPage is null, so
        /// reads on this object are not expected to follow.
        /// </summary>
        public void JB()
        {
            if (currentPage != null)
            {
                currentPage.K();
                currentPage = null;
            }

            EOX keys = PP.os<string, EdJ>(pageCache);
            while (keys.qN())
            {
                string key = (string)keys.qW();
                EdJ page = pageCache.m(key);
                page.K();
            }

            pageCache.Clear();
        }

        public EIQ[] f()
        {
            return currentPage.V();
        }

        /// <summary>
        /// Builds the name index on first use. An unknown name returns null rather than throwing.
        /// </summary>
        public object U(string name)
        {
            if (columnIndexes == null)
            {
                BuildColumnIndexes();
            }

            if (columnIndexes.ContainsKey(name))
            {
                return yx(columnIndexes.m(name));
            }

            return null;
        }

        public object yx(int index)
        {
            // The index is checked against the current page's column count. Negative or too-large
            // indexes return null.
            if (index > -1 && index < f().Length)
            {
                return currentPage.T()[index];
            }

            return null;
        }

        public int g()
        {
            return currentPage.X();
        }

        public string w()
        {
            return EIO.b(currentPage.o());
        }

        /// <summary>
        /// Reports whether the server has more pages after the current one. n() checks this before
        /// each fetch.
        /// </summary>
        public bool m()
        {
            return currentPage.j();
        }
    }

    /// <summary>
    /// Reader for a single-expression select. It is built with no paging state and with autoFetch
    /// on, so empty pages are skipped while advancing.
    /// </summary>
    internal sealed class EUJ : EUb, SN
    {
        private Vzb[] columns;

        /// <summary>
        /// The declared columns come from the caller's resolver and can differ from the columns the
        /// server pages report.
        /// </summary>
        public EUJ(EUW session, string query, Vzb[] columns) : base(session, query, null, true, false)
        {
            this.columns = columns;
        }

        public bool JE()
        {
            return false;
        }

        public bool JA()
        {
            return xu();
        }

        public bool Ju(int row)
        {
            return V(row);
        }

        public Vzb[] Jd()
        {
            return columns;
        }

        public object Jt(int index)
        {
            return Wi(index, 16);
        }

        /// <summary>
        /// The value is built from every column of the current row: each name is paired with its
        /// value through yx, and the whole row goes to EIO.e, whatever index and type are passed.
        /// </summary>
        public object Wi(int index, int type)
        {
            int count = f().Length;
            EEV row = new EEV();
            for (int position = 0; position < count; position++)
            {
                EIQ column = f()[position];
                row.f(column.e(), yx(position));
            }

            return EIO.e(row, false, true);
        }

        public int JH()
        {
            return columns.Length;
        }

        /// <summary>
        /// -1 is returned as a fixed value, not taken from the result.
        /// </summary>
        public int JR()
        {
            return -1;
        }

        public void JW(zL value)
        {
        }
    }
}
