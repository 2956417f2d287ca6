/*
 * Merges user-defined views from a list of SchemaViewProvider objects into the metadata and
 * statements handled by azs. GetTables, GetColumns, GetTableList and GetProcedures add a view
 * catalog and schema, named by GetCatalog and GetSchema, to whatever azs returns, and add an entry
 * only when the list does not already hold it. ExecuteStatement sends a SELECT that touches a view
 * through ViewQueryRewriter, which swaps view names for nested queries. It passes local CREATE,
 * ALTER and DROP view statements to every provider, and anything else goes to the base class.
 * Providers must be registered with AddProvider before these calls can see them.
 */
namespace DataProviderSettings
{
    class UserViewSchema : MetadataContextBase
    {
        /// <summary>
        /// Session used for settings lookups, for database info and as the connection that runs
        /// rewritten view queries.
        /// </summary>
        private ISession mContext;
        /// <summary>
        /// Providers in AddProvider order; every view lookup, rewrite and DDL step walks them in
        /// this order.
        /// </summary>
        private RowList<SchemaViewProvider> mProviders;
        /// <summary>
        /// Lazily filled by GetSchema and then reused.
        /// </summary>
        private string mViewSchema;

        public UserViewSchema(ISession properties, ProviderContext connection) : base(properties, connection)
        {
            mContext = properties;
            mProviders = new RowList<SchemaViewProvider>();
        }

        public void AddProvider(SchemaViewProvider provider)
        {
            mProviders.Add(provider);
        }

        /// <summary>
        /// Starts from the azs tables, or from an empty list, and appends the view catalog from
        /// GetViewTables only when the y lookup on its M() value returns -1, so the catalog is not
        /// listed twice.
        /// </summary>
        public override CatalogInfo[] GetTables()
        {
            CatalogList flatCatalogs = null;
            // azs is used here only when non-null, as in the other methods.
            if (azs != null)
            {
                flatCatalogs = new CatalogList(azs.GetTables());
            }

            if (flatCatalogs == null)
            {
                flatCatalogs = new CatalogList();
            }

            CatalogInfo[] viewDefCatalogs = GetViewTables();
            for (int i = 0; i < viewDefCatalogs.Length; i++)
            {
                CatalogInfo viewDefCatalog = viewDefCatalogs[i];
                if (flatCatalogs.y(viewDefCatalog.M()) == -1)
                {
                    flatCatalogs.h(viewDefCatalog);
                }
            }

            CatalogInfo[] catalogs = flatCatalogs.J();
            return catalogs;
        }

        /// <summary>
        /// Without azs only the view schema entries are returned. With azs, view schemas are merged
        /// in only when the requested catalog is null or passes nF against the view catalog, and
        /// only if S finds no entry with the same p() and R() pair.
        /// </summary>
        public override SchemaInfo2[] GetColumns(string catalog)
        {
            SchemaList flatSchemas = null;
            if (azs != null)
            {
                flatSchemas = new SchemaList(azs.GetColumns(catalog));
            }

            if (flatSchemas == null)
            {
                return GetViewColumns();
            }

            string defCatalog = GetCatalog();
            if (catalog == null || KeywordHelper.nF(catalog, defCatalog))
            {
                SchemaInfo2[] viewDefSchemas = GetViewColumns();
                for (int i = 0; i < viewDefSchemas.Length; i++)
                {
                    SchemaInfo2 viewDefSchema = viewDefSchemas[i];
                    if (flatSchemas.S(viewDefSchema.p(), viewDefSchema.R()) == -1)
                    {
                        flatSchemas.h(viewDefSchema);
                    }
                }
            }

            SchemaInfo2[] schemas = flatSchemas.S();
            return schemas;
        }

