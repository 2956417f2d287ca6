namespace QueryEngine
{
    /// <summary>
    /// Serves the built-in system tables. The factory is static and shared by every provider
    /// instance in the process; the table objects are cached per provider instance.
    /// </summary>
    internal class MetadataQueryProvider : MetadataProviderBase, IScopeProvider
    {
        //===============================================================================
        //*	Methods
        //===============================================================================

        public MetadataQueryProvider(AdapterOptions b)
            : base(b, null)
        {
            // Any options object other than a connection setting leaves the connection null and
            // the options at their defaults.
            if ((b is IConnectionSettings) is false)
            {
                return;
            }
            // The cast assumes every IConnectionSettings passed in here is a DataConnection. Any
            // other implementation throws InvalidCastException.
            connection = (DataConnection)b;
            ApplySettings(b as IConnectionSettings);
        }

        /// <summary>
        /// Re-reads the settings every time it is called. A non-DataConnection argument keeps the
        /// current connection and just reapplies its settings.
        /// </summary>
        public void SetContext(AdapterOptions b)
        {
            if ((b is DataConnection) is true)
            {
                connection = (DataConnection)b;
            }
            ApplySettings(connection);
        }

        public IMappingSource ResolveLeft(SessionContext b)
        {
            IMappingSource d = new PredicateCollector(b);
            return d;
        }

        public IMappingSource ResolveRight(SessionContext b)
        {
            IMappingSource d = new ValidationState(CacheDecision.Bypass);
            return d;
        }

        public AdapterOptions GetContext()
        {
            AdapterOptions b = this.connection;
            return b;
        }

        public override ColumnMetadata[] QueryColumns(string b, string d, string e)
        {
            // FindTable picks the table by name only. The schema and catalog are used only when
            // the table is first created.
            SystemTableBase f = FindTable(b, d, e, this.options);
            ColumnMetadata[] h = f.GetColumns();
            return h;
        }

        public override DbConnection2 ExecuteMetadataQuery(ConnectionHandle b, DataValueCollection d, int e)
        {
            SessionContext f = b.GetOwner();
            SqlText h = f.GetSession();
            // A query with no column source here is not a SELECT, so it is rejected with a 400
            // error before any table is touched.
            if ((h.Z() == null) is true)
            {
                throw ErrorFactory3.g(400, ErrorFactory.R("Only SELECT queries can be executed on metadata tables.", new object[0]));
            }
            ColumnSource i = h.Z();
            QueryField j = i.bs();
            SynchronizedTable<string, ColumnCollection2> k = new SynchronizedTable<string, ColumnCollection2>();
            // Column metadata is attached only when both a table name and an alias are present.
            // The key is the lower-cased alias.
            if (j is null is false && StringUtil.yv(j.GetColumnName()) is false)
            {
                ColumnMetadata[] l = QueryColumns(j.GetSchemaName(), j.GetTableName(), j.GetColumnName());
                if (StringUtil.yv(i.M()) is false)
                {
                    k.Swap(i.M().ToLower(), new ColumnCollection2(l));
                }
            }
            DbConnection2 r = null;
            // When the flag is set, the result holds only the schema: column metadata and no rows.
            // This skips building rows.
            if (ColumnFlagHelper.TestFlagTwo(e) || j is null)
            {
                ObjectResultSet m = new ObjectResultSet(this.connection, i, new TypedList<ColumnSpec2>());
                m.Bind(k);
                r = m;
            }
            else
            {
                SystemTableBase o = FindTable(j.GetSchemaName(), j.GetTableName(), j.GetColumnName(), this.options);
                TypedList<ColumnSpec2> p = o.BuildRows(this, i, d);
                ObjectResultSet q = new ObjectResultSet(this.connection, i, p);
                q.Bind(k);
                r = q;
            }
            return r;
        }

        public override ConnectionHandle CreateQueryContext(SessionContext b)
        {
            ConnectionHandle d = null;
            // The inner provider gets the first chance to build the context. QueryInfo is the
            // fallback when there is none or it returns null.
            if ((this.G is null is false))
            {
                d = this.G.CreateQueryContext(b);
            }
            if ((d is null is true))
            {
                d = new QueryInfo(this.connection, b);
            }
            return d;
        }

        /// <summary>
        /// A null settings object resets both options to false, so a setting from an earlier
        /// connection never carries over.
        /// </summary>
        private void ApplySettings(IConnectionSettings b)
        {
            if (b is null is false)
            {
                this.options.ReportExceptions = b.Vz("ReportMetadataExceptions", false);
                this.options.UpperCaseIdentifiers = b.Vz("UpperCaseIdentifiers", false);
                return;
            }
            this.options.ReportExceptions = false;
            this.options.UpperCaseIdentifiers = false;
        }

        private static SystemTableFactory GetFactory()
        {
            // Double-checked locking: the unlocked check skips the lock once the factory exists,
            // and the check inside the lock stops two threads from each creating one.
            if (factory is null)
            {
                bool lockObjectTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(MetadataQueryProvider.syncRoot, ref lockObjectTaken);
                    if (factory is null)
                    {
                        factory = new SystemTableFactory();
                    }
                }
                finally
                {
                    if (lockObjectTaken)
                    {
                        System.Threading.Monitor.Exit(MetadataQueryProvider.syncRoot);
                    }
                }
            }
            return factory;
        }

        private SystemTableBase FindTable(string b, string d, string e, MetadataOptions f)
        {
            SystemTableBase h = null;
            // A lock-free fast path. Its result is overwritten by the locked search below, which
            // always runs.
            for (int i = 0; i < tables.CountItems(); i++)
            {
                var j = tables.GetAt(i);
                if (j is null is false && StringUtil.Qn(j.TableName, e) is true)
                {
                    h = j;
                    break;
                }
            }
            bool lockTaken = false;
            try
            {
                // Searching again and adding under the lock makes sure at most one instance of
                // each table name is ever cached.
                System.Threading.Monitor.Enter(tables, ref lockTaken);
                for (int i = 0; i < tables.CountItems(); i++)
                {
                    var j = tables.GetAt(i);
                    if (j is null is false && StringUtil.Qn(j.TableName, e) is true)
                    {
                        h = j;
                        break;
                    }
                }
                if ((h is null is true))
                {
                    // The table keeps this provider's options object and is cached for this
                    // provider only.
                    h = GetFactory().CreateTable(b, d, e, f);
                    tables.Add(h);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(tables);
                }
            }
            return h;
        }

        private static SystemTableFactory factory;

        private DataConnection connection;

        private MetadataOptions options = new MetadataOptions();

        private static object syncRoot = new object();

        private TypedList<SystemTableBase> tables = new TypedList<SystemTableBase>();
    }

    /// <summary>
    /// Maps a system table name to its implementation. The names are compared with StringUtil.Qn,
    /// and each table is set up before it is returned.
    /// </summary>
    internal sealed class SystemTableFactory
    {
        //===============================================================================
        //*	Methods
        //===============================================================================

        public SystemTableBase CreateTable(string b, string c, string d, MetadataOptions e)
        {
            SystemTableBase f;
            if ((StringUtil.Qn("sys_catalogs", d)) is true)
            {
                f = new CatalogsTable();
            }
            else if ((StringUtil.Qn("sys_schemas", d)) is true)
            {
                f = new SchemasTable();
            }
            else if ((StringUtil.Qn("sys_tables", d)) is true)
            {
                f = new TablesTable();
            }
            else if ((StringUtil.Qn("sys_procedures", d)) is true)
            {
                f = new ProceduresTable();
            }
            else if ((StringUtil.Qn("sys_tablecolumns", d)) is true)
            {
                f = new TableColumnsView();
            }
            else if ((StringUtil.Qn("sys_keycolumns", d)) is true)
            {
                f = new KeyColumnsView();
            }
            else if ((StringUtil.Qn("sys_primarykeys", d)) is true)
            {
                f = new PrimaryKeysView();
            }
            else if ((StringUtil.Qn("sys_foreignkeys", d)) is true)
            {
                f = new ForeignKeysView();
            }
            else if ((StringUtil.Qn("sys_procedureparameters", d)) is true)
            {
                f = new ProcedureParametersView();
            }
            else if ((StringUtil.Qn("sys_indexes", d)) is true)
            {
                f = new IndexesView();
            }
            else if ((StringUtil.Qn("sys_connection_properties", d) || StringUtil.Qn("sys_connection_props", d)) is true)
            {
                f = new ConnectionPropsTable();
            }
            else if ((StringUtil.Qn("sys_tableTypes", d)) is true)
            {
                f = new TableTypesTable();
            }
            else if ((StringUtil.Qn("sys_sqlinfo", d)) is true)
            {
                f = new SqlInfoTable();
            }
            else if ((StringUtil.Qn("sys_querystats", d)) is true)
            {
                f = new QueryStatsTable();
            }
            else if ((StringUtil.Qn("sys_syncstatus", d)) is true)
            {
                f = new SyncStatusTable();
            }
            else if ((StringUtil.Qn("sys_identity", d)) is true)
            {
                f = new IdentityTable();
            }
            else if ((StringUtil.Qn("sys_options", d)) is true)
            {
                f = new SysOptionsTable();
            }
            else if ((StringUtil.Qn("sys_information", d)) is true)
            {
                f = new SysInformationTable();
            }
            else if ((StringUtil.Qn("sys_schema_files", d)) is true)
            {
                f = new SysSchemaFilesTable();
            }
            else
            {
                // The last name is checked separately so that any unknown name throws "does not
                // exist".
                if ((StringUtil.Qn("sys_connection_hierarchy", d)) is false)
                {
                    throw new SinkException("", ErrorFactory.R("The table [{0}] does not exist.", new object[] { d }));
                }
                f = new ConnectionHierarchyTable();
            }
            // The options must be set before InitializeColumns, because the column factories read
            // UpperCaseIdentifiers.
            f.SetOptions(e);
            f.InitializeColumns();
            return f;
        }
    }

    /// <summary>
    /// Options shared by reference between the provider and the tables it creates.
    /// </summary>
    internal sealed class MetadataOptions
    {
        //===============================================================================
        //*	Public Fields
        //===============================================================================
        public bool ReportExceptions = false;

        public bool UpperCaseIdentifiers = false;
    }
}
