/*
 * Implements a connection over Fv and the rT batch interface. It answers metadata calls and runs
 * statements through lmK objects obtained from its own lNe. The constructor registers the provider
 * under the value si returns for "_userconnection" and takes that entry's settings. uc must run
 * before the batch methods, since it creates the three rT executors that share one lmK, and uH
 * unregisters the key. Metadata methods pick a reader class, call L on the connection with the
 * database and return the reader's arrays. H picks an executor by statement kind, and batch calls
 * route to one active executor.
 */
using dgp220H;
using System;

namespace dgp220H {
    /// <summary>
    /// The Connection.
    /// </summary>
    internal class lmZ : Fv, rT {
        /// <summary>
        /// Provider entry point.
        /// </summary>
        private ba provider;

        /// <summary>
        /// Provider settings.
        /// </summary>
        private lNO settings;

        private string connectionKey;

        /// <summary>
        /// Batch executors built in uc. qu and uE choose among them by which of statement.p(), II()
        /// or w() is non-null, tested in that order.
        /// </summary>
        private rT firstExecutor;
        private rT secondExecutor;
        private rT thirdExecutor;

        /// <summary>
        /// To process the batch command.
        /// </summary>
        private rT activeExecutor;
        private bool batchExecuted;

        private Fm schemaFiles;
        /// <summary>
        /// Caches per schema file name whether schemaFiles.S returned non-null, so that lookup runs
        /// once per name.
        /// </summary>
        private avv<string, bool> schemaFileExists;
        /// <summary>
        /// Statements looked up by their text in uE, only for collections that have a schema file.
        /// </summary>
        private avv<string, XgT> cachedStatements;

        private bool supportEnhancedSql = true;

        /// <summary>
        /// Each lmZ owns its own lNe, so keys registered here are not seen by other instances.
        /// </summary>
        private readonly lNe connectionManager = new lNe();

        /// <summary>
        /// The ctor.
        /// </summary>
        /// <param name="provider">the provider entry</param>
        public lmZ(ba provider):
            base(provider) {
            this.provider = provider;

            this.connectionKey = this.provider.si("_userconnection");
            this.connectionManager.G(this.connectionKey, provider);
            lNl entry = this.connectionManager.Q(this.connectionKey);
            // settings is assigned here only when the entry exists; uc assigns it again from the
            // provider.
            bool missing = entry == null;
            if (!missing) {
                this.settings = entry.w;
            }

            try {
                // SupportEnhancedSQL defaults to true, and any exception thrown here is swallowed,
                // keeping that default.
                this.supportEnhancedSql = yh.or(this.provider.si("SupportEnhancedSQL"), true);
            }
            catch (System.Exception) { }
        }

        /// <inheritdoc/>
        public override XFm[] uy() {
            // Requires a gZ provider; any other provider type makes the cast throw
            // InvalidCastException.
            XFm[] result = ((gZ)this.provider).OO();

            return result;
        }

        /// <inheritdoc/>
        public override XcN[] ur(string catalog) {
            if (null == catalog) {
                catalog = this.provider.Ou();
            }

            // If L(lND.djz) throws and yh.bD holds for settings.O, the exception propagates.
            // Otherwise a single XcN built from catalog and settings.O is returned instead of the
            // lve listing.
            lmK connection = this.connectionManager.w(this.connectionKey);
            try {
                connection.L(lND.djz);
            }
            catch (System.Exception) {
                if (yh.bD(this.settings.O)) {
                    throw;
                }

                return new XcN[] { new XcN(catalog, this.settings.O, null) };
            }

            lrZ reader = new lve(connection, catalog);
            XcN[] databases = reader.U();

            return databases;
        }

