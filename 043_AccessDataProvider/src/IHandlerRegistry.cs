/*
 * Stores and returns the provider host it works for.
 */
namespace AccessDataProvider {
    internal interface IHandlerRegistry {
        void SetHost(IProviderHost host);
        IProviderHost GetHost();
    }
}
