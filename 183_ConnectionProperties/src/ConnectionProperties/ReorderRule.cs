/*
 * Runs a ThirdPassWalker over bare nodes for ProjectCase and records walker exceptions.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class ReorderRule : NormalizationRule
    {
        public ReorderRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.ProjectCase, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            // The parser is created before the try, so only exceptions thrown by the walker are
            // recorded; a failure while building the parser leaves Process.
            SqlParser parser = new SqlParser(act);
            try
            {
                new ThirdPassWalker().WA(parser);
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
