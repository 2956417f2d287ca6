/*
 * Disables the inherited rewrite: CreateSource always returns null, and subclasses inherit that
 * result.
 */
namespace QueryEngine
{
    internal class EmptyRewriter : ConstantProjectionRewriter
    {
        public EmptyRewriter(Resolver resolver)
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
