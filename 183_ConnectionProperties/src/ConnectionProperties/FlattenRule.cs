/*
 * Applies a FlattenStep to bare nodes in the ExpandOfExpressions phase, with no other transform
 * chained.
 */
namespace ConnectionProperties
{
    internal sealed class FlattenRule : NormalizationRule
    {
        public FlattenRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.ExpandOfExpressions, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            FlattenStep step = new FlattenStep(null, this.errors);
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
