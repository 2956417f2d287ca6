/*
 * Replaces references to CTE names with the CTE's query. Definitions are collected, keyed by
 * lower-cased name, from each DerivedTable or CompoundSource as it is visited. Later table
 * references with a matching name are rebound to an expanded copy of the definition's query.
 * Expansions are cached per name in expandedQueries, and referenceCounts tracks names under
 * expansion so that a self-reference is detected rather than expanded again.
 */
using System;

namespace DataProvider
{
    sealed class CteReferenceResolver :
        QueryRewriterBase
    {
        private ConnectionProperties<String, IndexDefinition> definitions = null;
        private ConnectionProperties<String, SelectStatement> expandedQueries = new ConnectionProperties<String, SelectStatement>();

        /// <summary>
        /// A node carrying a definition list registers it and then passes null to node.Y before its
        /// contents are visited; the result is true when the base visit reports true or a list was
        /// registered.
        /// </summary>
        protected override bool VisitNodeCore(ColumnSchemaRow node)
        {
            if (node is DerivedTable || node is CompoundSource)
            {
                ItemList2<IndexDefinition> list = node.E();
                bool registered = false;
                if (null != list)
                {
                    this.RegisterDefinitions(list);
                    node.Y(null);
                    registered = true;
                }
                return base.VisitNodeCore(node) ? true : registered;
            }
            return false;
        }

        /// <summary>
        /// Take a CTE named t whose UNION body selects from t. The outer reference records 0 for
        /// "t" and expands the body; the inner reference finds "t" already recorded, stores 1 and
        /// is left unbound. Back outside, recursive is true, F is called on the key, and the
        /// CompoundSource body is wrapped in an AliasedSource named t and marked recursive before
        /// it is cached and bound.
        /// </summary>
        protected override QualifiedName RewriteTableExpression(QualifiedName table)
        {
            table = base.RewriteTableExpression(table);
            IndexDefinition definition = this.FindDefinition(table.GetName());
            if (null != definition)
            {
                String key = table.GetName().ToLower();
                if (!referenceCounts.ContainsKey(key))
                {
                    SelectStatement query = this.expandedQueries.j(key);
                    if (null == query)
                    {
                        referenceCounts.I(key, 0);
                        query = this.ExpandQuery(definition.GetDataType());
                        bool recursive = referenceCounts.j(key) > 0; // 自分自身の再帰呼び出しが存在したかどうか
                        referenceCounts.F(key);
                        if (query is CompoundSource)
                        {
                            query = new AliasedSource((CompoundSource)query, definition.GetName(), recursive);
                        }
                        this.expandedQueries.I(key, query);
                    }
                    table = this.RebindTable(table, definition.GetName(), query);
                }
                else
                {
                    referenceCounts.I(key, 1);
                }
            }
            return table;
        }

        protected override SqlNode RewriteSelectItem(SqlNode item)
        {
            // Only qualified items are handled: those whose Gk() result is non-null and has a
            // non-empty alias naming a known CTE. Wildcards and columns are rebuilt around a table
            // bound to the definition's own query, not the cached expansion, while other kinds go
            // to the base rewrite.
            if (null == item.Gk())
            {
                return item;
            }
            String alias = item.Gk().GetAlias();
            if (StringHelper2.IsNullOrEmpty(alias))
            {
                return item;
            }
            IndexDefinition definition = this.FindDefinition(alias);
            if (null == definition)
            {
                return item;
            }
            if (item is WildcardSource)
            {
                QualifiedName table = this.RewriteTableExpression(item.Gk());
                item = new WildcardSource(this.BindToDefinition(table, definition));
            }
            else
            {
                if (item is ColumnExpression)
                {
                    QualifiedName table = this.RewriteTableExpression(item.Gk());
                    item = new ColumnExpression(this.BindToDefinition(table, definition), item.q(), item.l(), item.GL(), item.m());
                }
                else
                {
                    item = base.RewriteSelectItem(item);
                }
            }
            return item;
        }

        /// <summary>
        /// Expands with this same resolver, so nested CTE lists, the cache and referenceCounts are
        /// shared with the outer visit.
        /// </summary>
        private SelectStatement ExpandQuery(SelectStatement query)
        {
            ParsedStatement statement = new ParsedStatement((ColumnSchemaRow)query.Gh());
            VisitNode(statement);
            SelectStatement result = statement.AsSelect();
            return result;
        }

        /// <summary>
        /// Names are lower-cased so that lookups in FindDefinition match regardless of case.
        /// </summary>
        private void RegisterDefinitions(ItemList2<IndexDefinition> list)
        {
            if (null == this.definitions)
            {
                this.definitions = new ConnectionProperties<string, IndexDefinition>();
            }
            ItemListEnumerator<IndexDefinition> enumerator = list.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    IndexDefinition definition = enumerator.Current;
                    String key = definition.GetName().ToLower();
                    this.definitions.I(key, definition);
                }
            }
            finally
            {
                if (null != enumerator)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }

        private IndexDefinition FindDefinition(String name)
        {
            IndexDefinition definition = this.definitions.j(name.ToLower());
            return definition;
        }

        private QualifiedName BindToDefinition(QualifiedName table, IndexDefinition definition)
        {
            QualifiedName result = RebindTable(table, definition.GetName(), definition.GetDataType());
            return result;
        }

        /// <summary>
        /// Builds a copy of the table reference with the name replaced and the query attached,
        /// carrying over catalog, schema, alias, condition, parent, options, ordering and hint.
        /// </summary>
        private QualifiedName RebindTable(QualifiedName table, String name, SelectStatement query)
        {
            QualifiedName result = QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), name).U(table.GetAlias()).o(table.GetCondition()).E(table.GetParent()).H(query).r(table.GetOptions()).F(table.GetOrdering()).l(table.GetHint()).U();
            return result;
        }

        /// <summary>
        /// Kept per lower-cased CTE name while its expansion is in progress: 0 on entry, 1 once a
        /// self-reference is seen.
        /// </summary>
        private ConnectionProperties<String, int> referenceCounts = new ConnectionProperties<String, int>();
    }
}
