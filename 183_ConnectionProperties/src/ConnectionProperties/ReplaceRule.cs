/*
 * Applies a ReplaceStep to bare nodes in the ApplyRowKeyTransforms phase.
 */
namespace ConnectionProperties
{
    internal sealed class ReplaceRule : NormalizationRule
    {
        public ReplaceRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.ApplyRowKeyTransforms, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            ReplaceStep step = new ReplaceStep(null, this.errors);
            // The cast holds because Matches required an ElementNode. Exceptions from the step are
            // not caught here.
            step.U((ElementNode)act, this.context);
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act);
        }
    }
}
