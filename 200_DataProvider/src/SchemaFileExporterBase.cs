/*
 * Generates schema files for tables and views, as a side effect of metadata calls on an
 * IStatementBuilder, by running a CreateSchema script for each one. AttachHost supplies the
 * ConnectionContext that every later step reads options from, so it has to come first. When
 * StringUtil.tN holds for "OnStart" and the GenerateSchemaFiles option, Initialize lists tables
 * and views through the subclass's GetTables and generates each one. For "OnUse", GetColumns does
 * this only for the table it is asked about. GenerateSchemaFile builds header values and hands
 * them to RunCreateSchema. The transaction methods here do nothing.
 */
namespace DataProvider {

    internal abstract class SchemaFileExporterBase : IStatementBuilder {

        //- ooooooooM Nested Classes oooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Fields oooooooooooooooooooooooooooooooooooooooooooooooooooooooo

        private bool isGenerating = false;

        /// <summary>
        /// Created on first use in GenerateSchemaFile and reused for every later file.
        /// </summary>
        private ScriptContext scriptContext;

        /// <summary>
        /// Stays null unless AttachHost receives a ConnectionContext; GetColumns and Initialize
        /// read options from it, so AttachHost has to set it first.
        /// </summary>
        private ConnectionContext connection;

        //- ooooooooM Properties oooooooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Constructors ooooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Object overrides oooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Delegates ooooooooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Events oooooooooooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Event Handlers ooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Methods oooooooooooooooooooooooooooooooooooooooooooooooooooooo

        public virtual void AttachHost(IDatabase host) {
            // Any other IDatabase is ignored and leaves the current connection in place.
            if (host is ConnectionContext)
                connection = (ConnectionContext)host;
        }
        public abstract ProviderEntry[] GetDatabases();
        public abstract FieldGroup[] GetSchemas(string catalog);
        public abstract ColumnKey[] GetTables(string catalog, string schema, string table, string[] types);

        /// <summary>
        /// Always returns an empty array; the call matters only for the schema file it may write
        /// for the named table. DefaultLock.g() runs only if n() returns non-null, and j() runs in
        /// finally only after g(), so the two stay paired even when generation throws. isGenerating
        /// is reset there too, so a nested call during generation skips the work.
        /// </summary>
        public virtual ConnectionSettings5[] GetColumns(string catalog, string schema, string table, string column) {
            if (!isGenerating) {
                bool locked = false;
                try {
                    isGenerating = true;
                    string mode = connection.GetConnectionOption("GenerateSchemaFiles");
                    bool ignore = connection.GetBoolValue("_ignore_generateschemafiles", false);
                    if (StringUtil.tN("OnUse", mode) && !ignore) {
                        if (RsbContextBase.DefaultLock.n() != null) {
                            RsbContextBase.DefaultLock.g();
                            locked = true;
                        }
                        // The table type is unknown here, so "UNKNOWN" goes into the TableType
                        // header.
                        GenerateSchemaFile(catalog, schema, table, "UNKNOWN");
                    }
                }
                finally {
                    if (locked) {
                        RsbContextBase.DefaultLock.j();
                    }
                    isGenerating = false;
                }
            }
            return new ConnectionSettings5[0];
        }

        /// <summary>
        /// Returns null rather than an empty array, as GetProcedures does; GetKeys returns an empty
        /// array instead.
        /// </summary>
        public virtual ConnectionDescriptor[] GetIndexes(string catalog, string schema, string table) {
            ConnectionDescriptor[] indexes = null;
            return indexes;
        }

        public virtual ColumnDescriptor3[] GetProcedures(string catalog, string schema, string procedure, int kind) {
            ColumnDescriptor3[] procedures = null;
            return procedures;
        }

        public abstract ColumnInfo2[] GetConstraints(string catalog, string schema, string table);

        public abstract SchemaEntry[] GetSequences(string catalog, string schema, string name);

        public virtual ParameterDescriptor[] GetKeys(string catalog, string schema, string table) {
            ParameterDescriptor[] keys = new ParameterDescriptor[0];
            return keys;
        }

        public abstract ColumnInfo2[] GetUniqueKeys(string catalog, string schema, string table);

