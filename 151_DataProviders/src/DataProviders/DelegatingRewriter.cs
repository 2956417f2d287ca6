/*
 * A TempTableBuilder whose query definition and result flag both come from a RewriteSource:
 * ResolveDefinition returns its Y(document), and CreateResult replaces the caller's flag with its
 * bM().
 */
namespace DataProviders {
    internal sealed class DelegatingRewriter : TempTableBuilder {
        private RewriteSource rewriteSource;
        public DelegatingRewriter(RewriteSource source, IDocumentSource document, IConnectionPool pool) : base(document, pool) {
            rewriteSource = source;
        }
        protected override QueryNode ResolveDefinition(IDocumentSource document) {
            QueryNode query = rewriteSource.Y(document);
            return query;
        }
        protected override MVq CreateResult(IContextFactory factory, IDocumentSource document, bool flag) {
            MVq result = base.CreateResult(factory, document, this.rewriteSource.bM());
            return result;
        }
    }
}
