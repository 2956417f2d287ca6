/*
 * Base for query sources that write .rsd schema files by running the CreateSchema.rsb script. When
 * the GenerateSchemaFiles setting matches "OnUse", GetProcedures generates a file for the single
 * table asked for. When it matches "OnStart", Close generates files for every table and view of
 * the default schema, or of all schemas when IncludeAllSchemas is set. SetHost must supply a
 * Connection first, because both paths read settings from it. The isGenerating flag turns a nested
 * call made during generation into a no-op. Many transaction and state members here do nothing.
 */
using System;

namespace QueryRewriting
{
    using System;

    internal abstract class SchemaProviderBase : IQuerySource
    {
        private static readonly string CreateSchemaScript = "CreateSchema";
        private Connection connection;
        /// <summary>
        /// Set for the length of a generation pass and reset in finally, so an exception cannot
        /// leave generation disabled.
        /// </summary>
        private bool isGenerating;
        /// <summary>
        /// Created lazily by GenerateSchemaFile and reused afterwards.
        /// </summary>
        private ScriptRepository scripts;

        public abstract CatalogInfo[] GetSchemas();
        public abstract SessionInfo[] GetTables(string catalog);
        public abstract TableInfo[] GetViews(string catalog, string schema, string table, string[] tableTypes);
        public abstract ProcedureInfo[] GetIndexes(string catalog, string schema, string table);
        public abstract ProcedureParameterInfo[] GetColumns(string catalog, string schema, string table);
        public abstract ProcedureInfo[] GetKeys(string catalog, string schema, string table);
        public abstract ProcedureParameterInfo[] GetParameters(string catalog, string schema, string procedure);
        public abstract CacheRequest GetItem(ConnectionSource source);
        public abstract ResultMetadata GetItemInfo(CacheRequest request);
        public abstract IItemCollection GetItemOptions(CacheRequest request, BindParameterList parameters, int options);
        public abstract void Open();
        public abstract void Begin();
        public abstract IQuerySource Clone();

        /// <summary>
        /// Any host that is not a Connection is ignored, and the previous connection is kept.
        /// </summary>
        public virtual void SetHost(IConnectionHost host)
        {
            if (host is Connection)
            {
                this.connection = (Connection)host;
            }
        }

        /// <summary>
        /// Generation is only a side effect: the result is an empty array whether or not a file was
        /// written. The table type is passed as "UNKNOWN".
        /// </summary>
        public virtual ColumnInfo2[] GetProcedures(string catalog, string schema, string table, string procedure)
        {
            if (!this.isGenerating)
            {
                bool locked = false;
                try
                {
                    this.isGenerating = true;
                    string mode = this.connection.GetSettingString("GenerateSchemaFiles");
                    bool ignore = this.connection.GetSettingBool("_ignore_generateschemafiles", false);
                    if (StringUtil2.um("OnUse", mode) && !ignore)
                    {
                        // I() runs only when X() returns non-null, and the locked flag makes sure
                        // b() runs in finally only in that case, keeping the two calls paired.
                        if (ProviderBase2.DefaultSchemaFile.X() != null)
                        {
                            ProviderBase2.DefaultSchemaFile.I();
                            locked = true;
                        }
                        this.GenerateSchemaFile(catalog, schema, table, "UNKNOWN");
                    }
                }
                finally
                {
                    if (locked)
                    {
                        ProviderBase2.DefaultSchemaFile.b();
                    }
                    this.isGenerating = false;
                }
            }
            ColumnInfo2[] result = new ColumnInfo2[0];
            return result;
        }

        public virtual ConnectionDescriptor2[] GetTriggers(string catalog, string schema, string table)
        {
            ConnectionDescriptor2[] result = null;
            return result;
        }

        public virtual ConnectionOptions2[] GetRestrictions(string catalog, string schema, string table, int kind)
        {
            ConnectionOptions2[] result = null;
            return result;
        }

