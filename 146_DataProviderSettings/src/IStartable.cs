/*
 * Exposes a single Start call.
 */
namespace DataProviderSettings {
    internal interface IStartable {
        void Start();
    }
}
