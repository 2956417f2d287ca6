/*
 * Gives an execution snapshot and restores one onto an execution.
 */
namespace DataProviderSettings {
    internal interface ISnapshotHolder {
        ExecutionSnapshot GetSnapshot();
        void Restore(IExecution exec);
    }
}
