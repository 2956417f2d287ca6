/*
 * Serves the three per-query update phases: it picks an ArgumentMode from the kind it was built
 * with and runs one ArgumentCheckStep over bare nodes.
 */
namespace ConnectionProperties
{
    internal sealed class ArgumentRule : NormalizationRule
    {
        public ArgumentRule(ScopeContext spp, ItemList2<System.Exception> errors, RuleKind index)
            : base(index, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            ArgumentMode mode;
            // ApplyPerQueryUpdateNormalize gives Normalize and the UDT cast phase gives
            // CastAssignment. Any other kind gives ReplaceStatus, and NormalizationRunner passes
            // ReplaceArrayStatus for that.
            if (this.kind == RuleKind.ApplyPerQueryUpdateNormalize)
            {
                mode = ArgumentMode.Normalize;
            }
            else if (this.kind == RuleKind.ApplyPerQueryUpdateCastForParameterizedUdtAssignment)
            {
                mode = ArgumentMode.CastAssignment;
            }
            else
            {
                mode = ArgumentMode.ReplaceStatus;
            }
            // Exceptions from the step are not caught here.
            new ArgumentCheckStep(null, this.errors, mode).U(act, this.context);
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act);
        }
    }
}
