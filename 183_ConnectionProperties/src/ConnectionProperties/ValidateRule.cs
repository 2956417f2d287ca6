/*
 * Runs a ValidatorWalker over bare nodes in NormalizeRelationalTree and records any exception it
 * throws.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class ValidateRule : NormalizationRule
    {
        public ValidateRule(ScopeContext spp, ItemList2<Exception> errors)
            : base(RuleKind.NormalizeRelationalTree, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            try
            {
                // The walker and the parser are created anew on each call.
                new ValidatorWalker().WA(new SqlParser(act));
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