        public abstract SchemaEntry[] GetTriggers(string catalog, string schema, string name);

        /// <summary>
        /// Unlike GetColumns, this reads the ignore flag as text and turns it into a bool with
        /// StringUtil.tX, defaulting to false. The lock pairing and the reset of isGenerating
        /// follow GetColumns.
        /// </summary>
        public virtual void Initialize() {
            if (!isGenerating) {
                bool locked = false;
                try {
                    isGenerating = true;
                    string mode = connection.GetConnectionOption("GenerateSchemaFiles");
                    string ignoreText = connection.GetConnectionOption("_ignore_generateschemafiles");
                    bool ignore = StringUtil.tX(ignoreText, false);
                    if (StringUtil.tN("OnStart", mode) && !ignore) {
                        if (RsbContextBase.DefaultLock.n() != null) {
                            RsbContextBase.DefaultLock.g();
                            locked = true;
                        }
                        // With the bDt setting, each schema from GetSchemas is handled, using its
                        // name as catalog and its alias as schema. Otherwise a single pass uses
                        // the server name as catalog and the database name as schema.
                        if (connection.GetBoolSetting(ConnectionOption.bDt, false)) {
                            FieldGroup[] schemas = this.GetSchemas(connection.GetServerName());
                            foreach(FieldGroup schema in schemas) {
                                this.GenerateSchemaFiles(schema.GetName(), schema.GetAlias());
                            }
                        }
                        else {
                            this.GenerateSchemaFiles(connection.GetServerName(), connection.GetDatabaseName());
                        }
                    }
                }
                finally {
                    if (locked) {
                        RsbContextBase.DefaultLock.j();
                    }
                    isGenerating = false;
                }
            }
        }

        public abstract IStatementBuilder GetInner();
        public abstract EvdeFenStatement CreateTableHandle(NamedItem item);

        public abstract DescriptorSet BeginScope(EvdeFenStatement statement);

        public bool IsRoot() {
            bool df = false;
            return df;
        }

        public void SetAutoCommit(bool autoCommit) {
        }

        public abstract ResultSet CreateTable(EvdeFenStatement statement, TypedValueList values, int flags);

        public void BeginTransaction() {
        }

        public abstract void Open();
        public void Commit() {
        }
        public void Rollback() {
        }

        public int GetTransactionDepth() {
            int depth = 0;
            return depth;
        }

        public void SetTimeout(int timeout) {
        }

        public void Reset3() {
        }
        public abstract void Close();
        public void Attach(EvdeFenStatement statement) {
        }
        /// <summary>
        /// Errors are written to MetaCacheLog and never thrown, so one failing table does not stop
        /// a batch. The table is skipped when DataTypeNames.q returns bUC.LxT. If that check
        /// throws, it is logged and generation goes on. A null table gives the file name ".rsd".
        /// </summary>
        private void GenerateSchemaFile(string catalog, string schema, string table, string tableType) {
            if (scriptContext == null)
                scriptContext = new ScriptContext(connection, this);
            string fileName = table + ".rsd";
            try {
                bUC existing = DataTypeNames.q(connection.GetSchemaName2(), scriptContext.GetScriptManager(), table);
                if (existing == bUC.LxT)
                    return;
            }
            catch (System.Exception ex) {
                connection.WriteLog(0, LogEntry.MetaCacheLog, StringUtil.xB(ex), new object[0]);
            }

            CookieJar sb = new CookieJar();
            sb.U("FileName", StringUtil.F(connection.GetSchemaName2(), fileName));
            // A null argument leaves its header out instead of setting it to null.
            if (catalog != null)
                sb.U("CatalogName", catalog);
            if (schema != null)
                sb.U("SchemaName", schema);
            if (table != null)
                sb.U("TableName", table);
            if (tableType != null)
                sb.U("TableType", tableType);
            try {
                RunCreateSchema(CreateSchemaScript + ".rsb", sb);
            }
            catch (System.Exception ex) {
                connection.WriteLog(0, LogEntry.MetaCacheLog, StringUtil.xB(ex), new object[0]);
            }
        }
        /// <summary>
        /// Tables and views are fetched in separate calls so that a failure in one still lets the
        /// other be generated. A failed call leaves its array null, and its loop then does nothing.
        /// </summary>
        private void GenerateSchemaFiles(string catalog, string schema) {
            ColumnKey[] tables = null;
            ColumnKey[] views = null;
            try {
                string[] types = { "TABLE" };
                tables = this.GetTables(catalog, schema, null, types);
            }
            catch (System.Exception ex) {
                connection.WriteLog(0, LogEntry.MetaCacheLog, StringUtil.xB(ex), new object[0]);
            }
            try {
                string[] types = { "VIEW" };
                views = this.GetTables(catalog, schema, null, types);
            }
            catch (System.Exception ex) {
                connection.WriteLog(0, LogEntry.MetaCacheLog, StringUtil.xB(ex), new object[0]);
            }
            for (int i = 0; tables != null && i < tables.Length; i++) {
                ColumnKey table = tables[i];
                // An entry is generated only when StringUtil.tN holds for the requested type and
                // the entry's GetColumn value.
                if (StringUtil.tN("TABLE", table.GetColumn()))
                    GenerateSchemaFile(table.GetCatalog(), table.GetSchema(), table.GetTable(), "TABLE");
            }
            for (int i = 0; views != null && i < views.Length; i++) {
                ColumnKey view = views[i];
                if (StringUtil.tN("VIEW", view.GetColumn()))
                    GenerateSchemaFile(view.GetCatalog(), view.GetSchema(), view.GetTable(), "VIEW");
            }
        }

