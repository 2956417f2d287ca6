/*
 * Answers metadata and transaction requests for a connection by running named .rsd scripts, which
 * are looked up through the query factory, and by combining or falling back to the results of
 * ParentProvider. Metadata calls turn script rows into catalog, schema, table, column, index,
 * procedure and parameter descriptors. GetRowSet sends CREATE, DROP and ALTER TABLE statements to
 * the sys_tables script and every other statement to sys_data.rsd or sys_call.rsd. Column and
 * table listings stream rows into the nested builder classes, which are created by their
 * factories. Two instance fields carry state between calls: generatingSchema blocks re-entrant
 * schema-file generation, and supportedMethods caches the parsed method set of the data script.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary>
    /// Most overrides take one of three shapes: run the script and use the parent only when the
    /// script is absent; collect the parent's results first and then append the script's rows; or
    /// collect the script's rows first and then append the parent's. A maintainer adding a method
    /// should match the shape of its neighbours, because callers see the merged order.
    /// </summary>
    internal class SchemaConnection : MetadataProviderBase
    {
        /// <summary>
        /// True only while GetColumns or CommitTransaction is generating schema files. Both reset
        /// it in a finally block. A GetColumns call that arrives during generation returns its
        /// columns but skips generation.
        /// </summary>
        private bool generatingSchema = false;
        /// <summary>
        /// -1 means not yet computed. GetRowSet fills it from the sys_data.rsd loader the first
        /// time one with methods is found. Every later data query on this instance reuses the
        /// cached value. If the loader or its methods are missing, the field stays -1 and no
        /// validation happens on that call.
        /// </summary>
        private int supportedMethods = -1;

        public SchemaConnection(ConfigReader reader, IDataSource dataSource)
            : base(reader, dataSource)
        {
        }

        /// <summary>
        /// Builds "&lt;name&gt;.rsd" and resolves it through GetQueryFactory().E. It returns null
        /// when no entry exists, otherwise the result of na over the entry's section and the file
        /// name. For example, "sys_transaction" is looked up as "sys_transaction.rsd". Nothing is
        /// cached, so every transaction call repeats the lookup.
        /// </summary>
        private string FindScriptPath(string tableName)
        {
            string text = tableName + ".rsd";
            ConfigEntry table = GetQueryFactory().E(text);
            return table == null ? null : StringUtil.na(table.section, text);
        }

        public override bool IsOpen()
        {
            // The script branch runs only when uu returns false for the path. When the script
            // returns no records, control falls through to the final return true.
            string url = FindScriptPath("sys_transaction");
            if (!StringUtil.uu(url))
            {
                // Get the autocommit property
                ColumnEncodings properties = new ColumnEncodings();
                properties.u("Verb", "GETAUTOCOMMIT");
                ValueList<IStringList> result = ReadRecords(null, null, null, 0, url, properties, 0, (ExecutionFlags)1);
                if (result != null && result.lK() > 0)
                {
                    return StringUtil.nw(result.RX(0).Hg("autocommit"), true);
                }
            }
            else if (ParentProvider != null)
            {
                return ParentProvider.IsOpen();
            }

            // Reached when the script returned nothing, or when there is neither a script nor a
            // parent, so a connection with no transaction support reports true.
            return true;
        }

        /// <summary>
        /// The flag is sent as the lowercase strings "true" or "false" under AutoCommit. The
        /// script's returned rows are ignored. With no script and no parent, the call does nothing.
        /// </summary>
        public override void SetAutoCommit(bool autoCommit)
        {
            string url = FindScriptPath("sys_transaction");
            if (!StringUtil.uu(url))
            {
                // Set the autocommit property
                ColumnEncodings properties = new ColumnEncodings();
                properties.u("Verb", "SETAUTOCOMMIT");
                properties.u("AutoCommit", autoCommit ? "true" : "false");
                ReadRecords(null, null, null, 0, url, properties, 0, (ExecutionFlags)1);
            }
            else if (ParentProvider != null) {
                ParentProvider.SetAutoCommit(autoCommit);
            }
        }

        /// <summary>
        /// Same dispatch as SetAutoCommit, with only the Verb property set. The verb sent is BEGIN.
        /// </summary>
        public override void Open()
        {
            string url = FindScriptPath("sys_transaction");
            if (!StringUtil.uu(url))
            {
                // Begin a transaction
                ColumnEncodings properties = new ColumnEncodings();
                properties.u("Verb", "BEGIN");
                ReadRecords(null, null, null, 0, url, properties, 0, (ExecutionFlags)1);
            }
            else if (ParentProvider != null)
            {
                ParentProvider.Open();
            }
        }

        /// <summary>
        /// Sends COMMIT through sys_transaction.rsd when the script exists. Otherwise it delegates
        /// Initialize to the parent. With neither, nothing happens.
        /// </summary>
        public override void Initialize()
        {
            string url = FindScriptPath("sys_transaction");
            if (!StringUtil.uu(url))
            {
                // Commit the operations
                ColumnEncodings properties = new ColumnEncodings();
                properties.u("Verb", "COMMIT");
                ReadRecords(null, null, null, 0, url, properties, 0, (ExecutionFlags)1);
            }
            else if (ParentProvider != null)
            {
                ParentProvider.Initialize();
            }
        }

        /// <summary>
        /// Sends ROLLBACK through the same script. Otherwise it delegates Release to the parent.
        /// </summary>
        public override void Release()
        {
            string url = FindScriptPath("sys_transaction");
            if (!StringUtil.uu(url))
            {
                // Rollback all the operations
                ColumnEncodings properties = new ColumnEncodings();
                properties.u("Verb", "ROLLBACK");
                ReadRecords(null, null, null, 0, url, properties, 0, (ExecutionFlags)1);
            }
            else if (ParentProvider != null)
            {
                ParentProvider.Release();
            }
        }

        /// <summary>
        /// The script is never consulted here, even though SetTransactionIsolation uses it.
        /// </summary>
        public override int GetTransactionIsolation()
        {
            if (ParentProvider != null)
            {
                return ParentProvider.GetTransactionIsolation();
            }

            // -1 is one of the values SetTransactionIsolation accepts; it maps -1 to REPEATABLE
            // READ, so a value read here with no parent can be written back without error.
            return -1;
        }

        public override void SetTransactionIsolation(int isolationLevel)
        {
            string url = FindScriptPath("sys_transaction");
            if (!StringUtil.uu(url))
            {
                // Set the isolation levels
                ColumnEncodings properties = new ColumnEncodings();
                properties.u("Verb", "SETISOLATIONLEVEL");
                // The integer level becomes the text sent to the script. For example, 4096 sends
                // "READ COMMITTED", while -1 and 65536 both send "REPEATABLE READ".
                switch (isolationLevel)
                {
                    case 256:
                        properties.u("IsolationLevel", "READ UNCOMMITTED");
                        break;
                    case 4096:
                        properties.u("IsolationLevel", "READ COMMITTED");
                        break;
                    case -1:
                    case 65536:
                        properties.u("IsolationLevel", "REPEATABLE READ");
                        break;
                    case 1048576:
                        properties.u("IsolationLevel", "SERIALIZABLE");
                        break;
                    // Any other value, such as 2, throws before the script runs, so nothing is
                    // sent. On the parent branch the value is passed through without this check.
                    default:
                        throw CacheErrorFactory.W((ErrorCode)10, "Feature is not supported.", new object[0]);
                }
                ReadRecords(null, null, null, 0, url, properties, 0, (ExecutionFlags)1);
            }
            else if (ParentProvider != null)
            {
                ParentProvider.SetTransactionIsolation(isolationLevel);
            }
        }

        /// <summary>
        /// Has no effect: neither the script nor the parent is involved.
        /// </summary>
        public override void Close()
        {
        }

        /// <summary>
        /// The parent's catalogs come first, followed by one NamedValues for each sys_catalogs row.
        /// The name comes from BaseCatalogName and the properties from CollectPairs. If the script
        /// returns null, only the parent's catalogs are returned.
        /// </summary>
        public override NamedValues[] GetCatalogs()
        {
            ValueList<NamedValues> catalogs = new ValueList<NamedValues>();

            // Add the custom catalogs from the base provider
            if (ParentProvider != null)
            {
                NamedValues[] baseCatalogs = ParentProvider.GetCatalogs();
                if (baseCatalogs != null)
                {
                    foreach (NamedValues c in baseCatalogs)
                    {
                        catalogs.Add(c);
                    }
                }
            }

            // Add the catalogs defined in sys_catalogs
            string url = FindScriptPath("sys_catalogs");
            if (!StringUtil.uu(url))
            {
                ValueList<IStringList> table = ReadRecords(null, null, null, 0, url, null, 0, (ExecutionFlags)4);
                if (table != null)
                {
                    // One resolver is shared across every record of this call.
                    AttributeResolver jsonTypeConverter = new AttributeResolver();

                    foreach (IStringList record in table)
                    {
                        string catalogName = record.Hg("BaseCatalogName");
                        ValueList<string> properties = jsonTypeConverter.CollectPairs(record);

                        NamedValues catalog = new NamedValues(catalogName, properties);
                        catalogs.Add(catalog);
                    }
                }
            }
            else
            {
                // Thrown whenever sys_catalogs.rsd is absent, even if the parent already supplied
                // catalogs, so those are discarded.
                throw CacheErrorFactory.W((ErrorCode)10, "Invalid object name '{0}'.", "sys_catalogs.rsd");
            }

            return catalogs.D(typeof(NamedValues));
        }

        /// <summary>
        /// Works like GetCatalogs: parent schemas come first, then script rows. Each row's
        /// properties come from GetRecordProperties, not CollectPairs.
        /// </summary>
        public override SchemaInfo[] GetTables(string catalog)
        {
            ValueList<SchemaInfo> schemas = new ValueList<SchemaInfo>();

            // Add the custom schemas from the base provider
            if (ParentProvider != null)
            {
                SchemaInfo[] baseSchemas = ParentProvider.GetTables(catalog);
                if (baseSchemas != null)
                {
                    foreach (SchemaInfo s in baseSchemas)
                    {
                        schemas.Add(s);
                    }
                }
            }

            // Add the schemas defined in sys_schemas
            string url = FindScriptPath("sys_schemas");
            if (!StringUtil.uu(url))
            {
                // Attributes to group the schemas by
                ColumnEncodings properties = new ColumnEncodings();
                // CatalogName is sent only for a non-null catalog, so a null argument lets the
                // script return schemas for all catalogs.
                if (catalog != null)
                {
                    properties.u("CatalogName", catalog);
                }
                ValueList<IStringList> table = ReadRecords(null, null, null, 0, url, properties, 0, (ExecutionFlags)4);
                if (table != null)
                {
                    foreach (IStringList record in table)
                    {
                        SchemaInfo schema = new SchemaInfo(record.Hg("BaseCatalogName"), record.Hg("BaseSchemaName"), GetRecordProperties(record));
                        schemas.Add(schema);
                    }
                }
            }
            else
            {
                // As in GetCatalogs, a missing sys_schemas.rsd throws even when the parent
                // supplied schemas.
                throw CacheErrorFactory.W((ErrorCode)10, "Invalid object name '{0}'.", "sys_schemas.rsd");
            }

            return schemas.D(typeof(SchemaInfo));
        }

        /// <summary>
        /// Reads tables through ReadTables (the sys_tables script) unless nk pairs MetadataSources
        /// with "User"; in that case the script is skipped and the parent answers.
        /// </summary>
        public override TableInfo[] GetProcedures(string catalog, string schema, string table, string[] tableTypes)
        {
            string metadataSources = ConnectionProperties.GetLocalProperty("MetadataSources");
            TableInfo[] result = StringUtil.nk(metadataSources, "User") ? null : ReadTables(catalog, schema, table, tableTypes);

            // A non-null result is returned even if it is empty, so the parent is asked only when
            // ReadTables returned null because no sys_tables script exists.
            if (result != null)
            {
                return result;
            }
            else if (ParentProvider != null)
            {
                return ParentProvider.GetProcedures(catalog, schema, table, tableTypes);
            }
            else
            {
                return new TableInfo[0];
            }
        }

        /// <summary>
        /// The script result from ReadTableColumns is used when it is non-null. Otherwise the
        /// parent is asked. The column argument reaches only the parent. After the result is
        /// chosen, OnUse schema-file generation may run for the tables in it. The caller always
        /// gets an array, never null.
        /// </summary>
        public override ColumnDescriptor[] GetColumns(string catalog, string schema, string table, string column)
        {
            string metadataSources = ConnectionProperties.GetLocalProperty("MetadataSources");
            ColumnDescriptor[] result = StringUtil.nk(metadataSources, "User") ? null : ReadTableColumns(catalog, schema, table);

            if (null == result)
            {
                if (ParentProvider != null)
                {
                    result = ParentProvider.GetColumns(catalog, schema, table, column);
                }
            }

            // Generation calls out to other code that can call GetColumns again; the flag turns
            // those nested calls into plain lookups.
            if (!generatingSchema)
            {
                bool flag = false;
                try
                {
                    // This flag is set to prevent a recursive callback into the schema generator. 
                    generatingSchema = true;

                    // Generation depends on the GenerateSchemaFiles local property, checked
                    // against "OnUse", and on the _ignore_generateschemafiles setting being false.
                    string generateSchemaMode = ConnectionProperties.GetLocalProperty("GenerateSchemaFiles");
                    bool ignoreOverride = ConnectionProperties.GetBoolSetting("_ignore_generateschemafiles", false);
                    if (StringUtil.ni("OnUse", generateSchemaMode) && !ignoreOverride)
                    {
                        // flag records that t() was called, so the finally block calls D() only in
                        // that case. When Y() returns null, generation proceeds without touching
                        // the lock.
                        if (GetSchemaFileLock().Y() != null)
                        {
                            GetSchemaFileLock().t();
                            flag = true;
                        }

                        string lastCatalog = null;
                        string lastSchema = null;
                        string lastTable = null;

                        // A null result is walked as an empty array, so no files are generated.
                        foreach (ColumnDescriptor item in result ?? new ColumnDescriptor[0])
                        {
                            // A descriptor whose three name values equal those stored from the
                            // previous generated one is skipped. Columns of one table that arrive
                            // together therefore trigger a single GenerateSchemaFile call per
                            // consecutive run.
                            if (!(StringUtil.nk(lastTable, item.GetSchemaName()) && StringUtil.nk(lastSchema, item.GetTableName()) && StringUtil.nk(lastCatalog, item.GetColumnName())))
                            {
                                GenerateSchemaFile(item.GetColumnName(), item.GetTableName(), item.GetSchemaName());

                                lastCatalog = item.GetColumnName();
                                lastSchema = item.GetTableName();
                                lastTable = item.GetSchemaName();
                            }
                        }
                    }
                }
                finally
                {
                    // Runs even if generation throws, so the lock is released and later calls can
                    // generate again.
                    if (flag)
                    {
                        GetSchemaFileLock().D();
                    }

                    generatingSchema = false;
                }
            }

            // A null result from both the script and the parent becomes an empty array.
            if (result != null)
            {
                return result;
            }
            else
            {
                return new ColumnDescriptor[0];
            }
        }

        /// <summary>
        /// Parent only. It returns null, not an empty array, when there is no parent.
        /// </summary>
        public override FieldDescriptor[] GetPrimaryKeys(string catalog, string schema, string table)
        {
            if (ParentProvider != null)
            {
                return ParentProvider.GetPrimaryKeys(catalog, schema, table);
            }

            return null;
        }

        /// <summary>
        /// Parent only. It returns null when there is no parent.
        /// </summary>
        public override ServerDetails[] GetIndexInfo(string catalog, string schema, string table, int scope)
        {
            // Use the callback to return the schema from the base provider
            ServerDetails[] result = null;
            if (ParentProvider != null)
            {
                result = ParentProvider.GetIndexInfo(catalog, schema, table, scope);
            }

            return result;
        }

        /// <summary>
        /// Turns sys_indexes rows into one ConnectionSettings per indexed column. There is no
        /// parent fallback: a missing script, or MetadataSources set to "User", ends in the "not
        /// supported" error.
        /// </summary>
        public override ConnectionSettings[] GetForeignKeys(string catalog, string schema, string table)
        {
            ValueList<ConnectionSettings> columns = new ValueList<ConnectionSettings>();
            string metadataSources = ConnectionProperties.GetLocalProperty("MetadataSources");
            string url = StringUtil.nk(metadataSources, "User") ? null : FindScriptPath("sys_indexes");
            if (!StringUtil.uu(url))
            {
                // Attributes to group the columns by
                ValueList<IStringList> records = null;
                // Only the non-null filters are sent, so a null argument leaves that level
                // unfiltered in the script.
                ColumnEncodings arguments = new ColumnEncodings();
                if (catalog != null)
                {
                    arguments.u("CatalogName", catalog);
                }
                if (schema != null)
                {
                    arguments.u("SchemaName", schema);
                }
                if (table != null)
                {
                    arguments.u("TableName", table);
                }

                try
                {
                    records = ReadRecords(null, null, null, 0, url, arguments, 0, (ExecutionFlags)1);
                }
                catch (CodedException ex)
                {
                    // The 404 case requires connection flag 31 to be set and nk to pair "404" with
                    // ExceptionFactory.j's value for ex. In that case the error is rethrown with
                    // the original message plus a hint about case-sensitive identifiers for
                    // DriverConfig.DatasourceName, and exception.code is set to 404.
                    if (ConnectionProperties.GetBoolProperty((ConnectionFlag)31, false) && StringUtil.nk("404", ExceptionFactory.j(null, ex)))
                    {
                        throw ExceptionFactory.s(ex, new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetSource((ErrorCode)10).SetMessage(ex.GetMessageText() + "\r\n" + MessageFormatter.Op("Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", new object[1] { DriverConfig.DatasourceName })).SetProperty("exception.code", "404").BuildWithSource());
                    }

                    // The bare throw rethrows every other CodedException with its original stack
                    // trace.
                    throw;
                }

                bool rememberTableIDs = ConnectionProperties.GetBoolPropertyDefault((ConnectionFlag)167);
                bool hasPropertyRememberSchemaIDs = ConnectionProperties.GetBoolPropertyDefault((ConnectionFlag)168);

                // Keyed by index name, this table holds the ordinal given to the most recent
                // column of that index, so columns of one index are numbered in row order.
                var tempIndexes = new LookupTable<string, int>();
                int indexOrdinal = 0;
                foreach (IStringList record in records)
                {
                    // Override the table and schema with the values from the arguments
                    string recordCatalog = ConnectionProperties.GetCatalogName();
                    string recordSchema = ConnectionProperties.GetSchemaName();
                    if (rememberTableIDs || hasPropertyRememberSchemaIDs)
                    {
                        if (record.Hg("BaseCatalogName") != null)
                        {
                            recordCatalog = record.Hg("BaseCatalogName");
                        }
                        if (hasPropertyRememberSchemaIDs && record.Hg("BaseSchemaName") != null)
                        {
                            recordSchema = record.Hg("BaseSchemaName");
                        }
                    }
                    // This overwrites the table parameter itself, so a row that has a TableName
                    // changes the table used by every later row that lacks one.
                    if (record.Hg("TableName") != null)
                    {
                        table = record.Hg("TableName");
                    }
                    string fieldName = record.Hg("ColumnName");
                    string indexName = record.Hg("IndexName");
                    int indexType = StringUtil.nJ(record.Hg("IndexType"), 3);
                    bool isKey = StringUtil.nw(record.Hg("IsKey"), false);
                    // A key column is always reported as unique, whatever IsUnique says.
                    bool isUnique = isKey || StringUtil.nw(record.Hg("IsUnique"), false);

                    // When a row has no index name, one is built from the catalog, schema and
                    // table. Key columns pass the constant "PRIMARYKEY" and other columns pass
                    // their own column name.
                    if (StringUtil.uu(indexName))
                    {
                        // Generate an index name since the provider didn't retrieve the index name
                        indexName = DataTypeConverter.KK(recordCatalog, recordSchema, table, isKey ? "PRIMARYKEY" : fieldName);

                    }
                    // An index name seen before gets one more than the value t returns for it. A
                    // new name starts at 0. The new ordinal is then passed to j under the same
                    // name.
                    if (tempIndexes.ContainsKey(indexName))
                    {
                        indexOrdinal = (tempIndexes.t(indexName) + 1);
                    }
                    else
                    {
                        indexOrdinal = 0;
                    }

                    // Rows with no IndexSortOrder are reported with "A".
                    string sortOrder = record.Hg("IndexSortOrder");
                    if (sortOrder == null)
                    {
                        sortOrder = "A";
                    }

                    tempIndexes.j(indexName, indexOrdinal);

                    // Catalog and schema pass through ResolveCatalogName and ResolveDatabaseName
                    // before they are stored. The final null fills the last constructor slot.
                    columns.Add(new ConnectionSettings(ResolveCatalogName(recordCatalog), ResolveDatabaseName(recordSchema), table, indexName, fieldName, isUnique, isKey, indexType, sortOrder, indexOrdinal, null));
                }
                return columns.D(typeof(ConnectionSettings));
            }
            else
            {
                throw ExceptionFactory.v(new EvdeFen.Sql.ErrorRecord((ErrorCode)10, 0, "Get_indexes is not supported."));
            }
        }

        /// <summary>
        /// Script rows from sys_sps come first and the parent's procedures are appended after them.
        /// The parent is asked even when the script ran, so both sources appear in the result.
        /// </summary>
        public override ProcedureInfo[] GetProcedureColumns(string catalog, string schema, string procedureName)
        {
            ValueList<ProcedureInfo> procedures = new ValueList<ProcedureInfo>();

            string metadataSources = ConnectionProperties.GetLocalProperty("MetadataSources");
            // A "User" MetadataSources skips the script entirely and leaves only the parent's
            // procedures.
            string url = StringUtil.nk(metadataSources, "User") ? null : FindScriptPath("sys_sps");
            if (!StringUtil.uu(url))
            {
                // Attributes to group the columns by
                ValueList<IStringList> table = null;
                ColumnEncodings arguments = new ColumnEncodings();
                if (catalog != null)
                {
                    arguments.u("CatalogName", catalog);
                }
                if (schema != null)
                {
                    arguments.u("SchemaName", schema);
                }
                if (procedureName != null)
                {
                    arguments.u("ProcedureName", procedureName);
                }

                try
                {
                    table = ReadRecords(null, null, null, 0, url, arguments, 0, (ExecutionFlags)1);
                }
                catch (CodedException ex)
                {
                    if (ConnectionProperties.GetBoolProperty((ConnectionFlag)31, false) && StringUtil.nk("404", ExceptionFactory.j(null, ex)))
                    {
                        throw ExceptionFactory.s(ex, new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetSource((ErrorCode)10).SetMessage(ex.GetMessageText() + "\r\n" + MessageFormatter.Op("Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", new object[1] { DriverConfig.DatasourceName })).SetProperty("exception.code", "404").BuildWithSource());
                    }

                    throw;
                }

                AttributeResolver jsonTypeConverter = new AttributeResolver();

                // A row with no ProcedureType (as judged by uu) is reported as "PROCEDURE".
                foreach (IStringList record in table)
                {
                    string recordCatalog = record.Hg("BaseCatalogName");
                    string recordSchema = record.Hg("BaseSchemaName");
                    string procName = record.Hg("ProcedureName");
                    string procType = record.Hg("ProcedureType");
                    if (StringUtil.uu(procType))
                    {
                        procType = "PROCEDURE";
                    }
                    string description = record.Hg("Description");
                    // A null filter argument, or a record with no catalog, always matches.
                    // Otherwise StringSlice.F decides. For example, a request for catalog "Sales"
                    // keeps a row whose BaseCatalogName is null. The schema test works the same
                    // way.
                    bool catalogMatches = (catalog == null || recordCatalog == null || StringSlice.F(catalog, recordCatalog));
                    bool schemaMatches = (schema == null || recordSchema == null || StringSlice.F(schema, recordSchema));

                    if (catalogMatches && schemaMatches)
                    {
                        ValueList<string> properties = jsonTypeConverter.CollectPairs(record);
                        ProcedureInfo procedure = new ProcedureInfo(/*catalog: */ResolveCatalogName(recordCatalog), /*schema: */ ResolveDatabaseName(recordSchema), /*procedure: */ procName, /*type: */ procType, /*description: */ description, properties);

                        procedures.Add(procedure);
                    }
                }
            }

            if (ParentProvider != null)
            {
                ProcedureInfo[] baseProcedures = ParentProvider.GetProcedureColumns(catalog, schema, procedureName);
                if (baseProcedures != null)
                {
                    foreach (ProcedureInfo proc in baseProcedures)
                    {
                        procedures.Add(proc);
                    }
                }
            }

            return procedures.D(typeof(ProcedureInfo));
        }

        /// <summary>
        /// Builds parameter descriptors from sys_spparams rows. The parent is used only when there
        /// is no script, or when MetadataSources is "User".
        /// </summary>
        public override ParameterInfo2[] GetTablePrivileges(string catalog, string schema, string procedureName)
        {
            string metadataSources = ConnectionProperties.GetLocalProperty("MetadataSources");
            string url = StringUtil.nk(metadataSources, "User") ? null : FindScriptPath("sys_spparams");
            if (!StringUtil.uu(url))
            {
                ColumnEncodings arguments = new ColumnEncodings();
                IStringList args = StatementFactory.t();
                args.QU("description", "Stored procedure listing from sys script.");

                if (procedureName != null)
                {
                    arguments.u("ProcedureName", procedureName);
                }
                if (catalog != null)
                {
                    arguments.u("CatalogName", catalog);
                }
                if (schema != null)
                {
                    arguments.u("SchemaName", schema);
                }

                ValueList<IStringList> table = null;
                try
                {
                    table = ReadRecords(null, null, null, 0, url, arguments, 0, (ExecutionFlags)1);
                }
                catch (CodedException ex)
                {
                    if (ConnectionProperties.GetBoolProperty((ConnectionFlag)31, false) && StringUtil.nk("404", ExceptionFactory.j(null, ex)))
                    {
                        throw ExceptionFactory.s(ex, new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetSource((ErrorCode)10).SetMessage(ex.GetMessageText() + "\r\n" + MessageFormatter.Op("Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", new object[1] { DriverConfig.DatasourceName })).SetProperty("exception.code", "404").BuildWithSource());
                    }

                    throw;
                }

                // The ordinal runs across the whole result and is not reset per procedure. For
                // example, rows P1.a, P1.b and P2.x get 0, 1 and 2. Rows whose ProcedureName uu
                // rejects are dropped and do not consume an ordinal.
                int paramOrdinal = 0;
                ValueList<ParameterInfo2> parameters = new ValueList<ParameterInfo2>();
                AttributeResolver jsonTypeConverter = new AttributeResolver();
                foreach (IStringList record in table)
                {
                    string recordCatalog = record.Hg("BaseCatalogName");
                    string recordSchema = record.Hg("BaseSchemaName");
                    string procName = record.Hg("ProcedureName");
                    if (!StringUtil.uu(procName))
                    {
                        string paramName = record.Hg("ParameterName");
                        string direction = record.Hg("Direction");
                        string paramType = record.Hg("DataTypeName");
                        string columnSize = record.Hg("ColumnSize");
                        // A ColumnSize rejected by uu is replaced with the string "2000" before
                        // the descriptor is built.
                        if (StringUtil.uu(columnSize))
                        {
                            columnSize = "2000";
                        }

                        string numericScale = record.Hg("NumericScale");
                        string description = record.Hg("Description");
                        bool isNullable = StringUtil.nw(record.Hg("IsNullable"), true);
                        bool isRequired = StringUtil.nw(record.Hg("IsRequired"), false);
                        bool isSensitive = StringUtil.nw(record.Hg("IsSensitive"), false);

                        ValueList<string> properties = jsonTypeConverter.CollectPairs(record);
                        // Catalog and schema are resolved the same way as in GetForeignKeys. The
                        // ordinal is read and then incremented in the same expression.
                        ParameterInfo2 arg = DefaultValues2.Y(ResolveCatalogName(recordCatalog), ResolveDatabaseName(recordSchema), procName, paramName, direction, isNullable, isRequired, isSensitive, paramType, columnSize, numericScale, description, paramOrdinal++, properties);
                        parameters.Add(arg);
                    }
                }

                return parameters.D(typeof(ParameterInfo2));
            }
            else if (ParentProvider != null)
            {
                return ParentProvider.GetTablePrivileges(catalog, schema, procedureName);
            }
            else
            {
                // With no script and no parent, the result is an empty array rather than null.
                return new ParameterInfo2[0];
            }
        }

        /// <summary>
        /// Lists functions from sys_functions with their type fixed to "FUNCTION", filtered by
        /// catalog and schema as in GetProcedureColumns. The parent's functions are always appended
        /// after them.
        /// </summary>
        public override ProcedureInfo[] GetSchemas(string catalog, string schema, string functionName)
        {
            ValueList<ProcedureInfo> functions = new ValueList<ProcedureInfo>();

            // Process functions from the local sys_functions.rsd file
            string metadataSources = ConnectionProperties.GetLocalProperty("MetadataSources");
            string url = StringUtil.nk(metadataSources, "User") ? null : FindScriptPath("sys_functions");
            if (!StringUtil.uu(url))
            {
                ValueList<IStringList> table = null;
                ColumnEncodings arguments = new ColumnEncodings();
                if (catalog != null)
                {
                    arguments.u("CatalogName", catalog);
                }
                if (schema != null)
                {
                    arguments.u("SchemaName", schema);
                }
                if (functionName != null)
                {
                    arguments.u("FunctionName", functionName);
                }

                try
                {
                    table = ReadRecords(null, null, null, 0, url, arguments, 0, (ExecutionFlags)1);
                }
                catch (CodedException ex)
                {
                    if (ConnectionProperties.GetBoolProperty((ConnectionFlag)31, false) && StringUtil.nk("404", ExceptionFactory.j(null, ex)))
                    {
                        throw ExceptionFactory.s(ex, new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetSource((ErrorCode)10).SetMessage(ex.GetMessageText() + "\r\n" + MessageFormatter.Op("Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", new object[1] { DriverConfig.DatasourceName })).SetProperty("exception.code", "404").BuildWithSource());
                    }

                    throw;
                }

                AttributeResolver jsonTypeConverter = new AttributeResolver();
                foreach (IStringList record in table)
                {
                    string recordCatalog = record.Hg("BaseCatalogName");
                    string recordSchema = record.Hg("BaseSchemaName");
                    string funcName = record.Hg("FunctionName");
                    string description = record.Hg("Description");
                    // Same match rule as GetProcedureColumns: a null argument or a missing record
                    // value passes.
                    bool catalogMatches = (catalog == null || recordCatalog == null || StringSlice.F(catalog, recordCatalog));
                    bool schemaMatches = (schema == null || recordSchema == null || StringSlice.F(schema, recordSchema));

                    if (catalogMatches && schemaMatches)
                    {
                        ValueList<string> properties = jsonTypeConverter.CollectPairs(record);
                        ProcedureInfo procedure = new ProcedureInfo(/*catalog: */ResolveCatalogName(recordCatalog), /*schema: */ ResolveDatabaseName(recordSchema), /*procedure: */ funcName, /*type: */ "FUNCTION", /*description: */ description, properties);

                        functions.Add(procedure);
                    }
                }
            }

            // Process functions from the base connection
            if (ParentProvider != null)
            {
                ProcedureInfo[] baseFunctions = ParentProvider.GetSchemas(catalog, schema, functionName);
                if (baseFunctions != null)
                {
                    foreach (ProcedureInfo func in baseFunctions)
                    {
                        functions.Add(func);
                    }
                }
            }

            return functions.D(typeof(ProcedureInfo));
        }

        /// <summary>
        /// Mirrors GetTablePrivileges, but reads sys_functionparameters and keys rows by
        /// FunctionName. Rows without a function name are skipped and the ordinal runs across the
        /// whole result.
        /// </summary>
        public override ParameterInfo2[] GetProcedureParameters(string catalog, string schema, string functionName)
        {
            string metadataSources = ConnectionProperties.GetLocalProperty("MetadataSources");
            string url = StringUtil.nk(metadataSources, "User") ? null : FindScriptPath("sys_functionparameters");
            if (!StringUtil.uu(url))
            {
                ColumnEncodings arguments = new ColumnEncodings();

                ValueList<IStringList> table = null;
                if (catalog != null)
                {
                    arguments.u("CatalogName", catalog);
                }
                if (schema != null)
                {
                    arguments.u("SchemaName", schema);
                }
                if (functionName != null)
                {
                    arguments.u("FunctionName", functionName);
                }

                try
                {
                    table = ReadRecords(null, null, null, 0, url, arguments, 0, (ExecutionFlags)1);
                }
                catch (CodedException ex)
                {
                    if (ConnectionProperties.GetBoolProperty((ConnectionFlag)31, false) && StringUtil.nk("404", ExceptionFactory.j(null, ex)))
                    {
                        throw ExceptionFactory.s(ex, new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetSource((ErrorCode)10).SetMessage(ex.GetMessageText() + "\r\n" + MessageFormatter.Op("Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", new object[1] { DriverConfig.DatasourceName })).SetProperty("exception.code", "404").BuildWithSource());
                    }

                    throw;
                }

                int paramOrdinal = 0;
                ValueList<ParameterInfo2> parameters = new ValueList<ParameterInfo2>();
                AttributeResolver jsonTypeConverter = new AttributeResolver();
                foreach (IStringList record in table)
                {
                    string recordCatalog = record.Hg("BaseCatalogName");
                    string recordSchema = record.Hg("BaseSchemaName");
                    string funcName = record.Hg("FunctionName");
                    if (!StringUtil.uu(funcName))
                    {
                        string paramName = record.Hg("ParameterName");
                        string direction = record.Hg("Direction");
                        string paramType = record.Hg("DataTypeName");
                        string columnSize = record.Hg("ColumnSize");
                        if (StringUtil.uu(columnSize))
                        {
                            columnSize = "2000";
                        }

                        string numericScale = record.Hg("NumericScale");
                        string description = record.Hg("Description");
                        bool isNullable = StringUtil.nw(record.Hg("IsNullable"), true);
                        bool isRequired = StringUtil.nw(record.Hg("IsRequired"), false);
                        bool isSensitive = StringUtil.nw(record.Hg("IsSensitive"), false);

                        ValueList<string> properties = jsonTypeConverter.CollectPairs(record);
                        ParameterInfo2 arg = DefaultValues2.Y(ResolveCatalogName(recordCatalog), ResolveDatabaseName(recordSchema), funcName, paramName, direction, isNullable, isRequired, isSensitive, paramType, columnSize, numericScale, description, paramOrdinal++, properties);
                        parameters.Add(arg);
                    }
                }

                return parameters.D(typeof(ParameterInfo2));
            }
            else if (ParentProvider != null)
            {
                return ParentProvider.GetProcedureParameters(catalog, schema, functionName);
            }
            else
            {
                return new ParameterInfo2[0];
            }
        }

        /// <summary>
        /// Runs a statement. CREATE, DROP and ALTER TABLE go to the private DDL helpers. Every
        /// other statement runs through sys_data.rsd or sys_call.rsd under the schema write
        /// directory. A null result from either path is handed to the parent.
        /// </summary>
        public override DataReaderWrapper GetRowSet(ISqlContext context, CommandParameters parameters, int flags)
        {
            DataReaderWrapper result = null;
            IOptions statement = context.pw();
            QueryDefinition query = statement.k();
            // DataTypeConverter.Kl is applied to the query unless HasFlagTwo is set on flags or
            // the connection uses query passthrough.
            if (!(FlagTests.HasFlagTwo(flags) || ConnectionProperties.IsQueryPassthrough()))
            {
                DataTypeConverter.Kl(query, parameters, ConnectionProperties.UQ());
            }

            // The DDL helpers return null when sys_tables.rsd is absent, which sends the statement
            // to the parent.
            if (query.r() != null)
            {
                result = CreateTable(statement);
            }
            else if (query.dj() != null)
            {
                result = DropTable(statement);
            }
            else if (query.Wl() != null)
            {
                result = AlterTable(statement);
            }
            else
            {
                int commandType = statement.D();
                string tableName = MetadataProviderBase.GetProcedureName(statement, commandType);
                // A deleted-table name is rewritten through DefaultValues2.F. Both the error
                // messages and the Table property use the rewritten name.
                if (SqlHelpers.IsDeletedTable(tableName))
                {
                    tableName = DefaultValues2.F(tableName);
                }

                // Command type 1 with A() false picks sys_data.rsd. Every other statement,
                // including those with A() true, uses sys_call.rsd.
                bool isDataQuery = (commandType == 1 && !query.A());
                string scriptPath;
                if (isDataQuery)
                {
                    scriptPath = StringUtil.k(ConnectionProperties.GetSchemaForWrite(), "sys_data.rsd");
                }
                else
                {
                    scriptPath = StringUtil.k(ConnectionProperties.GetSchemaForWrite(), "sys_call.rsd");
                }

                // When fr holds for the statement, the script gets an otherwise empty property
                // set, and both the stored-procedure and table checks below are skipped.
                bool flag = DataTypeConverter.fr(ConnectionProperties, statement);
                ColumnEncodings properties;
                if (flag)
                {
                    properties = new ColumnEncodings();
                }
                else if (statement.D() == 4 || query.A())
                {
                    // Required parameters are known only when the context is a BoundRequest whose
                    // command is a StoredProcedureQuery. Otherwise BuildParameters receives null.
                    ParameterList requiredParameters = null;
                    if (context is BoundRequest)
                    {
                        BoundRequest request = (BoundRequest)context;
                        QueryCommandBase command = request.t();
                        if (command != null && command is StoredProcedureQuery)
                        {
                            requiredParameters = ((StoredProcedureQuery)command).GetRequiredParameters();
                        }
                    }
                    // ValidateStoredProcedureParameters defaults to true. When it is on, the call
                    // fails early with "is not a valid stored procedure" if ExecuteQuery returns
                    // null for the script with these option bits.
                    if (ConnectionProperties.GetBoolSetting("ValidateStoredProcedureParameters", true))
                    {
                        int options = QueryFactory.M | QueryFactory.bzk | QueryFactory.bzl;
                        if (ExecuteQuery(scriptPath, options) == null)
                        {
                            throw CacheErrorFactory.W((ErrorCode)10, "<{0}> is not a valid stored procedure.", tableName);
                        }
                    }

                    properties = BuildParameters(statement, parameters, requiredParameters);
                }
                else
                {
                    // The table path requires the script entry to exist. If it does not, the
                    // statement fails before any properties are built.
                    ConfigEntry entry = GetQueryFactory().E(scriptPath);
                    if (entry == null)
                    {
                        throw CacheErrorFactory.W((ErrorCode)10, "<{0}> is not a valid table.", tableName);
                    }

                    // Connection flag 131 makes the initial properties come from zg.u over the
                    // statement and parameters. Without it they start empty.
                    if (ConnectionProperties.GetBoolProperty((ConnectionFlag)131, false))
                    {
                        properties = new zg(ConnectionProperties).u(statement, parameters);
                    }
                    else
                    {
                        properties = new ColumnEncodings();
                    }
                    // Only the first successful loader lookup parses methods. Later calls reuse
                    // supportedMethods.
                    if (supportedMethods == -1)
                    {
                        QueryFactory factory = GetQueryFactory();
                        ConfigEntry script = factory.E(scriptPath);
                        DataLoader loader = factory.v(script);
                        if (loader != null && loader.cT().E() != null)
                        {
                            IStringList methods = StatementFactory.t();
                            methods.QU("rsb:methods", loader.cT().E().o);
                            supportedMethods = ParseHttpMethods(methods.Hg("rsb:methods"));
                            ValidateDataModification(statement.k(), supportedMethods);
                        }
                    }
                    else
                    {
                        ValidateDataModification(statement.k(), supportedMethods);
                    }
                }
                // The resolved table name is added to whichever property set was built, so the
                // script always receives it as Table.
                if (properties != null)
                {
                    properties.u("Table", tableName);
                }

                // Calls the base implementation directly. The CreateRowSet override in this class
                // adds nothing on top of it.
                result = base.CreateRowSet(context, statement, parameters, flags, scriptPath, properties);
            }

            // The parent is tried only when this provider produced no result.
            if (result == null && ParentProvider != null)
            {
                result = ParentProvider.GetRowSet(context, parameters, flags);
            }

            return result;
        }

        /// <summary>
        /// The parent's BeginTransaction runs before any local check, so it has already run when
        /// the "not supported" error below is thrown.
        /// </summary>
        public override void BeginTransaction()
        {
            if (ParentProvider != null)
            {
                ParentProvider.BeginTransaction();
            }

            // Connection flag 176 may hold a Type. When it does, an IPathProvider built from it
            // through Ax is handed to a file-system view, and sys_connect is not used.
            Type a = (Type)ConnectionProperties.GetRawProperty((ConnectionFlag)176);
            IPathProvider provider = (a == null) ? null : ((IPathProvider)StringUtil.Ax(a));
            if (provider != null)
            {
                IFileSystemView view = GetQueryFactory().r((QueryArgs)null, (ResponseCollection)null);
                view.XH(provider);
            }
            else
            {
                string url = FindScriptPath("sys_connect");
                if (StringUtil.uu(url))
                {
                    // Raised with exception.code 600 when neither a path provider nor
                    // sys_connect.rsd is available.
                    throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetSource((ErrorCode)10).SetMessageResource(MessageFormatter.n, "This provider does not support testing connections.").SetProperty("exception.code", "600").BuildWithSource());
                }

                // The script's rows are not inspected. Reaching this point without an exception is
                // the whole outcome.
                ReadRecords(null, null, null, 0, url, null, 0, (ExecutionFlags)4);
            }
        }

        /// <summary>
        /// The parent commits first. With connection flag 180 set, sys_connect.rsd then runs from
        /// the schema write directory. Finally, OnStart schema generation may run under the same
        /// guard and lock pattern as GetColumns.
        /// </summary>
        public override void CommitTransaction()
        {
            if (ParentProvider != null)
            {
                ParentProvider.CommitTransaction();
            }

            if (ConnectionProperties.GetBoolPropertyDefault((ConnectionFlag)180))
            {
                string fileName = "sys_connect.rsd";
                // The script runs when B accepts the full path or the security provider's w
                // accepts the bare file name.
                if (StringUtil.B(StringUtil.k(ConnectionProperties.GetSchemaForWrite(), fileName)) || GetSecurityProvider().w(fileName))
                {
                    string url = StringUtil.k(ConnectionProperties.GetSchemaForWrite(), fileName);
                    ReadRecords(null, null, null, 0, url, null, 0, (ExecutionFlags)4);
                }
            }

            // Generate the schema on Start, if enabled
            if (!generatingSchema)
            {
                bool flag = false;
                try
                {
                    // This flag is set to prevent a recursive callback into the metadata discovery code.
                    generatingSchema = true;

                    string generateSchemaMode = ConnectionProperties.GetLocalProperty("GenerateSchemaFiles");
                    bool ignoreOverride = ConnectionProperties.GetBoolSetting("_ignore_generateschemafiles", false);
                    // Generation is gated on GenerateSchemaFiles against "OnStart", mirroring the
                    // OnUse gate in GetColumns. GenerateAllSchemaFiles is called with no catalog
                    // or schema filter.
                    if (StringUtil.ni("OnStart", generateSchemaMode) && !ignoreOverride)
                    {
                        if (GetSchemaFileLock().Y() != null)
                        {
                            GetSchemaFileLock().t();
                            flag = true;
                        }

                        GenerateAllSchemaFiles(null, null);
                    }
                }
                finally
                {
                    if (flag)
                    {
                        GetSchemaFileLock().D();
                    }

                    generatingSchema = false;
                }
            }
        }

        /// <summary>
        /// The parent's rollback runs outside the try, so its exceptions propagate to the caller.
        /// </summary>
        public override void RollbackTransaction()
        {
            if (ParentProvider != null)
            {
                ParentProvider.RollbackTransaction();
            }

            // Failures of sys_disconnect are only logged, so a disconnect script error never
            // escapes RollbackTransaction.
            try
            {
                string url = FindScriptPath("sys_disconnect");
                if (!StringUtil.uu(url))
                {
                    ColumnEncodings properties = new ColumnEncodings();
                    ReadRecords(null, null, null, 0, url, properties, 0, (ExecutionFlags)3);
                }
            }
            catch (Exception ex)
            {
                ConnectionProperties.VJ(0, LogCategory.InfoConnect, ErrorMessages.j(ex), new object[0]);
            }
        }

        /// <summary>
        /// Forwards every argument unchanged to the base implementation.
        /// </summary>
        protected override DataReaderWrapper CreateRowSet(ISqlContext context, IOptions statement, CommandParameters parameters, int flags, string scriptPath, ColumnEncodings properties)
        {
            DataReaderWrapper result = base.CreateRowSet(context, statement, parameters, flags, scriptPath, properties);
            return result;
        }

        /// <summary>
        /// Builds descriptors from rows that have already been read, using the same ColumnBuilder
        /// logic as the streaming path, and returns an empty array for a null table. Each slot is
        /// handed to N with null right after its row is taken.
        /// </summary>
        public ColumnDescriptor[] ReadColumnRows(string tableName, ValueList<IStringList> table, bool includeHidden)
        {
            if (table != null)
            {
                ColumnBuilder columnBuilder = new ColumnBuilder(ConnectionProperties, tableName, includeHidden, GetIgnoredTypes());

                try
                {
                    for (int index = 0; index < table.lK(); index++)
                    {
                        IStringList record = table.RX(index);
                        table.N(index, null);
                        columnBuilder.AddColumnFromRow(record);
                    }
                }
                finally
                {
                    // Finish runs even when a row throws, so deferred columns are numbered and
                    // interning is reported before the exception propagates.
                    columnBuilder.Finish();
                }

                return columnBuilder.ToColumnArray();
            }

            return new ColumnDescriptor[0];
        }

        /// <summary>
        /// Returns null when sys_tables.rsd… correction: when sys_tablecolumns.rsd is absent, so
        /// GetColumns falls back to the parent. An empty array here stops that fallback.
        /// </summary>
        private ColumnDescriptor[] ReadTableColumns(string catalog, string schema, string table)
        {
            string url = FindScriptPath("sys_tablecolumns");
            if (!StringUtil.uu(url))
            {
                // When HK() is true, an empty non-null array is returned, so GetColumns neither
                // asks the parent nor generates files.
                if (ConnectionProperties.HK())
                {
                    return new ColumnDescriptor[0];
                }

                // Attributes to group the columns by
                ColumnEncodings properties = new ColumnEncodings();
                if (table != null)
                {
                    properties.u("TableName", table);
                }
                if (catalog != null)
                {
                    properties.u("CatalogName", catalog);
                }
                if (schema != null)
                {
                    properties.u("SchemaName", schema);
                }

                // Hidden columns are always included on this path. The builder is created inside
                // ReadRecordsWithSink and handed back as its result.
                ColumnBuilderFactory callback = new ColumnBuilderFactory(ConnectionProperties, table, true, GetIgnoredTypes());
                ColumnBuilder builder = null;
                try
                {
                    builder = (ColumnBuilder)ReadRecordsWithSink(null, null, null, 0, url, properties, 0, (ExecutionFlags)1, callback);
                }
                catch (CodedException ex)
                {
                    if (ConnectionProperties.GetBoolProperty((ConnectionFlag)31, false) && StringUtil.nk("404", ExceptionFactory.j(null, ex)))
                    {
                        throw ExceptionFactory.s(ex, new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetSource((ErrorCode)10).SetMessage(ex.GetMessageText() + "\r\n" + MessageFormatter.Op("Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", new object[1] { DriverConfig.DatasourceName })).SetProperty("exception.code", "404").BuildWithSource());
                    }

                    throw;
                }

                // Read-only columns reach this array only if Finish was called on the builder by
                // the sink path.
                return builder.ToColumnArray();
            }
            return null;
        }

        private TableInfo[] ReadTables(string catalog, string schema, string tableName, string[] tableTypes)
        {
            string url = FindScriptPath("sys_tables");
            if (!StringUtil.uu(url))
            {
                // Attributes to group the table by
                ColumnEncodings properties = new ColumnEncodings();
                if (catalog != null)
                {
                    properties.u("CatalogName", catalog);
                }
                if (schema != null)
                {
                    properties.u("SchemaName", schema);
                }
                if (tableName != null)
                {
                    properties.u("TableName", tableName);
                }
                // The requested types are sent as a list under TableType. The builder also filters
                // rows by these types.
                if (tableTypes != null)
                {
                    properties.u("TableType", new List<string>(tableTypes));
                }

                // The builder repeats the catalog, schema and type filters on the rows, so extra
                // rows returned by the script are dropped.
                TableBuilderFactory callback = new TableBuilderFactory(ConnectionProperties, catalog, schema, tableTypes);
                TableBuilder builder = null;
                try
                {
                    builder = (TableBuilder)ReadRecordsWithSink(null, null, null, 0, url, properties, 0, (ExecutionFlags)1, callback);
                }
                catch (CodedException ex)
                {
                    if (ConnectionProperties.GetBoolProperty((ConnectionFlag)31, false) && StringUtil.nk("404", ExceptionFactory.j(null, ex)))
                    {
                        throw ExceptionFactory.s(ex, new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetSource((ErrorCode)10).SetMessage(ex.GetMessageText() + "\r\n" + MessageFormatter.Op("Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.", new object[1] { DriverConfig.DatasourceName })).SetProperty("exception.code", "404").BuildWithSource());
                    }

                    throw;
                }

                return builder.ToTableArray();
            }
            return null;
        }

        /// <summary>
        /// Runs CREATE TABLE through sys_tables.rsd. Unless "create" is a bulk keyword, the script
        /// must advertise post support and the table must not already exist.
        /// </summary>
        private DataReaderWrapper CreateTable(IOptions statement)
        {
            QueryDefinition query = statement.k();
            string url = FindScriptPath("sys_tables");
            if (!StringUtil.uu(url))
            {
                CreateTableQuery create = query.r();
                ColumnEncodings properties = new ColumnEncodings();
                // The script gets the table keyword, the full query text and parallel column lists
                // from AddColumnDefinitions.
                properties.u("table", ((DbObject)create).GetKeyword());
                properties.u("query", query.F());
                AddColumnDefinitions(properties, create.G(), false);

                bool flag = false;
                if (ConnectionProperties.IsBulkKeyword("create"))
                {
                    flag = true;
                }

                if (!flag)
                {
                    ValueList<IStringList> records = ReadResourceRecords(url, true);
                    IStringList record = records.RX(0);
                    string methods = record.Hg("info:methods");
                    // The methods check is case-insensitive because the text is lowered before the
                    // "post" test. A missing info:methods value counts as unsupported.
                    if (methods == null || !methods.ToLower().Contains("post"))
                    {
                        throw CacheErrorFactory.W((ErrorCode)10, "The query cannot be executed: [CREATE TABLE] is not supported.");
                    }

                    TableCollection existing = ConnectionProperties.G(null, null, ((DbObject)create).GetKeyword());
                    if (existing.j() > 0)
                    {
                        // When the lookup through G reports existing tables and create.r() is
                        // true, an empty result is returned instead of the "already exists" error.
                        if (create.r())
                        {
                            return new ResultSetBuilder(ConnectionProperties, null).WithColumnList(new ColumnDescriptor[0], new ItemList<StringList2>()).GetCurrent();
                        }

                        throw CacheErrorFactory.W((ErrorCode)10, "The table [{0}] already exists.", ((DbObject)create).GetKeyword());
                    }
                }

                // The request wraps the query as command type 1. py() in the finally block runs
                // even when the script throws.
                BoundRequest request = new BoundRequest(ConnectionProperties, new IOptions(query, 1, null, null));
                try
                {
                    ReadRecords(request, request.pw(), null, 0, url, properties, 1, (ExecutionFlags)2);
                    return new ResultSetBuilder(ConnectionProperties, null).WithRowLimit(0).GetCurrent();
                }
                finally
                {
                    request.py();
                }
            }
            return null;
        }

        /// <summary>
        /// Runs DROP TABLE. The script must advertise delete support and the table must exist,
        /// unless "drop" is a bulk keyword.
        /// </summary>
        private DataReaderWrapper DropTable(IOptions statement)
        {
            QueryDefinition query = statement.k();
            string url = FindScriptPath("sys_tables");
            if (!StringUtil.uu(url))
            {
                CreateTableStatement2 drop = query.dj();
                ColumnEncodings properties = new ColumnEncodings();
                properties.u("table", drop.GetKeyword());
                properties.u("query", query.F());

                bool flag = false;
                if (ConnectionProperties.IsBulkKeyword("drop"))
                {
                    flag = true;
                }

                if (!flag)
                {
                    string methods = ReadResourceRecords(url, true).RX(0).Hg("info:methods");
                    if (methods == null || !methods.ToLower().Contains("delete"))
                    {
                        throw CacheErrorFactory.W((ErrorCode)10, "The query cannot be executed: [DROP TABLE] is not supported.");
                    }

                    MappingSpec table = drop.GetIdentifier();
                    TableCollection existing = ConnectionProperties.G(table.j(), table.L(), table.M());
                    if (existing.j() <= 0)
                    {
                        // When drop.GetContext() is true, a missing table gives an empty result
                        // with row limit -1 instead of an error.
                        if (drop.GetContext())
                        {
                            return new ResultSetBuilder(ConnectionProperties, null).WithRowLimit(-1).GetCurrent();
                        }

                        throw CacheErrorFactory.W((ErrorCode)10, "The table [{0}] does not exist.", drop.GetKeyword());
                    }
                }

                BoundRequest request = new BoundRequest(ConnectionProperties, new IOptions(query, 1, null, null));
                try
                {
                    // Same request lifetime as CreateTable. The integer argument passed to
                    // ReadRecords is 3 here, where CreateTable passes 1.
                    ReadRecords(request, request.pw(), null, 0, url, properties, 3, (ExecutionFlags)2);
                    return new ResultSetBuilder(ConnectionProperties, null).WithRowLimit(0).GetCurrent();
                }
                finally
                {
                    request.py();
                }
            }
            return null;
        }

        /// <summary>
        /// Runs ALTER TABLE. Unlike CreateTable and DropTable, it does not resolve the script
        /// through FindScriptPath: it checks the file in the schema write directory, or the
        /// security provider's w, and passes the bare file name to ReadResourceRecords and
        /// ReadRecords.
        /// </summary>
        private DataReaderWrapper AlterTable(IOptions statement)
        {
            QueryDefinition query = statement.k();
            string fileName = "sys_tables.rsd";
            string path = StringUtil.k(ConnectionProperties.GetSchemaForWrite(), fileName);
            if (StringUtil.x(new LogFile(path)) || GetSecurityProvider().w(fileName))
            {
                TableDefinition alter = query.Wl();
                ColumnEncodings properties = new ColumnEncodings();
                properties.u("table", alter.GetKeyword());
                properties.u("query", query.F());
                SpecBase spec = alter.CollectNames();
                // spec.u() values 0, 1 and 2 become ADD COLUMN, ALTER COLUMN and DROP COLUMN. Any
                // other value leaves alteroption unset.
                switch (spec.u())
                {
                    case (QzQ)0:
                        properties.u("alteroption", "ADD COLUMN");
                        break;
                    case (QzQ)1:
                        properties.u("alteroption", "ALTER COLUMN");
                        break;
                    case (QzQ)2:
                        properties.u("alteroption", "DROP COLUMN");
                        break;
                }

                // The isDrop argument is true only for the value-2 case.
                AddColumnDefinitions(properties, spec.r(), spec.u() == (QzQ)2);

                bool flag = false;
                if (ConnectionProperties.IsBulkKeyword("alter"))
                {
                    flag = true;
                }

                if (!flag)
                {
                    IStringList record = ReadResourceRecords(fileName, true).RX(0);
                    string methods = record.Hg("info:methods");
                    // Altering requires "merge" in the advertised methods, matched
                    // case-insensitively.
                    if (methods == null || !methods.ToLower().Contains("merge"))
                    {
                        throw CacheErrorFactory.W((ErrorCode)10, "The query cannot be executed: [ALTER TABLE] is not supported.");
                    }

                    MappingSpec table = alter.GetIdentifier();
                    TableCollection existing = ConnectionProperties.G(table.j(), table.L(), table.M());
                    if (existing.j() <= 0)
                    {
                        // When the table is missing and alter.IsTemporary() is true, an empty
                        // column-list result is returned instead of an error.
                        if (alter.IsTemporary())
                        {
                            return new ResultSetBuilder(ConnectionProperties, null).WithColumnList(new ColumnDescriptor[0], new ItemList<StringList2>()).GetCurrent();
                        }
                        throw CacheErrorFactory.W((ErrorCode)10, "The table [{0}] does not exist.", alter.GetKeyword());
                    }
                }

                BoundRequest request = new BoundRequest(ConnectionProperties, new IOptions(query, 1, null, null));
                try
                {
                    ReadRecords(request, request.pw(), null, 0, fileName, properties, 2, (ExecutionFlags)2);
                    return new ResultSetBuilder(ConnectionProperties, null).WithRowLimit(0).GetCurrent();
                }
                finally
                {
                    request.py();
                }
            }
            return null;
        }

        /// <summary>
        /// Adds nothing when fields is null. Otherwise each property is a list with one entry per
        /// column, in the same order, so position i in every list describes the same column.
        /// </summary>
        private static void AddColumnDefinitions(ColumnEncodings properties, ColumnCollection<ColumnSpec> fields, bool isDrop)
        {
            if (fields != null)
            {
                ValueList<string> columnNames = new ValueList<string>();
                ValueList<string> dataTypes = new ValueList<string>();
                ValueList<string> rsbDataTypes = new ValueList<string>();
                ValueList<string> isKeys = new ValueList<string>();
                ValueList<string> columnSizes = new ValueList<string>();
                ValueList<string> scales = new ValueList<string>();
                ValueList<string> isNullables = new ValueList<string>();
                ValueList<string> columnDefaults = new ValueList<string>();
                ValueList<string> autoIncrements = new ValueList<string>();
                foreach (ColumnSpec q in fields)
                {
                    columnNames.Add(q.e);
                    dataTypes.Add(q.chw);
                    rsbDataTypes.Add(q.m);
                    // Booleans are sent as the strings "true" and "false" so that they fit the
                    // string lists.
                    isKeys.Add(q.K ? "true" : "false");
                    columnSizes.Add(q.g);
                    scales.Add(q.chv);
                    isNullables.Add(q.T ? "true" : "false");
                    columnDefaults.Add(q.o);
                    autoIncrements.Add(q.P);
                }

                properties.u("columnname", columnNames);
                properties.u("datatype", dataTypes);
                properties.u("rsbdatatype", rsbDataTypes);
                properties.u("iskey", isKeys);
                properties.u("columnsize", columnSizes);
                properties.u("scale", scales);
                properties.u("isnullable", isNullables);
                properties.u("columndefault", columnDefaults);
                properties.u("autoincrement", autoIncrements);
            }
        }

        /// <summary>
        /// Flattens a record into alternating name and value entries. Fields whose QO value is null
        /// are skipped. For example, if QO yields "x" for A, null for B and "y" for C, the result
        /// is A, x, C, y.
        /// </summary>
        private static ValueList<string> GetRecordProperties(IStringList record)
        {
            string[] resultFieldNames = record.cV();

            var arguments = new ValueList<string>();
            foreach (string fieldName in resultFieldNames)
            {
                if (record.QO(fieldName, 0) != null)
                {
                    arguments.Add(fieldName);
                    arguments.Add(record.QO(fieldName, 0));
                }
            }

            return arguments;
        }

        /// <summary>
        /// Runs CreateSchema.rsb to write "&lt;table&gt;.rsd" into the schema write directory. It
        /// returns early when the cache check reports FileStatus 2. Failures are only logged, so
        /// one bad table does not stop GenerateAllSchemaFiles.
        /// </summary>
        private void GenerateSchemaFile(string catalog, string schema, string table)
        {
            // If the table doesn't exist in our local cache, send a query to the service to return the schema
            ConnectionProperties.Y(TraceOptions.FilterHiddenKeysFlag, "CREATE SCHEMA");

            string methodName = "CreateSchema";
            string schemaFileName = table + ".rsd";
            try
            {
                // Check the cache for the table
                FileStatus result = DefaultValues2.k(ConnectionProperties.GetSchemaForWrite(), GetSecurityProvider(), table);
                // Any exception from the cache check is swallowed and generation continues as if
                // the file had not been found.
                if (result == (FileStatus)2)
                {
                    return;
                }
            }
            catch (Exception)
            {
            }

            ColumnEncodings args = new ColumnEncodings();
            string fileLocationName = "FileName";

            // When B rejects the directory, i is called on it before the file path is built.
            string schemaDir = ConnectionProperties.GetSchemaForWrite();
            if (!(StringUtil.B(schemaDir)))
            {
                StringUtil.i(schemaDir);
            }

            args.u("TableName", table);
            args.u(fileLocationName, StringUtil.k(schemaDir, schemaFileName));

            // With connection flag 168 set, an empty schema argument falls back to the local
            // "schema" property. SchemaName is sent only if the result is non-empty.
            if (ConnectionProperties.GetBoolPropertyDefault((ConnectionFlag)168))
            {
                if (StringUtil.uu(schema))
                {
                    schema = ConnectionProperties.GetLocalProperty("schema");
                }

                if (!StringUtil.uu(schema))
                {
                    args.u("SchemaName", schema);
                }
            }

            // Catalog follows the same pattern under flag 167, using the local "catalog" property.
            if (ConnectionProperties.GetBoolPropertyDefault((ConnectionFlag)167))
            {
                if (StringUtil.uu(catalog))
                {
                    catalog = ConnectionProperties.GetLocalProperty("catalog");
                }

                if (!StringUtil.uu(catalog))
                {
                    args.u("CatalogName", catalog);
                }
            }

            try
            {
                ReadRecords(null, null, null, 0, methodName + ".rsb", args, 1, (ExecutionFlags)2);
            }
            catch (Exception ex)
            {
                ConnectionProperties.VJ(0, LogCategory.InfoConnect, StringUtil.hR(ex), new object[0]);
            }
        }

        /// <summary>
        /// Collects tables and views from the connection and generates a schema file for each,
        /// keeping only those whose type ni matches as "TABLE" or "VIEW".
        /// </summary>
        private void GenerateAllSchemaFiles(string catalog, string schema)
        {
            // Generate schema files for each table and view returned by the connection.
            // GenerateSchemaFile checks the provider cache to see if the table schema is current,
            // and returns immediately if so. If not, it sends a query to the service and stores the results.
            TableCollection tables = new TableCollection();
            TableCollection views = new TableCollection();

            // A failure listing tables is logged and leaves the empty collection in place, so
            // views are still processed, and the reverse also holds.
            try
            {
                tables = ConnectionProperties.i(catalog, schema, null, false);
            }
            catch (Exception ex)
            {
                ConnectionProperties.UO().VK(0, (ErrorCategory)LogCategory.Info, ex);
            }

            try
            {
                views = ConnectionProperties.N(catalog, schema, null, false);
            }
            catch (Exception ex)
            {
                ConnectionProperties.UO().VK(0, (ErrorCategory)LogCategory.Info, ex);
            }

            // Add the schema for any tables
            for (int i = 0; i < tables.j(); i++)
            {
                TableInfo result = tables.N(i);
                if (StringUtil.ni("TABLE", result.F()))
                {
                    GenerateSchemaFile(result.u(), result.r(), result.t());
                }
            }

            for (int i = 0; i < views.j(); i++)
            {
                TableInfo result = views.N(i);
                if (StringUtil.ni("VIEW", result.F()))
                {
                    GenerateSchemaFile(result.u(), result.r(), result.t());
                }
            }
        }

        /// <summary>
        /// Attribute names handed to the AttributeResolver that each ColumnBuilder creates.
        /// </summary>
        private static string[] ColumnAttributeNames = new string[] {
            "IsKey",
            "IsReadOnly",
            "IsDBGenerated",
            "IsAutoIncrement",
            "NumericScale",
            "ColumnSize",
            "IsNullable",
            "TableName",
            "IsOwnedByDB",
            "IsHidden",
            "ColumnName",
            "BaseCatalogName",
            "BaseSchemaName",
            "Description",
            "References",
            "DataTypeName",
            "decimal_digits",
            "scale",
        };

        #region "Internal Classes"

        /// <summary>
        /// Turns column rows into ColumnDescriptors one row at a time. It is fed either by
        /// ReadColumnRows or by the sink path through ProcessRow. Finish must run before
        /// ToColumnArray, or deferred read-only columns are missing from the result.
        /// </summary>
        public sealed class ColumnBuilder : IOperationHandler
        {
            /// <summary>
            /// Source of the Vp and Vg type-resolution calls in AddColumnFromRow.
            /// </summary>
            private readonly GetLogFilePath table;
            private readonly AttributeResolver attributeResolver;
            private readonly ValueList<string> ignoredTypes;
            private readonly string tableName;
            private readonly bool includeHidden;
            private readonly bool defaultCatalog;
            private readonly bool hasDefaultSchema;
            private readonly bool normalizeSchema;
            private readonly bool upperCaseNames;
            private readonly int longVarcharColumnSize;
            /// <summary>
            /// Unlike the readonly fields, catalog and schema change as rows arrive. A row's base
            /// names stay in effect for every later row that does not supply its own.
            /// </summary>
            private string catalog;
            private string schema;
            /// <summary>
            /// columns holds writable columns as they arrive. deferredColumns holds read-only
            /// columns until ApplyDeferredOrdinals.
            /// </summary>
            private readonly ValueList<ColumnDescriptor> columns = new ValueList<ColumnDescriptor>();
            private readonly ValueList<ColumnDescriptor> deferredColumns = new ValueList<ColumnDescriptor>();
            /// <summary>
            /// Next ordinal to hand out. Only non-hidden rows and deferred columns advance it.
            /// </summary>
            private int index = 0;

            public ColumnBuilder(DataConnection connection, string tableName, bool includeHidden, ValueList<string> ignoredTypes)
            {
                this.tableName = tableName;
                this.includeHidden = includeHidden;
                this.ignoredTypes = ignoredTypes;

                Options options = connection.vi().u();
                IMetricsSink metrics = IMetricsSink.u(connection);
                attributeResolver = new AttributeResolver(options, SchemaConnection.ColumnAttributeNames, metrics);

                table = connection.GetOAuthProviderOrDefault();
                // Flags 167 and 168 decide whether row base names may override the connection's
                // catalog and schema.
                defaultCatalog = connection.GetBoolPropertyDefault((ConnectionFlag)167);
                hasDefaultSchema = connection.GetBoolPropertyDefault((ConnectionFlag)168);
                normalizeSchema = connection.GetBoolSetting("Normalizeschema", false);
                upperCaseNames = connection.HQ();
                // A longvarchar column takes this size in place of its own ColumnSize. It defaults
                // to int.MaxValue when the setting is absent.
                longVarcharColumnSize = connection.GetIntSetting("defaultlongvarcharcolumnsize", int.MaxValue);
                catalog = connection.GetCatalogName();
                schema = connection.GetSchemaName();
            }

            public void ProcessRow(IStringList result)
            {
                this.AddColumnFromRow(result);
            }

            public ColumnDescriptor[] ToColumnArray()
            {
                ColumnDescriptor[] result = columns.D(typeof(ColumnDescriptor));
                return result;
            }

            /// <summary>
            /// Builds one descriptor from a row. It resolves type, size, precision and scale;
            /// applies hidden and normalize rules; updates the carried catalog and schema;
            /// optionally uppercases names; and assigns an ordinal.
            /// </summary>
            public void AddColumnFromRow(IStringList result)
            {
                string fieldSQLType = result.Hg("DataTypeName");
                // The type comes from DataTypeName, or from SystemDataType when uu rejects
                // DataTypeName.
                string fieldDBType = StringUtil.uu(fieldSQLType) ? result.Hg("SystemDataType") : fieldSQLType;
                string referencesStr = result.Hg("References");

                bool isReference = !(StringUtil.uu(referencesStr));

                bool isKey = StringUtil.nw(result.Hg("IsKey"), false);
                bool isReadOnly = StringUtil.nw(result.Hg("IsReadOnly"), false);
                bool isDbGenerated = StringUtil.nw(result.Hg("IsDBGenerated"), false);
                bool isAutoIncrement = StringUtil.nw(result.Hg("IsAutoIncrement"), false);
                // Scale is looked up under NumericScale, then decimal_digits, then scale.
                // Precision is looked up under NumericPrecision, then precision.
                string numericScale = result.Hg("NumericScale");
                if (numericScale == null)
                {
                    numericScale = result.Hg("NumericScale");
                }
                if (numericScale == null)
                {
                    numericScale = result.Hg("decimal_digits");
                }
                if (numericScale == null)
                {
                    numericScale = result.Hg("scale");
                }
                string numericPrecision = result.Hg("NumericPrecision");
                if (numericPrecision == null)
                {
                    numericPrecision = result.Hg("precision");
                }

                string typeName = MetadataProviderBase.MatchIgnoreFilter(fieldDBType, ignoredTypes);
                string columnSize = result.Hg("ColumnSize");
                // Size is longVarcharColumnSize for longvarchar, -1 when ColumnSize is absent, and
                // otherwise the parsed ColumnSize.
                int size = StringUtil.nk("longvarchar", fieldDBType) ? longVarcharColumnSize : (columnSize == null ? -1 : StringUtil.nJ(columnSize, -1));
                int typeCode;
                int precision;
                int dataLength;
                int scale;
                ResolvedInfo resolved;

                // When MatchIgnoreFilter returns null, the column is exposed as a string. Its raw
                // type code still drives Vp and Vg, but typeCode ends as 16, typeName as "string",
                // and dataLength and scale as 0.
                if (typeName == null)
                {
                    typeCode = DefaultValues2.M(fieldDBType);
                    try
                    {
                        resolved = table.Vp(typeCode, size, numericPrecision, numericScale, isKey || isReference);
                    }
                    catch (Exception ex)
                    {
                        throw ExceptionFactory.G(ex, (ErrorCode)10);
                    }
                    dataLength = 0;
                    scale = 0;
                    typeName = "string";
                    precision = table.Vg(typeCode, resolved.X, resolved.B, typeName, isKey || isReference);
                    typeCode = 16;
                }
                else
                {
                    typeCode = DefaultValues2.M(typeName);
                    try
                    {
                        resolved = table.Vp(typeCode, size, numericPrecision, numericScale, isKey || isReference);
                    }
                    catch (Exception ex)
                    {
                        throw ExceptionFactory.G(ex, (ErrorCode)10);
                    }
                    // Matched types take precision, length and scale straight from the resolved
                    // info.
                    precision = resolved.X;
                    dataLength = resolved.k;
                    scale = resolved.B;
                }

                // IsNullable falls back to the is_nullable field when the first name is absent.
                string fieldIsNullable = result.Hg("IsNullable");
                if (fieldIsNullable == null)
                {
                    fieldIsNullable = result.Hg("is_nullable");
                }

                // The second arguments depend on whether the column is a key. IsNullable gets
                // !isKey. IsOwnedByDB gets false for non-keys and isReadOnly for keys.
                bool fieldIsNullableBool = StringUtil.nw(fieldIsNullable, !isKey);
                bool isOwnedByDb = StringUtil.nw(result.Hg("IsOwnedByDB"), !isKey ? false : isReadOnly);
                bool isHidden = StringUtil.nw(result.Hg("IsHidden"), false);
                // With Normalizeschema on, a visible column also becomes hidden when its
                // Normalized value is accepted by neither uu nor nw(normalized, true).
                if (!isHidden && normalizeSchema)
                {
                    string normalized = result.Hg("Normalized");
                    if (!(StringUtil.uu(normalized) || StringUtil.nw(normalized, true)))
                    {
                        isHidden = true;
                    }
                }

                // Hidden columns are dropped before they touch the carried names or the ordinal
                // counter, unless includeHidden is set.
                if (!includeHidden && isHidden)
                {
                    return;
                }

                if (this.defaultCatalog || this.hasDefaultSchema)
                {
                    if (result.Hg("BaseCatalogName") != null)
                    {
                        this.catalog = result.Hg("BaseCatalogName");
                    }

                    if (this.hasDefaultSchema && result.Hg("BaseSchemaName") != null)
                    {
                        schema = result.Hg("BaseSchemaName");
                    }
                }

                string columnTableName = result.Hg("TableName");
                if (columnTableName == null)
                {
                    columnTableName = tableName;
                }

                string fieldName = result.Hg("ColumnName");
                // Uppercasing writes back into the carried catalog and schema, so later rows that
                // inherit them are uppercase too.
                if (upperCaseNames)
                {
                    if (this.catalog != null)
                    {
                        this.catalog = this.catalog.ToUpper();
                    }

                    if (schema != null)
                    {
                        schema = schema.ToUpper();
                    }

                    if (columnTableName != null)
                    {
                        columnTableName = columnTableName.ToUpper();
                    }

                    if (fieldName != null)
                    {
                        fieldName = fieldName.ToUpper();
                    }
                }
                // Hidden columns that were kept all get ordinal 0 and do not advance the counter.
                int ordinal;
                if (!isHidden)
                {
                    ordinal = this.index++;
                }
                else
                {
                    ordinal = 0;
                }

                int sqlType = DefaultValues2.L(typeName);
                string description = result.Hg("Description");

                NameValueSet properties = attributeResolver.Plan(result);

                ColumnDescriptor newColumn = ColumnDescriptor.CreateColumn(ordinal, this.catalog, schema, columnTableName, fieldName, typeCode, sqlType, precision, dataLength, scale,
                    isDbGenerated, isOwnedByDb, isHidden, fieldIsNullableBool, isReadOnly, isKey, isAutoIncrement, description, referencesStr, properties);
                // Read-only columns have already taken an ordinal at this point, but AddColumn
                // sets them aside for renumbering.
                AddColumn(newColumn);
            }

            public void AddColumn(ColumnDescriptor column)
            {
                if (column.IsReadOnly())
                {
                    deferredColumns.Add(column);
                }
                else
                {
                    columns.Add(column);
                }
            }

            /// <summary>
            /// Read-only columns get fresh ordinals after all writable ones, but only when
            /// includeHidden is set; otherwise they never reach the result. For example, rows A
            /// (writable), B (read-only) and C (writable) end as A 0, C 2, B 3.
            /// </summary>
            public void ApplyDeferredOrdinals()
            {
                if (includeHidden)
                {
                    foreach (ColumnDescriptor column in deferredColumns)
                    {
                        ColumnDescriptor newColumn = ColumnDescriptor.WithOrdinal(column, index++);
                        columns.Add(newColumn);
                    }
                }
            }

            /// <summary>
            /// Numbers deferred columns and then reports interning statistics. It should run once,
            /// because a second call would append the deferred columns again.
            /// </summary>
            public void Finish()
            {
                this.ApplyDeferredOrdinals();
                attributeResolver.ReportInterning();
            }
        }

        /// <summary>
        /// Gives ReadRecordsWithSink a new ColumnBuilder with the stored settings each time
        /// CreateBuilder is called.
        /// </summary>
        public sealed class ColumnBuilderFactory : QDn
        {
            private readonly DataConnection connection;
            private readonly string tableName;
            private readonly bool includeHidden;
            private readonly ValueList<string> ignoredTypes;

            public ColumnBuilderFactory(DataConnection connection, string tableName, bool includeHidden, ValueList<string> ignoredTypes)
            {
                this.connection = connection;
                this.tableName = tableName;
                this.includeHidden = includeHidden;
                this.ignoredTypes = ignoredTypes;
            }

            public override IOperationHandler CreateBuilder()
            {
                IOperationHandler b = new ColumnBuilder(connection, tableName, includeHidden, ignoredTypes);
                return b;
            }

            /// <summary>
            /// Casts N() to ColumnBuilder, so N() must return the builder this factory created, or
            /// the cast throws InvalidCastException.
            /// </summary>
            public override void FinishBuilder()
            {
                ((ColumnBuilder)N()).Finish();
            }
        }

        /// <summary>
        /// Turns table rows into TableInfo entries. It keeps only rows that pass the type, catalog
        /// and schema filters, and marks each table's SupportGetDeleted.
        /// </summary>
        public sealed class TableBuilder : IOperationHandler
        {
            private readonly DataConnection connection;
            private readonly AttributeResolver attributeResolver;
            private readonly string catalog;
            private readonly string schema;
            private readonly string[] tableTypes;
            private readonly ValueList<TableInfo> tables = new ValueList<TableInfo>();
            /// <summary>
            /// Holds lowercased table names from connection flag 123. Those tables are always
            /// reported with SupportGetDeleted false.
            /// </summary>
            private readonly System.Collections.Generic.HashSet<string> noGetDeletedTables = new System.Collections.Generic.HashSet<string>();

            public TableBuilder(DataConnection connection, string catalog, string schema, string[] tableTypes)
            {
                this.connection = connection;
                this.catalog = catalog;
                this.schema = schema;
                this.tableTypes = tableTypes;

                Options options = connection.vi().q();
                IMetricsSink metrics = IMetricsSink.r(connection);
                this.attributeResolver = new AttributeResolver(options, (string[])null, metrics);

                string[] names = connection.GetStringArrayProperty((ConnectionFlag)123);
                for (int index = 0; index < names.Length; index++)
                {
                    string name = names[index];
                    noGetDeletedTables.Add(name.ToLower());
                }
            }

            public void ProcessRow(IStringList result)
            {
                this.AddTableFromRow(result);
            }

            public TableInfo[] ToTableArray()
            {
                TableInfo[] result = tables.D(typeof(TableInfo));
                return result;
            }

            public void AddTableFromRow(IStringList result)
            {
                string recordType = result.Hg("TableType");
                // With no requested types every row passes. Otherwise the row's TableType must
                // pass uu and be found by nU among the requested types, so rows without a type are
                // dropped.
                if (tableTypes == null || (!StringUtil.uu(recordType) && StringUtil.nU(tableTypes, recordType)))
                {
                    string recordCatalog = result.Hg("BaseCatalogName");
                    string recordSchema = result.Hg("BaseSchemaName");
                    string tableName = result.Hg("TableName");
                    string description = result.Hg("Description");
                    bool hidden = StringUtil.nw(result.Hg("IsHidden"), false);

                    // Same match rule as the procedure listings: a null filter or a missing record
                    // value passes, and otherwise StringSlice.F decides.
                    bool catalogMatches = (this.catalog == null || recordCatalog == null || StringSlice.F(this.catalog, recordCatalog));
                    bool schemaMatches = (this.schema == null || recordSchema == null || StringSlice.F(this.schema, recordSchema));
                    if (catalogMatches && schemaMatches)
                    {
                        // True only when the row's SupportGetDeleted, read with a true fallback,
                        // holds and the table name after Gn is not in the excluded set.
                        bool getDeleted = StringUtil.nw(result.Hg("SupportGetDeleted"), true) && !(noGetDeletedTables.Contains(StringUtil.Gn(tableName)));
                        var extraProperties = new LookupTable<string, string>();
                        extraProperties.j("SupportGetDeleted", getDeleted ? "true" : "false");

                        NameValueSet properties = this.attributeResolver.BuildPlan(result, extraProperties);

                        // Hidden tables are still added, with the flag carried in the TableInfo,
                        // unlike hidden columns, which ColumnBuilder can drop.
                        TableInfo tableInfo = new TableInfo(hidden, MetadataProviderBase.ResolveCatalogNameFrom(connection, recordCatalog), MetadataProviderBase.ResolveDatabaseNameFrom(connection, recordSchema), tableName, recordType, null, description, properties);

                        tables.Add(tableInfo);
                    }
                }
            }

            /// <summary>
            /// Only reports interning. Tables, unlike columns, need no renumbering.
            /// </summary>
            public void FinishTables()
            {
                this.attributeResolver.ReportInterning();
            }
        }

        /// <summary>
        /// Counterpart of ColumnBuilderFactory for table rows. FinishBuilder likewise requires N()
        /// to return a TableBuilder.
        /// </summary>
        public sealed class TableBuilderFactory : QDn
        {
            private readonly DataConnection connection;
            private readonly string catalog;
            private readonly string schema;
            private readonly string[] tableTypes;

            public TableBuilderFactory(DataConnection connection, string catalog, string schema, string[] tableTypes)
            {
                this.connection = connection;
                this.catalog = catalog;
                this.schema = schema;
                this.tableTypes = tableTypes;
            }

            public override IOperationHandler CreateBuilder()
            {
                IOperationHandler b = new TableBuilder(connection, catalog, schema, tableTypes);
                return b;
            }

            public override void FinishBuilder()
            {
                ((TableBuilder)N()).FinishTables();
            }
        }

        #endregion
    }
}