        /// <inheritdoc/>
        public override XcD[] M(string catalog, string database, string tableName,
            string[] tableTypes) {
            // A null filter means both TABLE and VIEW. Each entry is tested against both names, so
            // an entry for which yh.oC holds for neither adds nothing.
            if (null == tableTypes) {
                tableTypes = new string[] { "TABLE", "VIEW" };
            }

            Xmy result = new Xmy();

            foreach (string tableType in tableTypes) {
                if (yh.oC("TABLE", tableType)) {
                    this.AddTables(catalog, database, result);
                }

                if (yh.oC("VIEW", tableType)) {
                    this.AddViews(catalog, database, result);
                }
            }

            XcD[] tables = result.B();

            return tables;
        }

        /// <summary>
        /// database falls back to settings.O. If that is empty too, every database from ur is
        /// visited, and a failure for one of them is passed to Al with 1 and skipped, so one bad
        /// database does not stop the listing.
        /// </summary>
        private void AddTables(string catalog, string database, Xmy result) {
            if (null == catalog) {
                catalog = this.provider.Ou();
            }

            if (yh.bD(database)) {
                database = this.settings.O;
            }

            lmK connection = this.connectionManager.w(this.connectionKey);

            lrZ reader = new lve(connection, catalog);
            if (yh.bD(database)) {
                XcN[] databases = this.ur(catalog);
                foreach (XcN item in databases) {
                    try {
                        AddTablesOf(connection, item.L(), reader, result);
                    }
                    catch (System.Exception ex) {
                        connection.Al(yh.FM(ex), 1);
                    }
                }
            }
            else {
                AddTablesOf(connection, database, reader, result);
            }
        }

        /// <summary>
        /// L is called on the connection with the database before reader.B runs for it; AddViewsOf
        /// keeps the same order.
        /// </summary>
        private static void AddTablesOf(lmK connection, string database, lrZ reader, Xmy result) {
            connection.L(database);
            result.j(reader.B(database));
        }

        /// <summary>
        /// Same flow as AddTables, but with an lgb reader whose WA results are added.
        /// </summary>
        private void AddViews(string catalog, string database, Xmy result) {
            if (null == catalog) {
                catalog = this.provider.Ou();
            }

            if (yh.bD(database)) {
                database = this.settings.O;
            }

            lmK connection = this.connectionManager.w(this.connectionKey);

            lrZ reader = new lgb(connection, catalog);
            if (yh.bD(database)) {
                XcN[] databases = this.ur(catalog);
                foreach (XcN item in databases) {
                    try {
                        AddViewsOf(item.L(), connection, reader, result);
                    }
                    catch (System.Exception ex) {
                        connection.Al(yh.FM(ex), 1);
                    }
                }
            }
            else {
                AddViewsOf(database, connection, reader, result);
            }
        }

        private static void AddViewsOf(string database, lmK connection, lrZ reader, Xmy result) {
            connection.L(database);
            result.j(reader.WA(database));
        }

        /// <inheritdoc/>
        public override XFN[] J(string catalog, string database, string tableName) {
            if (null == catalog) {
                catalog = this.provider.Ou();
            }

            if (yh.bD(database)) {
                database = this.settings.O;
            }

            // Unlike the listing methods, a database is required here: empty after the settings.O
            // fallback is an error.
            if (yh.bD(database)) {
                throw lNg.X(null, "The Database can't be empty.");
            }

            lmK connection = this.connectionManager.w(this.connectionKey);
            connection.L(database);
            lrZ reader = null;

            // A non-null lgj.U result picks lgT when its p() holds and lgl otherwise. Failing
            // that, lqh.G picks lgb, and lqh.h picks lgb when settings.dkm is true and lve when
            // not. With none of these, the collection or view is reported missing.
            lgj tableRef = lgj.U(new XgD(catalog, database, tableName), this.provider);
            if (null != tableRef) {
                if (tableRef.p()) {
                    reader = new lgT(connection, catalog);
                }
                else {
                    reader = new lgl(connection, catalog);
                }
            }

            if (null == reader) {
                if (lqh.G(this.provider, database, tableName)) {
                    reader = new lgb(connection, catalog);
                }
                else if (lqh.h(this.provider, database, tableName)) {
                    if (this.settings.dkm == true) {
                        reader = new lgb(connection, catalog);
                    }
                    else {
                        reader = new lve(connection, catalog);
                    }
                }
            }

            if (null == reader) {
                throw lNg.X(null, "The collection or view '{0}' doesn't exist.",
                    tableName);
            }

            XFN[] columns = reader.Ar(database, tableName);
            // base.J runs only after the reader returned columns, so a throwing read skips it.
            base.J(catalog, database, tableName);

            return columns;
        }

