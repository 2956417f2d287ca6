namespace App.Records
{
    /// <summary>
    /// An operation the provider runs: it reads its inputs from the context and pushes its
    /// results back to it.
    /// </summary>
    internal interface OperationBase
    {
        void Execute(IOperationContext context);

        string Describe();
    }
}
