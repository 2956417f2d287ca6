/*
 * Splits a single-source query block into an inner subquery and an outer query over it, remapping
 * columns so the outer query reads the inner one's outputs. CreateSource builds both nodes from
 * the same block and redistributes the table sources through ViewRewriteBase.MatchAllColumns. It
 * then rewrites the inner select items with RewriteSubqueries. IsEnabled returns false.
 */
using System;

namespace QueryEngine
{
    internal class SubqueryRewriter : GroupByRewriter
    {
        public SubqueryRewriter(Resolver resolver)
            : base(resolver)
        {
        }

        public override bool IsEnabled()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Returns a new list of items whose expressions are substituted through a column mapping,
        /// keeping direction, null order and collation. All items are scanned for matches before
        /// the mapping is built, so one mapping serves every item. A non-empty input list is
        /// cleared afterwards. A null or empty input yields an empty list and is left untouched.
        /// </summary>
        public static ColumnList<OrderItem> RewriteSubqueries(Resolver resolver, ColumnList<OrderItem> orderItems, QueryField field, ColumnList<ColumnBase> sourceColumns, ColumnList<ColumnBase> targetColumns, SynchronizedTable<string, string> aliases, ColumnList<ColumnBase> outputColumns)
        {
            ColumnList<OrderItem> rewritten = new ColumnList<OrderItem>();
            bool flag = orderItems != null && orderItems.GetCount() != 0;
            ColumnList<OrderItem> result;
            if (flag)
            {
                // Matches are collected against the resolver's OrderBy bucket.
                TypedList<object> matches = resolver.GetBucket(ExecutionLevel.OrderBy);
                ColumnList<ColumnBase> matchedColumns = new ColumnList<ColumnBase>();
                ItemSequence<OrderItem> enumerator = orderItems.CreateEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        OrderItem orderItem = enumerator.Current;
                        ViewRewriteBase.CollectMatches(orderItem.GetExpression(), matches, matchedColumns, resolver, true);
                    }
                }
                finally
                {
                    bool flag2 = enumerator != null;
                    if (flag2)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                SynchronizedTable<ColumnBase, ColumnBase> mapping = ViewRewriteBase.BuildColumnMapping(resolver, matchedColumns, field, sourceColumns, targetColumns, aliases, outputColumns);
                enumerator = orderItems.CreateEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        OrderItem orderItem = enumerator.Current;
                        ExpressionBase expression = ViewRewriteBase.Substitute(orderItem.GetExpression(), mapping);
                        OrderItem item = new OrderItem(expression, orderItem.GetDirection(), orderItem.GetNullOrder(), orderItem.GetCollation());
                        rewritten.Add(item);
                    }
                }
                finally
                {
                    bool flag2 = enumerator != null;
                    if (flag2)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                orderItems.Clear();
                result = rewritten;
            }
            else
            {
                result = rewritten;
            }
            return result;
        }

        protected override ColumnSource CreateSource(Resolver resolver)
        {
            IQueryNode node = resolver.GetContext();
            bool flag = !(node is QueryBlock);
            ColumnSource result;
            if (flag)
            {
                result = null;
            }
            else
            {
                ColumnList<QueryField> fields = ((QueryBlock)node).GetFieldList();
                QueryField field = (fields.GetCount() > 0) ? fields.GetAt(0) : null;
                // Gives up with null for more than one field, no field, or a field that already
                // has a table reference.
                bool flag2 = fields.GetCount() > 1 || field == null || field.HasTableRef();
                if (flag2)
                {
                    result = null;
                }
                else
                {
                    // Both nodes start from the same block. The inner keeps its where and having
                    // conditions but loses limit and offset. The outer loses where, having and
                    // joins but keeps limit and offset.
                    SubqueryNode outer = new SubqueryNode((QueryBlock)node);
                    SubqueryNode inner = new SubqueryNode((QueryBlock)node);
                    inner.SetLimit(null);
                    inner.SetOffset(null);
                    outer.SetHavingCondition(null);
                    outer.SetWhereCondition(null);
                    outer.SetJoins(new ColumnList<ExpressionBase>(), inner.IsAggregate());
                    string text = node.GetQueryName();
                    string prefix = node.GetPrimaryField().GetAlias();
                    QueryField innerField = new QueryField((ColumnSource)inner, text, prefix);
                    outer.SetPrimaryField(innerField);
                    // sourceColumns keeps the original table sources before both nodes get fresh
                    // empty lists, which MatchAllColumns then fills.
                    ColumnList<ColumnBase> sourceColumns = inner.GetTableSources();
                    ColumnList<ColumnBase> outerSources = new ColumnList<ColumnBase>();
                    outer.SetTableSources(outerSources);
                    ColumnList<ColumnBase> innerSources = new ColumnList<ColumnBase>();
                    inner.SetTableSources(innerSources);
                    // If the columns fail to match, the rewrite is abandoned and null returned.
                    bool flag3 = ViewRewriteBase.MatchAllColumns(resolver, sourceColumns, innerField, outerSources, innerSources, null, outer.GetItems());
                    if (flag3)
                    {
                        ColumnList<OrderItem> orderItems = inner.GetSelectItems();
                        ColumnList<OrderItem> value = SubqueryRewriter.RewriteSubqueries(resolver, orderItems, innerField, outerSources, innerSources, null, outer.GetItems());
                        outer.SetSelectItems(value);
                        result = outer;
                    }
                    else
                    {
                        result = null;
                    }
                }
            }
            return result;
        }
    }
}
