/*
 * Rejects recursive CTEs whose self-referencing query block also aggregates. Check walks each
 * definition's query with its own visitor. Every DerivedTable or CompoundSource gets a fresh
 * ClauseFlags while its contents are visited, and table references naming the CTE or aggregate
 * select items mark those flags. A block throws once its visit ends with both marks set.
 */
using System;

namespace DataProvider
{
    sealed class CteRecursionChecker
    {
        public void Check(ItemList2<IndexDefinition> definitions)
        {
            for (int i = 0; i < definitions.GetCount(); ++i)
            {
                IndexDefinition definition = definitions.GetAt(i);
                String name = definition.GetName();
                RecursivePartVisitor visitor = new RecursivePartVisitor(name);
                visitor.VisitNode(new ParsedStatement((ColumnSchemaRow)definition.GetDataType()));
            }
        }

        private sealed class RecursivePartVisitor : QueryRewriterBase
        {
            private readonly String cteName;
            private readonly FrameStack<ClauseFlags> frames = new FrameStack<ClauseFlags>();

            public RecursivePartVisitor(String name)
            {
                this.cteName = name;
            }

            /// <summary>
            /// Nodes other than DerivedTable and CompoundSource return false without visiting their
            /// contents. For a DerivedTable, hasAggregate starts set when x() is non-null or tD()
            /// has a positive E() count. After the base visit, the flags returned by frames.j are
            /// checked, so only a block that both names the CTE and aggregates is rejected.
            /// </summary>
            protected override bool VisitNodeCore(ColumnSchemaRow node)
            {
                if (node is DerivedTable || node is CompoundSource)
                {
                    ClauseFlags flags = new ClauseFlags();
                    if (node is DerivedTable)
                    {
                        DerivedTable table = (DerivedTable)node;
                        if (table.x() != null || (null != table.tD() && table.tD().E() > 0))
                        {
                            flags.hasAggregate = true; // 集計、GROUP BY、 HAVING
                        }
                    }
                    this.frames.U(flags);
                    bool visited = base.VisitNodeCore(node);
                    flags = this.frames.j();
                    if (flags.hasGroupBy && flags.hasAggregate)
                    {
                        throw new System.Exception("Aggregate functions, GROUP BY or HAVING are not allowed in the recursive part of a recursive CTE '" + cteName + "'.");
                    }
                    return visited;
                }
                return false;
            }

            protected override QualifiedName RewriteTableExpression(QualifiedName table)
            {
                ClauseFlags flags = this.frames.K();
                // Here hasGroupBy is set by a case-insensitive match of the referenced table name
                // with the CTE's own name.
                flags.hasGroupBy |= StringHelper2.EqualsIgnoreCase(table.GetName(), cteName);
                QualifiedName result = base.RewriteTableExpression(table);
                return result;
            }

            protected override SqlNode RewriteSelectItem(SqlNode item)
            {
                if (item is FunctionCall)
                {
                    FunctionCall call = (FunctionCall)item;
                    ClauseFlags flags = this.frames.K();
                    flags.hasAggregate |= SelectClauseBuilder.IsAggregateFunction(call.q());
                }
                SqlNode result = base.RewriteSelectItem(item);
                return result;
            }

            private sealed class ClauseFlags
            {
                public bool hasAggregate = false; // 集計、GROUP BY、 HAVING
                public bool hasGroupBy = false;
            }
        }
    }
}