        /// <summary>
        /// For a non-empty table in the view catalog and schema (or with those left null), asks the
        /// providers in order for a view name matched by na. The first match decides, and its
        /// column list is returned. Otherwise, or when that provider returns null, the call goes to
        /// azs, or yields an empty array without azs.
        /// </summary>
        public override ColumnInfo[] GetProcedures(string catalog, string schema, string table)
        {
            string defCatalog = GetCatalog();
            string defSchema = GetSchema();

            if ((catalog == null || KeywordHelper.nF(catalog, defCatalog)) && (schema == null || KeywordHelper.nF(schema, defSchema)) && !KeywordHelper.Qk(table))
            {
                string currentTable = table;
                ColumnInfo[] viewDefPrimaryKeys = null;
                using (ColumnEnumerator<SchemaViewProvider> providers = mProviders.k())
                {
                    while (providers.MoveNext())
                    {
                        SchemaViewProvider provider = providers.Current;
                        string[] viewNames = provider.GetNamesOfKind(SchemaViewProvider.ViewsKind);
                        int index = KeywordHelper.na(viewNames, currentTable);
                        if (index >= 0)
                        {
                            // Switches to the name as the provider stores it, so GetColumnsFor
                            // gets the stored spelling rather than the caller's.
                            currentTable = viewNames[index];
                            viewDefPrimaryKeys = provider.GetColumnsFor(defCatalog, defSchema, currentTable);
                            // Stops at the first provider that knows the name, even if that
                            // provider then returns null columns.
                            break;
                        }
                    }
                }
                if (viewDefPrimaryKeys != null)
                {
                    return viewDefPrimaryKeys;
                }
            }
            ColumnInfo[] primaryKeys = azs != null ? azs.GetProcedures(catalog, schema, table) : new ColumnInfo[0];
            return primaryKeys;
        }

        /// <summary>
        /// Adds one VIEW row per matching view name from every provider when types is null or ny
        /// accepts "VIEW", and the catalog and schema filters are null or pass nF against the view
        /// catalog and schema. It then appends the azs tables only when catalog and schemaPattern
        /// do not both pass nF against the view catalog and schema.
        /// </summary>
        public override TableInfo[] GetTableList(string catalog, string schemaPattern, string tableNamePattern, string[] types)
        {
            TableList tables = new TableList();
            string defCatalog = GetCatalog();
            string defSchema = GetSchema();
            if (types == null || KeywordHelper.ny(types, "VIEW"))
            {
                if ((catalog == null || KeywordHelper.nF(catalog, defCatalog)) && (schemaPattern == null || KeywordHelper.nF(schemaPattern, defSchema)))
                {
                    if (mProviders != null)
                    {
                        for (int i = 0; i < mProviders.sB(); i++)
                        {
                            SchemaViewProvider provider = mProviders.Nx(i);
                            string[] viewDefSchemas = provider.GetNamesOfKind(SchemaViewProvider.ViewsKind);
                            // Read once per provider; when q() returns true, the catalog, schema
                            // and each reported view name go through Qj.
                            bool upperCase = mContext.CreateDatabaseInfo().q();
                            if (upperCase)
                            {
                                // These reassignments also change the values compared in the later
                                // azs check, which therefore uses the Qj form.
                                defCatalog = KeywordHelper.Qj(defCatalog);
                                defSchema = KeywordHelper.Qj(defSchema);
                            }
                            foreach (string viewDefSchema in viewDefSchemas)
                            {
                                // A null pattern keeps every view; otherwise each name is tested
                                // with nF against the pattern.
                                if (tableNamePattern == null || KeywordHelper.nF(tableNamePattern, viewDefSchema))
                                {
                                    string currentName = viewDefSchema;
                                    if (upperCase)
                                    {
                                        currentName = KeywordHelper.Qj(currentName);
                                    }
                                    tables.h(new TableInfo(defCatalog, defSchema, currentName, "VIEW", null, null, false, null));
                                }
                            }
                        }
                    }
                }
            }

            if (!(KeywordHelper.nF(catalog, defCatalog) && KeywordHelper.nF(schemaPattern, defSchema))
                && azs != null)
            {
                tables.b(azs.GetTableList(catalog, schemaPattern, tableNamePattern, types));
            }

            TableInfo[] tablesArr = tables.S();
            return tablesArr;
        }

