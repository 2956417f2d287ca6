namespace rcp240Y {
    using System;

    internal class CXN : Hy, Rl {
        /// <summary>
        /// Stores the connection nodes by data source key.
        /// </summary>
        private static readonly Gtt<string, CXt> NodesByDataSource = new Gtt<string, CXt>();
        /// <summary>
        /// Stores the argument from constructor.
        /// </summary>
        private mV configuration;
        /// <summary>
        ///  The key of data source.
        /// </summary>
        private string dataSourceKey;
        /// <summary>
        /// Stores the query formatter.
        /// </summary>
        private ud formatter;
        /// <summary>
        /// Stores the current connection.
        /// </summary>
        private CXb connection;
        /// <summary>
        /// Stores the remote service version information.
        /// </summary>
        private CXy serverVersion;
        /// <summary>
        /// Stores the query parser.
        /// </summary>
        private CsK queryParser;
        /// <summary>
        /// Stores the DSII name.
        /// </summary>
        private string dsiiName;
        /// <summary>
        /// Column labels.
        /// </summary>
        private bool columnLabels;
        /// <summary>
        /// Stores the command executor.
        /// </summary>
        private COX commandExecutor;
        /// <summary>
        /// Stores the connection nodes of the data source.
        /// </summary>
        private CXt nodes;
        /// <summary>
        /// Stores the Sample cache.
        /// </summary>
        private Gtt<string, Cqz> sampleCache;

        private Xd settings;

        /// <summary>
        /// Initializes a new instance of the CXN class.
        /// </summary>
        public CXN() : this(null) {
        }

        /// <summary>
        /// Initializes a new instance of the CXN class.
        /// </summary>
        /// <param name="configuration">
        /// An IConfigManager object for accessing custom configuration.
        /// </param>
        public CXN(mV configuration) : this(configuration, null, false) {
        }

        /// <summary>
        /// Initializes a new instance of the CXN class.
        /// </summary>
        /// <param name="configuration">
        /// An IConfigManager object for accessing custom configuration.
        /// </param>
        /// <param name="dsiiName">
        /// The DSIIName.
        /// </param>
        /// <param name="columnLabels">
        /// A boolean flag indicating whether or not driver shall get label name for the column.
        /// </param>
        public CXN(mV configuration, string dsiiName, bool columnLabels) {
            this.dsiiName = dsiiName;
            this.columnLabels = columnLabels;
            this.configuration = configuration;
            if (this.configuration is Ow) {
                this.dataSourceKey = ((Ow)this.configuration).Os();
                this.formatter = ((Ow)this.configuration).wm();
                // A default date-time format is applied only when DateTimeStringFormat is not set
                // in the configuration.
                if (HG.WU(configuration.wp("DateTimeStringFormat"))) {
                    this.formatter.Kf("yyyy-MM-dd'T'HH:mm:ss.fff zzz");
                }
                this.settings = ((Ow)this.configuration).BU();
            } else {
                // Without the Ow configuration, every such instance shares the empty-string key
                // and therefore one node list.
                this.dataSourceKey = string.Empty;
                this.formatter = ud.bkn;
                this.settings = new XP(null);
            }

            // Node lists are cached per data source key in a static map, so every instance with
            // the same key shares one list and one failover order.
            if (NodesByDataSource.ContainsKey(this.dataSourceKey))
                this.nodes = NodesByDataSource.F(this.dataSourceKey);
            else {
                this.nodes = new CXt();
                this.nodes.F(this.dataSourceKey);
                this.nodes.P(this.configuration != null ? this.configuration.wr() : null);
                NodesByDataSource.n(this.dataSourceKey, this.nodes);
            }

        }

        /// <summary>
        /// Checks the provided connection.
        /// </summary>
        /// <param name="connection">
        /// The connection to check.
        /// </param>
        private void CheckConnection(CXa connection) {
            if (connection == null || !connection.Nc()) {
                throw CXs.X("DataContext", "The connection is not open.");
            }
        }

        /// <summary>
        /// Returns a Boolean flag specifying whether or not the data source supports user names. Always returns false for this driver.
        /// </summary>
        /// <returns>
        /// Does not support user names.
        /// </returns>
        public bool pm() {
            CheckConnection(this.connection);
            bool result = false;
            return result;
        }

        public void rD(bool value) {
        }

        public void pU() {
            CheckConnection(connection);
        }

        public void po() {
            CheckConnection(connection);
        }

        public void pi() {
            CheckConnection(connection);
        }

        public int pf() {
            CheckConnection(connection);
            int result = 0;
            return result;
        }

        public void rp(int value) {
            CheckConnection(connection);
        }

        public void pv() {
        }

        public GGR[] pK() {
            GGR[] result;
            if (configuration is Ow) {
                result = ((Ow)this.configuration).wp();
            } else {
                result = GGR.G(new string[] {
                    this.configuration.lZ()
                });
            }

            return result;
        }

        public GCq[] ps(string catalog) {
            Reconnect();
            COb schemas = new COb(this.connection, catalog);
            GCq[] result = schemas.F();
            return result;
        }

        /// <summary>
        /// Returns a collection of tables in the DSII.
        /// </summary>
        /// <param name="catalog">
        /// The name of the catalog.
        /// </param>
        /// <param name="schema">
        /// The name of the schema.
        /// </param>
        /// <param name="tableName">
        /// The name of the table.  Can be a search pattern.
        /// </param>
        /// <param name="tableTypes">
        /// The array of table types.  If no tableTypes are passed in, TABLE and VIEW are used.
        /// </param>
        /// <returns>
        /// An array of TableMetadata objects.
        /// <seealso cref="TableMetadata" />
        /// </returns>
        public GFK[] K(string catalog, string schema, string tableName, string[] tableTypes) {
            CheckConnection(this.connection);
            Reconnect();
            // When tableTypes is null, both tables and views are listed.
            if (tableTypes == null) {
                tableTypes = new string[] {
                    "TABLE",
                    "VIEW"
                };
            }

            KJR tables = new KJR();
            string[] types = tableTypes;
            // Each requested type adds its rows. A type given twice is collected twice, and
            // unknown types add nothing.
            for (int i = 0; i < types.Length; i++) {
                string tableType = types[i];
                if (HG.FG("TABLE", tableType)) {
                    this.AddTables(catalog, schema, tables);
                }

                if (HG.FG("VIEW", tableType)) {
                    this.AddViews(catalog, schema, tables);
                }
            }

            return tables.E();
        }

        private void AddTables(string catalog, string schema, KJR tables) {
            try {
                if (catalog == null) {
                    catalog = this.configuration.lZ();
                }

                if (HG.WU(schema)) {
                    schema = this.connection.a().C;
                }

                // An explicit or default schema limits the listing to that schema. Otherwise every
                // schema of the catalog is scanned.
                if (schema != null && schema.Length > 0) {
                    COF schemaMetadata = COF.T(this.connection, catalog, schema);
                    schemaMetadata.W(settings);
                    CollectTables(catalog, schema, this.connection.a(), schemaMetadata, settings, tables);
                }
                else {
                    COb schemaReader = new COb(this.connection, catalog);
                    GCq[] schemas = schemaReader.F();
                    GCq[] schemaList = schemas;
                    for (int k = 0; k < schemaList.Length; k++) {
                        GCq schemaItem = schemaList[k];
                        COF schemaMetadata = COF.T(this.connection, schemaItem.n(), schemaItem.L());
                        schemaMetadata.W(settings);
                        // In the all-schemas scan, a failure in one schema is logged and skipped
                        // so that the other schemas still return tables. A single named schema has
                        // no such guard and fails the whole call.
                        try {
                            CollectTables(schemaItem.n(), schemaItem.L(), this.connection.a(), schemaMetadata, settings, tables);
                        } catch (System.Exception ex) {
                            this.connection.mf(1, HG.Tk(ex));
                        }
                    }
                }
            } catch (System.Exception e) {
                // Failures are rethrown under the getTables context with the data source key and
                // schema.
                throw CXs.X("getTables", "The connection '{0}' failed to get the table metadata for '{1}': {2}.", this.dataSourceKey, schema, HG.Tk(e));
            }
        }

        private static void CollectTables(string catalog, string schema, CXd connectionInfo, COF schemaMetadata, Xd settings, KJR tables) {
            COz builder = null;
            // Any connection type other than "Relational", or dex set, uses the CqK builder. Only
            // Relational without dex uses Cql. The same rule appears in the other Collect methods.
            if (!connectionInfo.Mb.Equals("Relational") || connectionInfo.dex) {
                builder = new CqK(schemaMetadata, settings);
            }
            else {
                builder = new Cql(schemaMetadata);
            }

            builder.O(catalog);
            builder.I(schema);
            builder.q(connectionInfo);
            builder.tr();
            tables.Y(builder.tl());
        }

        private static void CollectProcedures(string catalog, string schema, CXd connectionInfo, COF schemaMetadata, Xd settings, Kby procedures) {
            COz builder = null;
            if (!connectionInfo.Mb.Equals("Relational") || connectionInfo.dex) {
                builder = new CqK(schemaMetadata, settings);
            }
            else {
                builder = new Cql(schemaMetadata);
            }

            builder.O(catalog);
            builder.I(schema);
            builder.q(connectionInfo);
            builder.tr();
            procedures.Y(builder.tw());
        }

        private static void CollectProcedureParameters(string catalog, string schema, CXd connectionInfo, COF schemaMetadata, Xd settings, Kbz parameters, string procedureName) {
            COz builder = null;
            if (!connectionInfo.Mb.Equals("Relational") || connectionInfo.dex) {
                builder = new CqK(schemaMetadata, settings);
            }
            else {
                builder = new Cql(schemaMetadata);
            }

            builder.O(catalog);
            builder.I(schema);
            builder.q(connectionInfo);
            builder.tr();
            parameters.Y(builder.ys(procedureName));
        }

        private void AddViews(string catalog, string schema, KJR tables) {
            try {
                if (catalog == null) {
                    catalog = this.configuration.lZ();
                }

                if (HG.WU(schema)) {
                    schema = this.connection.a().C;
                }

                // Unlike AddTables, an empty schema string here still takes the single-schema path
                // and does not scan all schemas.
                if (schema != null) {
                    COF schemaMetadata = COF.T(this.connection, catalog, schema);
                    schemaMetadata.W(settings);
                    CollectViews(schemaMetadata, tables);
                }
                else {
                    COb schemaReader = new COb(this.connection, catalog);
                    GCq[] schemas = schemaReader.F();
                    GCq[] schemaList = schemas;
                    for (int k = 0; k < schemaList.Length; k++) {
                        GCq schemaItem = schemaList[k];
                        COF schemaMetadata = COF.T(this.connection, schemaItem.n(), schemaItem.L());
                        schemaMetadata.W(settings);
                        try {
                            CollectViews(schemaMetadata, tables);
                        } catch (System.Exception ex) {
                            this.connection.mf(1, HG.Tk(ex));
                        }
                    }
                }
            } catch (System.Exception e) {
                throw CXs.X("getViews", "The connection '{0}' failed to get the table metadata for '{1}': {2}.", this.dataSourceKey, schema, HG.Tk(e));
            }
        }

        private static void CollectViews(COF schemaMetadata, KJR tables) {
            tables.Y(schemaMetadata.NZ());
        }

        /// <summary>
        /// Returns a collection of columns in the DSII.
        /// </summary>
        /// <param name="catalog">
        /// The name of the catalog.
        /// </param>
        /// <param name="schema">
        /// The name of the schema.
        /// </param>
        /// <param name="tableName">
        /// The name of the table.  Can be a search pattern.
        /// </param>
        /// <param name="columnName">
        /// The name of the column.  Can be a search pattern.
        /// </param>
        /// <returns>
        /// Returns a collection of ColumnMetadata for each column.
        /// <seealso cref="ColumnMetadata" />
        /// </returns>
        public GGw[] Q(string catalog, string schema, string tableName, string columnName) {
            CheckConnection(connection);
            if (catalog == null) {
                catalog = configuration.lZ();
            }

            Reconnect();
            ya columns = new ya();
            if (schema != null && schema.Length > 0) {
                COF schemaMetadata = COF.T(this.connection, catalog, schema);
                schemaMetadata.W(settings);
                CollectColumns(catalog, schema, schemaMetadata, columns, tableName);
                return columns.S();
            }

            COb schemaReader = new COb(this.connection, catalog);
            GCq[] schemas = schemaReader.F();
            GCq[] schemaList = schemas;
            for (int k = 0; k < schemaList.Length; k++) {
                GCq schemaItem = schemaList[k];
                COF itemMetadata = COF.T(this.connection, schemaItem.n(), schemaItem.L());
                itemMetadata.W(settings);
                try {
                    CollectColumns(schemaItem.n(), schemaItem.L(), itemMetadata, columns, tableName);
                } catch (System.Exception ex) {
                    // Per-schema column failures are logged at level 0, and the scan goes on.
                    this.connection.mf(0, HG.Tk(ex));
                }
            }

            return columns.S();
        }

        private void CollectColumns(string catalog, string schema, COF schemaMetadata, ya columns, string tableName) {
            COz builder = null;
            // For Relational without dex, a table name not found among the known names takes the
            // CqK column path and returns early.
            if (this.connection.a().Mb.Equals("Relational") && !this.connection.a().dex) {
                bool found = false;
                string[] tableNames = schemaMetadata.tp();
                for (int k = 0; k < tableNames.Length; k++) {
                    string name = tableNames[k];
                    if (HG.FG(name, tableName)) {
                        found = true;
                        break;
                    }

                }

                if (!found) {
                    builder = new CqK(schemaMetadata, settings);
                    builder.q(connection.a());
                    builder.O(catalog);
                    builder.I(schema);
                    builder.tr();
                    columns.Y(builder.yJ(tableName));
                    return;
                }

            }

            // If the server version check fails, columns come straight from the schema metadata.
            // Otherwise the CqG builder is used.
            if (!serverVersion.j()) {
                columns.Y(schemaMetadata.yy(tableName));
            }
            else {
                builder = new CqG(schemaMetadata, settings, configuration);
                builder.q(connection.a());
                builder.O(catalog);
                builder.I(schema);
                builder.tr();
                columns.Y(builder.yJ(tableName));
            }
        }

        /// <summary>
        /// Returns a collection of primary keys.
        /// </summary>
        /// <param name="catalog">
        /// The name of the catalog.
        /// </param>
        /// <param name="schema">
        /// The name of the schema to return primary keys from.
        /// </param>
        /// <param name="table">
        /// The name of the table to return primary keys from.
        /// </param>
        /// <returns>
        /// Returns a collection of PrimaryKeyMetadata objects.
        /// <seealso cref="PrimaryKeyMetadata" />
        /// </returns>
        public GCt[] Dp(string catalog, string schema, string table) {
            GCt[] result = null;

            return result;
        }

        /// <summary>
        /// Returns indexes for a table.
        /// </summary>
        /// <param name="catalog">
        /// The name of the catalog.
        /// </param>
        /// <param name="schema">
        /// The name of the schema to return indexes from.
        /// </param>
        /// <param name="table">
        /// The name of the table to return indexes from.
        /// </param>
        /// <param name="uniqueness">
        /// The uniqueness value to match for the returned index.
        /// </param>
        /// <returns>
        /// Returns an array of IndexMetadata objects.
        /// <seealso cref="IndexMetadata" />
        /// </returns>
        public GCC[] H(string catalog, string schema, string table, int uniqueness) {
            GCC[] result = new GCC[0];
            return result;
        }

        /// <summary>
        /// Returns foreign keys for a table.
        /// </summary>
        /// <param name="catalog">
        /// The name of the catalog.
        /// </param>
        /// <param name="schema">
        /// The name of the schema to return foreign keys from.
        /// </param>
        /// <param name="table">
        /// The name of the table to return foreign keys from.
        /// </param>
        /// <returns>
        /// Returns an array of ForeignKeyMetadata objects.
        /// <seealso cref="ForeignKeyMetadata" />
        /// </returns>
        public GCa[] Dr(string catalog, string schema, string table) {
            GCa[] result = qK.C((Ow)this.configuration, catalog, schema, table);
            return result;
        }

        /// <summary>
        /// Returns foreign keys that reference a provided table.
        /// </summary>
        /// <param name="catalog">
        /// The name of the catalog.
        /// </param>
        /// <param name="schema">
        /// The name of the schema to return foreign keys that reference the provided table.
        /// </param>
        /// <param name="table">
        /// The name of the table to return foreign keys from.
        /// </param>
        /// <returns>
        /// Returns an empty array.
        /// </returns>
        public GCy[] Dl(string catalog, string schema, string table) {
            GCy[] result = new GCy[0];

            return result;
        }

        /// <summary>
        /// Returns a collection of procedures.
        /// </summary>
        /// <param name="catalog">
        /// The name of the catalog.
        /// </param>
        /// <param name="schema">
        /// The name of the schema to return procedures from.
        /// </param>
        /// <param name="procedure">
        /// The name of the procedure to return.  Can be a search pattern.
        /// </param>
        /// <returns>
        /// Returns an empty array.
        /// </returns>
        public GCu[] Dw(string catalog, string schema, string procedure) {
            GCu[] result = new GCu[0];

            return result;
        }

        /// <summary>
        /// Returns a collection of procedures.
        /// </summary>
        /// <param name="catalog">
        /// The name of the catalog.
        /// </param>
        /// <param name="schema">
        /// The name of the schema to return procedures from.
        /// </param>
        /// <param name="procedure">
        /// The name of the procedure to return.  Can be a search pattern.
        /// </param>
        /// <returns>
        /// Returns an array of ProcedureMetadata objects.
        /// <seealso cref="ProcedureMetadata" />
        /// </returns>
        public GCy[] DB(string catalog, string schema, string procedure) {
            // Procedure listing returns an empty array instead of throwing when the connection is
            // not open. It still throws when the connection is null.
            if (!connection.Nc()) {
                return new GCy[0];
            }

            if (catalog == null) {
                catalog = configuration.lZ();
            }

            Reconnect();
            Kby procedures = new Kby();
            if (schema != null && schema.Length > 0) {
                COF schemaMetadata = COF.T(this.connection, catalog, schema);
                schemaMetadata.W(settings);
                CollectProcedures(catalog, schema, this.connection.a(), schemaMetadata, settings, procedures);
                return procedures.mB();
            }

            COb schemaReader = new COb(this.connection, catalog);
            GCq[] schemas = schemaReader.F();
            GCq[] schemaList = schemas;
            for (int k = 0; k < schemaList.Length; k++) {
                GCq schemaItem = schemaList[k];
                COF itemMetadata = COF.T(this.connection, schemaItem.n(), schemaItem.L());
                itemMetadata.W(settings);
                try {
                    CollectProcedures(schemaItem.n(), schemaItem.L(), this.connection.a(), itemMetadata, settings, procedures);
                } catch (System.Exception ex) {
                    this.connection.mf(1, HG.Tk(ex));
                }
            }

            return procedures.mB();
        }

        /// <summary>
        /// Returns the parameters of procedures.
        /// </summary>
        /// <param name="catalog">
        /// The name of the catalog.
        /// </param>
        /// <param name="schema">
        /// The name of the schema to return procedures from.
        /// </param>
        /// <param name="procedure">
        /// The name of the procedure.  Can be a search pattern.
        /// </param>
        /// <returns>
        /// Returns an array of procedure parameter metadata objects.
        /// </returns>
        public GCu[] De(string catalog, string schema, string procedure) {
            if (!connection.Nc()) {
                return new GCu[0];
            }

            if (catalog == null) {
                catalog = configuration.lZ();
            }

            Reconnect();
            Kbz parameters = new Kbz();
            if (schema != null && schema.Length > 0) {
                COF schemaMetadata = COF.T(this.connection, catalog, schema);
                schemaMetadata.W(settings);
                CollectProcedureParameters(catalog, schema, this.connection.a(), schemaMetadata, settings, parameters, procedure);
                return parameters.a();
            }

            COb schemaReader = new COb(this.connection, catalog);
            GCq[] schemas = schemaReader.F();
            GCq[] schemaList = schemas;
            for (int k = 0; k < schemaList.Length; k++) {
                GCq schemaItem = schemaList[k];
                COF itemMetadata = COF.T(this.connection, schemaItem.n(), schemaItem.L());
                itemMetadata.W(settings);
                try {
                    CollectProcedureParameters(schemaItem.n(), schemaItem.L(), this.connection.a(), itemMetadata, settings, parameters, procedure);
                } catch (System.Exception ex) {
                    this.connection.mf(1, HG.Tk(ex));
                }
            }

            return parameters.a();
        }

        /// <summary>
        /// Creates a data command.
        /// </summary>
        /// <param name="command">
        /// The command object.
        /// </param>
        /// <returns>
        /// An IDataCommand object.
        /// </returns>
        public mi pZ(GCz command) {
            mi result = new mX(configuration, command);
            return result;
        }

        /// <summary>
        /// Binds a command.
        /// </summary>
        /// <param name="dataCommand">
        /// The data command.
        /// </param>
        /// <returns>
        /// An IQueryResult.
        /// </returns>
        public GCm rx(mi dataCommand) {
            CheckConnection(this.connection);
            this.Reconnect();
            GCz command = dataCommand.BB();
            Kzd parsedQuery = command.C();
            // Binding caches a sample only for parsed queries whose root is a Kuw. Every other
            // query returns null and caches nothing.
            if (null == parsedQuery.q()) {
                return null;
            }

            if (!(parsedQuery.q() is Kuw)) {
                return null;
            }

            Ksq mapTable = CqH.R(parsedQuery.q(), this.configuration, this.queryParser);
            string collectionName = CqH.W(mapTable, this.connection.a().P);
            Csq statement = this.connection.E(collectionName);
            // The sample is built from the statement's metadata before the statement is closed on
            // the next line, and DA later reuses it by command key for inserts.
            Cqz sampleRs = new Cqz(statement.L(), statement.j());
            ((Ciz)statement).q();
            this.sampleCache.n(command.Y(), sampleRs);
            return new GCm(GCb.X(new COR(0).lc()), null);
        }

        public wq DA(mi dataCommand, GCX parameters, int behavior) {
            CheckConnection(this.connection);
            this.Reconnect();
            GCz command = dataCommand.BB();
            // A KzP query is passed to the server as written, without mapping or formatting.
            if (command.C().q() is KzP) {
                return new Cqi(this.connection, command.C().j(), false);
            }

            Ksq mapTable = command.C().q();
            string query = command.C().j();
            Kyb<Ksz> sampleParams = new Kyb<Ksz>();
            // Mapped queries keep their parameters as expressions. Without a mapping, or when dex
            // is set, parameter values are substituted into the query text instead.
            if (mapTable != null && !this.connection.a().dex) {
                sampleParams = mapTable.QA();
                // A Kzi wrapper is unwrapped to its inner table before remapping.
                if (mapTable is Kzi) {
                    mapTable = (Ksq)mapTable.QB();
                }

                mapTable = CqH.R(mapTable, this.configuration, this.queryParser);
            }
            else if (parameters != null && parameters.n() > 0) {
                query = qK.S(query, parameters);
            }

            bool useCountQuery = CqH.E(sampleParams);
            Gli queryType = command.C().O();
            try {
                switch (queryType) {
                    case Gli.Select: {
                        if (this.connection.a().Mb.Equals("Relational") && mapTable != null) {
                            Cqe mapping = Cqe.P(this.configuration, mapTable.Qe().G() ?? this.connection.a().C, mapTable.Qe().k());
                            Cse executor = null;
                            // Relational mappings other than None bypass normal execution. Nested
                            // mappings return CsV, and all other mappings return CsF.
                            if (mapping.E() != Cqa.None) {
                                executor = new CsR(this.configuration, mapping).ND(this.connection.a()).Nx(mapTable);
                                executor.tA();
                                if (mapping.E() == Cqa.Nested) {
                                    return new CsV(this.connection, executor.tf(), executor.tm(), new COi(this.configuration, mapTable, this.connection.a(), settings));
                                }

                                return new CsF(this.connection, executor.tf(), executor.tm(), new COi(this.configuration, mapTable, this.connection.a(), settings));
                            }
                        }

                        bool selectAll = false;
                        if (mapTable != null && this.connection.a().dem && !this.connection.a().dex) {
                            Cqt selectKeys = new Cqt();
                            selectKeys.ew(configuration);
                            selectKeys.Ar(dataCommand);
                            if (selectKeys.X()) {
                                selectAll = true;
                            }
                        }

                        // The column-label path dereferences mapTable, so it assumes a mapped
                        // query.
                        if (this.UseColumnLabels() && !this.connection.a().dex) {
                            string sampleQuery = CqH.P(mapTable, query, this.connection.a().P, selectAll);
                            return new CyG(this.connection, sampleQuery, this.dsiiName, new COP(this.configuration.lZ(), COK.X(this.connection.a(), mapTable.Qe()), this.connection.a(), settings));
                        }

                        // A count query returns one column whose name comes from the first sample
                        // parameter expression.
                        if (useCountQuery && !this.connection.a().dex) {
                            string countQuery = CqH.j(mapTable, this.connection.a().P);
                            COd countFormatter = new CON(this.configuration.lZ(), COK.X(this.connection.a(), mapTable.Qe()), this.connection.a(), settings);
                            COw[] countColumns = new COw[1];
                            countColumns[0] = new COw(null, null, mapTable.QA().M(0).I(), -1, null, null);
                            return new CXq(this.connection, countQuery, countFormatter.yc(countColumns));
                        }

                        // Newer servers with a supported statement use the CsG reader, which has
                        // its own query formatter and parser.
                        if (this.serverVersion.j() && command.C().q() != null && Cqd.S(this.serverVersion.d(), command.C().R())) {
                            COd queryFormatter = new COi(this.configuration, command.C().R(), this.connection.a(), settings);
                            query = CqH.P(mapTable, query, this.connection.a().P, selectAll);
                            return new CsG(this.connection, query, queryFormatter, this.formatter, queryParser, sC.S(behavior));
                        }

                        string queryForExecute = query;
                        // When dex is set, the query is sent unchanged and no result formatter is
                        // used.
                        if (this.connection.a().dex) {
                            return new Cqi(this.connection, queryForExecute, sC.S(behavior));
                        }

                        queryForExecute = CqH.P(mapTable, query, this.connection.a().P, selectAll);
                        COd resultFormatter = new COt(this.configuration.lZ(), COK.X(this.connection.a(), mapTable.Qe()), this.connection.a(), settings, command.C().R());
                        return new Cqi(this.connection, queryForExecute, resultFormatter, this.formatter, sC.S(behavior));
                    }

                    case Gli.Insert: {
                        Csi insertParams = new Csi();
                        // One null parameter is added per projected column collected from the
                        // mapped table.
                        if (this.connection.a().deu && !this.connection.a().dex) {
                            Kyb<Ksu> projections = new Kyb<Ksu>();
                            mapTable.mt(new CqP(projections, new Cqm()));
                            KyH<Ksu> projectionEnumerator = projections.q();
                            try {
                                while (projectionEnumerator.MoveNext()) {
                                    insertParams.X(null, UnsetValue.c, -1);
                                }
                            } finally {
                                if (projectionEnumerator != null) {
                                    ((IDisposable)projectionEnumerator).Dispose();
                                }
                            }
                        }

                        // A sample cached during binding for this command key replaces the text
                        // insert path, and the parameters are bound against that sample.
                        if (this.sampleCache.ContainsKey(command.Y())) {
                            Cqz sampleData = this.sampleCache.F(command.Y());
                            Csq sampleStatement = this.connection.C(sampleData, parameters);
                            ((Ciz)sampleStatement).q();
                        }
                        else {
                            string insertQuery = query;
                            if (!this.connection.a().dex) {
                                insertQuery = CqH.M(mapTable, query, this.connection.a().P, false, this.connection.a().deu);
                            }

                            Csq statement = this.connection.G(insertQuery, insertParams);
                            ((Ciz)statement).q();
                        }

                        // An insert always reports one row, and generated keys are never filled in
                        // here.
                        int insertedRows = 1;
                        ya generatedKeys = null;
                        string identityColumnName = null;

                        Kuw table = null;
                        if (mapTable != null) {
                            table = (Kuw)mapTable;
                        }

                        // The identity column name is taken from the value expressions of key
                        // columns. When several match, the last one wins.
                        if (table != null) {
                            GlK mapping = table.Qe();
                            if (mapping != null) {
                                GGw[] columns = this.configuration.pe(mapping.a(), mapping.G(), mapping.k());
                                for (int i = 0; i < columns.Length; i++)
                                    if (columns[i].KC()) {
                                        Kyb<Ksz> valueExprs = table.F(columns[i].C(), null);
                                        KyH<Ksz> valueEnumerator = valueExprs.q();
                                        try {
                                            while (valueEnumerator.MoveNext()) {
                                                Ksz valueExpr = valueEnumerator.Current;
                                                Gld value = valueExpr.P();
                                                if (value != null) {
                                                    identityColumnName = value.a("");
                                                }
                                            }
                                        } finally {
                                            if (valueEnumerator != null) {
                                                ((IDisposable)valueEnumerator).Dispose();
                                            }
                                        }
                                    }
                            }
                        }

                        return new COR(insertedRows, generatedKeys, identityColumnName, this.formatter);
                    }

                    case Gli.Create:
                    case Gli.Drop: {
                        string ddlQuery = query;
                        if (!this.connection.a().dex) {
                            ddlQuery = CqH.P(mapTable, query, this.connection.a().P, false);
                        }

                        Csq statement = this.connection.G(ddlQuery, (Csi)null);
                        // mapResult is fetched before the statement is closed.
                        Cqy mapResult = statement.C();
                        ((Ciz)statement).q();

                        return new COR(0);
                    }

                    default: {
                        int affectedRows = 1;
                        if (mapTable != null && !this.connection.a().dex) {
                            // Other statement types count affected rows with a separate call
                            // before executing. The count defaults to 1 when nothing is mapped or
                            // dex is set.
                            affectedRows = Cqd.a(this.connection, mapTable, this.connection.a().P, this.connection.a().dem);
                        }

                        string statementQuery = query;
                        if (!this.connection.a().dex) {
                            statementQuery = CqH.P(mapTable, query, this.connection.a().P, false);
                        }

                        Csq statement = this.connection.G(statementQuery, (Csi)null);
                        ((Ciz)statement).q();
                        return new COR(affectedRows);
                    }
                }
            }
            catch (System.Exception e) {
                throw CXs.X("Query", "The connection '{0}' query failed to execute query '{1}': {2}.", this.dataSourceKey, query, HG.Tk(e));
            }
        }

        /// <summary>
        /// Tests the connection.
        /// </summary>
        public void pQ() {
            // Nodes are prepared only when no connection exists yet. A node is still chosen on
            // every call, so a test can switch the current connection.
            if (this.connection == null) {
                COK.P(this.configuration, this.nodes);
            }

            CXm item = this.nodes.R();
            this.connection = item.U;
            try {
                GCq[] schemas = this.ps(null);
                // An empty schema list counts as a failure, because the test must prove that
                // metadata queries work.
                if (schemas.Length == 0) {
                    throw new System.Exception("Query metadata failed.");
                }

                this.connection.mf(2, "Connection tested successfully");
            }
            catch (System.Exception e) {
                throw new System.Exception("Test connection failed, error: " + HG.Tk(e));
            }
        }

        /// <summary>
        /// Open the connection.
        /// </summary>
        public void pH() {
            // Opening is idempotent: node selection runs only while no connection is held, and
            // Initialize() runs only while the cached state has not been built.
            if (this.connection == null) {
                COK.P(this.configuration, this.nodes);
                CXm node = this.nodes.R();
                this.connection = node.U;
            }

            if (this.commandExecutor == null) {
                this.Initialize();
            }
        }

        /// <summary>
        /// Closes all connection nodes and releases the cached state.
        /// </summary>
        public void pg() {
            // Every node of the shared list is closed, not only the current connection, which also
            // affects other instances that share this data source key.
            for (int i = 0; i < this.nodes.dfc.mB(); i++) {
                CXm connectionNode = this.nodes.dfc.fQ(i);
                connectionNode.U.E();
            }

            this.connection = null;
            this.commandExecutor = null;
            // sampleCache is created in Initialize(), which runs only in pH(), so this line needs
            // pH() to have run first.
            this.sampleCache.Clear();
            // The shared entry is removed so that the next instance with this key builds a fresh
            // node list.
            if (NodesByDataSource.ContainsKey(this.dataSourceKey)) {
                this.nodes.dfc.Clear();
                NodesByDataSource.X(this.dataSourceKey);
            }
        }

        public Hy pA() {
            Hy result = null;
            return result;
        }

        public void rr(mi command) {
        }
        private bool UseColumnLabels() {
            bool result = this.columnLabels;
            return result;
        }
        public void Ds(mi command, Kzd query) {
            this.Dm(command, query, null);
        }

        public void Dm(mi command, Kzd query, GCX parameters) {
            CheckConnection(this.connection);
            if (this.commandExecutor != null)
                this.commandExecutor.Dm(command, query, parameters);
        }

        public void ps() {
            if (this.commandExecutor != null)
                this.commandExecutor.ps();
        }

        public int[] pZ() {
            CheckConnection(this.connection);
            if (this.commandExecutor != null)
                return this.commandExecutor.pZ();
            return new int[0];
        }

        public int re(int index) {
            int result = 0;
            if (this.commandExecutor != null)
                result = this.commandExecutor.re(index);
            return result;
        }

        public System.Exception rA(int index) {
            if (this.commandExecutor != null)
                return this.commandExecutor.rA(index);

            return null;
        }

        public int rx() {
            int i = 0;
            if (this.commandExecutor != null)
                i = this.commandExecutor.rx();
            return i;
        }

        public void DZ(string name, string value) {
        }

        /// <summary>
        /// Attempts to re-connection to the server.
        /// </summary>
        private void Reconnect() {
            // A failover probe runs only when more than one node exists, because with a single
            // node there is nowhere to fail over to.
            if (this.nodes.dfc.mB() > 1 && this.connection != null) {
                try {
                    // A cheap schema listing serves as a liveness check. Any exception is treated
                    // as the node being down.
                    COb schemaReader = new COb(this.connection, this.configuration.lZ());
                    schemaReader.F();
                } catch (System.Exception) {
                    // The dead connection is closed, and its host:port key is moved to the end
                    // before R() picks the next node, so R() tries the other nodes first.
                    this.connection.E();
                    // The key built here must match CXm.X exactly, or V() finds no node and the
                    // order stays unchanged.
                    this.nodes.V(CXm.S(this.connection.a().a, this.connection.a().R));
                    CXm node = this.nodes.R();
                    this.connection = node.U;
                }
            }
        }
        /// <summary>
        /// serverVersion, queryParser, commandExecutor and sampleCache exist only after this runs.
        /// Methods that use them before pH() has completed would hit nulls.
        /// </summary>
        private void Initialize() {
            this.serverVersion = COK.E(this.configuration);
            this.queryParser = new CsK(this.serverVersion.d());
            this.commandExecutor = new COX(this.connection, this.configuration);
            this.sampleCache = new Gtt<string, Cqz>();
        }
    }
    internal sealed class CXm {
        public string X;
        public CXb U;

        /// <summary>
        /// Builds the lookup key of a node, for example host "db1" with port 9042 gives "db1:9042".
        /// </summary>
        public static string S(string host, int port) {
            string result = host + ":" + port;

            return result;
        }
    }
    internal sealed class CXt {
        private aH logger;
        private string dataSourceKey;
        public void P(aH a) {
            this.logger = a;
        }
        public void F(string a) {
            this.dataSourceKey = a;
        }

        /// <summary>
        /// Gets the connection node with provided data source.
        /// </summary>
        /// <param name="dataSource">
        /// The data source.
        /// </param>
        /// <returns>
        /// The connection node.
        /// </returns>
        public CXm u(string dataSource) {
            CXm result = null;
            CbJ<CXm> nodeEnumerator = this.dfc.P();
            try {
                while (nodeEnumerator.MoveNext()) {
                    CXm connectionNode = nodeEnumerator.Current;
                    if (HG.FG(dataSource, connectionNode.X)) {
                        result = connectionNode;
                        break;
                    }
                }
            }
            finally {
                if (nodeEnumerator != null) {
                    ((System.IDisposable)nodeEnumerator).Dispose();
                }
            }
            return result;
        }

        private object syncRoot = new object();
        /// <summary>
        /// Gets the next available connection node.
        /// </summary>
        /// <returns>
        /// The node.
        /// </returns>
        public CXm R() {
            CXm availableNode = null;
            KJV<string> failedNodes = new KJV<string>();
            System.Exception lastError = null;
            // Nodes are tried in list order. A node whose connection reports true from G() is
            // taken as is, and any other node gets one d() attempt before the loop moves on.
            for (int i = 0; i < this.dfc.mB(); i++) {
                CXm connectionNode = this.dfc.fQ(i);
                if (connectionNode.U.G()) {
                    availableNode = connectionNode;
                    break;
                }

                try {
                    connectionNode.U.d();
                    availableNode = connectionNode;
                    break;

                }
                catch (System.Exception e) {
                    lastError = new System.Exception(CXs.W("The connection failed, Error is '{0}'.", new object[]
                    {
                        e.Message
                    }), e);
                    if (this.logger != null) {
                        this.logger.m(0, bd.cE, "[Connection: " + this.dataSourceKey + "] " + lastError.Message, new object[0]);
                    }

                    failedNodes.Add(connectionNode.X);
                }
            }

            // Failed nodes are moved to the end only after the scan, so reordering never disturbs
            // the index loop above, and on the next call nodes that just failed are tried last.
            CbJ<string> failedEnumerator = failedNodes.P();
            try {
                while (failedEnumerator.MoveNext()) {
                    string connection = failedEnumerator.Current;
                    this.V(connection);
                }
            }
            finally {
                if (failedEnumerator != null) {
                    ((System.IDisposable)failedEnumerator).Dispose();
                }
            }

            if (availableNode != null) {
                return availableNode;
            }

            // With several nodes, a generic cluster error is thrown instead of the last node's
            // error, because that error would describe only one of several failures.
            if (this.dfc.mB() > 1) {
                throw CXs.X(null, "No Cluster node is available.");
            }

            // With exactly one node, its own wrapped error reaches the caller. If the list is
            // empty, lastError is still null here.
            throw lastError;
        }

        /// <summary>
        /// Moves the connection node to the end of the node list.
        /// </summary>
        /// <param name="connection">
        /// The connection.
        /// </param>
        public void V(string connection) {

            // The node list is shared through NodesByDataSource by every CXN that has the same
            // data source key, so the remove-and-append is done under a lock.
            lock (this.syncRoot) {
                CXm connectionNode = this.u(connection);
                if (connectionNode != null) {
                    // Remove followed by Add keeps a single entry per node. Here an unknown key
                    // does nothing.
                    this.dfc.Remove(connectionNode);
                    this.dfc.Add(connectionNode);
                }
            }
        }

        public KJV<CXm> dfc = new KJV<CXm>();
    }
    internal class CXi : KKu {
        public override string AD(GGw a) {
            string result;
            // W() decides which type property is read from the column metadata.
            if (this.W()) {
                result = a.KQ(COF.v);
            }
            else {
                result = a.KQ("SystemDataType");
            }

            return result;
        }
    }
    internal abstract class CXO : CXX {
        /// <summary>
        /// Stores the connection reference.
        /// </summary>
        protected internal readonly CXb h;

        /// <summary>
        /// Stores whether executed statements are cached by their page state.
        /// </summary>
        protected internal readonly bool N = false;
        /// <summary>
        /// Stores the current statement.
        /// </summary>
        private Csq statement;
        private Gtt<string, Csq> statementsByPageState = new Gtt<string, Csq>();
        /// <summary>
        /// Stores he query String.
        /// </summary>
        private readonly string query;
        /// <summary>
        /// Stores the initial paging state.
        /// </summary>
        private readonly string pagingState;
        /// <summary>
        /// Stores the key bytes used for the first page.
        /// </summary>
        private static readonly byte[] InitialPageState = new byte[]
        {
            byte.MaxValue,
            byte.MaxValue,
            byte.MaxValue,
            byte.MaxValue
        };

        /// <summary>
        /// Stores whether the next page is fetched automatically.
        /// </summary>
        private readonly bool autoFetch;


        /// <summary>
        /// Stores the column name indexMap.
        /// </summary>
        private Gtt<string, int> columnIndexes;

        /// <summary>
        /// Initializes a new instance of the CXO class.
        /// </summary>
        /// <param name="connection">
        /// The connection.
        /// </param>
        /// <param name="query">
        /// The query String.
        /// </param>
        /// <param name="pagingState">
        /// The initial paging state.
        /// </param>
        /// <param name="autoFetch">
        /// Whether the next page is fetched automatically.
        /// </param>
        protected internal CXO(CXb connection, string query, string pagingState, bool autoFetch, bool e) {
            this.h = connection;
            this.query = query;
            this.pagingState = pagingState;
            this.autoFetch = autoFetch;
            // The first page is fetched from the constructor, so construction fails if the query
            // fails.
            this.Execute();
        }

        /// <summary>
        /// Executes the query from the stored paging state.
        /// </summary>
        private void Execute() {
            byte[] array = COH.O(this.pagingState);

            // A non-empty stored paging state resumes from that page. Otherwise the query runs
            // from the start.
            if (array != null && array.Length > 0) {
                this.statement = this.h.q(this.query, array, null);
                // N is readonly and initialised to false, and this constructor never sets it, so
                // as written the page cache is never filled.
                if (this.N) {
                    this.statementsByPageState.n(HG.Wg(array), this.statement);
                }
            }
            else {
                this.statement = this.h.G(this.query, (Csi)null);
                if (this.N) {
                    // The first page is cached under a fixed sentinel key, so C() can rewind to it
                    // without a new query.
                    this.statementsByPageState.n(HG.Wg(CXO.InitialPageState), this.statement);
                }
            }
        }
        /// <summary>
        /// When two columns share a name, the later index is used.
        /// </summary>
        private void BuildColumnIndexes() {
            COw[] columns = this.k();
            if (this.columnIndexes == null) {
                this.columnIndexes = new Gtt<string, int>();
                if (columns != null) {
                    for (int i = 0; i < columns.Length; i++)
                        this.columnIndexes.n(columns[i].L(), i);
                }
            }
        }

        /// <summary>
        /// Moves to the next row, requesting the next page when needed.
        /// </summary>
        /// <returns>
        /// True to indicate that the iterator has another element to return.
        /// </returns>
        public bool NJ() {
            bool hasRow = this.statement.q();
            bool result;
            // With auto-fetch, exhausting a page loads the next ones until one has a row or no
            // more pages exist. Without it, the caller must call j().
            if (this.autoFetch) {
                while (!hasRow && this.j()) {
                    hasRow = this.statement.q();
                }
            }

            result = hasRow;
            return result;
        }

        /// <summary>
        /// Requests the next page of data.
        /// </summary>
        /// <returns>
        /// True if the next page was loaded.
        /// </returns>
        protected internal bool j() {
            bool result;
            if (this.P()) {
                try {
                    // The page state of the current statement is the key for the next page, and
                    // cached pages are reused rewound by q(-1).
                    byte[] pageState = this.statement.X();
                    string key = HG.Wg(pageState);
                    if (this.statementsByPageState.ContainsKey(key)) {
                        this.statement = this.statementsByPageState.F(key);
                        this.statement.q(-1);
                    }
                    else {
                        this.h.mf(2, CXs.W("Request Next Page, Page State {0}.", new object[]
                        {
                            key
                        }));
                        ((Ciz)this.statement).q();
                        this.statement = this.h.q(this.query, pageState, null);
                        if (this.N) {
                            this.statementsByPageState.n(key, this.statement);
                        }

                        this.h.mf(2, CXs.W("Response Page Row {0}, Page State {1}.", new object[]
                        {
                            this.statement.k(),
                            HG.Wg(this.statement.X())
                        }));
                    }

                    result = true;
                }
                catch (System.Exception e) {
                    this.h.mf(0, HG.Tk(e));
                    throw;
                }
            }
            else {
                result = false;
            }

            return result;
        }
        /// <summary>
        /// Rewinds to the first page, either from the cache or by running the query again. Errors
        /// are logged and return false.
        /// </summary>
        public bool C() {
            bool result;
            if (this.N) {
                string key = "";
                try {
                    key = HG.Wg(CXO.InitialPageState);
                }
                catch (System.Exception) {
                }
                if (this.statementsByPageState.ContainsKey(key)) {
                    this.statement = this.statementsByPageState.F(key);
                    this.statement.q(-1);

                    result = true;
                }
                else {
                    try {
                        this.Execute();

                        result = true;
                    } catch (System.Exception e) {
                        this.h.mf(0, HG.Tk(e));
                        result = false;
                    }
                }
            }
            else {
                try {
                    this.Execute();

                    result = true;
                } catch (System.Exception r) {
                    this.h.mf(0, HG.Tk(r));
                    result = false;
                }
            }
            return result;
        }
        /// <summary>
        /// Moves the cursor froward, relative to the current position.
        /// Returns true if the cursor is now positioned on a row and false if the cursor is positioned off the end of the result set.
        /// The cursor can be positioned beyond the end of the result set.
        /// Calling next() fetches the next row of data.
        /// </summary>
        /// <param name="offset">
        /// The offset to move the cursor.
        /// </param>
        /// <returns>
        /// True if the cursor is now positioned on a row and false if the cursor is positioned off the end of the result set.
        /// The cursor can be positioned beyond the end of the result set.
        /// </returns>
        public bool j(int offset) {
            bool result = this.statement.q(offset);
            return result;
        }
        /// <summary>
        /// Closes the current and all cached statements.
        /// </summary>
        public void lt() {
            if (this.statement != null) {
                ((Ciz)this.statement).q();
                this.statement = null;
            }

            // Cached statements are closed one by one before the map is cleared. The current
            // statement may also be in the cache, so it can be closed twice.
            CbC statementKeys = HG.VT<string, Csq>(this.statementsByPageState);
            while (statementKeys.Nx()) {
                string key = (string)statementKeys.yZ();
                Csq cachedStatement = this.statementsByPageState.F(key);
                ((Ciz)cachedStatement).q();
            }

            this.statementsByPageState.Clear();
        }
        /// <summary>
        /// Gets the column metadata.
        /// </summary>
        /// <returns>
        /// An array of IQueryMetadata object.
        /// </returns>
        public COw[] k() {
            COw[] result = this.statement.L();
            return result;
        }

        /// <summary>
        /// Gets the object of the designated column name.
        /// </summary>
        /// <param name="columnName">
        /// The column name.
        /// </param>
        /// <returns>
        /// The object.
        /// </returns>
        public object O(string columnName) {
            // The name-to-index map is built once from the current columns and then reused for
            // later pages.
            if (this.columnIndexes == null) {
                this.BuildColumnIndexes();
            }

            if (!this.columnIndexes.ContainsKey(columnName)) {
                return null;
            }

            return this.yi(this.columnIndexes.F(columnName));
        }

        /// <summary>
        /// Gets the object at designated column index.
        /// </summary>
        /// <param name="columnIndex">
        /// Index 0 represents the first column.
        /// </param>
        /// <returns>
        /// The object.
        /// </returns>
        public object yi(int columnIndex) {
            // Out-of-range indexes, including -1, return null instead of throwing.
            if (columnIndex > -1 && columnIndex < this.k().Length) {
                object result = this.statement.M()[columnIndex];
                return result;
            }

            return null;
        }

        /// <summary>
        /// Gets the number of rows have been fetched from service.
        /// </summary>
        /// <returns>
        /// The number of rows have been fetched from service.
        /// </returns>
        public int q() {
            int result = this.statement.k();
            return result;
        }

        /// <summary>
        /// Gets the paging state from Cassandra Service.
        /// </summary>
        /// <returns>
        /// The paging state.
        /// </returns>
        public string M() {
            string result = COH.W(this.statement.X());
            return result;
        }

        /// <summary>
        /// Indicates whether has more result.
        /// </summary>
        /// <returns>
        /// True if has more result.
        /// </returns>
        public bool P() {
            bool result = this.statement.P();
            return result;
        }
    }
}
