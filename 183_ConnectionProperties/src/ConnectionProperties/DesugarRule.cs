/*
 * Runs a FirstPassWalker over bare nodes for the InListProjectCluster phase and records walker
 * exceptions in the shared list.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class DesugarRule : NormalizationRule
    {
        public DesugarRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.InListProjectCluster, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            // The parser is created before the try block, so only exceptions thrown by the walker
            // are recorded here. An exception from the parser constructor leaves Process.
            SqlParser parser = new SqlParser(act);
            try
            {
                new FirstPassWalker().WA(parser);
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
