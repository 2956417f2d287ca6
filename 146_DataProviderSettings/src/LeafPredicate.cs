/*
 * Delegate that tests a provider error against an execution.
 */
namespace DataProviderSettings {
    internal delegate bool LeafPredicate(ProviderException mc, IExecution exec);
}
