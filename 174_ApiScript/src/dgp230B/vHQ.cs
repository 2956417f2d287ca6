/*
 * Serves catalog browsing, query execution and batched insert, update and delete over a vHR
 * connection that a per-instance vHa manager holds under the "_userconnection" setting. Most
 * metadata calls default the catalog from connectionSettings.NI() and the schema from
 * connectionProperties.dsr. They then authenticate the connection for that database through vHR.S
 * and hand off to a browser: vMk for tables, vRa for views, vRH for array objects. KM picks a
 * connection, authenticates its default database and builds a parser from script info, a
 * translated command or a parsed shell command. uN must run before the batch calls, which share
 * batchHelper and batchExecuted.
 */
using System;
using System.Data.Common;

namespace dgp230B {
    internal class vHQ : vsI, DQ {
        /// <summary>
        /// Registers the settings with the manager under the identifier, then reads back the stored
        /// properties so that dsr is available before uN runs.
        /// </summary>
        public vHQ(MH settings) : base(settings) {
            this.connectionSettings = settings;
            this.connectionIdentifier = this.connectionSettings.NN("_userconnection");
            this.connectionManager.G(this.connectionIdentifier, settings);
            vTW transientProperty = this.connectionManager.L(this.connectionIdentifier);
            // With no stored entry, connectionProperties stays null until uN assigns it.
            if (transientProperty != null) {
                this.connectionProperties = transientProperty.dsi;
            }
            // If reading SupportEnhancedSQL throws, the exception is swallowed and enhancedSQL
            // keeps its initializer value of true.
            try {
                this.enhancedSQL = Ga.uF(this.connectionSettings.NN("SupportEnhancedSQL"), true);
            } catch (System.Exception) {
            }
        }

        #region INFOMATION
        /// <summary>
        /// The cast requires connectionSettings to be a cc; any other MH makes it throw
        /// InvalidCastException.
        /// </summary>
        public override jWP[] uu() {
            jWP[] infos = ((cc) this.connectionSettings).NP();
            return infos;
        }

        /// <summary>
        /// There are two sources for the schema list. When BrowsAbleSchemas fails the Ga.UG test,
        /// its value is split by Ga.wI on "," and each piece becomes a jPj paired with the catalog.
        /// Otherwise the server is asked through a vMk browser.
        /// </summary>
        public override jPj[] uF(string catalog) {
            jPj[] dsc;
            if (catalog == null) {
                catalog = this.connectionSettings.NI();
            }
            if (!Ga.UG(this.connectionSettings.NN("BrowsAbleSchemas"))) {
                String[] schemas = Ga.wI(this.connectionSettings.NN("BrowsAbleSchemas"), ",");
                POH schemaList = new POH();
                foreach (String s in schemas) {
                    schemaList.i(new jPj(catalog, s, null));
                }
                dsc = schemaList.k();
            } else {
                vHR conn = this.connectionManager.G(this.connectionIdentifier);
                // Authenticating for vTM.i is tried first. If it throws and dsr passes Ga.UG, the
                // exception propagates. Otherwise dsr alone is returned as the single schema, so
                // listing still works when only that database can be reached.
                try {
                    conn.S(vTM.i);
                } catch (System.Exception) {
                    if (Ga.UG(this.connectionProperties.dsr)) {
                        throw;
                    }
                    return new jPj[] { new jPj(catalog, this.connectionProperties.dsr, null) };
                }

                vMv browser = new vMk(conn, catalog);
                dsc = browser.b();
            }

            return dsc;
        }

        /// <summary>
        /// A null types array means both tables and views. Each entry is matched with Ga.uQ against
        /// "TABLE" and "VIEW", and an entry matching neither adds nothing. All matches collect into
        /// one PsG, so { "TABLE", "VIEW" } reads tables first and then views.
        /// </summary>
        public override jPX[] A(string catalog, string schemaPattern, string tableNamePattern, string[] types) {
            if (types == null) {
                types = new string[] { "TABLE", "VIEW" };
            }

            PsG tableNames = new PsG();
            foreach (string type in types) {
                if (Ga.uQ("TABLE", type)) {
                    this.readTable(catalog, schemaPattern, tableNames);
                }
                if (Ga.uQ("VIEW", type)) {
                    this.readView(catalog, schemaPattern, tableNames);
                }
            }
            return tableNames.k();
        }

