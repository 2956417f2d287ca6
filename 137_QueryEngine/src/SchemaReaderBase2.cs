/*
 * Base for metadata sources: it declares abstract load, read, save and write operations for
 * catalogs, schemas, tables, keys, procedures, views and sequences, leaving storage to subclasses.
 * After construction, LoadMetadata must run to read the filtering options, default names and type
 * lists that ResolveCatalog and ResolveSchema depend on. Reset and WriteItem both route to
 * LoadObjects. Reset passes the root with pattern *, and WriteItem passes a single table.
 */
namespace QueryEngine
{
    internal abstract class SchemaReaderBase2 : IMetadataSource, IItemWriter {
        // Fields
        protected internal ISessionContext connection;
        protected internal ILogSink2 session;
        protected internal string defaultCatalog;
        protected internal string defaultSchema;
        protected internal bool catalogFiltered;
        protected internal bool schemaFiltered;
        protected internal bool strictNames;
        protected internal string[] tableTypes;
        protected internal string[] viewTypes;
        protected internal ItemList<string> tableNames;

        // Methods
        protected internal SchemaReaderBase2(ISessionContext context)
        {
            this.connection = context;
            // The context must also implement IResultSource, or this cast throws. The logger is
            // fetched once, here.
            this.session = ((IResultSource) context).GetLogger();
            this.defaultCatalog = null;
            this.defaultSchema = null;
            this.catalogFiltered = false;
            this.schemaFiltered = false;
            this.strictNames = false;
            this.tableTypes = null;
            this.viewTypes = null;
            // These defaults hold until LoadMetadata runs. The default names stay null until then.
            this.tableNames = new ItemList<string>();
        }

        public virtual void LoadMetadata()
        {
            this.catalogFiltered = this.connection.GetOptionBool(ConnectionOption.CatalogFilter, false);
            this.schemaFiltered = this.connection.GetOptionBool(ConnectionOption.SchemaFilter, false);
            this.strictNames = this.connection.GetOptionBool(ConnectionOption.StrictNames, false);
            if (!this.catalogFiltered)
            {
                // The default catalog is captured only when catalog filtering is off. With
                // filtering on, the field keeps its earlier value, which is null after
                // construction.
                this.defaultCatalog = ((IResultSource) this.connection).GetCatalogName();
            }
            if (!this.schemaFiltered)
            {
                this.defaultSchema = ((IResultSource) this.connection).GetSchemaName();
            }
            // A CacheConfig provider supplies the table and view type lists. Without one, the
            // lists are just TABLE and VIEW.
            CacheConfig cacheConfig = (CacheConfig) this.connection.GetProvider(typeof(CacheConfig));
            if (cacheConfig != null)
            {
                this.tableTypes = cacheConfig.GetTableTypes();
                this.viewTypes = cacheConfig.GetViewTypes();
            }
            else
            {
                this.tableTypes = new string[] { "TABLE" };
                this.viewTypes = new string[] { "VIEW" };
            }
            // Table types and then view types are appended to tableNames without clearing it
            // first, so each LoadMetadata call adds them again.
            foreach (string current in this.tableTypes)
            {
                this.tableNames.Add(current);
            }
            foreach (string current in this.viewTypes)
            {
                this.tableNames.Add(current);
            }
        }

        public void Reset()
        {
            // Passes null catalog, schema and table with object type ROOT and pattern *. What that
            // loads is decided by the subclass's LoadObjects.
            this.LoadObjects(null, null, null, "ROOT", "*");
        }

        public void WriteItem(TableInfo table)
        {
            // Loads objects for the given table's catalog, schema and name, with object type
            // TABLE.
            this.LoadObjects(table.GetCatalog(), table.GetSchema(), table.GetTableName(), "TABLE", "*");
        }

        protected internal string ResolveCatalog(string catalog)
        {
            // Strict names combined with schema filtering drop the catalog whatever was passed.
            // For example, schemaFiltered and strictNames both true turn catalog "X" into null.
            if (this.schemaFiltered && this.strictNames)
            {
                return null;
            }
            // Otherwise a null catalog becomes the default only when catalog filtering is on. A
            // non-null catalog passes through unchanged.
            if ((catalog == null) && this.catalogFiltered)
            {
                return this.defaultCatalog;
            }
            return catalog;
        }

        protected internal string ResolveSchema(string schema)
        {
            // Mirrors ResolveCatalog with the roles swapped: catalog filtering plus strict names
            // drops the schema, and schema filtering fills in a null schema.
            if (this.catalogFiltered && this.strictNames)
            {
                return null;
            }
            if ((schema == null) && this.schemaFiltered)
            {
                return this.defaultSchema;
            }
            return schema;
        }

        /// <summary>
        /// Each Save method takes the key arguments of the matching read method, plus an array of
        /// the element type that read method returns.
        /// </summary>
        public abstract void LoadCatalogs();
        public abstract void LoadObjects(string catalog, string schema, string table, string objectType, string pattern);
        public abstract DataTypeEntry[] GetCatalogs();
        public abstract IIndexInfo[] GetSchemas(string catalog);
        public abstract ITableEntry[] GetIndexList(string catalog, string schema, string table, string[] types);
        public abstract IProcedureInfo[] GetKeyList(string catalog, string schema, string table);
        public abstract IColumnInfo[] GetProcedureList(string catalog, string schema, string table);
        public abstract IProcedureParameter[] GetConstraintList(string catalog, string schema, string table);
        public abstract IIndexEntry[] GetViewList(string catalog, string schema, string table);
        public abstract ColumnRef[] GetSequenceList(string catalog, string schema, string table);
        public abstract IForeignKeyInfo[] GetSequenceValueList(string catalog, string schema, string table, int count);
        public abstract void SaveCatalogs(DataTypeEntry[] catalogs);
        public abstract void SaveColumns(string catalog, IIndexInfo[] schemas);
        public abstract void SaveIndexes(string catalog, string schema, string table, string[] types, ITableEntry[] tables);
        public abstract void SaveKeys(string catalog, string schema, string table, IProcedureInfo[] keys);
        public abstract void SaveProcedures(string catalog, string schema, string table, IColumnInfo[] procedures);
        public abstract void SaveConstraints(string catalog, string schema, string table, IProcedureParameter[] constraints);
        public abstract void SaveViews(string catalog, string schema, string table, IIndexEntry[] views);
        public abstract void SaveSequences(string catalog, string schema, string table, ColumnRef[] sequences);
        public abstract void SaveSequenceValues(string catalog, string schema, string table, int count, IForeignKeyInfo[] values);
        public abstract void Write(ITableEntry table);
        public abstract void WriteBatch(TableInfo table, IColumnInfo[] columns);
        public abstract void Flush();
        public abstract object ReadProperty(string catalog, string schema, string table, string name);
        public abstract object ReadSetting(string catalog, string schema, string table, string name);
        public abstract long GetCacheStamp();
    }
}
