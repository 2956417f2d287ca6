/*
 * Session for one remote peer, built by ConnectionRouter and holding its host:port key.
 */
namespace ConnectionProperties {
    internal sealed class ServerConnection : SessionBase {
        private string connectionId = "";

        public ServerConnection(object owner, object state, ConnectionRouter router, string id) : base(owner, state, router) {
            connectionId = id;
        }
    }
}
