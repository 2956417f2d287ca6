/*
 * Runs a SecondPassWalker over bare nodes for the ProjectOnOrClause phase and records walker
 * exceptions.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class ExpandRule : NormalizationRule
    {
        public ExpandRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.ProjectOnOrClause, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            // The parser is created outside the try, so a failure while building it is not
            // recorded and leaves Process.
            SqlParser parser = new SqlParser(act);
            try
            {
                new SecondPassWalker().WA(parser);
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