        public virtual ExtendedConnectionOptions[] GetForeignKeys(string catalog, string schema, string table)
        {
            ExtendedConnectionOptions[] result = new ExtendedConnectionOptions[0];
            return result;
        }

        /// <summary>
        /// Unlike GetProcedures, this reads the ignore flag as a string and parses it with uD,
        /// defaulting to false.
        /// </summary>
        public virtual void Close()
        {
            if (!this.isGenerating)
            {
                bool locked = false;
                try
                {
                    this.isGenerating = true;
                    string mode = this.connection.GetSettingString("GenerateSchemaFiles");
                    string ignoreValue = this.connection.GetSettingString("_ignore_generateschemafiles");
                    bool ignore = StringUtil2.uD(ignoreValue, false);
                    if (StringUtil2.um("OnStart", mode) && !ignore)
                    {
                        if (ProviderBase2.DefaultSchemaFile.X() != null)
                        {
                            ProviderBase2.DefaultSchemaFile.I();
                            locked = true;
                        }
                        if (this.connection.GetBoolOptionOr(OptionKey.IncludeAllSchemas, false))
                        {
                            // Each returned entry's GetName and GetValue are passed as the catalog
                            // and schema for one generation pass.
                            SessionInfo[] schemas = this.GetTables(this.connection.GetDefaultCatalog());
                            for (int index = 0; index < schemas.Length; index++)
                            {
                                SessionInfo schema = schemas[index];
                                this.GenerateSchemaFiles(schema.GetName(), schema.GetValue());
                            }
                        }
                        else
                        {
                            this.GenerateSchemaFiles(this.connection.GetDefaultCatalog(), this.connection.GetDefaultSchema());
                        }
                    }
                }
                finally
                {
                    if (locked)
                    {
                        ProviderBase2.DefaultSchemaFile.b();
                    }
                    this.isGenerating = false;
                }
            }
        }

        public bool IsOpen()
        {
            bool result = false;
            return result;
        }

        public void SetReadOnly(bool readOnly)
        {

        }

        public void Rollback()
        {

        }

        public void Lock()
        {

        }

        public void Unlock()
        {

        }

        public int GetVersion()
        {
            int result = 0;
            return result;
        }

        public void SetLevel(int level)
        {

        }

        public void Commit()
        {

        }

        public void SetItem(CacheRequest request)
        {

        }

        /// <summary>
        /// Errors are logged rather than thrown, so one bad table does not stop a batch. Null
        /// arguments are left out of the script inputs. The existing-file check returns early only
        /// when it reports Nf. If that check throws, the error is logged and generation goes ahead.
        /// </summary>
        private void GenerateSchemaFile(string catalog, string schema, string table, string tableType)
        {
            if (this.scripts == null)
            {
                this.scripts = new ScriptRepository(this.connection, this);
            }
            // In C#, concatenating null gives ".rsd" when table is null.
            string fileName = table + ".rsd";
            try
            {
                QQn status = TypeMapper.W(this.connection.GetSchemaName(), this.scripts.GetScriptManager(), table);
                if (status == QQn.Nf)
                {
                    return;
                }
            }
            catch (System.Exception ex)
            {
                this.connection.LogMessage(0, LogCategory.MetaCache, StringUtil2.xq(ex), new object[0]);
            }
            FPS inputs = new FPS();
            string fileNameKey = "FileName";
            inputs.b(fileNameKey, StringUtil2.X(this.connection.GetSchemaName(), fileName));
            if (catalog != null)
            {
                inputs.b("CatalogName", catalog);
            }
            if (schema != null)
            {
                inputs.b("SchemaName", schema);
            }
            if (table != null)
            {
                inputs.b("TableName", table);
            }
            if (tableType != null)
            {
                inputs.b("TableType", tableType);
            }
            try
            {
                this.RunScript(SchemaProviderBase.CreateSchemaScript + ".rsb", inputs);
            }
            catch (System.Exception ex)
            {
                this.connection.LogMessage(0, LogCategory.MetaCache, StringUtil2.xq(ex), new object[0]);
            }
        }

