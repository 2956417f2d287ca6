/*
 * One class serves four phases. The kind given at construction picks a WrapMode for a
 * LiteralWrapper, which is then run over bare nodes.
 */
namespace ConnectionProperties
{
    internal sealed class ModifierRule : NormalizationRule
    {
        public ModifierRule(RuleKind index, ScopeContext spp, ItemList2<System.Exception> errors)
            : base(index, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            LiteralWrapper wrapper = null;
            // NextRow uses a LiteralWrapper on its own. CurrentRowOf, VirtualCollection and
            // PreviousRow give it a NameWrapper as first argument, so NextRow is the only one
            // without the name wrapper chained.
            if (RuleKind.NextRow == this.kind)
            {
                wrapper = new LiteralWrapper(null, this.errors, WrapMode.Next);
            }
            else if (RuleKind.CurrentRowOf == this.kind)
            {
                wrapper = new LiteralWrapper(new NameWrapper(null, this.errors), this.errors, WrapMode.Current);
            }
            else if (RuleKind.VirtualCollection == this.kind)
            {
                wrapper = new LiteralWrapper(new NameWrapper(null, this.errors), this.errors, WrapMode.Virtual);
            }
            else if (RuleKind.PreviousRow == this.kind)
            {
                wrapper = new LiteralWrapper(new NameWrapper(null, this.errors), this.errors, WrapMode.Previous);
            }
            // Any other kind leaves wrapper null and Apply does nothing. NormalizationRunner
            // builds this rule only for the four kinds above.
            if (wrapper != null)
            {
                wrapper.U((ElementNode)act, this.context);
            }
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act);
        }
    }
}
