/*
 * Applies an UnwrapStep to bare nodes whose dY() is non-null and has an F() of exactly 1.
 */
namespace ConnectionProperties
{
    internal sealed class UnwrapRule : NormalizationRule
    {
        public UnwrapRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.ApplyExceptTransform, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            new UnwrapStep(null, this.errors).U(act, this.context);
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            // The short-circuit order matters: the cast and dY() are reached only after IsBareNode
            // has confirmed an ElementNode.
            return NormalizationRule.IsBareNode(act) && ((ElementNode)act).dY() != null && ((ElementNode)act).dY().F() == 1;
        }
    }
}
