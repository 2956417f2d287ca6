/*
 * Handles two node shapes in one phase. Bare nodes are walked by a ClosureWalker, with failures
 * recorded in the shared error list. Named references go through a ShadowStep.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class CaptureRule : NormalizationRule
    {
        public CaptureRule(ScopeContext spp, ItemList2<Exception> errors)
            : base(RuleKind.ApplyExecutionTreeTransforms, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            // Apply tests the node again, so a node that passes both tests takes this walker
            // branch.
            if (NormalizationRule.IsBareNode(act))
            {
                try
                {
                    new ClosureWalker().WA(new SqlParser(act));
                }
                catch (Exception item)
                {
                    // Recording the exception instead of rethrowing lets Process return normally,
                    // so the next phases still run.
                    this.errors.Add(item);
                }
            }
            else if (NormalizationRule.IsNamedRef(act))
            {
                ShadowStep step = new ShadowStep(null, this.errors);
                // Unlike the walker branch, an exception that escapes this step is not caught
                // here.
                step.U(act, this.context);
            }
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act) || NormalizationRule.IsNamedRef(act);
        }
    }
}
