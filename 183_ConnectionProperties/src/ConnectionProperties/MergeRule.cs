/*
 * Applies a MergeStep to bare nodes during the ScalarrifyScalarSubquery phase.
 */
namespace ConnectionProperties
{
    internal sealed class MergeRule : NormalizationRule
    {
        public MergeRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.ScalarrifyScalarSubquery, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            MergeStep step = new MergeStep(null, this.errors);
            // There is no exception handling here. A failure inside the step ends Process, and
            // NormalizationRunner.Run then skips the phases after this one.
            step.U((ElementNode)act, this.context);
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act);
        }
    }
}
