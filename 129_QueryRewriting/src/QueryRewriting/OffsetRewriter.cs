/*
 * OffsetRewriter reuses the ConstantFilterRewriter wrapping. For a literal limit, it writes offset
 * plus count into the wrapped source query. The four classes that follow only forward options to
 * the ExpressionRewriter2 constructor.
 */
namespace QueryRewriting {
    using System.Transactions;

    using fv1508m.kLC;

    using fv1508m.ke0;

    using kz6eb89;

    using fo754r;

    using jUU.zabhih;

    using jf3519l;


    using ln394l;

using System.IO;using System.Xml;using System.Data;using System.Data.Common;using System.Text.RegularExpressions;

using k6;

internal sealed class OffsetRewriter : ConstantFilterRewriter {
        public OffsetRewriter(RewriteOptions options) : base(options) {
        }
        protected override JobHandle Rewrite(RewriteOptions options, ExecutionContext context) {
            Builder query = (Builder)(object)base.Rewrite(options, context);

            bool failed = query == null;
            if (failed) {
                return null;
            }

            Expression limit = query.x();
            // Requires a Literal limit and a null result from options.J((ErrorKind)7).
            bool constantLimit = limit is Literal && options.J((ErrorKind)7) == null;

            if (constantLimit) {
                int offset = query.c();
                int count = query.t();
                // Example: offset 10 and count 5 give 15, which becomes a ConstantInfo literal set
                // through F on the builder read from the query's table. A count of -1 or an offset
                // of 0 skips this.
                bool bounded = count > -1 && offset > 0;
                if (bounded)
                {
                    count += offset;
                    ConstantInfo total = new ConstantInfo(11, (object)count, (kiA)null);
                    Builder source = (Builder)(object)query.GetTable().F();
                    source.F(new Literal(total));
                }
            }
            return query;
        }
    }

    internal sealed class GroupByRewriter : ExpressionRewriter2 {
        public GroupByRewriter(RewriteOptions options)
            : base(options)
        {

        }
    }
    internal sealed class OrderByRewriter : ExpressionRewriter2 {
        public OrderByRewriter(RewriteOptions options)
            : base(options)
        {

        }
    }
    internal sealed class DistinctRewriter : ExpressionRewriter2 {
        public DistinctRewriter(RewriteOptions options)
            : base(options)
        {

        }
    }
    internal sealed class LimitRewriter : ExpressionRewriter2 {
        public LimitRewriter(RewriteOptions options)
            : base(options)
        {

        }
    }
}