        /// <summary>
        /// If schemaPattern and dsr both pass Ga.UG, every schema from uF is read. A schema that
        /// throws is logged at level 1 and skipped, so one unreadable database does not abort the
        /// listing. A single named schema instead lets its exception reach the caller.
        /// </summary>
        private void readTable(string catalog, string schemaPattern, PsG tableNames) {
            if (catalog == null) {
                catalog = this.connectionSettings.NI();
            }
            if (Ga.UG(schemaPattern)) {
                schemaPattern = this.connectionProperties.dsr;
            }

            vHR conn = this.connectionManager.G(this.connectionIdentifier);
            vMv browser = new vMk(conn, catalog);
            if (Ga.UG(schemaPattern)) {
                jPj[] schemas = this.uF(catalog);
                foreach (jPj schema in schemas) {
                    try {
                        readTableImpl(schema.a(), conn, browser, tableNames);
                    } catch (System.Exception e) {
                        conn.TH(Ga.Ld(e), 1);
                        continue;
                    }
                }
            } else {
                readTableImpl(schemaPattern, conn, browser, tableNames);
            }
        }

        /// <summary>
        /// Authentication for dbName has to come first because vHR.S records databases per name;
        /// browsing an unrecorded database would run without it.
        /// </summary>
        private static void readTableImpl(string dbName, vHR conn, vMv browser, PsG tableNames) {
            conn.S(dbName);
            tableNames.S(browser.gw(dbName));
        }

        /// <summary>
        /// Mirrors readTable, but with a vRa browser and gu, so views from every schema land in the
        /// same PsG as the tables.
        /// </summary>
        private void readView(string catalog, string schemaPattern, PsG tableNames) {
            if (catalog == null) {
                catalog = this.connectionSettings.NI();
            }
            if (Ga.UG(schemaPattern)) {
                schemaPattern = this.connectionProperties.dsr;
            }

            vHR conn = this.connectionManager.G(this.connectionIdentifier);
            vMv browser = new vRa(conn, catalog);
            if (Ga.UG(schemaPattern)) {
                jPj[] schemas = this.uF(catalog);
                foreach (jPj schema in schemas) {
                    try {
                        readViewImpl(schema.a(), conn, browser, tableNames);
                    } catch (System.Exception e) {
                        conn.TH(Ga.Ld(e), 1);
                        continue;
                    }
                }
            } else {
                readViewImpl(schemaPattern, conn, browser, tableNames);
            }
        }

        private static void readViewImpl(string dbName, vHR conn, vMv browser, PsG tableNames) {
            conn.S(dbName);
            tableNames.S(browser.gu(dbName));
        }

        /// <summary>
        /// The schema is mandatory here: after falling back to dsr it must still fail Ga.UG, or the
        /// call throws before touching the connection. vNW.q classifies the name and selects the
        /// browser and the label passed to L. For example, a VIEW uses vRa and the label "View",
        /// while NOT_FOUND throws with the table name in the message.
        /// </summary>
        public override jWj[] s(string catalog, string schemaPattern, string tableNamePattern, string columnNamePattern) {
            if (catalog == null) {
                catalog = this.connectionSettings.NI();
            }
            if (Ga.UG(schemaPattern)) {
                schemaPattern = this.connectionProperties.dsr;
            }
            if (Ga.UG(schemaPattern)) {
                throw vTO.G(null, "The Database can't be empty.", new object[0]);
            }

            vHR conn = this.connectionManager.G(this.connectionIdentifier);
            conn.S(schemaPattern);
            vNb type = vNW.q(this.connectionSettings, schemaPattern, tableNamePattern);
            if (type == vNb.NOT_FOUND) {
                throw vTO.G(null, "The collection or view '{0}' doesn't exist.", new object[] { tableNamePattern });
            }

            vMv browser;
            if (type == vNb.VIEW) {
                browser = new vRa(conn, catalog);
            } else if (type == vNb.ARRAY_OBJECT) {
                browser = new vRH(conn, catalog);
            } else {
                // For plain collections the dtd flag of connectionProperties switches from the vMk
                // browser to the vRa browser.
                if (this.connectionProperties.dtd) {
                    browser = new vRa(conn, catalog);
                } else {
                    browser = new vMk(conn, catalog);
                }
            }

            jWj[] result = browser.Te(schemaPattern, tableNamePattern);
            if (type == vNb.ARRAY_OBJECT) {
                this.L(catalog, schemaPattern, tableNamePattern, columnNamePattern, "ArrayObject");
            } else if (type == vNb.VIEW) {
                this.L(catalog, schemaPattern, tableNamePattern, columnNamePattern, "View");
            } else {
                this.L(catalog, schemaPattern, tableNamePattern, columnNamePattern, "Collection");
            }
            return result;
        }