        /// <summary>
        /// Tables and views are fetched in separate try blocks, so a failure in one still lets the
        /// other be processed. A failed fetch leaves its array null, and the loop conditions then
        /// skip it.
        /// </summary>
        private void GenerateSchemaFiles(string catalog, string schema)
        {
            TableInfo[] tables = null;
            TableInfo[] views = null;
            try
            {
                tables = this.GetViews(catalog, schema, null, new string[] { "TABLE" });
            }
            catch (System.Exception ex)
            {
                this.connection.LogMessage(0, LogCategory.MetaCache, StringUtil2.xq(ex), new object[0]);
            }
            try
            {
                views = this.GetViews(catalog, schema, null, new string[] { "VIEW" });
            }
            catch (System.Exception ex)
            {
                this.connection.LogMessage(0, LogCategory.MetaCache, StringUtil2.xq(ex), new object[0]);
            }
            for (int index = 0; tables != null && index < tables.Length; index++)
            {
                TableInfo table = tables[index];
                // Entries are also filtered by um against the type that was asked for, because
                // GetViews may return rows of other types.
                if (StringUtil2.um("TABLE", table.Y()))
                {
                    this.GenerateSchemaFile(table.W(), table.b(), table.E(), "TABLE");
                }
            }
            for (int index = 0; views != null && index < views.Length; index++)
            {
                TableInfo view = views[index];
                if (StringUtil2.um("VIEW", view.Y()))
                {
                    this.GenerateSchemaFile(view.W(), view.b(), view.E(), "VIEW");
                }
            }
        }

        /// <summary>
        /// Copies every input into a bind parameter. The cast throws when an input value is not a
        /// string. The script is executed before the result path is resolved. If CZ reports the
        /// resolved path, the method logs "Invalid object name" and returns an empty list. For
        /// example, profile schema "dbo" and object "Orders" give 'dbo.Orders'. Otherwise the
        /// execution builder is configured and recorded.
        /// </summary>
        private ResultList<ResultRow> RunScript(string script, FPS inputs)
        {
            BindParameterList parameters = new BindParameterList();
            Cursor names = inputs.I();
            while (names.xi())
            {
                string name = (string)names.xC();
                string value = (string)inputs.S(name);
                parameters.Add(new BindParameter(name, value));
            }
            ScriptRequest request = new ScriptRequest(null, null, parameters, 0, script, 1, 0, inputs);
            RequestResult result = new RequestResult();
            RequestContext context = this.scripts.Execute(request, result);
            try
            {
                string schemaLocation = StringUtil2.gf(this.connection.GetSchemaName(), false);
                string scriptPath = StringUtil2.t(context, script);
                string objectName = StringUtil2.E(context, script);
                string resolved = this.scripts.GetScriptManager().G(scriptPath);
                if (StringUtil2.CZ(resolved))
                {
                    string qualifiedName = objectName;
                    string profileSchema = this.connection.GetProfileSchema();
                    if (profileSchema != null && profileSchema.Length > 0)
                    {
                        qualifiedName = profileSchema + "." + qualifiedName;
                    }
                    this.connection.LogMessage(2, LogCategory.MetaCache, LogMessages.Format("Invalid object name '{0}'", new object[] { qualifiedName }), new object[0]);
                    ResultList<ResultRow> empty = new ResultList<ResultRow>();
                    return empty;
                }
                // The cast to IExecutionHost throws InvalidCastException when the context is not
                // one, and only LogException is caught below.
                IExecutionHost host = (IExecutionHost)context;
                RequestBuilder builder = host.t();
                ScriptRecord record = new ScriptRecord(null);
                builder.bC().e = true;
                builder.bC().M = this.connection.GetLocation();
                record.b(schemaLocation, scriptPath, resolved, null, null);
                record.Bg(builder);
            }
            catch (LogException)
            {
            }
            // Also reached after a swallowed LogException, in which case the rows are whatever the
            // executed request produced.
            ResultList<ResultRow> rows = result.R();
            return rows;
        }
    }
}
