/*
 * Checks a connection by sending one GET to the resource root, built with credentials from the
 * connection properties. Any failure is left to OracleERPErrorHandler. No further results are ever
 * reported.
 */
using EvdeFen.ODBCStream.Base;

internal class ConnectionTestOperation : IOperation
{
    public void Execute(ConnectionProperties connectionProperties, QueryStatement statement, OperationContext context)
    {
        RestRequest request = RestApiSharedInstance.Build(connectionProperties, "", true);
        JsonPathReader reader = new JsonPathReader(context.GetInput());
        // Response is read from its root JSON element.
        reader.SetXPath("/json");
        HttpExecutor executor = new HttpExecutor(request, reader);
        executor.SetErrorHandler(new OracleERPErrorHandler());
        executor.Execute("GET");
    }

    public void Prepare(OperationOutput output, OperationContext context)
    {
    }

    public bool HasMoreResults(OperationContext context)
    {
        return false;
    }
}
