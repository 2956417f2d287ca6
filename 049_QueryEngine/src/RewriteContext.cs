/*
 * Carries the resolve mode for context-aware rewrites.
 */
namespace QueryEngine {
    internal sealed class RewriteContext {
        public ResolveMode Options;
    }
}
