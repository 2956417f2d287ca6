/*
 * Runs one prepared REST operation through a PagedRequestRunner. Start hands this object to the
 * runner as its callback. ContinueWithToken stores the connection's oauthaccesstoken as the token
 * parameter, then dispatches the operation, the parameters and the callback through request.jz.
 * ArchiveTaskRunner uses it both to poll task status and to post a cancel.
 */
namespace JiraConnector
{
    internal class TaskPoller : IRequestCallback
    {
        private readonly OperationRequest request;
        private readonly ExecutableOperation operation;
        private readonly ResultRow parameters;
        private readonly IBatchItem callback;
        private readonly ConnectionInfo connection;
        public TaskPoller(OperationRequest request, ExecutableOperation operation, ResultRow parameters, IBatchItem callback)
        {
            this.request = request;
            this.operation = operation;
            this.parameters = parameters;
            this.callback = callback;
            // The connection is read once here and shared by Start and ContinueWithToken.
            this.connection = (ConnectionInfo)request.Nz("connection");
        }

        public void Start()
        {
            PagedRequestRunner runner = new PagedRequestRunner(this.connection, this);
            runner.o(true);
        }

        public void ContinueWithToken()
        {
            this.parameters.Iz("token", this.connection.MM("oauthaccesstoken"));
            this.request.jz(this.operation, this.parameters, this.callback);
        }

        public BatchList<ResultRow> GetResults()
        {
            BatchList<ResultRow> result = null;
            return result;
        }
    }
}