        /// <inheritdoc/>
        public override XFP[] y(string catalog, string database, string tableName) {
            // Delegates to DT.d with the provider cast to gZ, which must hold.
            XFP[] result = DT.d((gZ)this.provider, catalog, database, tableName);

            return result;
        }

        /// <inheritdoc/>
        public override Xcq[] W(string catalog, string database, string tableName) {
            if (null == catalog) {
                catalog = this.provider.Ou();
            }

            if (yh.bD(database)) {
                database = this.settings.O;
            }

            // Same defaulting as the listing methods, but an empty database after the settings.O
            // fallback is passed on to L and the lve reader unchanged.
            lmK connection = this.connectionManager.w(this.connectionKey);
            connection.L(database);
            lrZ reader = new lve(connection, catalog);

            Xcq[] result = reader.L(database);

            return result;
        }

        /// <inheritdoc/>
        public override Xch[] c(string catalog, string database, string tableName) {
            if (null == catalog) {
                catalog = this.provider.Ou();
            }

            if (yh.bD(database)) {
                database = this.settings.O;
            }

            // As in W, with the table name also given to the lve reader's Y.
            lmK connection = this.connectionManager.w(this.connectionKey);
            connection.L(database);
            lrZ reader = new lve(connection, catalog);

            Xch[] result = reader.Y(database, tableName);

            return result;
        }

        /// <inheritdoc/>
        public override bi ut(Xcg statement) {
            bi result = new bu(this.provider, statement);

            return result;
        }

        /// <inheritdoc/>
        public override Xcw uV(bi command) {
            Xcw result = null;

            return result;
        }

        /// <inheritdoc/>
        public override vh H(bi command, Xcv parameters, int behavior) {
            Xcg statement = command.EM();

            XgT query = statement.h();
            XgD table = (null != query.I()) ? query.I().bl() : null;

            string database;
            // The database comes from the statement's table when its L() is non-null, else from
            // settings.O.
            if ((null != table) && (null != table.L())) {
                database = table.L();
            }
            else {
                database = this.settings.O;
            }

            lmK connection = null;
            // Update, Delete and Batch statements always request the lNy.Primary member through p,
            // which may replace the stored connection. All others use w and the configured read
            // preference.
            if ((statement.h().o() == Xsv.Update) ||
                (statement.h().o() == Xsv.Delete) ||
                (statement.h().o() == Xsv.Batch)) {
                connection = this.connectionManager.p(this.connectionKey, lNy.Primary);
            }
            else {
                connection = this.connectionManager.w(this.connectionKey);
            }

            connection.L(database);

            if (this.supportEnhancedSql && (null != statement.h().I()) &&
                (null != statement.h().I().bZ())) {

                XgT copy = new XgT(statement.h().I());

                vy visitor = new lba();
                visitor.sq(copy);

                visitor = new lbl();
                visitor.sq(copy);
            }

            lby executor = null;

            vh result;

            // Statements with a positive n().p() and a non-null I() take this route: 2 selects
            // lqb, and any other positive value selects lqq. For Insert, the executor's result is
            // wrapped in lhl or lhT with I().bd(), following the same choice.
            if ((null != statement.n()) && (statement.n().p() > 0) &&
                (null != query.I())) {

                if (2 == statement.n().p()) {
                    executor = (new lqb(
                        this.provider, connection, statement, parameters)).HE();
                }
                else {
                    executor = (new lqq(
                        this.provider, connection, statement, parameters)).HE();
                }

                if (statement.h().o() == Xsv.Insert) {
                    if (2 == statement.n().p()) {
                        result = new lhl(executor.HO(),
                            statement.h().I().bd());
                    }
                    else {
                        result = new lhT(executor.HO(),
                            statement.h().I().bd());
                    }
                }
                else {
                    result = executor.HO();
                }

                return result;
            }

            // Before an Insert runs on the normal route, lbT visits it, built from what DT.T
            // returns for the database and the table's Y().
            if (statement.h().o() == Xsv.Insert) {
                new lbT(
                    DT.T(this.provider, null, database, table.Y())).sq(
                        statement.h());
            }

            // With a table, a non-null lgj.U result selects lqN and otherwise lqm, whose last
            // argument is true only when behavior is exactly 16.
            if (null != table) {
                lgj tableRef = lgj.U(table, this.provider);
                if (null != tableRef) {
                    executor = (new lqN(
                        this.provider, connection, query.I(), parameters)).HE();
                }
                else {
                    executor = (new lqm(
                        this.provider, connection, query.I(), parameters, behavior == 16)).HE();
                }

                result = executor.HO();
            }
            else {
                // Without a table, the query text T() goes to lhD, and a parse exception is
                // rethrown as lNg.X output naming the text. More than one element in
                // parser.C().m() selects lqN; otherwise lqm is used, both with null parameters.
                lhD parser = new lhD(query.T());
                try {
                    parser.U();
                }
                catch (System.Exception ex) {
                    throw lNg.X("executeQuery",
                        "Unable to parse the shell command, {0}, {1}.",
                        query.T(), yh.FM(ex));
                }

                if (1 < parser.C().m().bc()) {
                    executor = (new lqN(
                        this.provider, connection, parser.C(), null)).HE();
                }
                else {
                    executor = (new lqm(
                        this.provider, connection, parser.C(), null, false)).HE();
                }

                // A null executor is not thrown as an error: the text is passed to Al with 0, and
                // a new lhe is returned.
                if (null != executor) {
                    result = executor.HO();
                }
                else {
                    connection.Al(lNg.I("The query '{0}' is not supported.",
                        query.T()), 0);

                    result = new lhe();
                }
            }

            return result;
        }

