/*
 * Delegate that performs an action on an execution.
 */
namespace DataProviderSettings {
    internal delegate void LeafAction(IExecution exec);
}
