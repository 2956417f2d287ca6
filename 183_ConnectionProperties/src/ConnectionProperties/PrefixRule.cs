/*
 * Builds a three-step chain for bare nodes: a ParentScopeStep, wrapped by an ArgumentStep, wrapped
 * by a MarkStep.
 */
namespace ConnectionProperties
{
    internal sealed class PrefixRule : NormalizationRule
    {
        /// <summary>
        /// The caller supplies the kind; NormalizationRunner passes NestQuantifiedSubquery.
        /// </summary>
        public PrefixRule(RuleKind index, ScopeContext spp, ItemList2<System.Exception> errors)
            : base(index, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            TransformBase transform = new ParentScopeStep(null, this.errors);
            // Unlike in NormalizeRule, this ArgumentStep is built without the boolean argument.
            transform = new ArgumentStep(transform, this.errors);
            transform = new MarkStep(transform, this.errors);
            transform.U((ElementNode)act, this.context);
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act);
        }
    }
}