        /// <inheritdoc/>
        public override void uW() {
            lmK connection = this.connectionManager.w(this.connectionKey);
            // When yh.bD does not hold for settings.O, L is called with it. A jq from that call is
            // rethrown with a message about credentials or the Database setting; other exceptions
            // propagate unchanged.
            try {
                if (!yh.bD(this.settings.O)) {
                    connection.L(this.settings.O);
                }
            }
            catch (jq ex) {
                throw lNg.X("executeQuery",
                    "Test connection failed with error: {0}. This could be " +
                    "caused by incorrect credentials or an invalid Database " +
                    "in the connection settings.", yh.FM(ex));
            }
        }

        /// <inheritdoc/>
        public override void uc() {
            // Reloads settings from the provider on every call. The three executors share the
            // single lmK from w. base.uc and schemaFiles apply only to gZ providers, and both
            // caches start empty each time.
            this.settings = lNO.Y(this.provider);
            lmK connection = this.connectionManager.w(this.connectionKey);

            if (null != this.provider as gZ) {
                base.uc();
            }

            this.firstExecutor = new lmb(this.provider, connection);

            this.secondExecutor = new lgX(this.provider, connection);

            this.thirdExecutor = new lmr(this.provider, connection);

            if (null != this.provider as gZ) {
                this.schemaFiles = new Fm((gZ)this.provider, null);
            }

            this.schemaFileExists = new avv<string, bool>();
            this.cachedStatements = new avv<string, XgT>();
        }

        /// <inheritdoc/>
        public override void uH() {
            // Unregisters the key; afterwards w and p find no entry for it.
            this.connectionManager.L(this.connectionKey);
        }

        /// <inheritdoc/>
        public override rX uP() {
            rX result = null;

            return result;
        }

