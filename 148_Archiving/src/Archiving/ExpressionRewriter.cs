/*
 * Builds a query plan in two passes over the same request: the base visit runs first, then a
 * PushdownVisitor re-visits the request and merges its result with the first plan.
 */
namespace Archiving {
    internal class ExpressionRewriter : TranslatorBase {
        public ExpressionRewriter(DbConnection2 a) : base(a) {}

        public IPlanTree ApplyVisitor(QueryRequest a) {
            IPlanTree passOne = VisitNode(a);
            IPlanTree passTwo = new PushdownVisitor(passOne).VisitNode(a);
            return passTwo;
        }
    }
}
