/*
 * Adds a connect notification to IAuthEvents, reporting the host, the address and the secure,
 * reused and proxied flags.
 */
namespace QuickBooksAdapter {
    interface IConnectEvents : IAuthEvents {
        void OnConnect(string host, string address, bool secure, bool reused, bool proxied);
    }
}
