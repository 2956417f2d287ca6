/*
 * Serves as an abstract base for metadata sources: subclasses supply catalogs, schemas, tables,
 * procedures and statement handling, while this class returns empty or null defaults for columns,
 * keys and indexes and leaves the lifecycle members as no-ops. Its real work is writing schema
 * files, either one table at a time from GetColumns when the GenerateSchemaFiles property is
 * OnUse, or for every table and view from RunStartup when it is OnStart. Both paths take
 * MetadataProviderBase.DefaultSchemaFileLock when Y() returns a lock, and set generating so that
 * nested calls do not start another run. Each file comes from running CreateSchema.rsb through a
 * lazily created QueryFactory, and errors are logged rather than thrown.
 */
using System;

namespace QueryRewriting {

internal abstract class SchemaReaderBase2 : IDataSource {

    /// <summary>
    /// True while a generation run is in progress; GetColumns and RunStartup check it on entry and
    /// clear it in their finally blocks.
    /// </summary>
    private bool generating;

    private QueryFactory queryFactory;
    private DataConnection connection;

    public abstract NamedValues[] GetCatalogs();

    public abstract SchemaInfo[] GetSchemas(string pattern);

    public abstract TableInfo[] GetTables(string catalogName, string schemaName, string tableNamePattern, string[] tableTypes);

    public abstract ProcedureInfo[] GetProcedures(string catalogName, string schemaName, string procedureName);

    public abstract ParameterInfo2[] GetProcedureParameters(string catalogName, string schemaName, string procedureName);

    public abstract ProcedureInfo[] GetProcedureSchemas(string catalogName, string schemaNamePattern, string procedureNamePattern);

    public abstract ParameterInfo2[] GetProcedureParameterList(string catalogName, string schemaNamePattern, string procedureNamePattern);

    public abstract ISqlContext CreateHandle(IOptions statement);

    public abstract ResultSet DescribeHandle(ISqlContext context);

    public abstract DataReaderWrapper ResolveObject(ISqlContext context, CommandParameters parameters, int behavior);

    public abstract void BeginSession();

    public abstract void EndSession();

    public abstract IDataSource GetInnerSource();

    /// <summary>
    /// Only a DataConnection is stored, and any other ConfigReader leaves the existing connection
    /// unchanged; the generation paths need a connection set here first.
    /// </summary>
    public virtual void SetContext(ConfigReader talent) {
        if (talent is DataConnection) {
            connection = ((DataConnection) talent);
        }
    }

    /// <summary>
    /// Generation is only a side effect here: the method returns an empty array whether or not a
    /// file was written.
    /// </summary>
    public virtual ColumnDescriptor[] GetColumns(string catalogName, string schemaName, string tableName, string columnNamePattern) {
        if (!generating) {
            bool locked = false;
            try {
                generating = true;
                string u = connection.GetLocalProperty("GenerateSchemaFiles");
                // Here the ignore switch is read with GetBoolSetting, while RunStartup reads it as
                // a local property parsed by StringUtil.nw; either way it suppresses generation.
                bool ignoreGenerateSchemaFiles = connection.GetBoolSetting("_ignore_generateschemafiles", false);
                if (StringUtil.ni("OnUse", u) && !ignoreGenerateSchemaFiles) {
                    // The lock is taken only when Y() reports one, and locked records this so that
                    // finally releases it only if it was taken.
                    if (MetadataProviderBase.DefaultSchemaFileLock.Y() != null) {
                        MetadataProviderBase.DefaultSchemaFileLock.t();
                        locked = true;
                    }
                    // The table type is passed as UNKNOWN because only the table name is available
                    // here.
                    GenerateSchemaFile(catalogName, schemaName, tableName, "UNKNOWN");
                }
            } finally {
                if (locked) {
                    MetadataProviderBase.DefaultSchemaFileLock.D();
                }
                generating = false;
            }
        }

        ColumnDescriptor[] columns = new ColumnDescriptor[0];
        return columns;
    }

