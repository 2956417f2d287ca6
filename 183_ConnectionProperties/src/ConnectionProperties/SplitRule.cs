/*
 * Applies a LabelStep to bare nodes in the ApplyDefaultAggregation phase.
 */
namespace ConnectionProperties
{
    internal sealed class SplitRule : NormalizationRule
    {
        public SplitRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.ApplyDefaultAggregation, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            LabelStep step = new LabelStep(null, this.errors);
            // The cast holds because Matches required an ElementNode; exceptions from the step are
            // not caught here.
            step.U((ElementNode)act, this.context);
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act);
        }
    }
}
