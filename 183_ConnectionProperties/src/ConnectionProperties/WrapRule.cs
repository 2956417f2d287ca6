/*
 * Applies a ModifierStep to bare nodes in the ScalarrifyHierarchicalFuncs phase.
 */
namespace ConnectionProperties
{
    internal sealed class WrapRule : NormalizationRule
    {
        public WrapRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.ScalarrifyHierarchicalFuncs, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            TransformBase transform = new ModifierStep(null, this.errors);
            // The cast holds because Matches required an ElementNode; exceptions from the step are
            // not caught here.
            transform.U((ElementNode)act, this.context);
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act);
        }
    }
}
