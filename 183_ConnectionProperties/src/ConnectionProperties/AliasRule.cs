/*
 * Runs an AliasStep over the node for the ResolveCorrelations phase, only for nodes that pass the
 * shared IsBareNode test.
 */
namespace ConnectionProperties
{
    internal sealed class AliasRule : NormalizationRule
    {
        public AliasRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.ResolveCorrelations, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            // The first constructor argument is null, so no other transform is chained; the
            // chained rules pass the previously built transform there instead.
            AliasStep step = new AliasStep(null, this.errors);
            // The cast holds because Matches has already required an ElementNode.
            step.U((ElementNode)act, this.context);
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act);
        }
    }
}