        public override jWs[] KN(string catalog, string schemaPattern, string proceduerNamePattern) {
            // Unlike the other metadata calls, this one passes catalog and schema to RW.U
            // unchanged, with no defaulting and no authentication; it also requires
            // connectionSettings to be a cc.
            jWs[] dsc = RW.U((cc)this.connectionSettings, catalog, schemaPattern, proceduerNamePattern);

            return dsc;
        }

        public override jPk[] KH(string catalog, string schemaPattern, string tableNamePattern) {
            if (catalog == null) {
                catalog = this.connectionSettings.NI();
            }
            if (Ga.UG(schemaPattern)) {
                schemaPattern = this.connectionProperties.dsr;
            }

            // Always uses the vMk browser, and only schemaPattern is passed to browser.i.
            vHR conn = this.connectionManager.G(this.connectionIdentifier);
            conn.S(schemaPattern);

            vMv browser = new vMk(conn, catalog);
            jPk[] columns = browser.i(schemaPattern);
            return columns;
        }

        public override jPI[] KC(string catalog, string schemaPattern, string indexName) {
            if (catalog == null) {
                catalog = this.connectionSettings.NI();
            }
            if (Ga.UG(schemaPattern)) {
                schemaPattern = this.connectionProperties.dsr;
            }

            vHR conn = this.connectionManager.G(this.connectionIdentifier);
            conn.S(schemaPattern);
            vMv browser = new vMk(conn, catalog);
            jPI[] result = browser.b(schemaPattern, indexName);
            return result;
        }

        #endregion

