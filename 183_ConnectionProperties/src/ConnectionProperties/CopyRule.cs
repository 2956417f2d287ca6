/*
 * For bare nodes, builds a CopyStep with a SourceStep as its first argument and runs it in the
 * RemoveVarrayPaginationProjections phase.
 */
namespace ConnectionProperties
{
    internal sealed class CopyRule : NormalizationRule
    {
        public CopyRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.RemoveVarrayPaginationProjections, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            // Both steps receive the same error list.
            CopyStep step = new CopyStep(new SourceStep(null, this.errors), this.errors);
            step.U(act, this.context);
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act);
        }
    }
}
