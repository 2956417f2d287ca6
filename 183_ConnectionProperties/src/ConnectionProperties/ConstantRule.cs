/*
 * Applies a ClassStep to bare nodes in the ScalarrifyExistsOperator phase, with one kind of node
 * left out.
 */
namespace ConnectionProperties
{
    internal sealed class ConstantRule : NormalizationRule
    {
        public ConstantRule(ScopeContext spp, ItemList2<System.Exception> errors)
            : base(RuleKind.ScalarrifyExistsOperator, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            TransformBase transform = new ClassStep(null, this.errors);
            transform.U(act, this.context);
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            if (NormalizationRule.IsBareNode(act))
            {
                ElementNode node = (ElementNode)act;
                if (node is FetchContext)
                {
                    // The left-out case is a FetchContext whose uG().ci() is true and whose
                    // H().F() is exactly 1. Every other bare node, FetchContext or not, returns
                    // true.
                    if (node.uG().ci() && ((FetchContext)node).H().F() == 1)
                    {
                        return false;
                    }
                }
                return true;
            }
            // Nodes that fail IsBareNode never match.
            return false;
        }
    }
}
