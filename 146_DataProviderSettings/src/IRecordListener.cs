/*
 * Notified of an execution and receiver, optionally with a provider error, and told of completion.
 */
namespace DataProviderSettings {
    internal interface IRecordListener {
        void Notify(IExecution exec, IReceiver receiver);
        void Complete(IExecution exec, IReceiver receiver);
        void Notify(IExecution exec, IReceiver receiver, ProviderException mc);
    }
}