    public virtual FieldDescriptor[] GetSynonyms(string catalogName, string schemaName, string tableName)
    {
        FieldDescriptor[] keys = null;
        return keys;
    }

    public virtual ServerDetails[] GetKeys(string catalogName, string schemaName, string tableName, int nullable) {
        ServerDetails[] keys = null;
        return keys;
    }

    public virtual ConnectionSettings[] GetIndexes(string catalogName, string schemaName, string tableName) {
        ConnectionSettings[] indexes = new ConnectionSettings[0];
        return indexes;
    }

    public virtual void RunStartup() {
        if (!generating) {
            bool locked = false;
            try {
                generating = true;

                string generateSchemaFiles = connection.GetLocalProperty("GenerateSchemaFiles");
                string ignoreGenerateSchemaFiles = connection.GetLocalProperty("_ignore_generateschemafiles");
                bool ignore = StringUtil.nw(ignoreGenerateSchemaFiles, false);
                if (StringUtil.ni("OnStart", generateSchemaFiles) && !ignore) {
                    if (MetadataProviderBase.DefaultSchemaFileLock.Y() != null) {
                        MetadataProviderBase.DefaultSchemaFileLock.t();
                        locked = true;
                    }

                    if (connection.GetBoolProperty(ConnectionFlag.SupportsSchemas, false)) {
                        // With schema support, files are generated for each schema of the
                        // connection's catalog, using each SchemaInfo's v() and t() as catalog and
                        // schema.
                        SchemaInfo[] schemas = GetSchemas(connection.GetCatalogName());
                        foreach (SchemaInfo schema in schemas) {
                            GenerateSchemaFiles(schema.v(), schema.t());
                        }
                    } else {
                        GenerateSchemaFiles(connection.GetCatalogName(), connection.GetSchemaName());
                    }
                }
            } finally {
                if (locked) {
                    MetadataProviderBase.DefaultSchemaFileLock.D();
                }
                generating = false;
            }
        }
    }

    public bool IsSuspended() {
        bool suspended = false;
        return suspended;
    }

    public void SetSuspended(bool suspended) {
    }

    public void Flush() {
    }

    public void Start() {

    }

    public void Stop() {

    }

    public int GetTimeout() {
        int timeout = 0;
        return timeout;
    }

    public void SetTimeout(int timeout) {

    }

    public void ClearState() {
    }

    public void ReleaseHandle(ISqlContext context) {
    }

    /// <summary>
    /// Returns early when DefaultValues2.k reports the file as UpToDate; if that check fails, the
    /// error is logged at level 0 and generation goes ahead, so table Orders is written as
    /// Orders.rsd under the write location.
    /// </summary>
    private void GenerateSchemaFile(string catalog, string schema, string table, string u) {
        if (queryFactory == null) {
            queryFactory = new QueryFactory(connection, this);
        }

        string tableXML = table + ".rsd";

        try {
            FileStatus result = DefaultValues2.k(connection.GetSchemaForWrite(), queryFactory.C(), table);
            if (result == FileStatus.UpToDate) {
                return;
            }
        } catch (Exception ex) {
            connection.VJ(0, LogCategory.MetaCache, StringUtil.hR(ex), new object[0]);
        }

        // Only non-null names become script inputs, so missing values are left out rather than
        // passed as null.
        ColumnEncodings hashtable = new ColumnEncodings();
        hashtable.u("FileName", StringUtil.k(connection.GetSchemaForWrite(), tableXML));

        if (catalog != null) {
            hashtable.u("CatalogName", catalog);
        }
        if (schema != null) {
            hashtable.u("SchemaName", schema);
        }
        if (table != null) {
            hashtable.u("TableName", table);
        }
        if (u != null) {
            hashtable.u("TableType", u);
        }

        try {
            // Any failure from the script is logged at level 0 and swallowed, so one bad table
            // does not stop the rest.
            ExecuteSchemaScript(CreateSchemaScriptName + ".rsb", hashtable);
        } catch (Exception ex) {
            connection.VJ(0, LogCategory.MetaCache, StringUtil.hR(ex), new object[0]);
        }
    }

