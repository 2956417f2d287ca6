/*
 * Applies a BindingVisitor, built from the shared ScopeContext, to bare nodes in CleanUpCheckPhase
 * and records exceptions.
 */
namespace ConnectionProperties
{
    internal sealed class VisitRule : NormalizationRule
    {
        public VisitRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.CleanUpCheckPhase, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            // NormalizationRunner can add this rule twice in one run, and each instance builds its
            // own visitor.
            BindingVisitor visitor = new BindingVisitor(this.context);
            try
            {
                act.AV(visitor);
            }
            catch (System.Exception item)
            {
                this.errors.Add(item);
            }
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act);
        }
    }
}
