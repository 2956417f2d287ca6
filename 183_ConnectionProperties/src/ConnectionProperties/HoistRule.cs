/*
 * Applies a HoistStep to bare nodes for the ApplyPostOptimizationCleanups phase.
 */
namespace ConnectionProperties
{
    internal sealed class HoistRule : NormalizationRule
    {
        public HoistRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.ApplyPostOptimizationCleanups, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            HoistStep step = new HoistStep(null, this.errors);
            // Passes the node without a cast. Any exception from the step is left to propagate out
            // of Process.
            step.U(act, this.context);
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act);
        }
    }
}
