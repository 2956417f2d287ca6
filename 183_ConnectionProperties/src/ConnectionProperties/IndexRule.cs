/*
 * Applies an IndexStep to bare nodes in the NormalizeResultRelationalTree phase.
 */
namespace ConnectionProperties
{
    internal sealed class IndexRule : NormalizationRule
    {
        public IndexRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.NormalizeResultRelationalTree, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            // The step is held as a TransformBase. The node is cast to ElementNode for U, and
            // Matches has already guaranteed that type.
            TransformBase transform = new IndexStep(null, this.errors);
            transform.U((ElementNode)act, this.context);
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act);
        }
    }
}
