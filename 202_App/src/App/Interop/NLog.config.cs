/*
 * A session subclass that gives its base only a context and creates channels as
 * DefaultChannelState objects bound to itself.
 */
using System.Web;
using System.Security;
using System.Security.Permissions;
using Xml = System.Xml;

namespace App.Interop {
    internal sealed class ClientSession : SessionBase {
        public ClientSession(object context) : base(null, context) {
        }
        protected internal override ChannelState CreateChannel() {
            // Each call creates a new state object; none is cached or reused.
            ChannelState state = new DefaultChannelState(false, (SessionBase)this);
            return state;
        }
    }
}
