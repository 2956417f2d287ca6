/*
 * Notified of execution events.
 */
namespace DataProviderSettings {
    internal interface ISubscriber {
        void Notify(ExecutionEvent executionEvent);
    }
}
