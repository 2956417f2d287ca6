/*
 * Fills in missing catalog and schema parts of table references across a statement tree, using the
 * lookup provider's secondary and then tertiary rows. Visit recurses through compound sources and
 * the nested selects of column, update and parameter nodes, and resolves a derived table's source
 * and every table in its condition chain; ResolveTable handles parent-qualified names by resolving
 * the parent through a temporary derived table. Names matching an index from the first visited
 * node are left alone, and more than one candidate row raises an ambiguity error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataProvider
{
    internal class TableReferenceRewriter: RewriteStage
    {
        /// <summary>
        /// Lower-cased index names, collected once from the first node's E() list and reused for
        /// every later node this instance visits.
        /// </summary>
        private HashSet<string> indexNames = null;

        public TableReferenceRewriter(RewriteStage next, RecordList2<Exception> errors) : base(next, errors)
        {
        }

        public override void Visit(ColumnSchemaRow node, ILookupProvider lookupProvider)
        {
            if (this.indexNames == null)
            {
                this.indexNames = CollectIndexNames(node.E());
            }

            if (node is SelectStatement)
            {
                if (node is CompoundSource)
                {
                    Visit(((CompoundSource)node).GetLeft(), lookupProvider);
                    Visit(((CompoundSource)node).GetRight(), lookupProvider);
                }
                else
                {
                    DerivedTable table = (DerivedTable)node;
                    SubtreeWalker walker = new SubtreeWalker(this, this.U, lookupProvider);
                    // Nested nodes are walked before this table's own source is resolved.
                    node.Accept(walker);

                    if (lookupProvider != null)
                    {
                        QualifiedName source = table.GetSourceTable();

                        // Sources that carry options are left unresolved.
                        if (source != null && !source.HasOptions())
                        {
                            QualifiedName resolved = ResolveTable(source, lookupProvider);

                            Projection link = resolved.GetCondition();

                            // Follows the chain of GetCondition links; each link's table from g()
                            // is resolved and, when a different instance comes back, the link is
                            // replaced in the chain by a Projection that keeps the link's other
                            // parts.
                            while (link != null)
                            {
                                QualifiedName linked = ResolveTable(link.g(), lookupProvider);
                                if (linked != link.g())
                                {
                                    resolved = ExpressionTreeUtil.ReplaceChainLink(resolved, link, new Projection(link.q(), linked, link.j(), link.n(), link.m()));
                                }

                                link = linked.GetCondition();
                            }

                            table.yu(resolved);
                        }
                    }
                }
            }
            else if(node is ColumnNode || node is UpdateStatement2 || node is ParameterNode)
            {
                // With a lookup provider this always resolves, so the node must have a source
                // table, or ResolveTable would dereference null.
                if (lookupProvider != null)
                {
                    node.yu(ResolveTable(node.GetSourceTable(), lookupProvider));
                }
                SelectStatement source = null;
                if (node is ColumnNode)
                {
                    source = ((ColumnNode)node).q();
                }
                else if(node is UpdateStatement2)
                {
                    source = ((UpdateStatement2)node).GetSource();
                }
                else
                {
                    source = ((ParameterNode)node).x();
                }
                if (source != null)
                {
                    Visit(source, lookupProvider);
                }
            }
        }

        private QualifiedName ResolveTable(QualifiedName table, ILookupProvider lookupProvider)
        {
            // A parent-qualified name is not looked up itself; its parent is wrapped in a
            // temporary derived table with an empty, non-null column list and resolved through
            // Visit.
            if (table.HasParent())
            {
                DerivedTable parent = new DerivedTable((SqlDialect)null);
                parent.yu(table.GetParent());
                parent.SetColumns(new ItemList2<SqlNode>());
                Visit(parent, lookupProvider);
                // Only when the parent changed is the name rebuilt: catalog, schema, source and
                // options cleared, name, alias and condition kept, new parent attached.
                if (table.GetParent() != parent.GetSourceTable())
                {
                    table = QualifiedName.BeginWithParts(null, null, table.GetName()).WithAlias(table.GetAlias()).WithCondition(table.GetCondition()).WithParent(parent.GetSourceTable()).WithSource(null).WithOptions(null).Build();
                }

                return table;
            }
            else
            {
                // Lookup happens only for names with no source, not matching a known index, and
                // missing catalog or schema; a fully qualified name is returned as given.
                if(!table.HasSource() && !IsKnownIndex(table) && (table.GetCatalog() == null || table.GetSchema() == null))
                {
                    ColumnKey key = LookupTable(table, lookupProvider);

                    if(key != null)
                    {
                        table = new QualifiedName.Builder(table).WithCatalog(key.GetCatalog()).WithSchema(key.GetSchema()).Build();
                    }

                    return table;
                }

                return table;
            }
        }
        private static ColumnKey LookupTable(QualifiedName table, ILookupProvider lookupProvider)
        {
            ColumnKey[] secondaryKeys = lookupProvider.GetSecondaryRows(table.GetCatalog(), table.GetSchema(), table.GetName());

            ColumnKey match = GetUniqueMatch(table, secondaryKeys);

            // Tertiary rows are consulted only when the secondary rows give no single match; an
            // ambiguous secondary result throws before tertiary is tried.
            if (match == null)
            {
                ColumnKey[] tertiaryKeys = lookupProvider.GetTertiaryRows(table.GetCatalog(), table.GetSchema(), table.GetName());

                match = GetUniqueMatch(table, tertiaryKeys);
            }
            return match;
        }
        private static ColumnKey GetUniqueMatch(QualifiedName table, ColumnKey[] keys)
        {
            // Example: two keys throw the ambiguity error, one key is returned, and null or zero
            // keys give null.
            if (keys != null && keys.Length > 1)
            {
                throw ErrorFormatter.I("Table Ambiguous Exception", "Table '{0}' is ambiguous.", new object[] { table.GetQualifiedName() });
            }

            return keys != null && keys.Length == 1 ? keys[0] : null;
        }

        private HashSet<string> CollectIndexNames(ItemList2<IndexDefinition> indexes)
        {
            HashSet<string> names = new HashSet<string>();
            if (indexes != null)
            {
                for (int i = 0; i < indexes.GetCount(); i++)
                {
                    IndexDefinition index = indexes.GetAt(i);
                    names.Add(index.GetName().ToLower());
                }
            }

            return names;
        }
        private bool IsKnownIndex(QualifiedName table)
        {
            // Matches only plain names without catalog or schema, compared in lower case against
            // indexNames.
            return SqlTypeMapper.IsPlainColumn(table) && table.GetCatalog() == null && table.GetSchema() == null && this.indexNames.Contains(table.GetName().ToLower());
        }
    }
}
