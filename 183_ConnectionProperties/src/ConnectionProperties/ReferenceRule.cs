/*
 * Applies a ReferenceStep to bare nodes. The caller supplies the kind, and NormalizationRunner
 * passes HandleCursorTransforms.
 */
namespace ConnectionProperties
{
    internal sealed class ReferenceRule : NormalizationRule
    {
        public ReferenceRule(ScopeContext spp, ItemList2<System.Exception> errors, RuleKind index)
            : base(index, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            ReferenceStep step = new ReferenceStep(null, this.errors);
            // The node is passed without a cast.
            step.U(act, this.context);
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act);
        }
    }
}
