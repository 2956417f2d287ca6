/*
 * Extends the constant projection rewrite so the inner query fetches enough rows to cover both the
 * offset and the limit applied at the outer level.
 */
namespace QueryEngine
{
    internal sealed class OffsetRewriter : ConstantProjectionRewriter
    {
        public OffsetRewriter(Resolver resolver)
            : base(resolver)
        {
        }

        protected override ColumnSource CreateSource(Resolver resolver)
        {
            QueryBlock block = (QueryBlock)base.CreateSource(resolver);
            bool flag = block == null;
            ColumnSource result;
            if (flag)
            {
                result = null;
            }
            else
            {
                ExpressionBase limit = block.GetLimit();
                // Only a literal limit is adjusted, and only when the resolver has no Limit
                // bucket.
                bool flag2 = limit is ColumnRef && resolver.GetBucket(ExecutionLevel.Limit) == null;
                if (flag2)
                {
                    int num = block.GetOffsetValue();
                    int num2 = ((ColumnSource)block).GetLimitValue();
                    // Limit 10 with offset 5 gives the inner block a limit of 15, so the outer
                    // block can skip 5 rows and still return 10. A limit of -1 or an offset of 0
                    // leaves it unchanged.
                    bool flag4 = num2 > -1 && num > 0;
                    if (flag4)
                    {
                        num2 += num;
                        ColumnRef limitRef = new ColumnRef(new ColumnMeta(ValueKind.Integer, num2, (ConnectionInfo)null));
                        QueryBlock innerBlock = (QueryBlock)block.GetPrimaryField().GetNestedQuery();
                        innerBlock.SetLimit(limitRef);
                    }
                }
                result = block;
            }
            return result;
        }
    }
}