        #region dbexecution
        public override Hk uP(jPb batchItem) {
            Hk stmtexec = new HI(this.connectionSettings, batchItem);
            return stmtexec;
        }
        #endregion
        #region querytranslate
        public override jWa uO(Hk statement) {
            jWa translator = null;
            return translator;
        }
        #endregion
        #region execute
        public override eD KM(Hk statement, jPW parameterCollection, int behavior) {
            jPb batchItem = statement.Hg();
            Pcu commandObject = batchItem.sY();
            // transduce is null when the command has no X() part; otherwise X().AY() must be a PcF
            // or the cast throws.
            PcF transduce = commandObject.X() != null ? (PcF) commandObject.X().AY() : null;

            String defaultDBName;
            // The database named by the translated command wins over the connection default dsr.
            if (transduce != null && transduce.c() != null) {
                defaultDBName = transduce.c();
            } else {
                defaultDBName = this.connectionProperties.dsr;
            }

            vHR conn = null;
            // These three conversion kinds take their connection from connectionManager.L with a
            // default vTI and null; every other kind uses the identifier's regular connection from
            // G.
            if (batchItem.sY().h() == PNH.JSONNODE_FROM_BSON ||
                batchItem.sY().h() == PNH.COMPOUND_BSON_PARAM_TO_JSONNODE ||
                batchItem.sY().h() == PNH.COMPOUND_BSON_RESULT_TO_JSONNODE) {
                conn = this.connectionManager.L(this.connectionIdentifier, default(vTI), null);
            } else {
                conn = this.connectionManager.G(this.connectionIdentifier);
            }
            // Authenticates for the chosen database before any parser runs, because the builders
            // below receive conn as it is.
            conn.S(defaultDBName);

            if (this.enhancedSQL && batchItem.sY().X() != null && batchItem.sY().X().AQ() != null) {
                Pcu clone = new Pcu(batchItem.sY().X());
                uQ visitor = new vLv();
                visitor.wZ(clone);
                visitor = new vLk();
                visitor.wZ(clone);
            }

            eD resultSet = null;
            vLD parser = null;
            vcQ builder;
            // Script-driven commands, marked by an "@scriptinfo" key in sQ() together with a
            // non-null X(), bypass the builders below. For GET_SCHEMA their result is wrapped in a
            // vNH together with X().Al().
            if (batchItem.sQ() != null && batchItem.sQ().ContainsKey("@scriptinfo") && commandObject.X() != null) {
                parser = new vcZ(this.connectionSettings, conn, batchItem, parameterCollection).Yl();
                if (batchItem.sY().h() == PNH.GET_SCHEMA) {
                    resultSet = new vNH(parser.YP(), batchItem.sY().X().Al());
                } else {
                    resultSet = parser.YP();
                }
            } else {
                // For GET_SCHEMA the t() part is prepared before any builder runs. vLI visits the
                // command when t().AY().cD() holds, and TN installs a vNI when t().AV() holds.
                // Both use transduce.D().
                if (batchItem.sY().h() == PNH.GET_SCHEMA) {
                    if (batchItem.sY().t().AY().cD()) {
                        new vLI(RW.b(this.connectionSettings, null, defaultDBName, transduce.D())).wZ(batchItem.sY());
                    }
                    if (batchItem.sY().t().AV()) {
                        batchItem.sY().t().TN(new vNI(this.connectionSettings, defaultDBName, transduce.D()));
                    }
                }

                if (transduce != null) {
                    // A non-null vRT.U result selects the multi-step builder vcF; otherwise vca is
                    // used. vca receives true only when behavior equals 16, so behavior 16 passes
                    // true and 0 passes false.
                    vRT multiStepQueryNode = vRT.U(transduce, this.connectionSettings);
                    if (multiStepQueryNode != null) {
                        builder = new vcF(this.connectionSettings, conn, commandObject.X(), parameterCollection);
                    } else {
                        builder = new vca(this.connectionSettings, conn, commandObject.X(), parameterCollection, behavior == 16);
                    }
                    parser = builder.Yl();

                    // When no parser is produced, a "not supported" message is logged at level 0
                    // and a vNO is returned instead of throwing.
                    if (parser == null) {
                        conn.TH(vTO.o("The query '{0}' is not supported.", new object[] { commandObject.b() }), 0);
                        resultSet = new vNO();
                    } else {
                        resultSet = parser.YP();
                    }
                } else {
                    // Without a translated command the raw text b() is parsed as a shell command.
                    // A parse failure is rethrown with that text and the inner message. When
                    // shellParser.b().U().Ar() exceeds 1, vcF is used; otherwise vca is used with
                    // false.
                    vRj shellParser = new vRj(commandObject.b());
                    try {
                        shellParser.E();
                    } catch (System.Exception e) {
                        throw vTO.G("executeQuery", "Unable to parse the shell command, {0}, {1}.", new object[] { commandObject.b(), Ga.Ld(e) });
                    }

                    if (shellParser.b().U().Ar() > 1) {
                        builder = new vcF(this.connectionSettings, conn, shellParser.b(), null);
                    } else {
                        builder = new vca(this.connectionSettings, conn, shellParser.b(), null, false);
                    }
                    parser = builder.Yl();

                    if (null != parser) {
                        resultSet = parser.YP();
                    } else {
                        conn.TH(vTO.o("The query '{0}' is not supported.", new object[] { commandObject.b() }), 0);
                        resultSet = new vNO();
                    }
                }
            }

            return resultSet;
        }
        #endregion
        #region testconnection
        /// <summary>
        /// Authenticates only when dsr fails Ga.UG. A yR is rethrown with a hint about credentials
        /// and the Database setting; exceptions of any other type pass through unchanged.
        /// </summary>
        public override void uw() {
            vHR conn = this.connectionManager.G(this.connectionIdentifier);
            try {
                if (!Ga.UG(this.connectionProperties.dsr)) {
                    conn.S(this.connectionProperties.dsr);
                }
            } catch (yR e) {
                throw vTO.G("executeQuery",
                    "Test connection failed with error: {0}. This could be caused by incorrect credentials or an invalid Database in the connection settings.",
                    new object[] { Ga.Ld(e) });
            }
        }
        #endregion
        #region openconnection
        public override void uN() {            
            // connectionProperties is replaced and E() run before the connection is fetched, so
            // the helpers built below see the new properties.
            this.connectionProperties = vTL.c(this.connectionSettings);
            this.connectionProperties.E();
            vHR conn = this.connectionManager.G(this.connectionIdentifier);
            // base.uN and schemaProvider are set up only for cc settings; with any other MH,
            // schemaProvider stays null.
            if (this.connectionSettings is cc) {
                base.uN();
            }
            this.insert = new vHG(this.connectionSettings, conn);
            this.update = new vRO(this.connectionSettings, conn);
            this.delete = new vHk(this.connectionSettings, conn);
            if (this.connectionSettings is cc) {
                this.schemaProvider = new ZG((cc) this.connectionSettings, null);
            }
            // Both caches are recreated on every uN, so lookups cached before a reopen are
            // discarded.
            this.schemaCache = new jsG<string, bool>();
            this.tableCache = new jsG<string, Pcu>();
        }
        #endregion
        #region closeconnection
        public override void uH() {
            // remove all connections from ConnectionManager.
            this.connectionManager.f(this.connectionIdentifier);
            return;
        }
        #endregion
        #region BatchOperation
        public override Dc KZ() {
            Dc dsc = null;
            return dsc;
        }

