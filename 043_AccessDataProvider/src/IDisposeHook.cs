/*
 * Gives an object a Release call to free what it holds.
 */
namespace AccessDataProvider {
    internal interface IDisposeHook {
        void Release();
    }
}
