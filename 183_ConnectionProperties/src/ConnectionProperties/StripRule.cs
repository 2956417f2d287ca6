/*
 * Applies a single MarkStep, with nothing chained, to bare nodes in the ScalarrifyAbsValue phase.
 */
namespace ConnectionProperties
{
    internal sealed class StripRule : NormalizationRule
    {
        public StripRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.ScalarrifyAbsValue, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            MarkStep step = new MarkStep(null, this.errors);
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
