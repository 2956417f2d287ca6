/*
 * Applies a NameWrapper on its own to bare nodes for ApplyPostRewriteSortsAndFilters.
 */
namespace ConnectionProperties
{
    internal sealed class TagRule : NormalizationRule
    {
        public TagRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.ApplyPostRewriteSortsAndFilters, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            // ModifierRule uses this same wrapper, but chained under a LiteralWrapper.
            NameWrapper wrapper = new NameWrapper(null, this.errors);
            wrapper.U((ElementNode)act, this.context);
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act);
        }
    }
}
