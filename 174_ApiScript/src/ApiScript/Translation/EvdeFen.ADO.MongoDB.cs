/*
 * Declares the metadata and query operations that concrete providers implement, and adds
 * schema-file generation shared by all of them. Generation depends on the GenerateSchemaFiles
 * setting read from the DataSession. LoadSchemaGuarded handles one table for the "OnUse" value,
 * and LoadSchemas handles whole catalogs for the "OnStart" value by listing collections through
 * the abstract GetColumns. Both lead to GenerateSchemaFile, which runs the CreateSchema.rsb script
 * through RunScript and the lazily created FileFinder. The loading field keeps a second generation
 * from starting while one is running.
 */
using System;
using System.Runtime.CompilerServices;

namespace ApiScript.Translation {
    internal abstract class SchemaProviderBase : ConnectionWrapper {

        public abstract CatalogInfo[] GetCatalogs();

        public abstract ColumnDefinition[] GetTables(string catalog, string schema, string table, string tableType);

        public abstract DatabaseInfo[] GetSchemas(string catalog);

        public abstract CollectionInfo[] GetColumns(string catalog, string schema, string table, string[] columns);

        public abstract ColumnInfo[] GetProcedures(string catalog, string schema, string procedure);

        public abstract IndexInfo[] GetIndexes(string catalog, string schema, string table);

        public abstract ColumnInfo[] GetReferencedKeys(string catalog, string schema, string table);

        public abstract IndexInfo[] GetConstraints(string catalog, string schema, string table);

        public abstract ExecutionRequest BuildQuery(QueryDescriptor query);

        public abstract MongoDataReader ExecuteQuery(ExecutionRequest request);

        public abstract CommandResult ExecuteCommand(ExecutionRequest request, ParameterList parameters, int options);

        public abstract void BeginTransaction();

        public abstract void CommitTransaction();

        public abstract ConnectionWrapper GetInnerEngine();

        /// <summary>
        /// Set only when the connection handed in is a DataSession; it stays null otherwise. Every
        /// settings read and error report in the schema-loading methods goes through it, so those
        /// methods need it to be set.
        /// </summary>
        private DataSession session;

        public SchemaProviderBase(DatabaseSession connection) {
            if (connection is DataSession) {
                session = (DataSession)connection;
            }
        }

        /// <summary>
        /// Uses the same rule as the constructor: a connection that is not a DataSession leaves the
        /// current session unchanged rather than clearing it.
        /// </summary>
        public virtual void SetConnection(DatabaseSession connection) {
            if (connection is DataSession) {
                session = (DataSession)connection;
            }
        }

        /// <summary>
        /// Reentrancy flag shared by LoadSchemaGuarded and LoadSchemas. Any call made while it is
        /// true, including one reached from inside a running generation, returns without doing
        /// anything.
        /// </summary>
        private bool loading = false;

        /// <summary>
        /// Generates the schema file for one table. This happens only when StringHelper.ke matches
        /// "OnUse" against the GenerateSchemaFiles setting and the _ignore_generateschemafiles
        /// setting is not true.
        /// </summary>
        protected internal void LoadSchemaGuarded(string catalog, string schema, string table, string extra, string tableType) {
            if (!loading) {
                bool locked = false;
                string generateSetting;
                bool ignoreSetting;
                try {
                    loading = true;
                    generateSetting = session.IS("GenerateSchemaFiles");
                    ignoreSetting = session.SZ("_ignore_generateschemafiles", false);
                    // The ignore flag comes from session.SZ with a default of false, so an absent
                    // setting does not block generation.
                    if (StringHelper.ke("OnUse", generateSetting) && !ignoreSetting) {
                        if ((RuntimeHost.bvp.E() != null)) {
                            RuntimeHost.bvp.G();
                            // Records that RuntimeHost.bvp.G ran, so the finally block calls the
                            // paired RuntimeHost.bvp.f only in that case.
                            locked = true;
                        }
                        GenerateSchemaFile(catalog, schema, table, tableType);
                    }
                }
                finally {
                    // Runs even when generation throws, so the paired call is always balanced and
                    // loading is reset; otherwise every later load would be skipped.
                    if (locked) {
                        RuntimeHost.bvp.f();
                    }
                    loading = false;
                }
            }
        }

