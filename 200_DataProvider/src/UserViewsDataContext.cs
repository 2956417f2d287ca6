/*
 * Adds user-defined views from a list of UserViewHandler objects to the metadata and statements of
 * the next connection in the chain. The views sit under one catalog, from the
 * CustomizedDefaultCatalogName option or EvdeFen, and one schema, from UserViewsSchemaName or
 * UserViews; catalog and schema entries appear only while some handler is enabled. Metadata
 * queries aimed at that schema are answered from the handlers, merged with Next's answers where
 * the code allows. CreateTable sends view creation, change and removal to every handler and runs
 * some selects again through a DefaultCacheStatement.
 */
namespace DataProvider
{
    internal class UserViewsDataContext : DelegatingConnection
    {
        private IDatabaseEx database;
        private RecordList2<UserViewHandler> handlers;
        private string schemaName;
        /// <summary>
        /// From the NormalizeIdentifiers setting, false by default; when true, GetColumns passes
        /// schema and table names through StringUtil.xM before matching.
        /// </summary>
        private bool normalizeIdentifiers;

        public UserViewsDataContext(IDatabaseEx a, IStatementBuilder d) : base(a, d)
        {
            database = a;
            handlers = new RecordList2<UserViewHandler>();
            normalizeIdentifiers = a.GetBoolSetting(ConnectionOption.NormalizeIdentifiers, false);
        }

        /// <summary>
        /// The handler learns the schema name before it is stored; the first call also caches that
        /// name.
        /// </summary>
        public void AddHandler(UserViewHandler a)
        {
            a.SetSchema(GetSchemaName());
            handlers.Add(a);
        }

        /// <summary>
        /// Next's databases come first; the virtual catalog from GetDatabaseList is appended only
        /// when a.U returns -1 for its name, and there is none when no handler is enabled.
        /// </summary>
        public override ProviderEntry[] GetDatabases()
        {
            ResultSet2 a = null;
            if (Next != null)
            {
                a = new ResultSet2(Next.GetDatabases());
            }
            if (a == null)
            {
                a = new ResultSet2();
            }
            ProviderEntry[] d = GetDatabaseList();
            foreach (ProviderEntry f in d)
            {
                if (a.U(f.GetName()) == -1)
                {
                    a.r(f);
                }
            }
            return a.U();
        }

        /// <summary>
        /// Without Next, only the virtual schema list is returned. With Next, that entry is added
        /// when the catalog is null or StringUtil.tA holds for it and the virtual catalog, and only
        /// if FindCatalogIndex does not already find its name and alias.
        /// </summary>
        public override FieldGroup[] GetSchemas(string a)
        {
            CatalogCollection d = null;
            if (Next != null)
            {
                d = new CatalogCollection(Next.GetSchemas(a));
            }
            if (d == null)
            {
                return GetSchemaList();
            }
            string f = GetCatalogName();
            if (a == null || StringUtil.tA(a, f))
            {
                FieldGroup[] i = GetSchemaList();
                foreach (FieldGroup l in i)
                {
                    if (d.FindCatalogIndex(l.GetName(), l.GetAlias()) == -1)
                    {
                        d.r(l);
                    }
                }
            }
            return d.ToArray();
        }

        public override ConnectionSettings5[] GetColumns(string a, string d, string f, string i)
        {
            string l = GetCatalogName();
            string n = GetSchemaName();
            // Normalized names are kept only when the normalized schema matches the virtual
            // schema, so requests for other schemas keep their original spelling for Next.
            if (normalizeIdentifiers)
            {
                string p = StringUtil.xM(d);
                if (!(a != null && !StringUtil.tA(a, l) || !StringUtil.tA(p, n)))
                {
                    d = p;
                    f = StringUtil.xM(f);
                }
            }
            RecordList2<ConnectionSettings5> q = new RecordList2<ConnectionSettings5>();
            // A request addresses the views when its catalog and schema are each null or match the
            // virtual names under StringUtil.tA.
            if (!(a != null && !StringUtil.tA(a, l) || d != null && !StringUtil.tA(d, n)))
            {
                string s = f;
                // When StringUtil.vO holds for the table name, the columns of every view of every
                // handler are gathered.
                if (StringUtil.vO(s))
                {
                    using (ItemEnumerator<UserViewHandler> e = handlers.CreateEnumerator())
                    {
                        while (e.MoveNext())
                        {
                            UserViewHandler u = e.Current;
                            string[] v = u.GetObjectNames(UserViewHandler.ViewType);
                            foreach (string w in v)
                            {
                                q.AddAll(u.GetViewColumns(l, n, w));
                            }
                        }
                    }
                }
                else
                {
                    ConnectionSettings5[] z = null;
                    // Otherwise the first handler whose view list gives an index for the name
                    // wins, and that handler's own spelling of the name is used for the lookup.
                    using (ItemEnumerator<UserViewHandler> e = handlers.CreateEnumerator())
                    {
                        while (e.MoveNext())
                        {
                            UserViewHandler u = e.Current;
                            string[] v = u.GetObjectNames(UserViewHandler.ViewType);
                            int aa = StringUtil.tJ(v, s);
                            if (aa >= 0)
                            {
                                s = v[aa];
                                z = u.GetViewColumns(l, n, s);
                                break;
                            }
                        }
                    }
                    if (z != null)
                    {
                        // With a schema given, the view columns are the whole answer and Next is
                        // not asked; with a null schema they are merged with Next's columns for
                        // the same arguments, so a handler with view v1 gives v1's columns
                        // followed by Next's.
                        if (d == null)
                        {
                            q.AddAll(z);
                        }
                        else
                        {
                            return z;
                        }
                    }
                }
            }
            // Next is used only when non-null, as in the other overrides.
            if (q.Length() == 0)
            {
                return Next != null ? Next.GetColumns(a, d, f, i) : new ConnectionSettings5[0];
            }
            // Nothing matched among the views only in the branch above; here view columns come
            // first and Next's follow in the merged array.
            ConnectionSettings5[] ab = Next != null ? Next.GetColumns(a, d, f, i) : new ConnectionSettings5[0];
            q.AddAll(ab);
            return q.ToArray();
        }

