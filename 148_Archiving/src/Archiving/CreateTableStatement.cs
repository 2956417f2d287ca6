/*
 * Handles CREATE TABLE in one of two ways. Normally it hands the statement to the connection core.
 * When the GenerateSchemaFiles setting is OnCreate, it instead runs the CreateUserTable.rsb script
 * from a MetadataStore, feeding it the table and column details. Validate sets generateSchemaFiles
 * and so chooses Build's path, which means it must run first. It also rejects the statement when
 * the provider lacks the required operation flags. Either path may end with a cache reset, and a
 * failed reset is only logged.
 */
namespace Archiving {
    using System;
    
    internal sealed class CreateTableStatement : CacheStatementBase
    {
        /// <summary>
        /// Created on first use by GetMetadataStore and reused for later calls on this statement.
        /// </summary>
        private MetadataStore metadataStore = null;
        /// <summary>
        /// Set only in Validate; stays false if Validate never ran, so Build then takes the
        /// connection-core path.
        /// </summary>
        private bool generateSchemaFiles = false;
        
        public override CacheReader Build() {
            PlanOwner owner = new PlanOwner(statement, nestingLevel, null, null);
            CacheReader result;
            ConnectionCore core;
            // Schema-file mode replaces the core command entirely; no request is created on that
            // path.
            bool condition = !generateSchemaFiles;
            if (!condition) {
                result = GenerateSchemaFile();
            }
            else {
                core = GetConnectionCore();
                request = CreateMetadata(core, owner);
                result = GetConnectionCore().CreateCommand(request, parameters, executionMode);
            }
            // The reset runs on both paths, and its failure never replaces the result.
            condition = !connection.GetBoolSettingOr(ContextKey.ResetCacheOnSchemaChange, false);
            if (!condition) {
                try {
                    ResetCache();
                }
                catch (Exception ex) {
                    connection.WriteLog(3, LogEntry.MetaCache, "Resetting cache in CREATE TABLE statement is failed. Error: " + StringUtil.GetExceptionMessage(ex), new object[0]);
                }
            }
            return result;
        }
        
        public override void Validate() {
            base.Validate();
            bool condition = !this.checkSupport || connection.HasOperationFlag(OperationFlags.Bit0);
            if (!condition) {
                throw CreateUnsupportedError("CreateTableStatement", "CREATE");
            }
            // The match is case-insensitive, so "oncreate" also turns the mode on. A true
            // _ignore_generateschemafiles setting turns it off whatever GenerateSchemaFiles says.
            string generateSchemaFilesConfig = connection.GetStringSetting("GenerateSchemaFiles");
            bool suppressGenerateSchemaFiles = connection.GetBoolSetting("_ignore_generateschemafiles", false);
            generateSchemaFiles = StringUtil.EqualsIgnoreCase("OnCreate", generateSchemaFilesConfig) && !suppressGenerateSchemaFiles;
            condition = !generateSchemaFiles;
            if (!condition) {
                // Schema-file mode requires a second operation flag; the error then names CREATE
                // SCHEMA, not CREATE.
                condition = !this.checkSupport || connection.HasOperationFlag(OperationFlags.Bit11);
                if (!condition) {
                    throw ErrorFactory3.Create(ErrorCode.General, "The provider does not allow the \"{0}\" operation.", new object[] {
                            "CREATE SCHEMA"
                        });
                }
            }
        }
        
        private CacheReader GenerateSchemaFile() {
            CallStatement createTable = statement.AsCall();
            BufferList<ColumnSpec> cols = createTable.GetColumns();
            MetadataStore store = GetMetadataStore();
            // When no such script exists, nothing is run and the method still returns a result
            // with 0 affected rows.
            RequestInfo2 script = store.FindScript("CreateUserTable.rsb");
            BatchCollector collector;
            IConnectionContext context;
            RowPayload input;
            ObjectName table;
            int j;
            ColumnSpec col;
            ItemList2<IConfigSource> results;
            int affectedTables;
            CacheReader c;
            bool condition = script == null;
            if (!condition) {
                collector = new BatchCollector();
                context = store.CreateContext(null, collector);
                input = ((BatchItemImpl)context.GetItem()).GetPayload();
                table = createTable.GetTable();
                // string.Concat on a bool produces "True" or "False".
                input.SetValue("CreateNotExist", string.Concat(createTable.IsIfNotExists()));
                // A blank catalog or schema in the statement falls back to the connection's
                // current catalog or schema.
                condition = !StringUtil.IsBlank(table.GetCatalog());
                if (!condition) {
                    input.SetValue("CatalogName", connection.GetCatalog());
                }
                else {
                    input.SetValue("CatalogName", table.GetCatalog());
                }
                condition = !StringUtil.IsBlank(table.GetSchema());
                if (!condition) {
                    input.SetValue("SchemaName", connection.GetSchema());
                }
                else {
                    input.SetValue("SchemaName", table.GetSchema());
                }
                input.SetValue("TableName", table.GetName());
                // Each column's properties go under indexed keys at position j; for example, the
                // third column's name is stored as ColumnNames# at index 2.
                for (j = 0; j < cols.GetCount(); j++) {
                    col = cols.Get(j);
                    input.SetIndexedValue("ColumnNames#", col.Name, j);
                    input.SetIndexedValue("ColumnDataTypes#", col.DataType, j);
                    input.SetIndexedValue("ColumnSizes#", col.Size, j);
                    // A null scale is sent as an empty string; the other properties are passed
                    // unchanged.
                    input.SetIndexedValue("ColumnScales#", col.Scale == null ? "" : col.Scale, j);
                    input.SetIndexedValue("ColumnIsKeys#", string.Concat(col.IsKey), j);
                    input.SetIndexedValue("ColumnIsNulls#", string.Concat(col.IsNullable), j);
                    input.SetIndexedValue("ColumnDefaults#", col.DefaultValue, j);
                    input.SetIndexedValue("ColumnAutoIncrements#", col.AutoIncrement, j);
                }
                input.SetValue("location", connection.GetLocation());
                store.RunScript(context, script);
                // The script reports back through the collector. Only the first item's
                // AffectedTables is read, and it becomes 0 when absent or unparsable.
                results = collector.TakeItems();
                affectedTables = 0;
                condition = results.GetLength() <= 0;
                if (!condition) {
                    affectedTables = StringUtil.ParseInt(results.GetItem(0).GetValue("AffectedTables"), 0);
                }
                condition = affectedTables <= 0;
                if (!condition) {
                    // The filter is added only when at least one table was affected. It uses the
                    // catalog and schema exactly as written in the statement, not the connection
                    // fallbacks sent to the script.
                    connection.AddFilter(table.GetCatalog(), table.GetSchema(), table.GetName());
                }
            }
            // The result always reports 0 affected rows, whatever count the script returned.
            c = new CommandResultBuilder(connection, null).SetAffectedRows(0).ToResult();
            return c;
        }
        
        /// <summary>
        /// Lazily builds the store from dataConnection and the connection core, then caches it in
        /// metadataStore.
        /// </summary>
        private MetadataStore GetMetadataStore() {
            MetadataStore c;
            bool condition = !(metadataStore == null);
            if (!condition) {
                metadataStore = new MetadataStore(dataConnection, GetConnectionCore());
            }
            c = metadataStore;
            return c;
        }
    }
}
