/*
 * Rewriter whose CreateSource always returns null, restating the result it inherits through
 * DefaultRewriter.
 */
namespace QueryEngine
{
    internal sealed class NullResultRewriter : DefaultRewriter
    {
        public NullResultRewriter(Resolver resolver)
            : base(resolver)
        {
        }

        protected override ColumnSource CreateSource(Resolver resolver)
        {
            ColumnSource result = null;
            return result;
        }
    }
}
