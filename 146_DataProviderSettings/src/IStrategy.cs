/*
 * Applies a named strategy.
 */
namespace DataProviderSettings {
    internal interface IStrategy {
        void Apply(string name);
    }
}