        /// <summary>
        /// Every call starts with StartNextBatch. The kind is chosen by checking ff (insert), then
        /// fX (update), then fM (delete), and the first non-null part wins. Unlike Kx, a command
        /// with none of the three parts raises no error here.
        /// </summary>
        public void KV(Hk statement, Pcu commandObject) {
            this.StartNextBatch();
            if (commandObject.ff() != null) {
                this.insert.KV(statement, commandObject);
                this.batchHelper = this.insert;
            } else if (commandObject.fX() != null) {
                this.update.KV(statement, commandObject);
                this.batchHelper = this.update;
            } else if (commandObject.fM() != null) {
                this.delete.KV(statement, commandObject);
                this.batchHelper = this.delete;
            }
            return;
        }

        /// <summary>
        /// Only the first add after ur resets the state. Adds made before ur leave batchHelper set,
        /// so Kx runs its schema lookup only while no helper has yet been chosen in the current
        /// batch.
        /// </summary>
        private void StartNextBatch() {
            if (this.batchExecuted) {
                this.batchHelper = null;
                this.batchExecuted = false;
            }
        }

        public void Kx(Hk statement, Pcu commandObject, jPW pcs) {
            this.StartNextBatch();
            // Key example: X().G() returning "orders" gives "orders.rsd". Found and not-found
            // results are both cached, so schemaProvider.f runs at most once per key between uN
            // calls.
            if (this.batchHelper == null) {
                string key = commandObject.X().G() + ".rsd";
                bool schemaDiscovered = false;
                // lookup schema from cache
                if (this.schemaCache.ContainsKey(key)) {
                    schemaDiscovered = this.schemaCache.X(key);
                } else {
                    // Discover schema using SchemaProvider
                    schemaDiscovered = (this.schemaProvider.f(key)) != null;
                    this.schemaCache.J(key, schemaDiscovered);
                }

                // When the schema is found, a Pcu cached in tableCache under b() replaces the
                // incoming command, and routing below then uses that replacement.
                if (schemaDiscovered) {
                    // Get updated pcc from cache
                    if (this.tableCache.ContainsKey(commandObject.b())) {
                        commandObject = this.tableCache.X(commandObject.b());
                    }
                }
            }
                
            if (commandObject.ff() != null) {
                this.insert.Kx(statement, commandObject, pcs);
                this.batchHelper = this.insert;
            } else if (commandObject.fX() != null) {
                this.update.Kx(statement, commandObject, pcs);
                this.batchHelper = this.update;
            } else if (commandObject.fM() != null) {
                this.delete.Kx(statement, commandObject, pcs);
                this.batchHelper = this.delete;
            }

            // The check fails only if no helper exists after routing. Once an earlier statement in
            // the batch has set one, a command matching none of the three kinds passes without
            // error.
            if (this.batchHelper == null) {
                throw new System.ArgumentException(vTO.o("Invalid batch operation.", new object[0]));
            }
            return;
        }