        /// <summary>
        /// Dispatches on the parsed statement kind. A SELECT is run here only when
        /// ViewQueryRewriter finds a view reference, and it runs through a CachingQueryBuilder
        /// attached to the session. A create or alter with M() or L() set, and a drop whose d()
        /// passes nF for "LOCAL VIEW", go to every provider and return a result built with J(0).
        /// </summary>
        public override IRowSet ExecuteStatement(IDocumentContext command, ColumnBinder parameters, int maxRows)
        {
            CommandRequest parsed = command.GetQuery();
            ParsedStatement query = parsed.L();
            if (query.AsSelectModel() != null)
            {
                bool matchesViews = new ViewQueryRewriter().MatchesViews(mProviders, parsed.L());
                if (matchesViews)
                {
                    CachingQueryBuilder builder = new CachingQueryBuilder();
                    builder.Attach(mContext.GetSelf());
                    builder.SetQuery(parsed.L());
                    builder.SetParameterMode(1);
                    builder.ResolveSchemaInfo();
                    return builder.Execute(parameters);
                }
            }
            else if (query.AsInsertModel() != null)
            {
                RequestBuilder createView = query.AsInsertModel();
                if (createView.M())
                {
                    // A create with a column list is refused before any provider is touched, so no
                    // provider sees a partial definition.
                    if (createView.se() != null && createView.se().W() > 0)
                    {
                        throw ErrorFactory.h("CustomizedSchemaDataContext", "The user defined view does not support create view with columns.", new object[0]);
                    }
                    // Each provider receives the create; a CachedViewSchema provider checks the
                    // name and rewrites its definition file.
                    using (ColumnEnumerator<SchemaViewProvider> providers = mProviders.k())
                    {
                        while (providers.MoveNext())
                        {
                            SchemaViewProvider provider = providers.Current;
                            ClientInfo viewName = createView.sK();
                            provider.CreateView(viewName.v(), createView.u());
                        }
                    }
                    // Returns here rather than delegating, so the base class never sees local view
                    // DDL.
                    return new ResultBuilder(mContext, null).J(0).O();
                }
            }
            else if (query.AsShowModel() != null)
            {
                AlterViewStatement alterView = query.AsShowModel();
                if (alterView.L())
                {
                    if (alterView.se() != null && alterView.se().W() > 0)
                    {
                        throw ErrorFactory.h("CustomizedSchemaDataContext", "The user defined view does not support alter view with columns.", new object[0]);
                    }
                    using (ColumnEnumerator<SchemaViewProvider> providers = mProviders.k())
                    {
                        while (providers.MoveNext())
                        {
                            SchemaViewProvider provider = providers.Current;
                            ClientInfo viewName = alterView.sK();
                            provider.AlterView(viewName.v(), alterView.y());
                        }
                    }
                    return new ResultBuilder(mContext, null).J(0).O();
                }
            }
            else if (query.AsMergeAction() != null)
            {
                ClearStatement dropView = query.AsMergeAction();
                // Only drops whose d() text passes nF against "LOCAL VIEW" are handled here; other
                // drops reach the base class.
                if (KeywordHelper.nF(dropView.d(), "LOCAL VIEW"))
                {
                    if (dropView.se() != null && dropView.se().W() > 0)
                    {
                        throw ErrorFactory.h("CustomizedSchemaDataContext", "The user defined view does not support drop view with columns.", new object[0]);
                    }
                    using (ColumnEnumerator<SchemaViewProvider> providers = mProviders.k())
                    {
                        while (providers.MoveNext())
                        {
                            SchemaViewProvider provider = providers.Current;
                            ClientInfo viewName = dropView.sK();
                            provider.DropView(viewName.v());
                        }
                    }
                    return new ResultBuilder(mContext, null).J(0).O();
                }
            }
            // Reached by a SELECT without views, by non-local DDL and by every other statement
            // kind.
            return base.ExecuteStatement(command, parameters, maxRows);
        }

        /// <summary>
        /// One catalog entry named by GetCatalog when any provider is user-defined, otherwise an
        /// empty array; GetTables merges the result.
        /// </summary>
        public CatalogInfo[] GetViewTables()
        {
            return HasUserViews() ? new CatalogInfo[] { new CatalogInfo(GetCatalog(), null) } : new CatalogInfo[0];
        }

        /// <summary>
        /// One (view catalog, view schema) entry or none, decided by the same HasUserViews test.
        /// </summary>
        public SchemaInfo2[] GetViewColumns()
        {
            return HasUserViews() ? new SchemaInfo2[] { new SchemaInfo2(GetCatalog(), GetSchema(), null) } : new SchemaInfo2[0];
        }

