namespace DataProviderSettings {
    /// <summary>
    /// Receives an execution and then its result.
    /// </summary>
    internal interface IReceiver {
        void Receive(IExecution execution);
        void Complete(ExecutionResult result);
        string GetName();
    }
}
