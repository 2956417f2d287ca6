/*
 * Runs a ProjectWalker over element nodes for CheckForAggregatesInPlace, collecting exceptions in
 * the error list.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class CheckRule : NormalizationRule
    {
        public CheckRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.CheckForAggregatesInPlace, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            try
            {
                new ProjectWalker().WA(new SqlParser(act));
            }
            catch (Exception item)
            {
                this.errors.Add(item);
            }
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            // Looser than IsBareNode: there is no uG() null test, so a node with a non-zero
            // ut().F() and no uG() still matches.
            return act is ElementNode node && node.ut().F() != 0;
        }
    }
}