        /// <summary>
        /// Views are listed only when the type filter is null or StringUtil.tm finds VIEW in it,
        /// and catalog and schema are null or match the virtual names; a non-null table name keeps
        /// just the views that match it.
        /// </summary>
        public override ColumnKey[] GetTables(string a, string d, string f, string[] i)
        {
            TableCatalog l = new TableCatalog();
            string n = GetCatalogName();
            string p = GetSchemaName();
            if (!(i != null && !StringUtil.tm(i, "VIEW")))
            {
                if (!(a != null && !StringUtil.tA(a, n) || d != null && !StringUtil.tA(d, p)))
                {
                    if (handlers != null)
                    {
                        for (int q = 0; q < handlers.Length(); q++)
                        {
                            UserViewHandler s = handlers.GetAt(q);
                            string[] u = s.GetObjectNames(UserViewHandler.ViewType);
                            // When the batch info's Qt() holds, catalog, schema and view names are
                            // each passed through StringUtil.vM before the ColumnKey is built.
                            bool v = database.GetBatchInfo().Qt();
                            string x = n;
                            string y = p;
                            if (v)
                            {
                                x = StringUtil.vM(n);
                                y = StringUtil.vM(p);
                            }
                            foreach (string w in u)
                            {
                                if (!(f != null && !StringUtil.tA(f, w)))
                                {
                                    string z = w;
                                    if (v)
                                    {
                                        z = StringUtil.vM(z);
                                    }
                                    l.r(new ColumnKey(x, y, z, "VIEW", null, null, false, null));
                                }
                            }
                        }
                    }
                }
            }
            // Next is skipped only when both catalog and schema match the virtual ones, so a
            // request for exactly the view schema returns views alone.
            if (!(StringUtil.tA(a, n) && StringUtil.tA(d, p)))
            {
                if (Next != null)
                {
                    l.T(Next.GetTables(a, d, f, i));
                }
            }
            return l.ToArray();
        }

        /// <summary>
        /// The virtual schema holds no sequences: a request naming both virtual catalog and schema,
        /// or any request without Next, gets an empty array. GetTriggers follows the same rule.
        /// </summary>
        public override SchemaEntry[] GetSequences(string a, string d, string f)
        {
            if (Next != null)
            {
                string i = GetCatalogName();
                string l = GetSchemaName();
                if (!(StringUtil.tA(a, i) && StringUtil.tA(d, l)))
                {
                    return Next.GetSequences(a, d, f);
                }
            }
            return new SchemaEntry[0];
        }

        public override SchemaEntry[] GetTriggers(string a, string d, string f)
        {
            if (Next != null)
            {
                string i = GetCatalogName();
                string l = GetSchemaName();
                if (!(StringUtil.tA(a, i) && StringUtil.tA(d, l)))
                {
                    return Next.GetTriggers(a, d, f);
                }
            }
            return new SchemaEntry[0];
        }

