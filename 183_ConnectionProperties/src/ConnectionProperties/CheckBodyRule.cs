/*
 * For bare nodes in the CleanUpPrunePhase slot, walks the node with a BodyWalker. Any exception
 * goes into the shared error list instead of leaving Process.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class CheckBodyRule : NormalizationRule
    {
        public CheckBodyRule(ScopeContext spp, ItemList2<Exception> errors)
            : base(RuleKind.CleanUpPrunePhase, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            try
            {
                // The parser and the walker are both created anew on each call, so nothing carries
                // over between runs.
                new BodyWalker().WA(new SqlParser(act));
            }
            catch (Exception item)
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