    private void GenerateSchemaFiles(string catalog, string schema) {
        TableInfo[] tableSchemas = null;
        try {
            // Tables and views are listed in two separate guarded calls so that a failure in one
            // still lets the other go ahead; a failed listing stays null and is skipped by the
            // loops below.
            tableSchemas = GetTables(catalog, schema, null, new string[] {
                        "TABLE"
                    });
        } catch (Exception ex) {
            connection.VJ(0, LogCategory.MetaCache, StringUtil.hR(ex), new object[0]);
        }

        TableInfo[] viewSchemas = null;
        try {
            viewSchemas = GetTables(catalog, schema, null, new string[] {
                        "VIEW"
                    });
        } catch (Exception ex) {
            connection.VJ(0, LogCategory.MetaCache, StringUtil.hR(ex), new object[0]);
        }

        for (int i = 0; tableSchemas != null && i < tableSchemas.Length; i++) {
            TableInfo tableSchema = tableSchemas[i];
            // Entries are filtered again on their F() type before generating, so only rows
            // reported as TABLE here, or VIEW below, get files.
            if (StringUtil.ni("TABLE", tableSchema.F())) {
                GenerateSchemaFile(tableSchema.u(), tableSchema.r(), tableSchema.t(), "TABLE");
            }
        }

        for (int i = 0; viewSchemas != null && i < viewSchemas.Length; i++) {
            TableInfo viewSchema = viewSchemas[i];
            if (StringUtil.ni("VIEW", viewSchema.F())) {
                GenerateSchemaFile(viewSchema.u(), viewSchema.r(), viewSchema.t(), "VIEW");
            }
        }
    }

    /// <summary>
    /// Depends on queryFactory having been created by GenerateSchemaFile; every input pair becomes
    /// a named parameter before the query is resolved.
    /// </summary>
    private ValueList<IStringList> ExecuteSchemaScript(string scriptName, ColumnEncodings inputs) {

        CommandParameters param = new CommandParameters();
        for (IStreamSource iterator = inputs.k(); iterator.cb(); ) {
            string s = (string) iterator.cI();
            string s2 = (string) inputs.i(s);
            param.Add(new DbParameter2(s, (object) s2));
        }

        QueryArgs queryArgs = new QueryArgs(null, null, param, 0, scriptName, 1, ExecutionFlags.None, inputs);
        ResponseCollection outInfo = new ResponseCollection();

        IFileSystemView query = queryFactory.r(queryArgs, outInfo);

        try {

            string schemaLocation = StringUtil.Ei(connection.GetSchemaForWrite(), false);
            string catalogName = StringUtil.r(query, scriptName);
            string schemaName = StringUtil.i(query, scriptName);
            string grainName = queryFactory.C().c(catalogName);

            // When no grain name is found, "Invalid object name" is logged at level 2, prefixed
            // with He() and a dot when that is non-empty, and an empty list is returned.
            if (StringUtil.uu(grainName)) {

                string objectName = schemaName;
                string s = connection.He();
                if (s != null && s.Length > 0) {
                    objectName = s + "." + objectName;
                }

                connection.VJ(2, LogCategory.MetaCache, StringFormatter.j("Invalid object name '{0}'", new object[] {
                            objectName
                        }), new object[0]);

                ValueList<IStringList> ret = new ValueList<IStringList>();

                return ret;
            }

            IRowSender sqlstmt = ((IQueryCommand) query).N();
            DataLoader loader = new DataLoader((string) null);

            // The row sender is flagged and given the connection's location path before the loader
            // runs it.
            sqlstmt.aW().l = true;
            sqlstmt.aW().F = connection.GetLocationPath();

            loader.D(schemaLocation, catalogName, grainName, null, null);

            // A CodedException from any step after the query is created is swallowed, and the
            // items collected in outInfo are returned either way.
            loader.Hp(sqlstmt);

        } catch (CodedException) {
        }

        return outInfo.GetItems();
    }

    private static readonly string CreateSchemaScriptName = "CreateSchema";

}
}
