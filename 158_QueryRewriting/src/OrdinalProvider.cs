/*
 * Supplies the union node's P() and i() as the left and right ordinals, the same pair that
 * UnionQueryBuilder.ApplyOutputSettings writes into the plan.
 */
namespace QueryRewriting {
    internal class OrdinalProvider : sgQ {
        public OrdinalProvider(IExecutionContext context, IConnectionFactory factory, IQueryPlan plan) : base(context, factory, plan) {
        }

        protected override int GetLeftOrdinal(snn<IExecutionContext> node) {
            BinaryOperatorNode union = (BinaryOperatorNode)(object)node.r();
            int result = union.P();
            return result;
        }

        protected override int GetRightOrdinal(snn<IExecutionContext> node) {
            BinaryOperatorNode union = (BinaryOperatorNode)(object)node.r();
            int result = union.i();
            return result;
        }
    }
}
