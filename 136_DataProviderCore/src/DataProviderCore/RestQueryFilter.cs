/*
 * Narrows what the base filter reports as supported when the connection is in REST mode, where
 * useRESTAPI defaults to true. In that mode no expression is supported and COUNT is rejected on
 * leaf nodes. Otherwise the base class decides, and for expressions it also decides when the owner
 * is not a ProviderConnectionCore.
 */
namespace DataProviderCore {
    internal  class RestQueryFilter : QueryCapabilityFilter {
        
        protected internal override bool IsSupportedExpression(ExpressionNode expression) {
            if ((object)owner is ProviderConnectionCore) {
                ProviderConnectionCore conn = (ProviderConnectionCore)(object)owner;
                if (conn.GetBoolProperty("useRESTAPI", true)) {
                    return false;
                }
            }
            return base.IsSupportedExpression(expression);
        }
        
        protected internal override bool IsSupportedAggregate(FilterNode node) {
            if ((object)node is FilterLeaf) {
                string function = node.GetFunctionName();
                bool useRest = ((ProviderConnectionCore)(object)owner).GetBoolProperty("useRESTAPI", true);
                if (useRest && StringUtil.EqualsIgnoreCase("COUNT", function)) {
                    return false;
                }
            }
            return base.IsSupportedAggregate(node);
        }
    }
}
