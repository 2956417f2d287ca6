/*
 * Named handler applied to a state holder, and reported through IWorkflowObserver.
 */
namespace DataProviderSettings {
    internal interface IRowHandler {
        string GetName();
        void Handle(IStateHolder state);
    }
}