        public virtual ForeignKeyInfo2[] GetViews(string catalog, string schema, string table) {
            ForeignKeyInfo2[] result = ((ForeignKeyInfo2[])(null));
            return result;
        }

        public virtual ColumnMetadata[] GetProcedureParameters(string catalog, string schema, string procedure, int options) {
            ColumnMetadata[] result = ((ColumnMetadata[])(null));
            return result;
        }

        public virtual ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table) {
            ForeignKeyInfo[] result = new ForeignKeyInfo[0];
            return result;
        }

        /// <summary>
        /// Startup counterpart of LoadSchemaGuarded, with the same guard and paired calls,
        /// triggered when StringHelper.ke matches "OnStart" instead.
        /// </summary>
        public virtual void LoadSchemas() {
            if (!loading) {
                bool locked = false;
                try {
                    loading = true;
                    string generateSetting = session.IS("GenerateSchemaFiles");
                    string ignoreValue = session.IS("_ignore_generateschemafiles");
                    // Here the ignore setting is read as text and turned into a flag by
                    // StringHelper.SM with a default of false, so a missing value does not block
                    // generation.
                    bool ignoreSetting = StringHelper.SM(ignoreValue, false);
                    if (StringHelper.ke("OnStart", generateSetting) && !ignoreSetting) {
                        if ((RuntimeHost.bvp.E() != null)) {
                            RuntimeHost.bvp.G();
                            locked = true;
                        }
                        // When option av is set, every database returned by GetSchemas for
                        // session.CZ() is processed. Otherwise only the single catalog and schema
                        // taken from session.CZ() and session.Ie() are processed.
                        if (session.kk(ConnectionOption.av, false)) {
                            DatabaseInfo[] databases = GetSchemas(session.CZ());
                            foreach (DatabaseInfo database in databases) {
                                GenerateSchemaFiles(database.c(), database.o());
                            }
                        }
                        else {
                            GenerateSchemaFiles(session.CZ(), session.Ie());
                        }
                    }
                }
                finally {
                    if (locked) {
                        RuntimeHost.bvp.f();
                    }
                    loading = false;
                }
            }
        }

        public bool IsSchemaEnabled() {
            bool result = false;
            return result;
        }

        public void SetPreserveCase(bool value) {
        }

        public void ResetState() {
        }

        public void OnOpen() {
        }

        public void OnClose() {
        }

        public int GetMaxNameLength() {
            int result = 0;
            return result;
        }

        public void SetMaxNameLength(int value) {
        }

        public void ResetCache() {
        }

        public void ClearFilter(ExecutionRequest request) {
        }

        private FileFinder fileFinder;

        private static readonly string CreateSchemaScript = "CreateSchema";

        private void GenerateSchemaFile(string catalog, string schema, string table, string tableType) {
            // Created on first use and then reused. RunScript depends on it, so this method must
            // run before RunScript does.
            if (fileFinder == null) {
                fileFinder = new FileFinder(session, this);
            }
            // Example: table "orders" gives "orders.rsd". A null table gives ".rsd", because
            // concatenating null yields an empty string.
            string fileName = table + ".rsd";
            try {
                // Status h means SchemaLoader will not have this file generated, so the method
                // returns before running the script.
                LoadStatus status = SchemaLoader.K(session.qe(), fileFinder.U(), table);
                if ((status == LoadStatus.h)) {
                    return;
                }
            }
            catch (Exception ex) {
                // A failed check is only reported through session.HI, and generation goes ahead
                // anyway.
                session.HI(0, ErrorCodes.Mx, StringHelper.sY(ex));
            }
            DocumentBuilder input = new DocumentBuilder();
            input.c("FileName", StringHelper.Sk(session.qe(), fileName));
            // Only the parts that are present become script inputs; FileName is always passed.
            if ((catalog != null)) {
                input.c("CatalogName", catalog);
            }
            if ((schema != null)) {
                input.c("SchemaName", schema);
            }
            if ((table != null)) {
                input.c("TableName", table);
            }
            if ((tableType != null)) {
                input.c("TableType", tableType);
            }
            try {
                // A script failure is reported rather than thrown, so one bad table does not stop
                // a batch started by GenerateSchemaFiles.
                RunScript(SchemaProviderBase.CreateSchemaScript + ".rsb", input);
            }
            catch (Exception ex) {
                session.HI(0, ErrorCodes.Mx, StringHelper.sY(ex));
            }
        }

