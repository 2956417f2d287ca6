/*
 * Runs a ScanWalker for IssueNonLinearFilterMetadata and records any exception it throws.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class MoveRule : NormalizationRule
    {
        public MoveRule(ScopeContext spp, ItemList2<Exception> errors)
            : base(RuleKind.IssueNonLinearFilterMetadata, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            try
            {
                new ScanWalker().WA(new SqlParser(act));
            }
            catch (Exception item)
            {
                this.errors.Add(item);
            }
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            // Broader than IsBareNode: any ElementNode or MarkerNode matches, with no check on
            // ut() or uG().
            return act is ElementNode || act is MarkerNode;
        }
    }
}
