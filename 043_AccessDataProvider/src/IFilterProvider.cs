/*
 * Expands one cursor request into an array of requests for a given engine host.
 */
namespace AccessDataProvider {
    internal interface IFilterProvider {
        CursorRequest[] GetRequests(IJetEngineHost host, CursorRequest request);
    }
}
