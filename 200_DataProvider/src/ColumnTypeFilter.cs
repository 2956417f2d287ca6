/*
 * Walks a query as a rewriter and records whether it reads an unqualified cache or temp table or
 * selects an aggregate function. IsFullyFiltered is true only when neither was seen, so it means
 * something only after the rewrite has run.
 */
namespace DataProvider
{
    internal sealed class ColumnTypeFilter : QueryRewriterBase
    {
        public bool IsFullyFiltered()
        {
            return !usesCacheTable && !usesAggregate;
        }

        protected override QualifiedName RewriteTableExpression(QualifiedName table)
        {
            // Only bare names with no source or parent are checked. A matched table or aggregate
            // is returned as is, which skips the base rewrite for it.
            if (table != null && !table.HasSource() && !table.HasParent())
            {
                string name = table.GetName();
                if (SqlTypeMapper.IsCacheTable(name) || SqlTypeMapper.IsTempTable(name))
                {
                    usesCacheTable = true;
                    return table;
                }
            }
            return base.RewriteTableExpression(table);
        }

        protected override SqlNode RewriteSelectItem(SqlNode node)
        {
            if (node is FunctionCall)
            {
                string name = ((FunctionCall)node).GetName();
                if (SqlTypeMapper.IsAggregateName(name))
                {
                    usesAggregate = true;
                    return node;
                }
            }
            return base.RewriteSelectItem(node);
        }

        private bool usesCacheTable = false;
        private bool usesAggregate = false;

        public ColumnTypeFilter()
        {
        }
    }
}
