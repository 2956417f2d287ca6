/*
 * Rewrites a predicate tree by returning the replacement wherever a visited condition equals the
 * original under ==, without rewriting inside the replacement; every other condition goes to the
 * base rewriter.
 */
namespace QueryRewriting
{
    internal class NodeReplacer : SqlTreeRewriter
    {

        readonly PredicateNode original;
        readonly PredicateNode replacement;
        public NodeReplacer(PredicateNode f, PredicateNode r)
        {
            this.original = f;
            this.replacement = r;
        }
        protected override PredicateNode RewriteCondition(PredicateNode f)
        {
            PredicateNode getResult;
            if (f == original)
            {
                getResult = replacement;
            }
            else
            {
                getResult = base.RewriteCondition(f);
            }

            return getResult;
        }
    }
}
