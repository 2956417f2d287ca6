/*
 * Routes a request to a handler step by its operation name. After base initialisation it reads
 * "operationName" and the ConnectionHandle stored under "connection", and calls connection.R with
 * "constraintType" and that name. It then passes one of four steps to context.Xa together with the
 * inherited RequestHeaders. A name that passes none of the four jA checks dispatches nothing, but
 * connection.R still runs for it.
 */
namespace CosmosDb.Metadata
{
    internal class OperationRouter : DocumentDbBase, IAuthStep
    {
        public void Execute(RequestContext context)
        {
            InitializeFromContext(context);
            string operationName = context.rS("operationName");
            ConnectionHandle connection = (ConnectionHandle)context.rN("connection");

            connection.R(context.rS("constraintType"), operationName);

            if (ConnectionStringUtil.jA(operationName, "AddDocument"))
            {
                context.Xa(new DocumentDbWriter(), RequestHeaders);
            }
            else if (ConnectionStringUtil.jA(operationName, "GetOAuthAccessToken"))
            {
                context.Xa(new AzureServicePrincipalAuthHandler(), RequestHeaders);
            }
            else if (ConnectionStringUtil.jA(operationName, "GetOAuthAuthorizationURL"))
            {
                context.Xa(new OAuthAuthorizationHandler(), RequestHeaders);
            }
            else if (ConnectionStringUtil.jA(operationName, "RefreshOAuthAccessToken"))
            {
                context.Xa(new AccountEndpointConnector(), RequestHeaders);
            }
        }

        public string GetLabel()
        {
            string result = null;
            return result;
        }
    }
}