        /// <summary>
        /// True as soon as one provider's IsUserDefined returns true; false when no providers are
        /// registered.
        /// </summary>
        public bool HasUserViews()
        {
            using (ColumnEnumerator<SchemaViewProvider> providers = mProviders.k())
            {
                while (providers.MoveNext())
                {
                    if (providers.Current.IsUserDefined())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads UserViewsSchemaName and falls back to "UserViews" when Qk rejects it. The setting
        /// is read again only while the cached value still fails the Qk check, so later changes to
        /// the setting are not seen.
        /// </summary>
        private string GetSchema()
        {
            if (KeywordHelper.Qk(mViewSchema))
            {
                mViewSchema = mContext.GetStringSetting("UserViewsSchemaName");
                if (KeywordHelper.Qk(mViewSchema))
                {
                    mViewSchema = "UserViews";
                }
            }
            return mViewSchema;
        }

        /// <summary>
        /// The setting name comes from the CATALOG option; when the setting is null the catalog is
        /// "EvdeFen".
        /// </summary>
        private string GetCatalog()
        {
            string catalog;
            string catalogType = mContext.GetStringOptionOrDefault(CacheFeature.CATALOG, null);
            if (KeywordHelper.Qk(catalogType))
            {
                // Used when the CATALOG option is absent or Qk rejects it; the catalog is not
                // cached and is looked up again on every call.
                catalog = mContext.GetStringSetting("catalog");
            }
            else
            {
                catalog = mContext.GetStringSetting(catalogType);
            }
            if (catalog == null)
            {
                catalog = "EvdeFen";
            }
            return catalog;
        }

        /// <summary>
        /// Runs a parsed statement through the FilterRewriterBase hooks and replaces table
        /// references that name a provider view. MatchesViews must set mProviders before the hooks
        /// run, and it returns whatever v reports for the statement.
        /// </summary>
        internal sealed class ViewQueryRewriter : FilterRewriterBase
        {
            private RowList<SchemaViewProvider> mProviders;

            public bool MatchesViews(RowList<SchemaViewProvider> providers, ParsedStatement query)
            {
                mProviders = providers;
                bool matched = v(query);
                return matched;
            }

            /// <summary>
            /// Passes the reference through every provider in order, and each provider sees the
            /// previous result. References for which both i() and c() hold are left to the base
            /// rewrite.
            /// </summary>
            protected override ClientInfo RewriteSelect(ClientInfo table)
            {
                if (table.i() && table.c())
                {
                    return base.RewriteSelect(table);
                }

                ClientInfo result = table;
                using (ColumnEnumerator<SchemaViewProvider> providers = mProviders.k())
                {
                    while (providers.MoveNext())
                    {
                        result = providers.Current.ApplyToQuery(result);
                    }
                }
                return result;
            }

            /// <summary>
            /// For a column node with no HC() value and a table reference, applies the providers to
            /// that reference. If the result is a different object, the node is rebuilt around it,
            /// and wildcard nodes stay wildcards. Otherwise the base rewrite handles the node.
            /// </summary>
            protected override CommandNode RewriteQuery(CommandNode node)
            {
                ColumnNode column = node as ColumnNode;
                if (column != null && node.HC() == null)
                {
                    ClientInfo table = column.sK();
                    if (table != null)
                    {
                        ClientInfo original = table;
                        using (ColumnEnumerator<SchemaViewProvider> providers = mProviders.k())
                        {
                            while (providers.MoveNext())
                            {
                                table = providers.Current.ApplyToQuery(table);
                            }
                        }
                        // Reference comparison is used because CachedViewSchema.ApplyToQuery
                        // returns the same instance for a name that is not a view, so a different
                        // instance means a view was substituted.
                        if (!ReferenceEquals(original, table))
                        {
                            if (node is WildcardColumnNode)
                            {
                                return new WildcardColumnNode(table);
                            }
                            return new ColumnNode(table, node.L(), node.y(), node.HI(), node.Hg());
                        }
                    }
                }
                return base.RewriteQuery(node);
            }
        }
    }
}
