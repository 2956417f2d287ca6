/*
 * Adds no behavior to EmptyRewriter, so CreateSource returns null.
 */
namespace QueryEngine
{
    internal class PassThroughRewriter : EmptyRewriter
    {
        public PassThroughRewriter(Resolver resolver)
            : base(resolver)
        {
        }
    }
}
