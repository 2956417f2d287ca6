/*
 * Runs an ElideStep over bare nodes. The step also receives the node itself as a constructor
 * argument.
 */
namespace ConnectionProperties
{
    internal sealed class ElideRule : NormalizationRule
    {
        /// <summary>
        /// Sets the kind to ApplyExecutionTreeTransforms, although NormalizationRunner adds this
        /// rule for ApplyPostCheckingTransforms, so debug traces show the former.
        /// </summary>
        public ElideRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.ApplyExecutionTreeTransforms, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            ElideStep step = new ElideStep((TransformBase)null, this.errors, act);
            step.U(act, this.context);
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act);
        }
    }
}
