/*
 * Rewrites a query block into an outer block selecting from a clone of it, moving the limit and,
 * in most cases, the offset outward. IsEnabled returns false. CreateSource yields null unless the
 * resolver's context is a QueryBlock.
 */
namespace QueryEngine
{
    internal class ConstantProjectionRewriter : SubqueryRewriter
    {
        public ConstantProjectionRewriter(Resolver resolver)
            : base(resolver)
        {
        }

        public override bool IsEnabled()
        {
            bool result = false;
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
                QueryBlock block = (QueryBlock)resolver.GetContext().Clone();
                ExpressionBase offset = block.GetOffset();
                ExpressionBase limit = block.GetLimit();
                // The offset stays on the inner clone only when it is set and the resolver has no
                // Offset bucket. Otherwise it moves to the outer block, and the inner offset is
                // cleared.
                bool flag2 = offset != null && resolver.GetBucket(ExecutionLevel.Offset) == null;
                block.SetLimit(null);
                flag = !flag2;
                if (flag)
                {
                    block.SetOffset(null);
                }
                string str = ResolverStrategy.WithSuffix("mq1234567890");
                QueryField field = new QueryField((ColumnSource)block, str);
                ColumnBase item = new ColumnProjection((QueryField)field.GetValue());
                ColumnList<ColumnBase> columns = new ColumnList<ColumnBase>();
                columns.Add(item);
                QueryBlock outer = new QueryBlock(((IQueryNode)block).GetContextId());
                outer.SetTableSources(columns);
                outer.SetPrimaryField(field);
                // The limit always moves to the outer block, since it was cleared on the clone
                // above.
                outer.SetLimit(limit);
                flag = !flag2;
                if (flag)
                {
                    outer.SetOffset(offset);
                }
                result = outer;
            }
            return result;
        }
    }
}