        /// <summary>
        /// Each header becomes a TypedValue of the same name, and the whole set also goes into the
        /// ExecutionRequest. The ChangeTracker's changes are returned even after a
        /// DetailedException, which is swallowed here. Exceptions from BuildCommand, which runs
        /// outside the try, reach GenerateSchemaFile, which logs them.
        /// </summary>
        private RecordList2<AttributeCollection2> RunCreateSchema(string scriptName, CookieJar headers) {
            TypedValueList values = new TypedValueList();
            ConnectionStringEnumerator keys = headers.W();
            while (keys.ie()) {
                string key = (string)keys.ib();
                string value = (string)headers.Y(key);
                values.Add(new TypedValue(key, (object)value));
            }
            ExecutionRequest request = new ExecutionRequest(null, null, values, 0, scriptName, 1, AccessMode.bDK, headers);
            ChangeTracker tracker = new ChangeTracker();
            RequestContext context = scriptContext.BuildCommand(request, tracker);
            try {
                string options = StringUtil.CP(connection.GetSchemaName2(), false);
                string scriptPath = StringUtil.r(context, scriptName);
                string objectName = StringUtil.m(context, scriptName);
                string source = scriptContext.GetScriptManager().v(scriptPath);
                // When StringUtil.vO holds for the source, the object name is logged as invalid,
                // prefixed with the profile schema if one is set. An empty list is then returned
                // instead of the tracker's changes.
                if (StringUtil.vO(source)) {
                    string fullName = objectName;
                    string profileSchema = connection.GetSchemaFromProfile();
                    if (profileSchema != null && profileSchema.Length > 0)
                        fullName = profileSchema + "." + fullName;
                    connection.WriteLog(2, LogEntry.MetaCacheLog, LocalizedMessages2.Format("Invalid object name '{0}'", fullName), new object[0]);
                    return new RecordList2<AttributeCollection2>();
                }
                ResultWriter writer = context.B();
                ScriptRecord record = new ScriptRecord(null);
                writer.iD().q = true;
                writer.iD().j = connection.GetLocation2();
                record.S(options, scriptPath, source, null, null);
                record.LP(writer);
            }
            catch (DetailedException) {
            }
            RecordList2<AttributeCollection2> changes = tracker.GetChanges();
            return changes;
        }

        //- ooooooooM Public Constants and Static Members ooooooooooooooooooooooooooo

        //- ooooooooM Protected Constants and Static Members oooooooooooooooooooooooo

        //- ooooooooM Private Constants and Static Members ooooooooooooooooooooooooo

        private static readonly string CreateSchemaScript = "CreateSchema";
    }
}
