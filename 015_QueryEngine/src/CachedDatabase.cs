/*
 * Presents views from registered providers alongside the metadata and queries of an inner source.
 * Column and key lookups consult each ViewProvider in the order added, and also fall back to, or
 * add, Inner's results. Queries pass through the nested ViewRewriter, which hands every table
 * clause to all providers in turn. Only when the rewriter reports a change does the query run here
 * as a new command; otherwise the base class handles it.
 */
namespace QueryEngine {
    using System.Collections.Generic;
    using System;

    internal class CachedDatabase : MetadataProviderBase {

        private ConnectionBase connection;
        /// <summary>
        /// Order matters: for column lookups the first provider listing a name wins, and during
        /// rewriting each provider sees the previous one's output.
        /// </summary>
        private ObjectList<ViewProvider> viewProviders;

        public CachedDatabase(ConnectionBase connectionBase, ITransaction transaction) : base(connectionBase, transaction) {
            connection = connectionBase;
            viewProviders = new ObjectList<ViewProvider>();
        }

        public void AddViewProvider(ViewProvider provider) {
            viewProviders.Add(provider);
        }

        public override ColumnDefinition[] GetColumnList(string catalog, string schema, string table) {
            string connectionName = connection.GetConnectionName();
            string databaseName = connection.GetDatabaseName();
            // && binds tighter than ||, so views are searched only when the table is non-empty and
            // any given catalog and schema match the connection and database names without case; a
            // null catalog or schema always matches. Example: catalog null, schema equal to the
            // database name and table "sales" searches the providers.
            bool skip = catalog != null && !StringHelper.EqualsIgnoreCase(catalog, connectionName) || schema != null && !StringHelper.EqualsIgnoreCase(schema, databaseName) || StringHelper.IsNullOrEmpty(table);
            if (!skip) {

                string viewName = table;
                ColumnDefinition[] columns = null;
                ItemEnumerator<ViewProvider> enumerator = viewProviders.Enumerate();
                try {
                    while (enumerator.MoveNext()) {
                        var provider = enumerator.Current;
                        string[] names = provider.GetNames(ViewProvider.ViewsKind);
                        int index = StringHelper.IndexOfIgnoreCase(names, viewName);
                        skip = index < 0;
                        if (!skip) {
                            // The name takes the provider's own casing, which is then written into
                            // the columns.
                            viewName = names[index];
                            columns = provider.GetColumns(viewName);
                            break;
                        }
                    }
                    // No match, or a matching view with null columns, falls through to Inner.
                    skip = columns == null;
                    if (!skip) {
                        int k = 0;
                        while (k < columns.Length) {
                            ColumnDefinition column = columns[k];
                            // Each definition is replaced by a copy that carries the connection
                            // name, database name and view name. The copies go back into the
                            // provider's array, which for CacheEntryLoader is its cached array.
                            columns[k] = ColumnDefinition.CopyWith(column, column.e(), connectionName, databaseName, viewName, viewName, column.Pc(), column.Pc(), column.G(), column.n(), column.y(), column.S(), column.W(), column.F(), column.k(), column.L(), column.M(), column.q(), column.ce(), column.co(), column.ca(), column.cd());
                            k++;
                        }
                        ColumnDefinition[] result = columns;
                        return result;
                    }
                } finally {
                    skip = enumerator == null;
                    if (!skip) {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            return Inner.GetColumnList(catalog, schema, table);
        }

        /// <summary>
        /// Every view of every provider becomes a "VIEW" record, filtered only by table name
        /// (without case; null means all). Catalog and schema reach Inner but are not applied to
        /// views, and the view records come before Inner's.
        /// </summary>
        public override MetadataRecord[] GetKeyList(string catalog, string schema, string table) {
            MetadataRecordSet records = new MetadataRecordSet();
            string connectionName = connection.GetConnectionName();
            string databaseName = connection.GetDatabaseName();
            bool skip = viewProviders == null;
            if (!skip) {
                int k = 0;
                while (k < viewProviders.Size()) {
                    ViewProvider provider = viewProviders.Get(k);
                    string[] names = provider.GetNames(ViewProvider.ViewsKind);
                    string[] viewNames = names;
                    int index = 0;
                    while (index < viewNames.Length) {
                        string viewName = viewNames[index];
                        skip = table != null && !StringHelper.EqualsIgnoreCase(table, viewName);
                        if (!skip) {
                            records.Add(new MetadataRecord(connectionName, databaseName, viewName, "VIEW", null, null, false, null));
                        }
                        index++;
                    }
                    k++;
                }
            }
            skip = Inner == null;
            if (!skip) {
                records.AddRange(Inner.GetKeyList(catalog, schema, table));
            }
            MetadataRecord[] result = records.ToArray();
            return result;
        }

        public override IResultSet CreateCommandWith(DbCommandRequest request, ParameterList parameters, int flags) {
            // When the rewriter reports a change, the request's query is executed here directly
            // instead of going through the base class.
            bool rewritten = new ViewRewriter().Apply(viewProviders, request.GetQuery());
            if (rewritten) {
                QueryCommand command = new QueryCommand();
                command.SetConnection(connection);
                command.SetQuery(request.GetQuery());
                command.G(1);
                command.cg();
                // A rewritten query runs with the caller's parameters; the flags are not
                // passed on.
                IResultSet result = command.Execute(parameters);
                return result;
            }
            return base.CreateCommandWith(request, parameters, flags);
        }

        /// <summary>
        /// Walks a query's clauses and nodes and lets the providers replace clauses that name
        /// views.
        /// </summary>
        internal sealed class ViewRewriter : QueryRewriter {
            private ObjectList<ViewProvider> providers;

            /// <summary>
            /// The provider list is stored for the Visit overrides before Rewrite walks the query;
            /// the returned flag is Rewrite's result.
            /// </summary>
            public bool Apply(ObjectList<ViewProvider> viewList, ColumnCheck query) {
                providers = viewList;
                bool changed = this.Rewrite(query);
                return changed;
            }


            protected override IQueryClause Visit(IQueryClause table) {
                IQueryClause current;
                // Clauses where both Ow() and z() are true go to the base visit. All others pass
                // through every provider and are returned without the base visit.
                bool skip = table.Ow() && table.z();
                if (!skip) {
                    current = table;
                    ItemEnumerator<ViewProvider> enumerator = providers.Enumerate();
                    try {
                        while (enumerator.MoveNext()) {
                            var provider = enumerator.Current;
                            current = provider.RewriteTable(current);
                        }
                    } finally {
                        skip = enumerator == null;
                        if (!skip) {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                    IQueryClause result = current;
                    return result;
                }
                return base.Visit(table);
            }

            protected override INode Visit(INode node) {
                // Only a ColumnExpr whose vl() is null, and for which NameCatalog.vK() gives a
                // clause, is handled here; any other node goes to the base visit.
                bool skip = !(node is ColumnExpr) || node.vl() != null;
                if (!skip) {
                    IQueryClause table = NameCatalog.vK();
                    skip = table == null;
                    if (!skip) {
                        // A NameAdapter is rebuilt around the clause as found, without passing
                        // through the providers.
                        skip = !(node is NameAdapter);
                        if (!skip) {
                            INode result = new NameAdapter(table);
                            return result;
                        }
                        IQueryClause original = table;
                        ItemEnumerator<ViewProvider> enumerator = providers.Enumerate();
                        try {
                            while (enumerator.MoveNext()) {
                                var provider = enumerator.Current;
                                table = provider.RewriteTable(table);
                            }
                        } finally {
                            skip = enumerator == null;
                            if (!skip) {
                                ((IDisposable)enumerator).Dispose();
                            }
                        }
                        // Providers return the same object when they change nothing, so reference
                        // equality shows whether a view was substituted. Only then is the column
                        // rebuilt on the new clause, keeping its other parts.
                        skip = (object)original == (object)table;
                        if (!skip) {
                            INode result = new ColumnExpr(table, node.C(), node.S(), node.vT(), node.vZ());
                            return result;
                        }
                    }
                }
                return base.Visit(node);
            }
        }
    }
}
