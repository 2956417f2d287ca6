namespace QueryRewriting
{
    /// <summary>
    /// Implementing the schema handling as a command sequence client. This will simulate an execute, 
    /// but is actually not executing any statements. This will act as a base clas for real metadata.
    /// </summary>
    internal abstract class SchemaReader : ISchemaReader, IBatchRunner
    {
        /// <summary>
        /// Holds a reference to the connection object.
        /// </summary>
        protected internal ConnectionBase Connection;

        /// <summary>
        /// Holds a reference to the internal database connection handle.
        /// </summary>
        protected internal IOutputSink Session;

        /// <summary>
        /// The with the default used catalog. This value should hold empty string if not known or avaliable.
        /// </summary>
        protected internal string DefaultCatalog;

        /// <summary>
        /// The with the default used schema. This value should hold empty string if not known or avaliable.
        /// </summary>
        protected internal string DefaultSchema;

        /// <summary>
        /// defining if the default catalog should be ignored.
        /// </summary>
        protected internal bool CatalogSupported;

        /// <summary>
        /// defining if the default schema should be ignored.
        /// </summary>
        protected internal bool SchemaSupported;

        /// <summary>
        /// defining if the default catalog should be exchanged with schema wildcards.
        /// </summary>
        protected internal bool TableSupported;

        /// <summary>
        /// Holds the list of strings which describes the MMODEL_TABLES values.
        /// </summary>
        protected internal string[] TableTypes;

        /// <summary>
        /// Holds the list of strings which describes the MMODEL_VIEWS values.
        /// </summary>
        protected internal string[] ViewTypes;

        /// <summary>
        /// Holds a map of TABLE and VIEW names, used as a quick lookup when dealing with
        /// cursors, which might decide to use a table or view (or other object which resemble a class.
        /// </summary>
        protected internal ResultList<string> ObjectTypeNames;

        /// <summary>
        /// Initializes a new instance of the <see cref="SchemaReader"/> class.
        /// </summary>
        /// <param name="conn">The connection.</param>
        protected internal SchemaReader(ConnectionBase conn)
        {
            // The session handle is taken from the connection once here, so conn must not be null.
            Connection = conn;
            Session = conn.yj();
            // The defaults stay null, not empty, until LoadSettings fills them, so readers used
            // before LoadSettings see null.
            DefaultCatalog = null;
            DefaultSchema = null;
            CatalogSupported = false;
            SchemaSupported = false;
            TableSupported = false;
            TableTypes = null;
            ViewTypes = null;
            // The type name list starts empty and is filled by LoadSettings; calling LoadSettings
            // twice adds every name again.
            ObjectTypeNames = new ResultList<string>();
        }

        /// <summary>
        /// Initializes the schema helper.
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// Queries the objects of the given type.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="name">The object name.</param>
        /// <param name="objectType">The object type.</param>
        /// <param name="pattern">The pattern of the objects to query.</param>
        public abstract void QueryObjects(string catalog, string schema, string name, string objectType, string pattern);

        /// <summary>
        /// Returns the schemas.
        /// </summary>
        /// <returns>The schemas.</returns>
        public abstract CatalogInfo[] GetSchemas();

        /// <summary>
        /// Returns the tables of a catalog.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <returns>The tables.</returns>
        public abstract SessionInfo[] GetTables(string catalog);

        /// <summary>
        /// Returns the views.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="table">The table.</param>
        /// <param name="types">The object types.</param>
        /// <returns>The views.</returns>
        public abstract TableInfo[] GetViews(string catalog, string schema, string table, string[] types);

        /// <summary>
        /// Returns the indexes.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="table">The table.</param>
        /// <returns>The indexes.</returns>
        public abstract ProcedureInfo[] GetIndexes(string catalog, string schema, string table);

        /// <summary>
        /// Returns the keys.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="table">The table.</param>
        /// <returns>The keys.</returns>
        public abstract ProcedureInfo[] GetKeysInfo(string catalog, string schema, string table);

        /// <summary>
        /// Returns the procedures.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="procedure">The procedure.</param>
        /// <returns>The procedures.</returns>
        public abstract ColumnInfo2[] GetProcedures(string catalog, string schema, string procedure);

        /// <summary>
        /// Returns the columns.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="table">The table.</param>
        /// <returns>The columns.</returns>
        public abstract ProcedureParameterInfo[] GetColumnsInfo(string catalog, string schema, string table);

        /// <summary>
        /// Returns the parameters.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="procedure">The procedure.</param>
        /// <returns>The parameters.</returns>
        public abstract ProcedureParameterInfo[] GetParametersInfo(string catalog, string schema, string procedure);

        /// <summary>
        /// Returns the foreign keys.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="table">The table.</param>
        /// <returns>The foreign keys.</returns>
        public abstract ExtendedConnectionOptions[] GetForeignKeys(string catalog, string schema, string table);

        /// <summary>
        /// Returns the triggers.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="table">The table.</param>
        /// <returns>The triggers.</returns>
        public abstract ConnectionDescriptor2[] GetTriggers(string catalog, string schema, string table);

        /// <summary>
        /// Returns the restrictions.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="table">The table.</param>
        /// <param name="kind">The kind of restriction.</param>
        /// <returns>The restrictions.</returns>
        public abstract ConnectionOptions2[] GetRestrictions(string catalog, string schema, string table, int kind);

        /// <summary>
        /// Stores the schemas.
        /// </summary>
        /// <param name="schemas">The schemas.</param>
        public abstract void SetSchemas(CatalogInfo[] schemas);

        /// <summary>
        /// Stores the tables of a catalog.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="tables">The tables.</param>
        public abstract void SetTables(string catalog, SessionInfo[] tables);

        /// <summary>
        /// Stores the views.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="table">The table.</param>
        /// <param name="types">The object types.</param>
        /// <param name="views">The views.</param>
        public abstract void SetViews(string catalog, string schema, string table, string[] types, TableInfo[] views);

        /// <summary>
        /// Stores the indexes.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="table">The table.</param>
        /// <param name="indexes">The indexes.</param>
        public abstract void SetIndexes(string catalog, string schema, string table, ProcedureInfo[] indexes);

        /// <summary>
        /// Stores the keys.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="table">The table.</param>
        /// <param name="keys">The keys.</param>
        public abstract void SetKeysInfo(string catalog, string schema, string table, ProcedureInfo[] keys);

        /// <summary>
        /// Stores the procedures.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="procedure">The procedure.</param>
        /// <param name="procedures">The procedures.</param>
        public abstract void SetProcedures(string catalog, string schema, string procedure, ColumnInfo2[] procedures);

        /// <summary>
        /// Stores the columns.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="table">The table.</param>
        /// <param name="columns">The columns.</param>
        public abstract void SetColumnsInfo(string catalog, string schema, string table, ProcedureParameterInfo[] columns);

        /// <summary>
        /// Stores the parameters.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="procedure">The procedure.</param>
        /// <param name="parameters">The parameters.</param>
        public abstract void SetParametersInfo(string catalog, string schema, string procedure, ProcedureParameterInfo[] parameters);

        /// <summary>
        /// Stores the foreign keys.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="table">The table.</param>
        /// <param name="foreignKeys">The foreign keys.</param>
        public abstract void SetForeignKeys(string catalog, string schema, string table, ExtendedConnectionOptions[] foreignKeys);

        /// <summary>
        /// Stores the triggers.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="table">The table.</param>
        /// <param name="triggers">The triggers.</param>
        public abstract void SetTriggers(string catalog, string schema, string table, ConnectionDescriptor2[] triggers);

        /// <summary>
        /// Stores the restrictions.
        /// </summary>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="table">The table.</param>
        /// <param name="kind">The kind of restriction.</param>
        /// <param name="restrictions">The restrictions.</param>
        public abstract void SetRestrictions(string catalog, string schema, string table, int kind, ConnectionOptions2[] restrictions);

        /// <summary>
        /// Runs the batch for a single item.
        /// </summary>
        /// <param name="item">The item.</param>
        public abstract void RunBatchItem(TableInfo item);

        /// <summary>
        /// Runs the batch for a query with arguments.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="args">The arguments.</param>
        public abstract void RunBatchWithArgs(SelectQuery query, ColumnInfo2[] args);

        /// <summary>
        /// Starts the batch.
        /// </summary>
        public abstract void StartBatch();

        /// <summary>
        /// Reads the objects.
        /// </summary>
        /// <param name="type">The object type.</param>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="name">The object name.</param>
        /// <returns>The objects read.</returns>
        public abstract object ReadObjects(string type, string catalog, string schema, string name);

        /// <summary>
        /// Reads the restricted objects.
        /// </summary>
        /// <param name="type">The object type.</param>
        /// <param name="catalog">The catalog.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="name">The object name.</param>
        /// <returns>The objects read.</returns>
        public abstract object ReadRestrictedObjects(string type, string catalog, string schema, string name);

        /// <summary>
        /// Returns the number of rows.
        /// </summary>
        /// <returns>The number of rows.</returns>
        public abstract long GetRowCount();

        /// <summary>
        /// Called to perform any initialization of the schema helper which needs the database information.
        /// This is the first chance to take othe database type into account.
        /// </summary>
        public virtual void LoadSettings()
        {
            // Get the flags back which is of interest.
            CatalogSupported = Connection.PQ(OptionKey.IgnoreDefaultCatalog, false);
            // The three flags are read from the connection options with false as the default, so
            // if an option is absent the defaults are used and no wildcard handling applies.
            SchemaSupported = Connection.PQ(OptionKey.IgnoreDefaultSchema, false);
            TableSupported = Connection.PQ(OptionKey.SchemaWildcards, false);

            // Get the default info from existing data.
            if (!CatalogSupported)
            {
                // The default catalog is fetched only when it is not ignored; otherwise it keeps
                // its earlier value, null after construction.
                DefaultCatalog = Connection.oa();
            }

            if (!SchemaSupported)
            {
                DefaultSchema = Connection.oB();
            }

            // As we are building these lists, we need to find the interesting kind of tables & views.
            IPathProvider stm = (IPathProvider)Connection.sn(typeof(IPathProvider));
            // A path provider supplies the table and view type names when the connection has one;
            // otherwise the fixed single values are used.
            if (stm != null)
            {
                // If the provider returns null for either list, the loops below throw when they
                // enumerate it.
                this.TableTypes = stm.GetIncludePaths();
                this.ViewTypes = stm.GetExcludePaths();
            }
            else
            {
                // Fallback when there is no provider: exactly one table type and one view type.
                this.TableTypes = new string[1] { "TABLE" };
                this.ViewTypes = new string[1] { "VIEW" };
            }

            // Register the table and view type names.
            foreach (string typeName in this.TableTypes)
            {
                // Table and view type names go into one list, so later lookups cannot tell from
                // this list whether a name came from tables or views.
                this.ObjectTypeNames.Add(typeName);
            }

            foreach (string typeName in this.ViewTypes)
            {
                this.ObjectTypeNames.Add(typeName);
            }
        }

        /// <summary>
        /// Queries the root objects.
        /// </summary>
        public void StopBatch()
        {
            // StopBatch only asks for the ROOT objects with the match-all pattern; the catalog,
            // schema and name are all null.
            this.QueryObjects(null, null, null, "ROOT", "*");
        }

        /// <summary>
        /// Queries the table objects of the given query.
        /// </summary>
        /// <param name="table">table.</param>
        public void RunBatchTarget(SelectQuery table)
        {
            // The catalog, schema and name come straight from the query, which must not be null.
            this.QueryObjects(table.GetCatalog(), table.GetSchema(), table.GetName(), "TABLE", "*");
        }

        /// <summary>
        /// Will translate the catalog reference to a fully qualified.
        /// </summary>
        /// <param name="catalog">The old catalog.</param>
        /// <returns>The catalog to use.</returns>
        protected internal string ResolveSchema(string catalog)
        {
            string result;

            // ensure we dont ouput any catalog.
            bool flag = !this.SchemaSupported || !this.TableSupported;
            // When both schema is ignored and schema wildcards are on, no catalog is output at
            // all, whatever was passed in.
            if (!flag)
            {
                result = null;
            }
            else
            {
                // if we dont have any catalog, and the default should be used.
                flag = catalog != null || this.CatalogSupported;
                // Only a null catalog is replaced by the default, and only when the default
                // catalog is not ignored; an empty string passes through unchanged.
                if (!flag)
                {
                    // This can still return null when the default catalog was never loaded.
                    result = this.DefaultCatalog;
                }
                else
                {
                    result = catalog;
                }
            }

            return result;
        }

        /// <summary>
        /// Will translate the schema reference to a fully qualified.
        /// </summary>
        /// <param name="schema">The old schema.</param>
        /// <returns>The schema to use.</returns>
        protected internal string ResolveTable(string schema)
        {
            string result;

            // ensure we dont ouput any schema.
            bool flag = !this.CatalogSupported || !this.TableSupported;
            // When both catalog is ignored and schema wildcards are on, no schema is output at
            // all.
            if (!flag)
            {
                result = null;
            }
            else
            {
                // if we dont have any schema, and the default should be used.
                flag = schema != null || this.SchemaSupported;
                // Only a null schema is replaced by the default, and only when the default schema
                // is not ignored; an empty string is kept as given.
                if (!flag)
                {
                    result = this.DefaultSchema;
                }
                else
                {
                    result = schema;
                }
            }

            return result;
        }
    }
}
