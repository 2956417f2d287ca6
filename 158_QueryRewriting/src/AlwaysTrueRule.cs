/*
 * Rewriter whose VisitNode accepts every node by returning true.
 */
namespace QueryRewriting {
    internal sealed class AlwaysTrueRule : BaseRewriter {
        protected override bool VisitNode(DbObject node) {
            return true;
        }
    }
}