        /// <summary>
        /// Checks the parsed statement in the order select, AsOrderBy, AsFunction, AsWindow;
        /// anything not handled here, including a select for which NestedViewChecker.CheckQuery is
        /// false, goes to the base class.
        /// </summary>
        public override ResultSet CreateTable(EvdeFenStatement a, TypedValueList d, int f)
        {
            NamedItem i = a.GetOptions();
            ParsedStatement l = i.GetTarget();
            if (l.AsSelect() != null)
            {
                bool n = new NestedViewChecker(false, false).CheckQuery(handlers, i.GetTarget());
                if (n)
                {
                    // The select is passed through the owner connection's IdentifierFormatter.Ak,
                    // parsed again with ParseSingle and run in a DefaultCacheStatement attached to
                    // that connection, with RefreshSchema called before Execute receives the
                    // original values.
                    DefaultCacheStatement p = new DefaultCacheStatement();
                    p.Attach(database.GetOwnerConnection());
                    IdentifierFormatter q = IdentifierFormatter.l(database.GetOwnerConnection().ua());
                    p.SetQuery(ParsedStatement.ParseSingle(q.Ak(l.AsSelect())));
                    p.SetOptions(1);
                    p.RefreshSchema();
                    return p.Execute(d);
                }
            }
            else if (l.AsOrderBy() != null)
            {
                AlterDefinition s = l.AsOrderBy();
                if (s.tb())
                {
                    // A creation with a column list is refused with an exception before any
                    // handler is called.
                    if (s.Ga() != null && s.Ga().E() > 0)
                    {
                        throw ErrorFactory5.d("CustomizedSchemaDataContext", "The user defined view does not support create view with columns.");
                    }
                    // Every handler receives CreateView, not only the first; the statement then
                    // ends with the same QueryBuilder result as alter and drop.
                    using (ItemEnumerator<UserViewHandler> e = handlers.CreateEnumerator())
                    {
                        while (e.MoveNext())
                        {
                            UserViewHandler u = e.Current;
                            QualifiedName v = s.GX();
                            u.CreateView(v.GetName(), s.tu());
                        }
                    }
                    return new QueryBuilder(database, null).q(0).U();
                }
            }
            else if (l.AsFunction() != null)
            {
                AlterViewSpec w = l.AsFunction();
                // Same flow as creation: a column list is refused, then every handler gets
                // AlterView with the name and Gk().
                if (w.GJ())
                {
                    if (w.Ga() != null && w.Ga().E() > 0)
                    {
                        throw ErrorFactory5.d("CustomizedSchemaDataContext", "The user defined view does not support alter view with columns.");
                    }
                    using (ItemEnumerator<UserViewHandler> e = handlers.CreateEnumerator())
                    {
                        while (e.MoveNext())
                        {
                            UserViewHandler u = e.Current;
                            QualifiedName v = w.GX();
                            u.AlterView(v.GetName(), w.Gk());
                        }
                    }
                    return new QueryBuilder(database, null).q(0).U();
                }
            }
            else if (l.AsWindow() != null)
            {
                TableRequest z = l.AsWindow();
                // Only a drop whose T() matches LOCAL VIEW under StringUtil.tA is handled here; a
                // column list is refused as above and every handler gets DropView.
                if (StringUtil.tA(z.T(), "LOCAL VIEW"))
                {
                    if (z.Ga() != null && z.Ga().E() > 0)
                    {
                        throw ErrorFactory5.d("CustomizedSchemaDataContext", "The user defined view does not support drop view with columns.");
                    }
                    using (ItemEnumerator<UserViewHandler> e = handlers.CreateEnumerator())
                    {
                        while (e.MoveNext())
                        {
                            UserViewHandler u = e.Current;
                            QualifiedName v = z.GX();
                            u.DropView(v.GetName());
                        }
                    }
                    return new QueryBuilder(database, null).q(0).U();
                }
            }
            return base.CreateTable(a, d, f);
        }

        /// <summary>
        /// One entry carrying the catalog name when any handler is enabled, otherwise none.
        /// </summary>
        public ProviderEntry[] GetDatabaseList()
        {
            if (HasAnyHandler())
            {
                ProviderEntry[] f = new ProviderEntry[1];
                f[0] = new ProviderEntry(GetCatalogName(), null);
                return f;
            }
            return new ProviderEntry[0];
        }

        public FieldGroup[] GetSchemaList()
        {
            if (HasAnyHandler())
            {
                FieldGroup[] f = new FieldGroup[1];
                f[0] = new FieldGroup(GetCatalogName(), GetSchemaName(), null);
                return f;
            }
            return new FieldGroup[0];
        }

        /// <summary>
        /// Stops at the first enabled handler; an empty handler list gives false, which hides the
        /// virtual catalog and schema.
        /// </summary>
        public bool HasAnyHandler()
        {
            using (ItemEnumerator<UserViewHandler> f = handlers.CreateEnumerator())
            {
                while (f.MoveNext())
                {
                    UserViewHandler a = f.Current;
                    if (a.IsEnabled())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Cached in schemaName after the first lookup; the UserViewsSchemaName option is consulted
        /// again only while StringUtil.vO holds for the cached value, with UserViews as the
        /// fallback.
        /// </summary>
        private string GetSchemaName()
        {
            if (StringUtil.vO(schemaName))
            {
                schemaName = database.GetConnectionOption("UserViewsSchemaName");
                if (StringUtil.vO(schemaName))
                {
                    schemaName = "UserViews";
                }
            }
            return schemaName;
        }

        /// <summary>
        /// Unlike the schema name, the catalog option is read on every call, with EvdeFen used when
        /// StringUtil.vO holds for it.
        /// </summary>
        private string GetCatalogName()
        {
            string a = database.GetConnectionOption("CustomizedDefaultCatalogName");
            return StringUtil.vO(a) ? "EvdeFen" : a;
        }
    }
}