        /// <summary>
        /// Runs the pending batch; the helper stays for the result queries and is cleared when the
        /// next statement starts a new batch, which may be of another kind.
        /// </summary>
        public void ur() {
            if (this.batchHelper == null) {
                throw new System.ArgumentException(vTO.o("Invalid batch operation.", new object[0]));
            }

            this.batchHelper.ur();
            this.batchExecuted = true;
            return;
        }

        /// <summary>
        /// Each result accessor needs a helper chosen by KV or Kx. After ur, it keeps reading the
        /// executed helper's results until the next add.
        /// </summary>
        public int[] uF() {
            int[] battlemap;
            if (this.batchHelper == null) {
                throw new System.ArgumentException(vTO.o("Invalid batch operation.", new object[0]));
            }

            battlemap = this.batchHelper.uF();
            return battlemap;
        }

        /// <summary>
        /// Same precondition as uF; depth is handed to the helper unchanged.
        /// </summary>
        public int uZ(int depth) {
            int result;
            if (this.batchHelper == null) {
                throw new System.ArgumentException(vTO.o("Invalid batch operation.", new object[0]));
            }

            result = this.batchHelper.uZ(depth);
            return result;
        }

        /// <summary>
        /// Same precondition as uF; index is handed to the helper unchanged.
        /// </summary>
        public System.Exception we(int index) {
            System.Exception clock;
            if (this.batchHelper == null) {
                throw new System.ArgumentException(vTO.o("Invalid batch operation.", new object[0]));
            }

            clock = this.batchHelper.we(index);
            return clock;
        }

        /// <summary>
        /// Same precondition as uF.
        /// </summary>
        public int uP() {
            int fade;
            if (this.batchHelper == null) {
                throw new System.ArgumentException(vTO.o("Invalid batch operation.", new object[0]));
            }

            fade = this.batchHelper.uP();
            return fade;
        }

        public void KB(string catalog, string tableName) {
            //not support
        }

        #endregion

        #region Private Fields

        private MH connectionSettings;
        private vTL connectionProperties;
        private string connectionIdentifier;
        private DQ insert;
        private DQ update;
        private DQ delete;
        /// <summary>
        /// The helper of the current batch: insert, update or delete, or null before the first add
        /// and after the reset in StartNextBatch.
        /// </summary>
        private DQ batchHelper;
        /// <summary>
        /// Set by ur and cleared by StartNextBatch, so result accessors keep working between
        /// execution and the next add.
        /// </summary>
        private bool batchExecuted;
        private ZG schemaProvider;
        /// <summary>
        /// Keyed by "&lt;name&gt;.rsd", this caches whether schemaProvider found a schema,
        /// including negative results.
        /// </summary>
        private jsG<string, bool> schemaCache;
        /// <summary>
        /// Keyed by the command's b(); Kx swaps a found entry in for the incoming command.
        /// </summary>
        private jsG<string, Pcu> tableCache;
        private bool enhancedSQL = true;
        /// <summary>
        /// Created with each vHQ instance, so every method of the instance uses the same manager
        /// and identifier.
        /// </summary>
        private readonly vHa connectionManager = new vHa();

        #endregion
    }
}
