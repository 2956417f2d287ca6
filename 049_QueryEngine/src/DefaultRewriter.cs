/*
 * Adds nothing to PassThroughRewriter; CreateSource returns null through EmptyRewriter.
 */
namespace QueryEngine
{
    internal class DefaultRewriter : PassThroughRewriter
    {
        public DefaultRewriter(Resolver resolver)
            : base(resolver)
        {
        }
    }
}
