/*
 * Accepts a name to set.
 */
namespace DataProviderSettings {
    internal interface INameProvider {
        void SetName(string name);
    }
}
