/*
 * Plans a union as a select over a single wildcard column: the target list is one
 * ProjectionClause, expanded against the first table and then resolved item by item. Ordering
 * items come from the union itself, several other base hooks return null, do nothing or return
 * their input, and the union's L() and n() are pushed to the document model.
 */
using System;

namespace QueryEngine
{
    internal class UnionQuery : SelectPlanBuilder
    {
        /// <summary>
        /// Shared by ru and ResolveExpressionList so that both see the same wildcard object.
        /// </summary>
        private Expression wildcardColumn;
        internal UnionQuery(IQueryContext context, BuildContext buildContext, DbObject node, SelectBuilderBase<IQueryContext> parent) : base(context, buildContext, node, parent)
        {
        }
        protected override void ResolveExpressionList(NodeList<Expression> items, ItemList<TableInfo> tables)
        {
            IAliasedSource union = (IAliasedSource)e();
            NodeList<Expression> topItems = union.I().fJ();
            NodeList<Expression> bottomItems = union.U().fJ();
            // The counts are compared only when both branches have target lists.
            bool sameCount = topItems == null || bottomItems == null || topItems.fv() == bottomItems.fv();
            if (!sameCount)
            {
                throw new System.Exception("Queries combined using a UNION operator must have an equal number of expressions in their target lists");
            }
            TableInfo table = tables.GetAt(0);
            Expression wildcard = new ProjectionClause(table);
            wildcardColumn = wildcard;
            // The wildcard becomes a synthetic column at position 0 for ExpandSelectItems, and
            // each resulting item is then resolved.
            ExpressionNode2 column = new SelectPlanBuilder.SyntheticColumn(0, wildcard.e(), table);
            ItemList<ColumnReference2> columns = ExpandSelectItems(column, null, null, false, tables);
            ColumnEnumerator<ColumnReference2> enumerator = columns.CreateEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    ResolveColumn(enumerator.Current, tables);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }

        protected override TableInfo ResolveProjectionNode(DbObject node)
        {
            // Falls back to the bottom branch's first table when the base finds none.
            TableInfo table = base.ResolveProjectionNode(node);
            if (table == null)
            {
                table = ((IAliasedSource)node).U().fu();
            }
            return table;
        }

        protected override NodeList<Expr> rD(DbObject node)
        {
            return null;
        }

        protected override NodeList<OrderItem> rq(DbObject node)
        {
            return ((IAliasedSource)node).my();
        }

        protected override void oc(DbObject node, ItemList<TableInfo> tables)
        {
        }

        protected override NodeList<Expression> ru(DbObject node)
        {
            NodeList<Expression> columns = new NodeList<Expression>();
            // If ResolveExpressionList has not set the wildcard yet, a bare ProjectionClause is
            // created and kept.
            if (wildcardColumn is null)
            {
                wildcardColumn = new ProjectionClause();
            }
            columns.Add(wildcardColumn);
            return columns;
        }

        protected override TableInfo ApplyOrdering(DbObject node, TableInfo table)
        {
            return table;
        }

        protected override void rJ(ItemList<TableInfo> tables)
        {
        }

        protected override void of(DbObject node, IDocumentModel model)
        {
            IAliasedSource union = (IAliasedSource)node;
            model.SetDepth(union.L());
            model.SetCount(union.n());
        }
    }
}
