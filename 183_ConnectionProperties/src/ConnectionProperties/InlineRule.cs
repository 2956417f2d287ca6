/*
 * Applies a ShapeStep built with the ExtractHierArgFuncs kind to bare nodes.
 */
namespace ConnectionProperties
{
    internal sealed class InlineRule : NormalizationRule
    {
        public InlineRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.ExtractHierArgFuncs, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            // RenameRule and SortRule also use ShapeStep, but with other kinds. The kind passed
            // here is the one this rule serves.
            ShapeStep step = new ShapeStep(RuleKind.ExtractHierArgFuncs, null, this.errors);
            step.U((ElementNode)act, this.context);
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act);
        }
    }
}