        /// <inheritdoc/>
        public void qu(XgT statement) {
            // StartNextBatch first discards an executor left from an executed batch. If none of
            // p(), II() or w() is non-null, nothing is added and activeExecutor keeps its current
            // value.
            this.StartNextBatch();
            if (statement.p() != null) {
                this.firstExecutor.qu(statement);
                this.activeExecutor = this.firstExecutor;
            }
            else if (statement.II() != null) {
                this.secondExecutor.qu(statement);
                this.activeExecutor = this.secondExecutor;
            }
            else if (statement.w() != null) {
                this.thirdExecutor.qu(statement);
                this.activeExecutor = this.thirdExecutor;
            }
        }

        /// <summary>
        /// Acts only after qu() ran: it clears the executor and the flag so the next add starts a
        /// fresh batch. Before execution it does nothing.
        /// </summary>
        private void StartNextBatch() {
            if (this.batchExecuted) {
                this.activeExecutor = null;
                this.batchExecuted = false;
            }
        }

        /// <inheritdoc/>
        public void uE(XgT statement, Xcv parameters) {
            this.StartNextBatch();
            if (null == this.activeExecutor) { //The first batch command.
                // Only the first command of a batch consults the schema file. If statement.I().B()
                // returns orders, the name checked is orders.rsd, and the answer is cached in
                // schemaFileExists. When the file exists and cachedStatements holds the
                // statement's text, the cached statement is used instead.
                string schemaFile = statement.I().B() + ".rsd";
                bool hasSchemaFile = false;
                if (this.schemaFileExists.ContainsKey(schemaFile)) {
                    hasSchemaFile = this.schemaFileExists.v(schemaFile);
                }
                else {
                    hasSchemaFile = (null != this.schemaFiles.S(schemaFile));
                    this.schemaFileExists.Y(schemaFile, hasSchemaFile);
                }

                if (hasSchemaFile) { //The collection has resultSchema file.
                    if (this.cachedStatements.ContainsKey(statement.T())) {
                        statement = this.cachedStatements.v(statement.T());
                    }
                }
            }

            if (statement.p() != null) {
                this.firstExecutor.uE(statement, parameters);
                this.activeExecutor = this.firstExecutor;
            }
            else if (statement.II() != null) {
                this.secondExecutor.uE(statement, parameters);
                this.activeExecutor = this.secondExecutor;
            }
            else if (statement.w() != null) {
                this.thirdExecutor.uE(statement, parameters);
                this.activeExecutor = this.thirdExecutor;
            }

            // Reached when none of p(), II() or w() was non-null and no earlier add had set an
            // executor for this batch.
            if (null == this.activeExecutor) {
                throw new ArgumentException(
                    lNg.I("Invalid batch operation."));
            }
        }

        /// <inheritdoc/>
        public void qu() {
            // Throws when no executor is active, for example before any add.
            if (null == this.activeExecutor) {
                throw new ArgumentException(
                    lNg.I("Invalid batch operation."));
            }

            this.activeExecutor.qu();
            // The executor stays for the result getters; the next batch command clears it, so
            // that uE is treated as a first command again.
            this.batchExecuted = true;
        }

        /// <inheritdoc/>
        public int[] qq() {
            // Like the other getters, it reads from whichever executor the last add chose.
            if (null == this.activeExecutor) {
                throw new ArgumentException(
                    lNg.I("Invalid batch operation."));
            }

            int[] counts = this.activeExecutor.qq();

            return counts;
        }

        /// <inheritdoc/>
        public int qq(int index) {
            if (null == this.activeExecutor) {
                throw new ArgumentException(
                    lNg.I("Invalid batch operation."));
            }

            int count = this.activeExecutor.qq(index);

            return count;
        }

        /// <inheritdoc/>
        public System.Exception qs(int index) {
            if (null == this.activeExecutor) {
                throw new ArgumentException(
                    lNg.I("Invalid batch operation."));
            }

            System.Exception error = this.activeExecutor.qs(index);

            return error;
        }

        /// <inheritdoc/>
        public int qs() {
            if (null == this.activeExecutor) {
                throw new ArgumentException(
                    lNg.I("Invalid batch operation."));
            }

            int count = this.activeExecutor.qs();

            return count;
        }
    }
}
