/*
 * For bare nodes in NormalizeRelators, builds an ArgumentStep with true, chains it into a
 * MarkStep, and runs the pair.
 */
namespace ConnectionProperties
{
    internal sealed class NormalizeRule : NormalizationRule
    {
        public NormalizeRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.NormalizeRelators, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            TransformBase transform = new ArgumentStep((TransformBase)null, this.errors, true);
            // MarkStep takes the ArgumentStep as its first argument, and U is called on the
            // MarkStep; the other chained rules follow the same pattern.
            transform = new MarkStep(transform, this.errors);
            transform.U((ElementNode)act, this.context);
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act);
        }
    }
}
