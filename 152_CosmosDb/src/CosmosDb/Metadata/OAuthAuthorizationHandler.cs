/*
 * Executing this step runs the inherited ConfigureOAuth with a new AccountEndpointAuthenticator.
 */
namespace CosmosDb.Metadata
{
    internal class OAuthAuthorizationHandler : OAuthConnectHandler
    {
        public override void Execute(RequestContext context)
        {
            ConfigureOAuth(context, new AccountEndpointAuthenticator());
        }
    }
}
