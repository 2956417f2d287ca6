/*
 * Runs the shared Azure auth setup with a new AccountEndpointAuthenticator on every Execute call.
 */
namespace CosmosDb.Metadata {
	
    internal class AccountEndpointConnector : AzureAuthHandler {
        public override void Execute(RequestContext _connection) {
			ConfigureAzureAuth (_connection, new AccountEndpointAuthenticator());
		}
    }
	
}
