/*
 * Looks up or creates query info for a cursor request, and holds the provider host.
 */
namespace AccessDataProvider {
    internal interface IContextProvider {
        IQueryInfo GetQuery(CursorRequest request);
        IQueryInfo CreateQuery(CursorRequest request);
        IProviderHost GetHost();
        void SetHost(IProviderHost host);
    }
}
