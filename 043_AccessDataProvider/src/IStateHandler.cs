/*
 * Resets state, returns its host, and reads provider options.
 */
namespace AccessDataProvider {
    internal interface IStateHandler {
        void Reset();
        IProviderHost GetHost();
        object GetOption(ProviderOption option);
    }
}
