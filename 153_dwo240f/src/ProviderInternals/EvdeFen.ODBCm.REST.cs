/*
 * A sealed provider node that passes null and its state to the base, and creates a default handler
 * bound to itself.
 */
using System.Data.Common;
namespace ProviderInternals {
    internal sealed class SealedProviderNode : ProviderNode {
        public SealedProviderNode(object state) : base(null, state) {
        }
        protected internal override NodeHandler CreateHandler() {
            NodeHandler handler = new DefaultNodeHandler(false, this);
            return handler;
        }
    }
}