        /// <summary>
        /// Lists every collection in a catalog and schema by calling GetColumns with null table and
        /// column filters, then generates a file for each one, passing its NativeTableType value as
        /// the table type.
        /// </summary>
        private void GenerateSchemaFiles(string catalog, string schema) {
            CollectionInfo[] collections = ((CollectionInfo[])(null));
            try {
                collections = GetColumns(catalog, schema, null, null);
            }
            catch (Exception ex) {
                session.HI(0, ErrorCodes.Mx, StringHelper.sY(ex));
            }
            // If GetColumns threw, the error has already been reported and collections is still
            // null, so nothing is generated.
            if (collections != null) {
                foreach (CollectionInfo collection in collections) {
                    GenerateSchemaFile(collection.P(), collection.K(), collection.j(), collection.Wx("NativeTableType"));
                }
            }
        }

        /// <summary>
        /// Runs a named script with the input document's entries as parameters and returns the
        /// batch items collected in the ResultBuilder. An unresolved schema name gives an empty
        /// list.
        /// </summary>
        private ChunkList<BatchItem> RunScript(string scriptName, DocumentBuilder input) {
            ParameterList parameters = new ParameterList();
            KeyEnumerator keys = input.v();
            // Each input value is cast to string, so the document may hold only string values. An
            // entry of any other type throws InvalidCastException.
            while ((keys.Vk())) {
                string key = ((string)(keys.VS()));
                string value = ((string)(input.y(key)));
                parameters.Add(new ParameterEntry(key, (object)value));
            }
            CommandRequest request = new CommandRequest(null, null, parameters, 0, scriptName, 1, ResultMode.C, input);
            ResultBuilder results = new ResultBuilder();
            QueryTree tree = fileFinder.w(request, results);
            try {
                string catalogPath = StringHelper.Ca(session.qe(), false);
                string schemaName = StringHelper.HY(tree, scriptName);
                string tableName = StringHelper.SI(tree, scriptName);
                string resolvedName = fileFinder.U().B(schemaName);
                // When StringHelper.JJ accepts the resolved name, the object is reported as
                // invalid at level 2. Example: prefix "db" and table "orders" give "Invalid object
                // name 'db.orders'"; a null or empty prefix reports just "orders".
                if (StringHelper.JJ(resolvedName)) {
                    string displayName = tableName;
                    string prefix = session.qU();
                    if ((prefix != null) && (prefix.Length > 0)) {
                        displayName = ((prefix + ".") + displayName);
                    }
                    session.HI(2, ErrorCodes.Mx, MT.E("Invalid object name \'{0}\'", displayName));
                    return new ChunkList<BatchItem>();
                }
                // Reached only when the name resolved. It marks the table statement, takes its P
                // value from session.qP(), and hands the statement to the CreateSchemaStatement.
                TableStatement statement = ((QueryTreeNode)(object)tree).K();
                CreateSchemaStatement createStatement = new CreateSchemaStatement((string)null);
                statement.RU().dno = true;
                statement.RU().P = session.qP();
                createStatement.i(catalogPath, schemaName, resolvedName, null, null);
                createStatement.Na(statement);
            }
            catch (ServerVersionException) {
            }
            // A ServerVersionException thrown inside the try is swallowed, so the caller still
            // gets whatever results were collected up to that point.
            ChunkList<BatchItem> items = results.K();
            return items;
        }
    }
}
