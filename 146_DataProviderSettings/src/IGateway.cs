/*
 * Extends IGatewayBase with begin, fail and end calls for an execution.
 */
namespace DataProviderSettings {
    internal interface IGateway : IGatewayBase {
        void Begin(IExecution execution);
        void Fail(IExecution execution, ProviderException error);
        void End(IExecution execution);
    }
}
