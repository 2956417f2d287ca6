/*
 * Runs a PairWalker with a fixed target list over a tree, splitting pair nodes into their two
 * sides. It serves both filter validation phases, each with its own target list given at
 * construction.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class TypeRewriteRule : NormalizationRule
    {
        private readonly ItemList2<RewriteTarget> targets;

        public TypeRewriteRule(RuleKind index, ScopeContext spp, ItemList2<Exception> errors, ItemList2<RewriteTarget> targets)
            : base(index, spp, errors)
        {
            this.targets = targets;
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            try
            {
                // The returned node is not used, and any exception from the recursion or the
                // walker is recorded.
                Rewrite((ElementNode)act, this.targets);
            }
            catch (Exception item)
            {
                this.errors.Add(item);
            }
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            // IsBareNode already implies an ElementNode, so this matches every ElementNode.
            return NormalizationRule.IsBareNode(act) || act is ElementNode;
        }

        private static ElementNode Rewrite(ElementNode node, ItemList2<RewriteTarget> targets)
        {
            ElementNode result;
            // A PairNode recurses into i() and T(), so nested pairs are taken apart until non-pair
            // nodes reach the walker.
            if (node is PairNode)
            {
                PairNode pair = (PairNode)node;
                ElementNode left = pair.i();
                ElementNode right = pair.T();
                Rewrite(left, targets);
                Rewrite(right, targets);
                result = node;
            }
            else
            {
                PairWalker walker = new PairWalker(targets);
                SqlParser parser = new SqlParser(node);
                walker.WA(parser);
                // If a non-pair node is not a FetchContext, this cast throws, and Apply records
                // the exception.
                result = (FetchContext)node;
            }
            return result;
        }
    }
}
